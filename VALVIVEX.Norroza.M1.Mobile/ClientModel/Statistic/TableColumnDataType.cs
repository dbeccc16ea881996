namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic
{
    /// <summary>
    /// Data kinds of a table column; Category is 0 and the default.
    /// </summary>
    public enum TableColumnDataType
    {
        Category,
        Numeric,
        DateTime,
        Logarithmic,
        Text
    }
}
