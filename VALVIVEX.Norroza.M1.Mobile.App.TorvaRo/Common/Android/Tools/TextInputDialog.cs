/*
 * Shows a dialog that asks for one line of text. The fragment builds an AlertDialog holding an
 * EditText, copies the entered text into Text when OK is pressed and then calls the handler given
 * to the constructor, while Cancel only closes the dialog. Show uses the FragmentManager of the
 * activity passed to the constructor.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Debug = System.Diagnostics.Debug;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools
{
	/// <summary>
	/// A simple text input dialog.
	/// </summary>
	public class TextInputDialog : DialogFragment
	{
		private Activity context;

		private EditText editText;

		private string _title;

		private EventHandler<DialogClickEventArgs> _okHandler;

		public string Title
		{
			get
			{
				return this._title;
			}
			private set
			{
				this._title = value;
			}
		}

		private string _text;

		public string Text
		{
			get
			{
				return this._text;
			}
			private set
			{
				this._text = value;
			}
		}

		/// <summary>
		/// A null theme makes OnCreateDialog build with the plain activity context; the initial 0
		/// is always replaced by the constructor.
		/// </summary>
		private int? themeResource = 0;

		private AlertDialog dialog;

		public TextInputDialog(Activity context, int? themeResource, string title, EventHandler<DialogClickEventArgs> okHandler)
		{
			this.context = context;
			this.themeResource = themeResource;
			this.Title = title;
			this._okHandler = okHandler;
		}

		/// <summary>
		/// Shows this instance.
		/// </summary>
		public void Show()
		{
			this.Show(this.context.FragmentManager, string.Empty);
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			// A retained instance keeps title, theme and handler across configuration changes, so
			// the context is refreshed from Activity, which may be a newly created activity.
			RetainInstance = true;
			this.context = this.Activity;

			AlertDialog.Builder builder = null;

			if (this.themeResource.HasValue)
			{
				builder = new AlertDialog.Builder(new ContextThemeWrapper(this.context, this.themeResource.Value));
			}
			else
			{
				builder = new AlertDialog.Builder(this.context);
			}

			builder.SetTitle(this.Title == null ? "Edit" : this.Title);

			builder.SetPositiveButton("OK", (object sender, DialogClickEventArgs args) =>
			{
				// Text stays null until OK is pressed and is filled before the handler runs, so
				// the handler can already read it.
				this.Text = this.editText.Text;

				if (this._okHandler != null)
				{
					this._okHandler(sender, args);
				}
			});

			this.editText = new EditText(this.context);
			this.editText.SetRawInputType(global::Android.Text.InputTypes.ClassText);
			this.editText.LayoutParameters = new global::Android.Views.ViewGroup.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.MatchParent, global::Android.Views.ViewGroup.LayoutParams.WrapContent);

			var layout = new LinearLayout(this.context);

			layout.LayoutParameters = new global::Android.Views.ViewGroup.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.MatchParent, global::Android.Views.ViewGroup.LayoutParams.WrapContent);
			// SetPadding takes pixels, so this inset is 20 physical pixels on any screen density.
			var leftAndRightPadding = 20;
			layout.SetPadding(leftAndRightPadding, 0, leftAndRightPadding, 0);

			layout.AddView(this.editText);

			builder.SetView(layout);

			this.dialog = TextInputDialog.CreateAlertDialog(this.context, builder);

			return this.dialog;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return base.OnCreateView(inflater, container, savedInstanceState);
		}

		/// <summary>
		/// Clearing the dismiss message of a retained dialog keeps the fragment from being treated
		/// as dismissed when only its view is destroyed, as on rotation.
		/// </summary>
		public override void OnDestroyView()
		{
			// Work around bug: http://code.google.com/p/android/issues/detail?id=17423
			if (Dialog != null && RetainInstance)
				Dialog.SetDismissMessage(null);
			base.OnDestroyView();
		}

		/// <summary>
		/// Creates the alert dialog.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="builder">The builder.</param>
		/// <returns>The alert dialog.</returns>
		private static AlertDialog CreateAlertDialog(Activity context, AlertDialog.Builder builder)
		{
			var abortLabel = context.GetString(Resource.String.cancel);

			// The Cancel label is the cancel string resource in upper case; its empty handler
			// means the button only closes the dialog.
			builder.SetNegativeButton(abortLabel.ToUpper(), (object sender, DialogClickEventArgs args) =>
			{
				// do nothing
			});

			return builder.Create();
		}

		public override void OnDismiss(IDialogInterface dialog)
		{
			base.OnDismiss(dialog);
		}
	}
}
