namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Presenter
{
    /// <summary>
    /// Grid line modes for a chart; Full is 0 and the default.
    /// </summary>
    public enum GridVisibility
    {
        Full,
        None,
        Horizontal
    }
}
