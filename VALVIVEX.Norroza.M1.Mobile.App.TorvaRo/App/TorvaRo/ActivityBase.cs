/*
 * Base activity class for screens: it tracks start and pause state, passes activity results and
 * date-picker choices on to fragments, turns failed tasks, failed responses and exceptions into
 * message dialogs, and runs an inactivity logout timer. Error handling flows from
 * HandleResponseErrors through HandleTaskError and HandleException or HandleResponseError, and the
 * bool methods return true only when a dialog was shown. The logout timer, its interval and its
 * callback are static, so one timer spans all activities in the process and every user interaction
 * in any of them pushes the deadline back. When the timer fires, the session is cleared and the
 * login activity is opened.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Util;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.Common.Android;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using Java.Lang;
using AlertDialog = Android.App.AlertDialog;
using AndroidApplication = Android.App.Application;
using AsyncTask = Android.OS.AsyncTask;
using Exception = System.Exception;
using TimeoutException = VALVIVEX.Norroza.M1.Mobile.ServiceModel.TimeoutException;
using Object = Java.Lang.Object;
using Timer = System.Threading.Timer;
using TimerCallback = System.Threading.TimerCallback;
using Android.Graphics;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    public class ActivityBase : AppCompatActivity, ITimeoutListener
    {
        /// <summary>
        /// Stays true until the activity is stopped for the first time; OnStop clears it and
        /// nothing sets it back.
        /// </summary>
        public bool FirstStart { get; private set; } = true;

        bool _activityPaused;
        /// <summary>
        /// True from OnPause until the next OnResume, so subclasses can tell whether the activity
        /// is in the foreground.
        /// </summary>
        protected bool ActivityPaused
        {
            get { return _activityPaused; }
            private set { _activityPaused = value; }
        }

        Android.Support.V4.App.Fragment _activeFragment;
        /// <summary>
        /// Receives date-picker results ahead of the activity itself; nothing in this class assigns
        /// it.
        /// </summary>
        public Android.Support.V4.App.Fragment ActiveFragment
        {
            get { return _activeFragment; }
            set { _activeFragment = value; }
        }

        protected override void OnStop()
        {
            base.OnStop();
            FirstStart = false;
        }

        protected override void OnPause()
        {
            base.OnPause();
            ActivityPaused = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            ActivityPaused = false;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The symbol font is loaded from assets once per process and kept in the shared
            // context, so later activities reuse the same Typeface.
            if (GlobalContext.CurrentContext.Symbols == null)
                GlobalContext.CurrentContext.Symbols = Typeface.CreateFromAsset(Assets, "fonts/valvivex_symbols_outline_v2.otf");
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            // Passes the result to every non-null fragment of the support manager; the result code
            // is cast to int because the support fragment callback takes an int.
            if (SupportFragmentManager != null && SupportFragmentManager.Fragments != null)
            {
                foreach (var item in SupportFragmentManager.Fragments)
                {
                    if (item != null)
                        item.OnActivityResult(requestCode, (int)resultCode, data);
                }
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        public const int DATE_PICKER_DIALOG_ID = 1;
        [Obsolete]
        protected override Android.App.Dialog OnCreateDialog(int id)
        {
            var now = GlobalContext.CurrentContext.Now.Date;

            switch (id)
            {
                case DATE_PICKER_DIALOG_ID:
                    // DatePickerDialog counts months from zero, so March (Month 3) is passed as 2;
                    // the dialog opens on the current date, with the time dropped.
                    return new DatePickerDialog(this, OnDateSet, now.Year, now.Month - 1, now.Day);
            }

            return base.OnCreateDialog(id);
        }
        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {

            // The active fragment takes priority; the activity handles the date only if it
            // implements the interface itself, and if neither does, the choice is dropped.
            if (ActiveFragment is IDateChangeRecognizer)
            {
                (ActiveFragment as IDateChangeRecognizer).OnDateChoosen(e.Date);
                return;
            }

            if (this is IDateChangeRecognizer)
            {
                (this as IDateChangeRecognizer).OnDateChoosen(e.Date);
                return;
            }
        }

        public bool HandleResponseErrors<TResponse>(System.Threading.Tasks.Task<TResponse> task) where TResponse : IResponse
        {
            // Short-circuits: when the task faulted, its Result is never read, since reading
            // Result of a faulted task throws.
            return HandleTaskError(task) || HandleResponseError(task.Result);
        }

        public bool HandleResponseErrors<TResponse>(System.Threading.Tasks.Task task, TResponse response) where TResponse : IResponse
        {
            // Variant for callers that already hold the response apart from the task, which may be
            // non-generic.
            return HandleTaskError(task) || HandleResponseError(response);
        }

        public bool HandleResponseError(IResponse response)
        {
            // A null response, or one not marked Failed, counts as no error and shows nothing.
            if (response == null)
                return false;

            if (response.ResponseInfo.Failed)
            {
                // Message precedence, lowest to highest: generic server text, the API-version text
                // for a 400 error code, then any non-blank user message from the server. For
                // example, a 400 with an empty UserMessage shows the API-version text.
                string message = Resources.GetString(Resource.String.ServerExceptionMessage);
                if (response.ResponseInfo.ErrorCode == ErrorCode.E400_Bad_Request)
                    message = Resources.GetString(Resource.String.ApiVersionMismatch);

                // If server response has message, use this instead
                if (!string.IsNullOrWhiteSpace(response.ResponseInfo.Error.UserMessage))
                    message = response.ResponseInfo.Error.UserMessage;
                Control.ShowMessage(FragmentManager, GenericMessageDialog.ID,
                    Resources.GetString(Resource.String.ServerException), message, MessageDialog.Buttons.OK);
                return true;
            }

            return false;
        }

        public void ShowMessage(string title, string message)
        {
            Control.ShowMessage(FragmentManager, GenericMessageDialog.ID, title, message, MessageDialog.Buttons.OK);
        }

        public bool HandleTaskError(System.Threading.Tasks.Task task)
        {
            if (task == null)
                return false;
            // Only faulted tasks count; canceled or unfinished tasks return false with no dialog.
            if (task.IsFaulted)
            {
                HandleException(this, task.Exception);
                return true;
            }

            return false;
        }

        public static void HandleException(Activity activity, Exception exception)
        {
            AggregateException aggregateException = exception as AggregateException;
            Exception detailedException = exception;

            // Task exceptions arrive wrapped in AggregateException; only the first inner exception
            // picks the dialog. An aggregate with no inner exceptions stays as it is and reaches
            // the generic branch.
            if (aggregateException != null && aggregateException.InnerExceptions.Count > 0)
                detailedException = aggregateException.InnerExceptions[0];

            // Type checks run in order and the first match wins, so an exception matching several
            // branches gets the earliest one's dialog.
            if (detailedException is AuthenticationException)
            {
                Control.ShowMessage(activity.FragmentManager, GenericMessageDialog.ID,
                    activity.Resources.GetString(Resource.String.AuthenticationException), activity.Resources.GetString(Resource.String.AuthenticationExceptionMessage), MessageDialog.Buttons.OK, false);
            }
            else if (detailedException is ConnectionException)
            {
                Control.ShowMessage(activity.FragmentManager, GenericMessageDialog.ID,
                    activity.Resources.GetString(Resource.String.ConnectionException), activity.Resources.GetString(Resource.String.ConnectionExceptionMessage), MessageDialog.Buttons.OK, false);
            }
            else if (detailedException is TimeoutException)
            {
                Control.ShowMessage(activity.FragmentManager, GenericMessageDialog.ID,
                    activity.Resources.GetString(Resource.String.TimeoutException), activity.Resources.GetString(Resource.String.TimeoutExceptionMessage), MessageDialog.Buttons.OK, false);
            }
            else if (detailedException is RequestException)
            {
                string message = activity.Resources.GetString(Resource.String.RequestExceptionMessage);

                Control.ShowMessage(activity.FragmentManager, GenericMessageDialog.ID,
                    activity.Resources.GetString(Resource.String.RequestException), message, MessageDialog.Buttons.OK, true);
            }
            else if (detailedException is ServerException)
            {
                Control.ShowMessage(activity.FragmentManager, GenericMessageDialog.ID,
                    activity.Resources.GetString(Resource.String.ServerException), activity.Resources.GetString(Resource.String.ServerExceptionMessage), MessageDialog.Buttons.OK, true);
            }
            else if (detailedException is ServiceException)
            {
                Control.ShowMessage(activity.FragmentManager, GenericMessageDialog.ID,
                    activity.Resources.GetString(Resource.String.Generic_Exception), "ServiceException: " + detailedException.Message, MessageDialog.Buttons.OK, true);
            }
            else
            {
                // Any other exception, including the NotSupportedException that ViewModelActivity
                // raises for unknown API comparison results, shows its own message.
                string message = detailedException.Message;

                Control.ShowMessage(activity.FragmentManager, GenericMessageDialog.ID,
                    activity.Resources.GetString(Resource.String.Generic_Exception),
                    message, MessageDialog.Buttons.OK, true);
            }
        }

        public void NavigateTo<T>() where T : Activity
        {
            Intent intent = new Intent(this, typeof(T));
            NavigateTo(intent);
        }

        public void NavigateTo(System.Type t)
        {
            Intent intent = new Intent(this, t);
            NavigateTo(intent);
        }

        public void NavigateTo(Intent intent)
        {
            // ReorderToFront brings an already running instance of the target activity to the
            // front instead of starting a new one; SetFlags replaces any flags the intent already
            // carried.
            intent.SetFlags(Android.Content.ActivityFlags.ReorderToFront);
            StartActivity(intent);

        }

        public static string GetActivityFullName<T>() where T : AppCompatActivity
        {
            // Maps the managed type to its Java class and returns that Java class name.
            return Class.FromType(typeof(T)).Name;
        }

        public override void OnUserInteraction()
        {
            System.Console.WriteLine("User interaction on activity");

            base.OnUserInteraction();

            // Every touch or key event restarts the logout countdown and reads the timeout
            // preference in minutes each time; for example, 5 minutes gives 300000 ms.
            RestartTimeoutTimer(
                GlobalContext.CurrentContext.GetPreference<int>(this, OptionsActivity.PREFERENCE_KEY__LOGIN_TIMEOUT, GlobalContext.CurrentContext.DefaultLoginTimeoutMinutes, true)
                * 60000, // minutes to milliseconds
                TimerCallback);
        }

        /// <summary>
        /// Shared by all activities; timerPadlock guards them because the timer fires on a
        /// thread-pool thread.
        /// </summary>
        static Timer logoutTimer = null;
        static int lastTimeoutTimerInterval = -1;
        static TimerCallback timerCallback = null;
        static object timerPadlock = new object();

        void InitializeTimeoutTimer(int interval, System.Threading.TimerCallback timerCallback)
        {
            // Rejects an infinite interval and a null callback before the shared state is
            // overwritten.
            if (interval == -1)
                throw new System.ArgumentException("Interval may not infinite!");
            if (timerCallback == null)
                throw new System.ArgumentNullException("TimerCallback may not be null!");

            lastTimeoutTimerInterval = interval;
            ActivityBase.timerCallback = timerCallback;
        }

        public void RestartTimeoutTimer()
        {
            // Reuses the last interval and callback. Before any restart the interval is -1, which
            // is raised to 60000, but the still-null callback then throws ArgumentNullException.
            RestartTimeoutTimer(lastTimeoutTimerInterval, timerCallback);
        }

        public void RestartTimeoutTimer(int interval)
        {
            RestartTimeoutTimer(interval, timerCallback);
        }

        public void RestartTimeoutTimer(int interval, System.Threading.TimerCallback timerCallback)
        {
            // Intervals below one minute, including 0 and -1, are raised to 60000 ms.
            interval = interval >= 60000 ? interval : 60000;    // from 1 minute to "infinite"

            lock (timerPadlock)
            {
                InitializeTimeoutTimer(interval, timerCallback);
                // The timer is created once and afterwards only rescheduled; the lambda reads the
                // static callback when the timer fires, not when it is created.
                if (logoutTimer == null)
                    logoutTimer = new System.Threading.Timer(state => ActivityBase.timerCallback(state)); // stets der Callback der zuletzt bedienten Activity
                // One-shot: the timer fires once after the interval and does not repeat, so it
                // triggers only if no further restart comes within that time.
                logoutTimer.Change(interval, System.Threading.Timeout.Infinite);
                System.Console.WriteLine("Timeout timer restarted: " + interval + " ms (" + (interval / 1000 / 60) + " min)");
            }
        }

        public void StopTimeoutTimer()
        {
            lock (timerPadlock)
            {
                if (logoutTimer != null)
                {
                    // Disposing and nulling the timer lets the next restart create a fresh one and
                    // makes an already queued callback return without acting.
                    logoutTimer.Dispose();
                    logoutTimer = null;
                    System.Console.WriteLine("Timeout timer stopped");
                }
            }
        }

        public void TimerCallback(System.Object state)
        {
            lock (timerPadlock)
            {
                System.Console.WriteLine("Timeout callback called");
                // A callback queued just before the timer was stopped finds logoutTimer null and
                // returns without logging out.
                if (logoutTimer == null)
                    return;
                // Calling StopTimeoutTimer while holding timerPadlock works because C# locks are
                // reentrant on the same thread.
                StopTimeoutTimer();

                // The session is cleared before the login activity opens, and the timer stays
                // stopped until the next user interaction restarts it.
                GlobalContext.CurrentContext.ClearSession();
                NavigateTo(typeof(LoginActivity));
            }
        }
    }
}
