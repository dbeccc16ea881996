using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System;
using System.Linq;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools
{
	/// <summary>
	/// Helpers for views and menu items. Most of them return without effect when given null.
	/// </summary>
	public static class Control
	{
		/// <summary>
		/// Selects the list view item. Provides way to do it from UI thread.
		/// </summary>
		/// <param name="listView">The list view to update.</param>
		/// <param name="position">The position.</param>
		public static void SelectListViewItem(ListView listView, int position)
		{
			// Scroll not implemented yet.
			listView.Post(new Action(() =>
			{
				// Focus is taken so the selection also applies in touch mode, and is cleared again
				// afterwards.
				listView.RequestFocusFromTouch();
				listView.SetSelection(position);
				listView.ClearFocus();
			}));
		}

		public static void ExpandGroup(ExpandableListView listView, int position)
		{
			// Posted, so the group expands after the work already queued for the list.
			listView.Post(new Action(() =>
			{
				listView.ExpandGroup(position);
			}));
		}

		/// <summary>
		/// Sets the control's text value.
		/// </summary>
		/// <param name="textView">The control.</param>
		/// <param name="resId">The resource identifier.</param>
		public static void SetText(TextView textView, int resId)
		{
			if (textView != null)
			{
				textView.Text = textView.Resources.GetString(resId);
			}
		}

		/// <summary>
		/// Sets the control's text value.
		/// </summary>
		/// <param name="textView">The control.</param>
		/// <param name="text">The text.</param>
		public static void SetText(TextView textView, string text)
		{
			if (textView != null)
			{
				textView.Text = text;
			}
		}

		/// <summary>
		/// Sets the control's text value.
		/// </summary>
		/// <param name="textView">The control.</param>
		/// <param name="text">The initial text value.</param>
		/// <param name="highlightText">The text value that should be highlighted.</param>
		/// <param name="highlightColor">The highlight color.</param>
		public static void SetHighlightText(TextView textView, string text, string highlightText, Color highlightColor)
		{
			if (textView != null)
			{
				textView.SetText(Text.CreateHighlightText(text, highlightText, highlightColor), TextView.BufferType.Spannable);
			}
		}

		/// <summary>
		/// Sets the control's text value.
		/// </summary>
		/// <param name="textView">The control.</param>
		/// <param name="format">The format.</param>
		/// <param name="values">The values.</param>
		public static void SetText(TextView textView, string format, params object[] values)
		{
			if (textView != null)
			{
				textView.Text = string.Format(format, values);
			}
		}

		public static void SetDateText(Activity context, TextView view, DateTime from, DateTime? to, string symbol = null)
		{
			if (view == null)
			{
				return;
			}

			var symbolSuffix = string.IsNullOrWhiteSpace(symbol) ? string.Empty : symbol;

			var value = string.Empty;

			// A missing end, or one equal to from, shows the single date in long form ("{0:D}");
			// otherwise a short-form range. The full DateTime is compared, so the same day at
			// different times shows as a range.
			if (!to.HasValue || from == to.Value)
			{
				value = string.Format(format: "{0:D}", arg0: from.Date);
			}
			else
			{
				value = string.Format(format: "{0:d} - {1:d}", arg0: from.Date, arg1: to.Value.Date);
			}

			view.Text = value;
		}

		/// <summary>
		/// Gets the control's text value.
		/// </summary>
		/// <param name="textView">The control.</param>
		/// <returns>The value.</returns>
		public static string GetText(this TextView textView)
		{
			if (textView != null)
			{
				return textView.Text;
			}

			return null;
		}

		/// <summary>
		/// Sets the text color.
		/// </summary>
		/// <param name="textView">The text view.</param>
		/// <param name="color">The color.</param>
		public static void SetTextColor(TextView textView, Color color)
		{
			if (textView != null)
			{
				textView.SetTextColor(color);
			}
		}

		/// <summary>
		/// Sets the view click handler.
		/// </summary>
		/// <param name="view">The view.</param>
		/// <param name="handler">The handler.</param>
		public static void SetClickHandler(this View view, EventHandler handler)
		{
			if (view != null)
			{
				// Removing first means calling this twice with the same handler still attaches it
				// only once.
				view.Click -= handler;
				view.Click += handler;
			}
		}

		/// <summary>
		/// Displays a message dialog.
		/// </summary>
		/// <param name="fragmentManager">The fragment manager.</param>
		/// <param name="themeResource">The theme resource.</param>
		/// <param name="title">The title.</param>
		/// <param name="message">The message.</param>
		/// <param name="buttons">The buttons.</param>
		/// <returns>The message dialog fragment.</returns>
		public static MessageDialog ShowMessage(FragmentManager fragmentManager, int themeResource, string title, string message, MessageDialog.Buttons buttons = MessageDialog.Buttons.OK)
		{
			return ShowMessage(fragmentManager, themeResource, title, message, buttons, false);
		}

		/// <summary>
		/// Displays a message dialog.
		/// </summary>
		/// <param name="fragmentManager">The fragment manager.</param>
		/// <param name="themeResource">The theme resource.</param>
		/// <param name="title">The title.</param>
		/// <param name="message">The message.</param>
		/// <param name="buttons">The buttons.</param>
		/// <returns>The message dialog fragment.</returns>
		public static MessageDialog ShowMessage(FragmentManager fragmentManager, int themeResource, string title, string message, MessageDialog.Buttons buttons, bool singleInstance)
		{
			// The message always gets a trailing newline.
			var dialog = new MessageDialog(themeResource)
			{
				SingleInstance = singleInstance,
				MessageButtons = buttons,
				Title = title,
				Message = message + System.Environment.NewLine
			};

			dialog.Show(fragmentManager, null);

			return dialog;
		}

		/// <summary>
		/// Displays a progress dialog.
		/// </summary>
		/// <param name="fragmentManager">The fragment manager.</param>
		/// <param name="title">The title.</param>
		/// <param name="message">The message.</param>
		/// <returns>The progress dialog fragment.</returns>
		public static ProgressDialog ShowProgress(FragmentManager fragmentManager, int themeResource, string title, string message)
		{
			var dialog = new ProgressDialog(themeResource) {
				SingleInstance = false,
				Title = title,
				Message = message + System.Environment.NewLine
			};

			dialog.Show(fragmentManager, null);

			return dialog;
		}

		/// <summary>
		/// Only adds. Unlike SetClickHandler, calling it twice attaches the handler twice.
		/// </summary>
		public static void SetItemSelectedHandler(this AdapterView view, EventHandler<AdapterView.ItemSelectedEventArgs> handler)
		{
			if (view != null)
			{
				view.ItemSelected += handler;
			}
		}

		public static void RemoveItemSelectedHandler(AdapterView view, EventHandler<AdapterView.ItemSelectedEventArgs> handler)
		{
			if (view != null)
			{
				view.ItemSelected -= handler;
			}
		}

		public static void RotateView(View view, float value)
		{
			if (view == null)
			{
				return;
			}

			var interpolator = new OvershootInterpolator();

			// Rotates relative to the current rotation over 300 ms with an overshoot, on a
			// hardware layer while it runs.
			ViewCompat.Animate(view).RotationBy(value).WithLayer().SetDuration(300).SetInterpolator(interpolator).Start();
		}

		public static void OpenViewAnimated(View view, EventHandler callback = null)
		{
			if (view == null)
			{
				return;
			}

			// The circular reveal needs Lollipop and an attached view. Otherwise the view is shown
			// at once and the callback runs right away with a null sender.
			if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop || !view.IsAttachedToWindow)
			{
				view.Visibility = ViewStates.Visible;

				if (callback != null)
				{
					callback(null, new EventArgs());
				}

				return;
			}

			int cx = view.Width / 2;
			int cy = view.Height / 2;
			// The larger side covers the corners from the center. E.g. a 200x100 view gives radius
			// 200, while the corner is about 112 from (100,50).
			int finalRadius = Math.Max(view.Width, view.Height);

			global::Android.Animation.Animator animator = ViewAnimationUtils.CreateCircularReveal(view, cx, cy, 0, finalRadius);

			view.Visibility = ViewStates.Visible;
			animator.Start();

			if (callback != null)
			{
				animator.AnimationEnd += callback;
			}
		}

		public static void CloseViewAnimated(View view, EventHandler callback = null)
		{
			if (view == null)
			{
				return;
			}

			// Same fallback as OpenViewAnimated: the view is hidden at once and the callback runs
			// right away with a null sender.
			if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop || !view.IsAttachedToWindow)
			{
				view.Visibility = ViewStates.Invisible;

				if (callback != null)
				{
					callback(null, new EventArgs());
				}

				return;
			}

			// get the center for the clipping circle
			int cx = view.Width / 2;
			int cy = view.Height / 2;

			// get the initial radius for the clipping circle
			int initialRadius = Math.Max(view.Width, view.Height);

			// create the animation (the final radius is zero)
			global::Android.Animation.Animator anim = ViewAnimationUtils.CreateCircularReveal(view, cx, cy, initialRadius, 0);

			// make the view invisible when the animation is done
			anim.Start();
			anim.AnimationEnd += delegate (object sender, EventArgs e)
			{
				view.Visibility = ViewStates.Invisible;
			};

			if (callback != null)
			{
				anim.AnimationEnd += callback;
			}
		}

		public static void SetDrawableColor(ImageView view, Color color)
		{
			if (view == null)
			{
				return;
			}

			SetDrawableColor(view.Drawable, color);
		}

		/// <summary>
		/// Sets the drawable color.
		/// </summary>
		/// <param name="drawable">The drawable.</param>
		/// <param name="color">The color.</param>
		public static void SetDrawableColor(Drawable drawable, Color color)
		{
			if (drawable == null)
			{
				return;
			}

			// Mutate keeps the filter from changing other drawables that share the same state.
			drawable.Mutate().SetColorFilter(color, PorterDuff.Mode.Multiply);
		}

		public static void SetDrawableColor(Drawable drawable, Color color, PorterDuff.Mode mode)
		{
			if (drawable == null)
			{
				return;
			}

			drawable.Mutate().SetColorFilter(color, mode);
		}

		public static void SetImageDrawable(ImageView view, Drawable drawable)
		{
			if (view == null)
			{
				return;
			}

			view.SetImageDrawable(drawable);
		}

		public static void SetVisibility(View view, ViewStates state)
		{
			if (view == null)
			{
				return;
			}

			view.Visibility = state;
		}

		public static void SetIcon(IMenuItem item, Drawable icon)
		{
			if (item != null)
			{
				item.SetIcon(icon);
			}
		}

		public static void SetIcon(IMenuItem item, int iconResource)
		{
			if (item != null)
			{
				item.SetIcon(iconResource);
			}
		}

		public static void ClearAnimation(View view)
		{
			if (view == null)
			{
				return;
			}

			view.ClearAnimation();
		}

		public static void StartAnimation(View view, Animation animation)
		{
			if (view == null ||
				animation == null)
			{
				return;
			}

			view.StartAnimation(animation);
		}

		public static void SetMenuItemState(this IMenuItem item, bool enabled)
		{
			if (item == null)
			{
				return;
			}

			item.SetEnabled(enabled);

			// Disabled icons get alpha 130 of 255, about half opacity; enabled ones are fully
			// opaque.
			if (item.Icon != null)
			{
				item.Icon.Alpha = enabled ? 255 : 130;
			}
		}
	}
}
