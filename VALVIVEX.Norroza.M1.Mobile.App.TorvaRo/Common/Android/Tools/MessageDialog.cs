/*
 * Builds themed Android alert dialogs that have a title, an optional message or inflated layout,
 * and OK and/or Cancel buttons chosen by flags. The public static overloads funnel into two
 * private builders, one for plain-string messages and one for spanned messages. Both builders hand
 * off to a final step that adds the buttons and creates the dialog. As a fragment, it either shows
 * a dialog passed in at construction or builds one from its Title, Message and MessageButtons
 * properties when Android asks for it. It also keeps itself retained across configuration changes.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Java.Lang;
using Java.Util;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools
{
	public class MessageDialog : DialogFragment
	{
		private string _title;
		private string _message;
		private bool _singleInstance;
		private Buttons _messageButtons = Buttons.OK;
		private int themeResource;
		private AlertDialog dialog;

		public bool SingleInstance
		{
			get { return _singleInstance; }
			set { _singleInstance = value; }
		}

		public Buttons MessageButtons
		{
			get { return _messageButtons; }
			set { _messageButtons = value; }
		}

		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}
		/// <summary>
		/// The theme resource wraps the activity context, so every dialog this fragment builds
		/// takes its styling from it.
		/// </summary>
		public MessageDialog(int themeResource)
		{
			this.themeResource = themeResource;
		}

		/// <summary>
		/// A dialog given here is returned unchanged by OnCreateDialog, and the Title, Message and
		/// MessageButtons properties are then not used for building.
		/// </summary>
		public MessageDialog(AlertDialog dialog, int themeResource)
			: this(themeResource)
		{
			this.dialog = dialog;
		}

		/// <summary>
		/// Properties must be set before the fragment is shown, because they are read here, and
		/// only when no prebuilt dialog was supplied.
		/// </summary>
		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			RetainInstance = true;

			if (dialog == null)
			{
				return CreateAlertDialog(this.Activity, themeResource, Title, Message, MessageButtons, SingleInstance);
			}
			else
			{
				return dialog;
			}
		}



		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return base.OnCreateView(inflater, container, savedInstanceState);
		}

		public override void OnDestroyView()
		{
			// For a retained fragment, the dialog's dismiss message is cleared before the base
			// teardown, so destroying the view does not deliver a dismiss notification through it.
			if (Dialog != null && RetainInstance)
			{
				Dialog.SetDismissMessage(null);
			}
			base.OnDestroyView();
		}

		public static AlertDialog CreateAlertDialog(Activity context, int themeResource, string title, string message, Buttons buttons)
		{
			return CreateAlertDialog(context, themeResource, title, message, buttons, false);
		}

		public static AlertDialog CreateAlertDialog(Activity context, int themeResource, string title, ISpanned message, Buttons buttons)
		{
			return CreateAlertDialog(context, themeResource, title, message, buttons, false);
		}

		public static AlertDialog CreateAlertDialog(Activity context, int themeResource, string title, int layoutResId, Buttons buttons)
		{
			return CreateAlertDialog(context, themeResource, title, layoutResId, buttons, false);
		}

		public static AlertDialog CreateAlertDialog(Activity context, int themeResource, string title, string message, Buttons buttons, bool singleInstance)
		{
			return CreateAlertDialog(context, themeResource, null, title, message, buttons, singleInstance);
		}

		public static AlertDialog CreateAlertDialog(Activity context, int themeResource, string title, ISpanned message, Buttons buttons, bool singleInstance)
		{
			return CreateAlertDialog(context, themeResource, null, title, message, buttons, singleInstance);
		}

		public static AlertDialog CreateAlertDialog(Activity context, int themeResource, string title, int? layoutResId, Buttons buttons, bool singleInstance)
		{
			// The string cast selects the plain-string private builder; a bare null would match
			// both the string and the spanned overloads.
			return CreateAlertDialog(context, themeResource, layoutResId, title, (string)null, buttons, singleInstance);
		}

		private static AlertDialog CreateAlertDialog(Activity context, int themeResource, int? layoutResId, string title, ISpanned message, Buttons buttons, bool singleInstance)
		{
			var builder = new AlertDialog.Builder(new ContextThemeWrapper(context, themeResource));

			if (layoutResId.HasValue)
			{
				builder.SetView(context.LayoutInflater.Inflate(layoutResId.Value, null));
			}

			// A null title becomes the literal "Message"; an empty title is kept as it is.
			builder.SetTitle(title == null ? "Message" : title);

			// A null spanned message adds no text, so only the title, any layout and the buttons
			// are shown.
			if (message != null)
			{
				builder.SetMessage(message);
			}

			return CreateAlertDialog(context, builder, buttons);
		}

		private static AlertDialog CreateAlertDialog(Activity context, int themeResource, int? layoutResId, string title, string message, Buttons buttons, bool singleInstance)
		{
			var builder = new AlertDialog.Builder(new ContextThemeWrapper(context, themeResource));

			if (layoutResId.HasValue)
			{
				builder.SetView(context.LayoutInflater.Inflate(layoutResId.Value, null));
			}

			builder.SetTitle(title == null ? "Message" : title);

			// Null or empty messages add no message text, which leaves the dialog body to any
			// layout set above.
			if (!string.IsNullOrEmpty(message))
			{
				builder.SetMessage(message);
			}

			return CreateAlertDialog(context, builder, buttons);
		}

		private static AlertDialog CreateAlertDialog(Activity context, AlertDialog.Builder builder, Buttons buttons)
		{
			// With no buttons, the dialog is made non-cancelable, so the user cannot close it and
			// the caller must dismiss it.
			if (buttons == Buttons.None)
			{
				builder.SetCancelable(false);
			}
			else
			{
				// The flags combine: OK | Cancel (value 3) passes both tests and gets both
				// buttons. The empty handlers add no action beyond the dialog closing itself when
				// a button is clicked.
				if ((buttons & Buttons.OK) == Buttons.OK)
				{
					builder.SetPositiveButton("OK", (sender, args) =>
												{
												});
				}

				if ((buttons & Buttons.Cancel) == Buttons.Cancel)
				{
					// The Cancel label comes from the app's string resources and is upper-cased to
					// match the all-caps OK label.
					string cancelText = context.GetString(Resource.String.cancel);
					builder.SetNegativeButton(cancelText.ToUpper(), (sender, args) =>
													{
													});
				}
			}

			return builder.Create();
		}

		public override void OnDismiss(IDialogInterface dialog)
		{
			base.OnDismiss(dialog);
			singleInstance = false;
		}

		private static readonly object padlock = new object();

		private static bool singleInstance = false;

		/// <summary>
		/// The values are powers of two so they can be OR-ed together; None (0) means the dialog
		/// gets no buttons.
		/// </summary>
		[Flags]
		public enum Buttons
		{
			None = 0,
			OK = 1,
			Cancel = 2
		}
	}
}
