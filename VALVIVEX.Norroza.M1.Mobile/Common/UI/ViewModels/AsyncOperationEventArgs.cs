using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using System;

namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    /// <summary>
    /// EventArgs for events of view models fired when asynchronous operations actually completed.
    /// Failed holds the flag if the asynchonous operation was not successful
    /// </summary>
    public class AsyncOperationEventArgs : EventArgs
    {
        /// <summary>
        /// With this constructor Result stays null.
        /// </summary>
        public AsyncOperationEventArgs(bool failed, IResponse response)
        {
            this.Failed = failed;
            this.Response = response;
        }

        public AsyncOperationEventArgs(bool failed, IResponse response, object result)
            : this(failed, response)
        {
            this.Result = result;
        }

        /// <summary>
        /// These are set only by the constructors. Response is null when the operation's task
        /// faulted.
        /// </summary>
        public bool Failed { get; private set; }
        public IResponse Response { get; private set; }
        public object Result { get; private set; }
    }
}
