using System;

using Android.App;
using Android.Text;
using Android.Text.Style;
using Android.Views;

using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Widgets
{
	/// <summary>
	/// A clickable text module inside a TextModuleView. A click on a selection module presents its options
	/// (the comma separated replacement strings), a click on an edit module an input field;
	/// the chosen or entered text then replaces the text module.
	/// </summary>
	public class MyClickableSpan : ClickableSpan
	{
		private readonly TextModuleView view;

		private readonly string caption;

		private readonly string[] modules;

		/// <summary>
		/// A null modules array makes this an edit module that opens a text input; otherwise it
		/// opens a choice list.
		/// </summary>
		public MyClickableSpan(TextModuleView view, string caption, string[] modules = null)
		{
			this.view = view;
			this.caption = caption;
			this.modules = modules;
		}

		public override void OnClick(View widget)
		{
			var activity = this.view.Context as Activity;

			// Both dialogs need an Activity's FragmentManager, so a click in any other context is
			// ignored.
			if (activity == null)
			{
				return;
			}

			if (this.modules != null)
			{
				var dialog = new SingleChoiceDialog(Resource.Style.DialogTheme)
				{
					Title = this.caption,
					Items = this.modules,
					ItemChoosen = (sender, args) =>
					{
						if (args.Which >= 0 && args.Which < this.modules.Length)
						{
							this.ReplaceModule(this.modules[args.Which]);
						}
					}
				};

				dialog.Show(activity.FragmentManager, null);
			}
			else
			{
				// The variable is declared first so the lambda can read Text from this same dialog
				// instance.
				TextInputDialog dialog = null;
				dialog = new TextInputDialog(activity, Resource.Style.DialogTheme, this.caption, (sender, args) =>
				{
					this.ReplaceModule(dialog.Text);
				});

				dialog.Show();
			}
		}

		/// <summary>
		/// Replaces the text of this module in the view with the given text.
		/// </summary>
		private void ReplaceModule(string text)
		{
			var current = this.view.TextFormatted as ISpanned;

			if (current == null)
			{
				return;
			}

			// The span is looked up by identity; -1 means it is no longer in the text.
			var start = current.GetSpanStart(this);
			var end = current.GetSpanEnd(this);

			// the module is no longer part of the text
			if (start < 0 || end < start)
			{
				return;
			}

			var replacement = text ?? string.Empty;
			var spannable = new SpannableStringBuilder(current);
			// The span is removed first, so the inserted text is plain and cannot be clicked
			// again.
			spannable.RemoveSpan(this);
			spannable.Replace(start, end, replacement);

			this.view.SetSpannableString(new SpannableString(spannable));
			// The cursor goes right after the inserted text.
			this.view.SetSelection(start + replacement.Length);
		}
	}
}
