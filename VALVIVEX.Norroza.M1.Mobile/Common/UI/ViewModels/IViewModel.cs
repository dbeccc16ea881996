namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    using VALVIVEX.Norroza.M1.Mobile.ServiceModel;

    /// <summary>
    /// Defines required methods for each viewmodel.
    /// </summary>
    internal interface IViewModel
    {
        /// <summary>
        /// Properly initializes the concrete viewmodel.
        /// </summary>
        /// <param name="connection">A initialized connection to the backend.</param>
        /// <param name="_dataService">Used to access viewmodel interactions by the <see cref="IDataService"></see> service.</param>
        /// <param name="context">Used to access the current applicaions context.</param>
        void Initialize(IServiceConnection connection, IDataService _dataService, ApplicationContext context);
    }
}
