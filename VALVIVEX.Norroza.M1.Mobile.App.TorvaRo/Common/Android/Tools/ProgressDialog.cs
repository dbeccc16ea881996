using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Android.Content.Res;
using Android.Support.V4.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools
{
	/// <summary>
	/// A simple progress dialog.
	/// </summary>
	public class ProgressDialog : DialogFragment
	{
		private static object padlock = new object();

		private string _title;

		private string _message;

		private bool _singleInstance;

		private static bool singleInstance = false;



		private int themeResource;

		/// <summary>
		/// Gets or sets a value indicating whether only instance of this dialog should exist.
		/// </summary>
		/// <value>The single instance.</value>
		public bool SingleInstance
		{
			get
			{
				return this._singleInstance;
			}
			set
			{
				this._singleInstance = value;
			}
		}

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message
		{
			get
			{
				return this._message;
			}
			set
			{
				this._message = value;
			}
		}


		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
			get
			{
				return this._title;
			}
			set
			{
				this._title = value;
			}
		}

		public ProgressDialog(int themeResource)
		{
			this.themeResource = themeResource;
		}



		/// <summary>
		/// Called when [create dialog].
		/// </summary>
		/// <param name="savedInstanceState">State of the saved instance.</param>
		/// <returns>The dialog.</returns>
		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			// Retaining the fragment keeps Title and Message across a configuration change, since
			// they are plain fields and are never written to the saved-instance bundle.
			RetainInstance = true;

			// Message is a string, so this resolves to the string overload below.
			return CreateProgressDialog(Activity, this.themeResource, this.Title, this.Message, MessageDialog.Buttons.None, this.SingleInstance);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return base.OnCreateView(inflater, container, savedInstanceState);
		}

		/// <summary>
		/// With RetainInstance set, the retained dialog would be dismissed while its view is torn
		/// down. Clearing the dismiss message keeps it open.
		/// </summary>
		public override void OnDestroyView()
		{
			// Work around bug: http://code.google.com/p/android/issues/detail?id=17423
			if (Dialog != null && RetainInstance)
				Dialog.SetDismissMessage(null);
			base.OnDestroyView();
		}

		/// <summary>
		/// Creates the progress dialog.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="title">The title.</param>
		/// <param name="buttons">The buttons.</param>
		/// <param name="singleInstance">if set to <c>true</c> allows single instance only.</param>
		/// <returns>The alert dialog.</returns>
		private static AlertDialog CreateProgressDialog(Activity context, int themeResource, string title, MessageDialog.Buttons buttons, bool singleInstance)
		{
			// The full name is needed because this class's own name hides the platform
			// ProgressDialog.
			var dialog = new global::Android.App.ProgressDialog(context, themeResource);

			dialog.SetTitle(title);
			// The spinner style shows indefinite progress with no percentage or bar.
			dialog.SetProgressStyle(global::Android.App.ProgressDialogStyle.Spinner);

			return dialog;
		}

		/// <summary>
		/// Creates the progress dialog.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="message">The message.</param>
		/// <param name="title">The title.</param>
		/// <param name="buttons">The buttons.</param>
		/// <param name="singleInstance">if set to <c>true</c> allows single instance only.</param>
		/// <returns>The alert dialog.</returns>
		private static AlertDialog CreateProgressDialog(Activity context, int themeResource, string title, global::Android.Text.ISpanned message, MessageDialog.Buttons buttons, bool singleInstance)
		{
			// The shared overload sets the theme, title and spinner. This one only adds the
			// message, and any spans in it are kept.
			var dialog = CreateProgressDialog(context, themeResource, title, buttons, singleInstance);

			dialog.SetMessage(message);

			return dialog;
		}

		/// <summary>
		/// Creates the progress dialog.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="message">The message.</param>
		/// <param name="title">The title.</param>
		/// <param name="buttons">The buttons.</param>
		/// <param name="singleInstance">if set to <c>true</c> allows single instance only.</param>
		/// <returns>The alert dialog.</returns>
		private static AlertDialog CreateProgressDialog(Activity context, int themeResource, string title, string message, MessageDialog.Buttons buttons, bool singleInstance)
		{
			var dialog = CreateProgressDialog(context, themeResource, title, buttons, singleInstance);

			dialog.SetMessage(message);

			return dialog;
		}

		public override void OnDismiss(IDialogInterface dialog)
		{
			base.OnDismiss(dialog);
		}
	}
}
