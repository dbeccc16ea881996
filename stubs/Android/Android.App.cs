// Stand-in for Mono.Android: Android.App (Activity with its lifecycle in Android's order, dialogs, the framework
// Fragment/DialogFragment and FragmentManager, ActionBar, the [Activity] attributes). Activities run on the device model
// of Android.Host.Device, which keeps the activity stack, shown dialogs, toasts and intents for other apps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ActivityAttribute : Attribute
	{
		public ActivityAttribute()
		{
		}

		public ConfigChanges ConfigurationChanges { get; set; }

		public string Icon { get; set; }

		public string Label { get; set; }

		public LaunchMode LaunchMode { get; set; }

		public bool MainLauncher { get; set; }

		public Type ParentActivity { get; set; }

		public string Theme { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; private set; }

		public string[] Categories { get; set; }
	}

	public enum Result
	{
		Canceled = 0,
		Ok = -1,
		FirstUser = 1
	}

	public enum ActionBarNavigationMode
	{
		Standard = 0,
		List = 1,
		Tabs = 2
	}

	/// <summary>The framework action bar; an AppCompat activity has none (its bar is the SupportActionBar).</summary>
	public abstract class ActionBar : Java.Lang.Object
	{
		public abstract string Title { get; set; }
	}

	public class Application : ContextWrapper
	{
		internal Application()
			: base(null)
		{
		}

		/// <summary>The app's context.</summary>
		public static Context Context
		{
			get { return Device.Application; }
		}
	}

	internal class SuperNotCalledException : Exception
	{
		internal SuperNotCalledException(string message) : base(message)
		{
		}
	}

	internal enum ActivityState
	{
		Initialized,
		Created,
		Started,
		Resumed,
		Paused,
		Stopped,
		Destroyed
	}

	public class Activity : ContextThemeWrapper
	{
		private Intent intent;
		private LayoutInflater inflater;
		private FragmentManager fragmentManager;
		private readonly Dictionary<int, Dialog> managedDialogs = new Dictionary<int, Dialog>();
		private readonly List<View> contextMenuViews = new List<View>();
		private bool called;

		public Activity()
		{
		}

		internal ActivityState State { get; set; }

		internal DecorView Decor { get; private set; }

		internal Menu OptionsMenu { get; set; }

		internal bool OptionsMenuInvalid { get; set; } = true;

		internal bool OptionsMenuShown { get; set; }

		internal Activity ResultTarget { get; set; }

		internal int RequestCode { get; set; } = -1;

		internal Result ResultCode { get; private set; }

		internal Intent ResultData { get; private set; }

		internal ActivityAttribute Attribute
		{
			get { return GetType().GetCustomAttribute<ActivityAttribute>(false) ?? new ActivityAttribute(); }
		}

		internal bool IsFinishing { get; set; }

		public virtual Intent Intent
		{
			get { return intent; }
			set { intent = value; }
		}

		public Application Application
		{
			get { return Device.Application; }
		}

		internal string Title { get; set; }

		public virtual LayoutInflater LayoutInflater
		{
			get
			{
				if (inflater == null)
				{
					inflater = new LayoutInflater(this) { FragmentHost = LayoutFragmentHost };
				}

				return inflater;
			}
		}

		internal virtual Android.Support.V4.App.FragmentManager LayoutFragmentHost
		{
			get { return null; }
		}

		public virtual MenuInflater MenuInflater
		{
			get { return new MenuInflater(this); }
		}

		public virtual FragmentManager FragmentManager
		{
			get
			{
				if (fragmentManager == null)
				{
					fragmentManager = new FragmentManager(this);
				}

				return fragmentManager;
			}
		}

		internal FragmentManager FrameworkFragments
		{
			get { return fragmentManager; }
		}

		public virtual ActionBar ActionBar
		{
			// Always null in this stub, unlike Android, where getActionBar returns the window's
			// action bar when the activity's theme has one. Any code here that reaches for the
			// framework bar gets null.
			get { return null; }
		}

		public View CurrentFocus
		{
			get
			{
				var focused = Device.FocusedView;
				return focused != null && Decor != null && focused.RootView == Decor ? focused : null;
			}
		}

		/// <summary>The parent named by [Activity(ParentActivity = ...)].</summary>
		public virtual Intent ParentActivityIntent
		{
			get
			{
				var parent = Attribute.ParentActivity;
				return parent == null ? null : new Intent(this, parent);
			}
		}

		public View FindViewById(int id)
		{
			return Decor == null ? null : Decor.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return Decor == null ? null : Decor.FindViewById<T>(id);
		}

		internal void EnsureDecor()
		{
			if (Decor == null)
			{
				Decor = new DecorView(this, this);
			}
		}

		public virtual void SetContentView(int layoutResID)
		{
			EnsureDecor();
			Decor.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, Decor, true);
		}

		public virtual void SetContentView(View view)
		{
			EnsureDecor();
			Decor.RemoveAllViews();
			Decor.AddView(view);
		}

		public void RunOnUiThread(Action action)
		{
			Device.RunOnUiThread(action);
		}

		public virtual void Finish()
		{
			Device.Finish(this);
		}

		public void SetResult(Result resultCode)
		{
			ResultCode = resultCode;
			ResultData = null;
		}

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		public virtual void StartActivityForResult(Intent intent, int requestCode)
		{
			Device.StartActivity(this, intent, requestCode);
		}

		public override void StartActivity(Intent intent)
		{
			Device.StartActivity(this, intent, -1);
		}

		[Obsolete]
		public void ShowDialog(int id)
		{
			Dialog dialog;
			if (!managedDialogs.TryGetValue(id, out dialog))
			{
				dialog = OnCreateDialog(id);
				if (dialog == null)
				{
					throw new ArgumentException("Activity#onCreateDialog did not create a dialog for id " + id);
				}

				managedDialogs[id] = dialog;
			}

			OnPrepareDialog(id, dialog);
			dialog.Show();
		}

		[Obsolete]
		protected virtual Dialog OnCreateDialog(int id)
		{
			return null;
		}

		[Obsolete]
		protected virtual void OnPrepareDialog(int id, Dialog dialog)
		{
		}

		public virtual void RegisterForContextMenu(View view)
		{
			Device.RegisterContextMenu(view, this);
		}

		public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
		}

		public virtual bool OnContextItemSelected(IMenuItem item)
		{
			return false;
		}

		public virtual bool OnCreateOptionsMenu(IMenu menu)
		{
			return true;
		}


		public virtual bool OnPrepareOptionsMenu(IMenu menu)
		{
			return true;
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			return false;
		}

		internal void InvalidateOptionsMenu()
		{
			OptionsMenuInvalid = true;
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		public virtual void OnUserInteraction()
		{
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
			called = true;
		}

		protected virtual void OnPostCreate(Bundle savedInstanceState)
		{
			called = true;
		}

		protected virtual void OnStart()
		{
			called = true;
		}

		protected virtual void OnRestart()
		{
			called = true;
		}

		protected virtual void OnResume()
		{
			called = true;
		}

		protected virtual void OnPostResume()
		{
			called = true;
		}

		protected virtual void OnPause()
		{
			called = true;
		}

		protected virtual void OnStop()
		{
			called = true;
		}

		protected virtual void OnDestroy()
		{
			called = true;
		}

		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
		}

		// The device's lifecycle calls, each checking that the override called through to the base.

		private void Call(Action action, string name)
		{
			called = false;
			action();
			if (!called)
			{
				throw new SuperNotCalledException("Activity " + GetType().FullName + " did not call through to super." + name + "()");
			}
		}

		internal void PerformCreate(Bundle state)
		{
			EnsureDecor();
			Call(() => OnCreate(state), "onCreate");
			State = ActivityState.Created;
			DispatchFramework(FragmentManager.Created);
		}

		internal void PerformStart()
		{
			Call(OnStart, "onStart");
			State = ActivityState.Started;
			DispatchFramework(FragmentManager.Started);
		}

		internal void PerformPostCreate(Bundle state)
		{
			Call(() => OnPostCreate(state), "onPostCreate");
		}

		internal void PerformRestart()
		{
			Call(OnRestart, "onRestart");
		}

		internal void PerformResume()
		{
			Call(OnResume, "onResume");
			State = ActivityState.Resumed;
			Call(OnPostResume, "onPostResume");
			DispatchFramework(FragmentManager.Resumed);
		}

		internal void PerformPause()
		{
			DispatchFramework(FragmentManager.Started);
			Call(OnPause, "onPause");
			State = ActivityState.Paused;
		}

		internal void PerformStop()
		{
			DispatchFramework(FragmentManager.ActivityCreated);
			Call(OnStop, "onStop");
			State = ActivityState.Stopped;
		}

		internal void PerformDestroy()
		{
			foreach (var dialog in managedDialogs.Values)
			{
				if (dialog.IsShowing)
				{
					dialog.Dismiss();
				}
			}

			DispatchFramework(FragmentManager.Initializing);
			Call(OnDestroy, "onDestroy");
			State = ActivityState.Destroyed;
		}

		/// <summary>
		/// Only replaces Intent and calls no new-intent callback, unlike Android. Android calls
		/// onNewIntent with the new intent and leaves getIntent on the original until the activity
		/// calls setIntent.
		/// </summary>
		internal void PerformNewIntent(Intent intent)
		{
			Intent = intent;
		}

		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
		{
			OnActivityResult(requestCode, resultCode, data);
		}

		/// <summary>Builds the options menu: the activity's, then its fragments'.</summary>
		internal virtual bool CreateOptionsMenu(Menu menu)
		{
			return OnCreateOptionsMenu(menu);
		}

		internal virtual bool PrepareOptionsMenu(Menu menu)
		{
			return OnPrepareOptionsMenu(menu);
		}

		/// <summary>An options item chosen: the activity first, then its fragments, then home as up.</summary>
		internal virtual bool MenuItemSelected(IMenuItem item)
		{
			if (OnOptionsItemSelected(item))
			{
				return true;
			}

			if (FrameworkFragments != null && FrameworkFragments.DispatchOptionsItemSelected(item))
			{
				return true;
			}

			return false;
		}

		internal virtual bool ContextItemSelected(IMenuItem item)
		{
			return OnContextItemSelected(item);
		}

		/// <summary>Moves the activity's framework fragments (its dialog fragments) along with it.</summary>
		private void DispatchFramework(int state)
		{
			if (fragmentManager != null)
			{
				fragmentManager.DispatchState(state);
			}
		}

		internal virtual bool HomeAsUpEnabled
		{
			get { return false; }
		}

		internal virtual string ActionBarTitle
		{
			get { return Title ?? Attribute.Label; }
		}

		public override string ToString()
		{
			return GetType().Name;
		}
	}

	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		private readonly Context context;
		private IDialogInterfaceOnShowListener showListener;
		private bool created;

		public Dialog(Context context)
			: this(context, 0)
		{
		}

		public Dialog(Context context, int themeResId)
		{
			this.context = themeResId != 0 && !(context is ContextThemeWrapper) ? new ContextThemeWrapper(context, themeResId) : context;
			Cancelable = true;
			Decor = new DecorView(this.context, this);
		}

		public Context Context
		{
			get { return context; }
		}

		public bool IsShowing { get; private set; }

		internal DecorView Decor { get; private set; }

		internal string Title { get; private set; }

		internal bool Cancelable { get; private set; }

		/// <summary>Notified once the dialog is dismissed (the dismiss message of the owner DialogFragment).</summary>
		internal Action<Dialog> DismissMessage { get; set; }

		internal Action<Dialog> CancelMessage { get; set; }

		/// <summary>The activity whose window the dialog belongs to.</summary>
		internal Activity OwnerActivity
		{
			get
			{
				var c = context;
				while (c is ContextWrapper && !(c is Activity))
				{
					c = ((ContextWrapper)c).BaseContext;
				}

				return c as Activity;
			}
		}

		public T FindViewById<T>(int id) where T : View
		{
			EnsureCreated();
			return Decor.FindViewById<T>(id);
		}

		public View FindViewById(int id)
		{
			EnsureCreated();
			return Decor.FindViewById(id);
		}

		internal void SetContentView(View view)
		{
			Decor.RemoveAllViews();
			Decor.AddView(view);
		}

		public virtual void SetTitle(string title)
		{
			Title = title;
		}

		internal void SetCancelable(bool flag)
		{
			Cancelable = flag;
		}

		public void SetOnShowListener(IDialogInterfaceOnShowListener listener)
		{
			showListener = listener;
		}

		/// <summary>
		/// A non-null message is ignored in this stub, and only null clears DismissMessage. Android
		/// instead stores the message and sends a copy of it when the dialog is dismissed.
		/// </summary>
		public void SetDismissMessage(Message msg)
		{
			if (msg == null)
			{
				DismissMessage = null;
			}
		}

		/// <summary>
		/// Only sets a flag in this stub, unlike Android, where the first create or show of a
		/// dialog calls its onCreate.
		/// </summary>
		internal void EnsureCreated()
		{
			created = true;
		}

		public virtual void Show()
		{
			if (IsShowing)
			{
				return;
			}

			EnsureCreated();
			IsShowing = true;
			Device.ShowDialog(this);
			if (showListener != null)
			{
				showListener.OnShow(this);
			}
		}

		internal void Hide()
		{
			if (IsShowing)
			{
				IsShowing = false;
				Device.HideDialog(this);
			}
		}

		public virtual void Dismiss()
		{
			// Hides the dialog and posts DismissMessage even when the dialog is not showing.
			// Android instead returns early from a dismiss of a dialog that is not showing and
			// sends no dismiss message.
			IsShowing = false;
			Device.HideDialog(this);

			var message = DismissMessage;
			if (message != null)
			{
				// Android delivers the dismiss message through the main thread's queue.
				Device.Post(() => message(this), 0);
			}
		}

		public virtual void Cancel()
		{
			var message = CancelMessage;
			if (message != null)
			{
				Device.Post(() => message(this), 0);
			}

			Dismiss();
		}
	}

	public class AlertDialog : Dialog
	{
		private readonly Dictionary<DialogButtonType, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons = new Dictionary<DialogButtonType, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

		protected internal AlertDialog(Context context)
			: base(context)
		{
		}

		protected internal AlertDialog(Context context, int themeResId)
			: base(context, themeResId)
		{
		}

		internal string Message { get; private set; }

		internal string[] Items { get; set; }

		internal EventHandler<DialogClickEventArgs> ItemsHandler { get; set; }

		internal View CustomView { get; private set; }

		internal IEnumerable<KeyValuePair<DialogButtonType, string>> ButtonTexts
		{
			get
			{
				return new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral }
					.Where(b => buttons.ContainsKey(b))
					.Select(b => new KeyValuePair<DialogButtonType, string>(b, buttons[b].Key));
			}
		}

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			buttons[(DialogButtonType)whichButton] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
		}

		internal void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
		{
			buttons[which] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
		}

		public void SetMessage(string message)
		{
			Message = message;
		}

		public virtual void SetMessage(Java.Lang.ICharSequence message)
		{
			Message = message == null ? null : message.ToString();
		}

		public void SetView(View view)
		{
			CustomView = view;
			SetContentView(view);
		}

		internal bool HasButton(DialogButtonType which)
		{
			return buttons.ContainsKey(which);
		}

		/// <summary>A tap on one of the dialog's buttons: its handler, then the dialog closes.</summary>
		internal void ClickButton(DialogButtonType which)
		{
			KeyValuePair<string, EventHandler<DialogClickEventArgs>> button;
			if (!buttons.TryGetValue(which, out button))
			{
				throw new InvalidOperationException("The dialog has no " + which.ToString().ToLowerInvariant() + " button.");
			}

			if (button.Value != null)
			{
				button.Value(this, new DialogClickEventArgs((int)which));
			}

			Dismiss();
		}

		/// <summary>A tap on an item of the dialog's list: its handler, then the dialog closes.</summary>
		internal void ClickItem(int index)
		{
			if (Items == null || index < 0 || index >= Items.Length)
			{
				throw new ArgumentOutOfRangeException("index", "The dialog has no item " + index + ".");
			}

			if (ItemsHandler != null)
			{
				ItemsHandler(this, new DialogClickEventArgs(index));
			}

			Dismiss();
		}

		public class Builder : Java.Lang.Object
		{
			private readonly Context context;
			private string title;
			private string message;
			private View view;
			private string[] items;
			private EventHandler<DialogClickEventArgs> itemsHandler;
			private bool cancelable = true;
			private readonly Dictionary<DialogButtonType, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons = new Dictionary<DialogButtonType, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

			public Builder(Context context)
			{
				this.context = context;
			}

			public virtual Builder SetTitle(string title)
			{
				this.title = title;
				return this;
			}

			public virtual Builder SetMessage(string message)
			{
				this.message = message;
				return this;
			}

			public virtual Builder SetMessage(Java.Lang.ICharSequence message)
			{
				this.message = message == null ? null : message.ToString();
				return this;
			}

			public virtual Builder SetView(View view)
			{
				this.view = view;
				return this;
			}

			public virtual Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				this.items = items;
				itemsHandler = handler;
				return this;
			}

			public virtual Builder SetCancelable(bool cancelable)
			{
				this.cancelable = cancelable;
				return this;
			}

			public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				buttons[DialogButtonType.Positive] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
				return this;
			}

			public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				buttons[DialogButtonType.Negative] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
				return this;
			}

			public virtual AlertDialog Create()
			{
				var dialog = new AlertDialog(context);
				dialog.SetTitle(title);
				dialog.SetMessage(message);
				if (view != null)
				{
					dialog.SetView(view);
				}

				dialog.Items = items;
				dialog.ItemsHandler = itemsHandler;
				dialog.SetCancelable(cancelable);
				foreach (var button in buttons)
				{
					dialog.SetButton(button.Key, button.Value.Key, button.Value.Value);
				}

				return dialog;
			}

		}
	}

	public enum ProgressDialogStyle
	{
		Spinner = 0,
		Horizontal = 1
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context, int theme)
			: base(context, theme)
		{
		}

		internal ProgressDialogStyle Style { get; private set; }

		public virtual void SetProgressStyle(ProgressDialogStyle style)
		{
			Style = style;
		}
	}

	public class DatePickerDialog : AlertDialog
	{
		private readonly EventHandler<DateSetEventArgs> callBack;

		public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
			: base(context)
		{
			this.callBack = callBack;
			DatePicker = new DatePicker(context);
			DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
			SetView(DatePicker);
			SetButton(DialogButtonType.Positive, "OK", (s, e) =>
			{
				if (this.callBack != null)
				{
					this.callBack(this, new DateSetEventArgs(DatePicker.Date));
				}
			});
			SetButton(DialogButtonType.Negative, "Cancel", null);
		}

		public DatePicker DatePicker { get; private set; }

		public class DateSetEventArgs : EventArgs
		{
			public DateSetEventArgs(DateTime date)
			{
				Date = date;
			}

			public DateTime Date { get; private set; }
		}
	}

	/// <summary>The framework fragment (the app's dialog fragments derive from it).</summary>
	public class Fragment : Java.Lang.Object
	{
		private bool called;

		public Fragment()
		{
		}

		public Activity Activity { get; internal set; }

		public bool RetainInstance { get; set; }

		internal string Tag { get; set; }

		internal bool IsAdded
		{
			get { return Activity != null && Added; }
		}

		internal bool Added { get; set; }

		internal bool Removing { get; set; }

		internal int State { get; set; }

		internal View View { get; set; }

		internal FragmentManager FragmentManager { get; set; }

		public virtual void OnAttach(Activity activity)
		{
			called = true;
		}

		public virtual void OnCreate(Bundle savedInstanceState)
		{
			called = true;
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}

		public virtual void OnActivityCreated(Bundle savedInstanceState)
		{
			called = true;
		}

		public virtual void OnStart()
		{
			called = true;
		}

		public virtual void OnResume()
		{
			called = true;
		}

		public virtual void OnPause()
		{
			called = true;
		}

		public virtual void OnStop()
		{
			called = true;
		}

		public virtual void OnDestroyView()
		{
			called = true;
		}

		public virtual void OnDestroy()
		{
			called = true;
		}

		public virtual void OnDetach()
		{
			called = true;
		}

		internal void Call(Action action, string name)
		{
			called = false;
			action();
			if (!called)
			{
				throw new SuperNotCalledException("Fragment " + GetType().FullName + " did not call through to super." + name + "()");
			}
		}

		internal virtual void PerformCreateView()
		{
			View = OnCreateView(Activity.LayoutInflater, null, null);
		}

		public override string ToString()
		{
			return GetType().Name + (Tag != null ? " " + Tag : string.Empty);
		}
	}

	public class DialogFragment : Fragment, IDialogInterface
	{
		private bool dismissed;
		private bool viewDestroyed;

		public DialogFragment()
		{
			ShowsDialog = true;
			Cancelable = true;
		}

		public Dialog Dialog { get; private set; }

		internal bool ShowsDialog { get; set; }

		internal bool Cancelable { get; set; }

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			return new Dialog(Activity);
		}

		public virtual void Show(FragmentManager manager, string tag)
		{
			dismissed = false;
			var transaction = manager.BeginTransaction();
			transaction.Add(this, tag);
			transaction.Commit();
		}

		public virtual void Dismiss()
		{
			DismissInternal();
		}

		void IDialogInterface.Cancel()
		{
			if (Dialog != null)
			{
				Dialog.Cancel();
			}
		}

		void IDialogInterface.Dismiss()
		{
			Dismiss();
		}

		private void DismissInternal()
		{
			if (dismissed)
			{
				return;
			}

			dismissed = true;
			if (Dialog != null)
			{
				Dialog.Dismiss();
			}

			viewDestroyed = true;
			if (FragmentManager != null)
			{
				var transaction = FragmentManager.BeginTransaction();
				transaction.Remove(this);
				transaction.Commit();
			}
		}

		public virtual void OnDismiss(IDialogInterface dialog)
		{
			if (!viewDestroyed)
			{
				DismissInternal();
			}
		}

		internal void OnCancel(IDialogInterface dialog)
		{
		}

		internal override void PerformCreateView()
		{
			if (ShowsDialog)
			{
				Dialog = OnCreateDialog(null);
			}

			View = OnCreateView(Activity.LayoutInflater, null, null);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
			if (Dialog != null)
			{
				if (View != null)
				{
					Dialog.SetContentView(View);
				}

				Dialog.SetCancelable(Cancelable);
				Dialog.DismissMessage = d => OnDismiss(d);
				Dialog.CancelMessage = d => OnCancel(d);
			}
		}

		public override void OnStart()
		{
			base.OnStart();
			if (Dialog != null)
			{
				viewDestroyed = false;
				Dialog.Show();
			}
		}

		public override void OnStop()
		{
			base.OnStop();
			if (Dialog != null)
			{
				Dialog.Hide();
			}
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			if (Dialog != null)
			{
				viewDestroyed = true;
				Dialog.Dismiss();
				Dialog = null;
			}
		}
	}

	/// <summary>The framework fragment manager of an activity (it holds the app's dialog fragments).</summary>
	public class FragmentManager : Java.Lang.Object
	{
		internal const int Initializing = 0;
		internal const int Created = 1;
		internal const int ActivityCreated = 2;
		internal const int Started = 3;
		internal const int Resumed = 4;

		private readonly Activity activity;
		private readonly List<Fragment> added = new List<Fragment>();
		private readonly List<Action> pending = new List<Action>();
		private int state;

		internal FragmentManager(Activity activity)
		{
			this.activity = activity;
			state = StateOf(activity);
		}

		internal IEnumerable<Fragment> Added
		{
			get { return added; }
		}

		private static int StateOf(Activity activity)
		{
			switch (activity.State)
			{
				case ActivityState.Created: return Created;
				case ActivityState.Started: return Started;
				case ActivityState.Resumed: return Resumed;
				case ActivityState.Paused: return Started;
				case ActivityState.Stopped: return ActivityCreated;
				default: return Initializing;
			}
		}

		internal FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}

		internal bool ExecutePendingTransactions()
		{
			List<Action> work;
			lock (pending)
			{
				work = pending.ToList();
				pending.Clear();
			}

			foreach (var action in work)
			{
				action();
			}

			return work.Count > 0;
		}

		internal void Enqueue(Action action)
		{
			lock (pending)
			{
				pending.Add(action);
			}

			Device.Post(() => ExecutePendingTransactions(), 0);
		}

		internal void AddFragment(Fragment fragment, string tag)
		{
			if (added.Contains(fragment))
			{
				throw new InvalidOperationException("Fragment already added: " + fragment);
			}

			fragment.Tag = tag;
			fragment.FragmentManager = this;
			fragment.Added = true;
			fragment.Removing = false;
			added.Add(fragment);
			MoveToState(fragment, state);
		}

		internal void RemoveFragment(Fragment fragment)
		{
			fragment.Removing = true;
			fragment.Added = false;
			added.Remove(fragment);
			MoveToState(fragment, Initializing);
		}

		internal void DispatchState(int newState)
		{
			state = newState;
			foreach (var fragment in added.ToList())
			{
				MoveToState(fragment, newState);
			}
		}

		internal bool DispatchOptionsItemSelected(IMenuItem item)
		{
			// Always false in this stub, so MenuItemSelected never hands an item to a framework
			// fragment. Android instead offers the item to each added fragment that has an options
			// menu and is menu-visible.
			return false;
		}

		private void MoveToState(Fragment f, int target)
		{
			if (f.Removing)
			{
				target = Math.Min(target, Initializing);
			}

			while (f.State < target)
			{
				switch (f.State)
				{
					case Initializing:
						f.Activity = activity;
						f.Call(() => f.OnAttach(activity), "onAttach");
						f.Call(() => f.OnCreate(null), "onCreate");
						f.State = Created;
						break;
					case Created:
						f.PerformCreateView();
						f.Call(() => f.OnActivityCreated(null), "onActivityCreated");
						f.State = ActivityCreated;
						break;
					case ActivityCreated:
						f.Call(f.OnStart, "onStart");
						f.State = Started;
						break;
					case Started:
						f.Call(f.OnResume, "onResume");
						f.State = Resumed;
						break;
				}
			}

			while (f.State > target)
			{
				switch (f.State)
				{
					case Resumed:
						f.Call(f.OnPause, "onPause");
						f.State = Started;
						break;
					case Started:
						f.Call(f.OnStop, "onStop");
						f.State = ActivityCreated;
						break;
					case ActivityCreated:
						f.Call(f.OnDestroyView, "onDestroyView");
						f.View = null;
						f.State = Created;
						break;
					case Created:
						f.Call(f.OnDestroy, "onDestroy");
						f.Call(f.OnDetach, "onDetach");
						f.Activity = null;
						f.State = Initializing;
						break;
				}
			}
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		private readonly FragmentManager manager;
		private readonly List<Action> ops = new List<Action>();
		private bool committed;

		internal FragmentTransaction(FragmentManager manager)
		{
			this.manager = manager;
		}

		internal FragmentTransaction Add(Fragment fragment, string tag)
		{
			ops.Add(() => manager.AddFragment(fragment, tag));
			return this;
		}

		internal FragmentTransaction Remove(Fragment fragment)
		{
			ops.Add(() =>
			{
				if (fragment.Added)
				{
					manager.RemoveFragment(fragment);
				}
			});
			return this;
		}

		internal int Commit()
		{
			if (committed)
			{
				throw new InvalidOperationException("commit already called");
			}

			committed = true;
			var work = ops.ToList();
			manager.Enqueue(() =>
			{
				foreach (var op in work)
				{
					op();
				}
			});
			return -1;
		}
	}
}
