namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Presenter
{
    /// <summary>
    /// Chart kinds a statistic can be drawn as; Bar is 0 and the default.
    /// </summary>
    public enum ChartPresenterType
    {
        Bar,
        Column,
        Doughnut,
        Line,
        StackedBar,
        StackedBarFilled,
        StackedColumn
    }
}
