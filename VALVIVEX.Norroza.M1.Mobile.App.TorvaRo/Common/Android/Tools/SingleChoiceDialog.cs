/*
 * Builds Android alert dialogs that list string items for the user to pick one, and gives each
 * dialog a Cancel button. The static overloads normalize their arguments, turning plain-string
 * messages into spanned text, and converge on one private builder. That builder applies the theme,
 * optional layout, title and items, then a final step adds the Cancel button and creates the
 * dialog. As a fragment, it returns a dialog supplied at construction or builds one from its
 * Title, Message, Items and ItemChoosen properties, and it keeps itself retained across
 * configuration changes.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Text;
using Java.Lang;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools
{
	public class SingleChoiceDialog : DialogFragment
	{
		private string _title;
		private string _message;
		private string[] _items;
		private EventHandler<DialogClickEventArgs> _itemChoosen;
		private List<ISpanned> itemList = new List<ISpanned>();
		private int themeResource;
		private AlertDialog dialog;

		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}

		public string Title
		{
			get{ return _title; }
			set{ _title = value; }
		}

		public string[] Items
		{
			get { return _items; }
			set { _items = value; }
		}

		public EventHandler<DialogClickEventArgs> ItemChoosen
		{
			get { return _itemChoosen; }
			set { _itemChoosen = value; }
		}
		public SingleChoiceDialog(int themeResource)
		{
			this.themeResource = themeResource;
		}

		/// <summary>
		/// A dialog given here is returned unchanged by OnCreateDialog, and the properties are then
		/// not used for building.
		/// </summary>
		public SingleChoiceDialog(AlertDialog dialog, int themeResource)
			: this(themeResource)
		{
			this.dialog = dialog;
		}

		/// <summary>
		/// ItemChoosen becomes the list's click handler; its event args carry the index of the
		/// tapped entry within Items.
		/// </summary>
		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			RetainInstance = true;

			if (dialog == null)
			{
				return CreateAlertDialog(this.Activity, themeResource, Title, Message, Items, ItemChoosen);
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
			// For a retained fragment, the dismiss message is cleared before the base teardown, so
			// destroying the view does not deliver a dismiss notification through it.
			if (Dialog != null && RetainInstance)
			{
				Dialog.SetDismissMessage(null);
			}
			base.OnDestroyView();
		}

		public static AlertDialog CreateAlertDialog(Activity context, int? themeResource, string title, int layoutResId, string[] items, EventHandler<DialogClickEventArgs> handler)
		{
			// The cast to int? selects the nullable-layout overload; without it, the call would
			// resolve back to this same method and recurse.
			return CreateAlertDialog(context, themeResource, title, (int?)layoutResId, items, handler);
		}

		public static AlertDialog CreateAlertDialog(Activity context, int? themeResource, string title, string message, string[] items, EventHandler<DialogClickEventArgs> handler)
		{
			return CreateAlertDialog(context, themeResource, null, title, message, items, handler);
		}

		public static AlertDialog CreateAlertDialog(Activity context, int? themeResource, string title, ISpanned message, string[] items, EventHandler<DialogClickEventArgs> handler)
		{
			return CreateAlertDialog(context, themeResource, null, title, message, items, handler);
		}

		public static AlertDialog CreateAlertDialog(Activity context, int? themeResource, string title, int? layoutResId, string[] items, EventHandler<DialogClickEventArgs> handler)
		{
			// The string cast picks the string-message overload, which wraps the message as
			// spanned text; a bare null would match both candidates.
			return CreateAlertDialog(context, themeResource, layoutResId, title, (string)null, items, handler);
		}

		private static AlertDialog CreateAlertDialog(Activity context, int? themeResource, int? layoutResId, string title, ISpanned message, string[] items, EventHandler<DialogClickEventArgs> handler)
		{
			AlertDialog.Builder builder = null;
			// A null theme uses the activity's own context directly instead of a themed wrapper.
			if (themeResource.HasValue)
			{
				builder = new AlertDialog.Builder(new ContextThemeWrapper(context, themeResource.Value));
			}
			else
			{
				builder = new AlertDialog.Builder(context);
			}

			if (layoutResId.HasValue)
			{
				builder.SetView(context.LayoutInflater.Inflate(layoutResId.Value, null));
			}

			// A null title becomes the literal "Message"; an empty title is kept as it is.
			builder.SetTitle(title == null ? "Message" : title);

			// With null items, no list is added, so the dialog shows only the title, any layout
			// and Cancel.
			if (items != null)
			{
				builder.SetItems(items, handler);
			}

			return CreateAlertDialog(context, builder);
		}

		private static AlertDialog CreateAlertDialog(Activity context, int? themeResource, int? layoutResId, string title, string message, string[] items, EventHandler<DialogClickEventArgs> handler)
		{
			// A null message stays null; any other message is wrapped as unstyled spanned text.
			return CreateAlertDialog(context, themeResource, layoutResId, title, message == null ? null : new SpannableString(message), items, handler);
		}

		private static AlertDialog CreateAlertDialog(Activity context, AlertDialog.Builder builder)
		{
			// Every dialog gets this button, and its empty handler leaves closing to the dialog's
			// own dismissal when a button is clicked.
			string cancelText = context.GetString(Resource.String.cancel);
			builder.SetNegativeButton(cancelText.ToUpper(), (sender, args) =>
			{
			});
			return builder.Create();
		}

		public override void OnDismiss(IDialogInterface dialog)
		{
			base.OnDismiss(dialog);
			
		}
	}
}
