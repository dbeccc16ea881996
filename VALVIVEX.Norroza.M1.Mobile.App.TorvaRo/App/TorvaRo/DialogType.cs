namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// The dialogs an activity creates in OnCreateDialog.
    /// </summary>
    public enum DialogType
    {
        /// <summary>
        /// Bound to ActivityBase.DATE_PICKER_DIALOG_ID, so both ids always stay equal.
        /// </summary>
        DatePicker = ActivityBase.DATE_PICKER_DIALOG_ID
    }
}
