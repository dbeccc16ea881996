using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;

namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    /// <summary>
    /// Base for view models. It holds the service connection, data service and application context,
    /// and raises the events that report task and response failures to the view.
    /// </summary>
    public abstract class ViewModelBase : BindableBase, IViewModel
    {
        #region Members

        private IDataService    _dataService;
        private IServiceConnection _serviceConnection;

        private ApplicationContext _context;
        #endregion

        #region ResponseTaskInfo

        /// <summary>
        /// Argument of ResponseTaskError. When raised by OnResponseTaskError, Result is always
        /// null.
        /// </summary>
        public class ResponseTaskInfo
        {
            public Task Task { get; private set; }
            public IResponse Response { get; private set; }
            public Object Result { get; private set; }

            public ResponseTaskInfo(Task task, IResponse response, Object result = null)
            {
                Task = task;
                Response = response;
                Result = result;
            }
        }

        #endregion

        #region InfoMessages

        public class InfoMessage
        {
            public String Caption { get; private set; }
            public String Message { get; private set; }

            public InfoMessage(String caption, String message)
            {
                Caption = caption;
                Message = message;
            }
        }

        #endregion

        #region Events

        public event EventHandler<ResponseTaskInfo> ResponseTaskError;

        public event EventHandler<Task> TaskError;

        public event EventHandler<Exception> Error;

        public event EventHandler<InfoMessage> Info;

        public event EventHandler<ApiCompareResult> PatientApiCompatibilityIssue;

        #endregion

        #region Properties

        public IServiceConnection ServiceConnection
        {
            get { return _serviceConnection; }
        }

        public IDataService DataService
        {
            get { return _dataService; }
        }

        /// <summary>
        /// Context and InternalContext share one field; only the InternalContext setter raises a
        /// property change.
        /// </summary>
        public IApplicationContext Context
        {
            get { return _context; }
        }

        internal ApplicationContext InternalContext
        {
            get { return _context; }
            private set { SetProperty(ref _context, value); }
        }

        #endregion

        #region  Constructors

        /// <summary>
        /// Calls the virtual Initialize, so derived overrides run before their own constructor
        /// bodies and before any dependency is set.
        /// </summary>
        public ViewModelBase()
        {
            Initialize();
        }

        /// <summary>
        /// Through this() Initialize() has already run once; Initialize(connection, ...) below runs
        /// it a second time.
        /// </summary>
        public ViewModelBase(IServiceConnection connection, IDataService dataService, ApplicationContext context)
            : this()
        {
            Initialize(connection, dataService, context);
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Do not use the default constructor. This method should used instead.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="dataService"></param>
        /// <param name="context"></param>
        public virtual void Initialize(IServiceConnection connection, IDataService dataService, ApplicationContext context)
        {
            // Runs before the null checks and assignments, so an override of Initialize() sees the
            // previous dependencies or null.
            Initialize();

            // Any null argument throws before a field is set, leaving the previous dependencies in
            // place.
            if (dataService == null)
            {
                throw new ArgumentNullException("dataService");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            _dataService = dataService;
            _serviceConnection = connection;
            InternalContext = context;
        }

        public virtual void Initialize()
        {
        }

        public virtual void OnResponseTaskError(Task task, IResponse response)
        {
            if (ResponseTaskError != null)
            {
                ResponseTaskError(this, new ResponseTaskInfo(task, response));
            }
        }

        /// <summary>
        /// When an task error happen, than this event will raised
        /// </summary>
        /// <param name="task"></param>
        public virtual void OnTaskError(Task task)
        {
            if (TaskError != null)
            {
                TaskError(this, task);
            }
        }

        public virtual void OnError(Exception exception)
        {
            if (Error != null)
            {
                Error(this, exception);
            }
        }

        public virtual void OnInfo(String caption, String message)
        {
            OnInfo(new InfoMessage(caption, message));
        }

        public virtual void OnInfo(InfoMessage info)
        {
            if (Info != null)
            {
                Info(this, info);
            }
        }

        public virtual void OnPatientApiCompatibilityIssue(ApiCompareResult result)
        {
            if (PatientApiCompatibilityIssue != null)
            {
                PatientApiCompatibilityIssue(this, result);
            }
        }

        /// <summary>
        /// First part of the default task handling
        /// Validate the inital task. If a task has any ErrorCodes or the task failed, the TaskError event
        /// will raised.
        /// If the validation returns false, the view model should exit the job
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public virtual bool ValidateTask(Task task, bool throwEvent = true)
        {
            // Only a faulted or canceled task raises TaskError, and only when throwEvent is true.
            // The return value does not depend on throwEvent.
            if ((task.IsFaulted == true || task.IsCanceled == true) && throwEvent == true)
            {
                OnTaskError(task);
            }

            // Return: (if task is true)
            return !task.IsFaulted && !task.IsCanceled;
        }

        /// <summary>
        /// First part of the deafult task handling
        /// Validate the initial task and any responses. If a task or a response has any ErrorCodes
        /// or failed, the according events will be raised
        /// Throwing events can be setup by using throwEvents=false. The user has to use the according methods for
        /// displaying any events, for example in the Continue(Witch)-callback or somewhere else.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="task"></param>
        /// <param name="throwEvent"></param>
        /// <returns></returns>
        public virtual bool ValidateTask<T>(Task<T> task, bool throwEvent = true) where T : IResponse
        {
            // Checked before the response because reading Result on a faulted or canceled task
            // would rethrow.
            if (task.IsFaulted == true || task.IsCanceled == true)
            {
                if (throwEvent == true)
                    OnTaskError(task);
                return false;
            }

            // Check the response for ErrorCodes
            if (task.Result.ResponseInfo.Failed)
            {
                // A completed task whose response reports failure raises ResponseTaskError, not
                // TaskError, and still returns false.
                if (throwEvent == true)
                    OnResponseTaskError(task, task.Result);
                return false;
            }

            // Return: (if task and response is faild)
            return true;
        }

        #endregion
    }
}
