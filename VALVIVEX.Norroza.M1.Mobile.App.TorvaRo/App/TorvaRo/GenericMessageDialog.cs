namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// The generic message dialog of the app.
    /// </summary>
    public static class GenericMessageDialog
    {
        /// <summary>
        /// The theme (style) of the dialog.
        /// </summary>
        public static int ID = Resource.Style.DialogTheme;
    }
}
