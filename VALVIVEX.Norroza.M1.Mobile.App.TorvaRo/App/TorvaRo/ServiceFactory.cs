using System;

using EServiceProxy;

using VALVIVEX.Norroza.M1.Mobile.ServiceModel;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// Hands out the one eService connection and the one data service of the app.
    /// </summary>
    public static class ServiceFactory
    {
        /// <summary>
        /// Guards the lazy creation of both shared instances.
        /// </summary>
        private static object padlock = new object();
        private static IServiceConnection _dataServiceConnection;
        private static IDataService _dataService;

        /// <summary>
        /// The connection to the eService. It is created with the Life ID and the server stored in the preferences.
        /// </summary>
        public static IServiceConnection GetDataServiceConnection()
        {
            // Created only once. Later changes to the Life ID or server preference do not reach
            // it, since the cached connection is returned from then on.
            lock (padlock)
            {
                if (_dataServiceConnection == null)
                {
                    var context = Android.App.Application.Context;
                    var lifeId = GlobalContext.CurrentContext.GetPreference<string>(context, OptionsActivity.PREFERENCE_KEY__VALVIVEX_LIFE_ID, null, true);
                    // The Life ID has no default (null); the server falls back to
                    // GlobalContext.DEFAULT_SERVER.
                    var lifeServer = GlobalContext.CurrentContext.GetPreference<string>(context, OptionsActivity.PREFERENCE_KEY__VALVIVEX_LIFE_SERVER, GlobalContext.DEFAULT_SERVER, true);

                    _dataServiceConnection = new EServiceConnection()
                    {
                        ConnectionString = CreateConnectionString(lifeServer, lifeId)
                    };
                }
            }
            return _dataServiceConnection;
        }

        /// <summary>
        /// The data service (the eService proxy).
        /// </summary>
        public static IDataService GetInstance()
        {
            lock (padlock)
            {
                if (_dataService == null)
                {
                    _dataService = new EServiceProxy.EServiceProxy();
                }
            }
            return _dataService;
        }

        /// <summary>
        /// Creates the connection string of the eService connection out of the server and the Life ID.
        /// </summary>
        public static string CreateConnectionString(string server, string lifeId)
        {
            // E.g. server "host" and Life ID "42" give "server=host;lifeid=42". A null value is
            // formatted as empty text.
            return string.Format("server={0};lifeid={1}", server, lifeId);
        }
    }
}
