// Stand-in for the Android device's screen and touch input: what the device shows, as text (each shown view with its
// id name and text, check state, selection or list rows; the open dialogs and menus, toasts, intents handed to other
// apps), and the user's acts (tap, type, pick a list item, long press, menu, back, up, pick a date) as Android delivers them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Support.V7.Preferences;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
	internal static class ScreenMarks
	{
		internal static int Toasts;
		internal static int Intents;
		internal static int Crashes;

		internal static void Reset()
		{
			Toasts = Intents = Crashes = 0;
		}
	}

	public static partial class Device
	{
		// ---- Reading the screen ----

		/// <summary>The screen as text: the current activity, its dialogs and menus, and the toasts, intents and crashes since the last command.</summary>
		public static string Screen()
		{
			var text = new StringBuilder();
			Execute(() => RenderScreen(text));
			return text.ToString();
		}

		/// <summary>Marks the toasts, intents and crashes so far as seen (the next screen shows only newer ones).</summary>
		public static void MarkSeen()
		{
			ScreenMarks.Toasts = Toasts.Count;
			ScreenMarks.Intents = Intents.Count;
			ScreenMarks.Crashes = Crashes.Count;
		}

		private static void RenderScreen(StringBuilder text)
		{
			var activity = CurrentActivity;
			if (activity == null)
			{
				text.AppendLine(AppClosed ? "(the app is closed)" : "(no activity)");
			}
			else
			{
				var title = activity.ActionBarTitle;
				text.Append("== ").Append(activity.GetType().Name);
				if (!string.IsNullOrEmpty(title))
				{
					text.Append(" \"").Append(title).Append('"');
				}

				if (activity.HomeAsUpEnabled)
				{
					text.Append(" [up]");
				}

				text.AppendLine(" ==");

				var compat = activity as Android.Support.V7.App.AppCompatActivity;
				var bar = compat == null ? null : compat.DeviceActionBar;
				if (bar != null && bar.Tabs.Count > 0)
				{
					text.Append("tabs:");
					for (var i = 0; i < bar.Tabs.Count; i++)
					{
						text.Append(i == 0 ? " " : " | ").Append(i).Append(bar.Tabs[i] == bar.SelectedTab ? " [*] \"" : " \"").Append(bar.Tabs[i].Text).Append('"');
					}

					text.AppendLine();
				}

				if (activity.OptionsMenuShown && activity.OptionsMenu != null)
				{
					var items = MenuText(activity.OptionsMenu);
					if (items.Length > 0)
					{
						text.Append("menu: ").AppendLine(items);
					}

					foreach (var item in activity.OptionsMenu.Items.Where(i => i.Expanded && i.ActionView != null))
					{
						RenderView(item.ActionView, text, "  ", IdName(item.ItemId));
					}
				}

				if (activity.Decor != null)
				{
					RenderView(activity.Decor, text, "  ", null);
				}

				foreach (var dialog in dialogs.Where(d => d.OwnerActivity == activity || d.OwnerActivity == null).ToList())
				{
					RenderDialog(dialog, text);
				}

				if (OpenContextMenu != null)
				{
					text.AppendLine("-- context menu --");
					foreach (var item in OpenContextMenu.Items.Where(i => i.Visible))
					{
						text.Append("  ").Append(IdName(item.ItemId)).Append(" \"").Append(item.Title).Append('"').AppendLine(item.Enabled ? string.Empty : " (disabled)");
					}
				}
			}

			var newToasts = Toasts.Skip(ScreenMarks.Toasts).ToList();
			foreach (var toast in newToasts)
			{
				text.Append("toast: ").AppendLine(toast);
			}

			foreach (var intent in Intents.Skip(ScreenMarks.Intents))
			{
				text.Append("intent: ").AppendLine(DescribeIntent(intent));
			}

			foreach (var crash in Crashes.Skip(ScreenMarks.Crashes))
			{
				text.Append("crash: ").Append(crash.GetType().FullName).Append(": ").AppendLine(crash.Message);
			}
		}

		internal static string DescribeIntent(Intent intent)
		{
			var text = new StringBuilder(intent.Action ?? "(no action)");
			if (intent.Data != null)
			{
				text.Append(' ').Append(intent.Data);
			}

			if (intent.Type != null)
			{
				text.Append(" type=").Append(intent.Type);
			}

			foreach (var extra in intent.ExtraEntries)
			{
				var value = extra.Value is string[] ? string.Join(",", (string[])extra.Value) : extra.Value is byte[] ? ((byte[])extra.Value).Length + " bytes" : Convert.ToString(extra.Value, CultureInfo.InvariantCulture);
				text.Append(' ').Append(extra.Key).Append('=').Append(value);
			}

			return text.ToString();
		}

		private static string MenuText(Menu menu)
		{
			return string.Join(" | ", menu.Items.Where(i => i.Visible).Select(i => IdName(i.ItemId) + " \"" + i.Title + "\"" + (i.Enabled ? string.Empty : " (disabled)")));
		}

		private static void RenderDialog(Dialog dialog, StringBuilder text)
		{
			var alert = dialog as AlertDialog;
			var kind = dialog is DatePickerDialog ? "date picker" : dialog is ProgressDialog ? "progress" : "dialog";
			text.Append("-- ").Append(kind);
			if (!string.IsNullOrEmpty(dialog.Title))
			{
				text.Append(" \"").Append(dialog.Title).Append('"');
			}

			text.AppendLine(" --");
			if (alert != null)
			{
				if (!string.IsNullOrEmpty(alert.Message))
				{
					text.Append("  message: ").AppendLine(Flat(alert.Message));
				}

				if (alert.Items != null)
				{
					for (var i = 0; i < alert.Items.Length; i++)
					{
						text.Append("  [").Append(i).Append("] ").AppendLine(alert.Items[i]);
					}
				}
			}

			var picker = dialog is DatePickerDialog ? ((DatePickerDialog)dialog).DatePicker : null;
			if (picker != null)
			{
				text.Append("  date: ").AppendLine(picker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			}
			else
			{
				RenderView(dialog.Decor, text, "  ", null);
			}

			if (alert != null)
			{
				var buttons = alert.ButtonTexts.ToList();
				if (buttons.Count > 0)
				{
					text.Append("  buttons: ").AppendLine(string.Join(" | ", buttons.Select(b => b.Key.ToString().ToLowerInvariant() + " \"" + b.Value + "\"")));
				}
			}
		}

		/// <summary>The name of a resource id (as in the layouts), or its number.</summary>
		public static string IdName(int id)
		{
			if (id == 0)
			{
				return null;
			}

			var name = ResourceTable.GetName(id);
			return name ?? "0x" + id.ToString("x8", CultureInfo.InvariantCulture);
		}

		private static string Flat(string value)
		{
			return value == null ? string.Empty : value.Replace("\r", string.Empty).Replace("\n", "\\n").TrimEnd('\\', 'n');
		}

		private static string Quote(string value)
		{
			return "\"" + (value ?? string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n") + "\"";
		}

		private static string TextOf(TextView view)
		{
			var text = view.Text;
			if ((view.InputType & Android.Text.InputTypes.TextVariationPassword) == Android.Text.InputTypes.TextVariationPassword && view.IsEditable)
			{
				text = new string('\u2022', text.Length);
			}

			return text;
		}

		private static string Describe(View view)
		{
			var text = new StringBuilder(view.GetType().Name);
			var textView = view as TextView;
			if (textView != null)
			{
				var value = TextOf(textView);
				text.Append(' ').Append(Quote(value));
				if (value.Length == 0 && !string.IsNullOrEmpty(textView.Hint))
				{
					text.Append(" (hint ").Append(Quote(textView.Hint)).Append(')');
				}

				var compound = view as CompoundButton;
				if (compound != null)
				{
					text.Append(compound.Checked ? " [x]" : " [ ]");
				}
			}

			var image = view as ImageView;
			if (image != null && image.Drawable != null)
			{
				text.Append(' ').Append(image.Drawable);
			}

			var web = view as Android.Webkit.WebView;
			if (web != null && web.Data != null)
			{
				text.Append(' ').Append(Quote(StripHtml(web.Data)));
			}

			if (!view.Enabled)
			{
				text.Append(" (disabled)");
			}

			return text.ToString();
		}

		private static string StripHtml(string html)
		{
			var text = Regex.Replace(html, "<[^>]*>", " ");
			text = System.Net.WebUtility.HtmlDecode(text);
			return Regex.Replace(text, @"\s+", " ").Trim();
		}

		private static void RenderView(View view, StringBuilder text, string indent, string nameOverride)
		{
			if (view.Visibility != ViewStates.Visible)
			{
				return;
			}

			var name = nameOverride ?? IdName(view.Id);
			var prefix = indent + (name != null ? name + ": " : string.Empty);

			var prefs = view.Tag as PreferenceListTag;
			if (prefs != null)
			{
				RenderPreferences(prefs.Fragment, text, indent);
				return;
			}

			var spinner = view as AbsSpinner;
			if (spinner != null)
			{
				text.Append(prefix).Append(view.GetType().Name);
				var count = spinner.Count;
				if (spinner.SelectedItemPosition >= 0)
				{
					text.Append(" [").Append(spinner.SelectedItemPosition).Append("] ").Append(RowText(spinner.GetChildAt(0)));
				}

				text.Append(" of ").Append(count);
				if (!view.Enabled)
				{
					text.Append(" (disabled)");
				}

				text.AppendLine();
				for (var i = 0; i < count; i++)
				{
					text.Append(indent).Append("  (").Append(i).Append(") ").AppendLine(RowText(spinner.BuildDropDownRow(i)));
				}

				return;
			}

			var list = view as AdapterView;
			if (list != null)
			{
				var expandable = view as ExpandableListView;
				text.Append(prefix).Append(view.GetType().Name).Append(' ').Append(list.ChildCount).Append(list.ChildCount == 1 ? " row" : " rows");
				text.AppendLine(view.Enabled ? string.Empty : " (disabled)");
				for (var i = 0; i < list.ChildCount; i++)
				{
					var row = list.GetChildAt(i);
					text.Append(indent).Append("  [").Append(i).Append("] ");
					if (expandable != null)
					{
						var entry = expandable.RowAt(i);
						text.Append(entry.Value < 0 ? (expandable.IsGroupExpanded(entry.Key) ? "- " : "+ ") : "    ");
					}

					text.AppendLine(RowText(row));
				}

				return;
			}

			var pager = view as Android.Support.V4.View.ViewPager;
			if (pager != null)
			{
				text.Append(prefix).Append("ViewPager page ").Append(pager.CurrentItem).Append(" of ").Append(pager.Adapter == null ? 0 : pager.Adapter.Count);
				if (pager.Adapter != null)
				{
					var titles = Enumerable.Range(0, pager.Adapter.Count).Select(i => pager.Adapter.GetPageTitleFormatted(i)).Select(t => t == null ? string.Empty : t.ToString());
					text.Append(": ").Append(string.Join(" | ", titles.Select(Quote)));
				}

				text.AppendLine();
				var page = pager.CurrentPage;
				if (page != null && page.View != null)
				{
					RenderView(page.View, text, indent + "  ", null);
				}

				return;
			}

			var toolbar = view as Android.Support.V7.Widget.Toolbar;
			if (toolbar != null)
			{
				text.Append(prefix).Append("Toolbar");
				if (!string.IsNullOrEmpty(toolbar.Title))
				{
					text.Append(' ').Append(Quote(toolbar.Title));
				}

				var items = MenuText(toolbar.ToolbarMenu);
				if (items.Length > 0)
				{
					text.Append(" menu: ").Append(items);
				}

				text.AppendLine();
				foreach (var child in toolbar.Children.ToList())
				{
					RenderView(child, text, indent + "  ", null);
				}

				return;
			}

			var group = view as ViewGroup;
			if (group != null)
			{
				if (name != null && !(view is DecorView))
				{
					text.Append(prefix).AppendLine(Describe(view));
					indent += "  ";
				}

				foreach (var child in group.Children.ToList())
				{
					RenderView(child, text, indent, null);
				}

				return;
			}

			if (name != null)
			{
				text.Append(prefix).AppendLine(Describe(view));
			}
			else
			{
				var textView = view as TextView;
				if (textView != null && textView.Text.Length > 0)
				{
					text.Append(indent).Append(Quote(TextOf(textView)));
					var compound = view as CompoundButton;
					if (compound != null)
					{
						text.Append(compound.Checked ? " [x]" : " [ ]");
					}

					text.AppendLine();
				}
			}
		}

		/// <summary>A list row in one line: the texts of its shown views, by id.</summary>
		private static string RowText(View row)
		{
			if (row == null)
			{
				return string.Empty;
			}

			var parts = new List<string>();
			CollectRow(row, parts);
			return string.Join(" ", parts);
		}

		private static void CollectRow(View view, List<string> parts)
		{
			if (view.Visibility != ViewStates.Visible)
			{
				return;
			}

			var name = IdName(view.Id);
			var textView = view as TextView;
			if (textView != null)
			{
				var compound = view as CompoundButton;
				var value = compound != null && textView.Text.Length == 0 ? string.Empty : Quote(TextOf(textView));
				if (compound != null)
				{
					value += (value.Length > 0 ? " " : string.Empty) + (compound.Checked ? "[x]" : "[ ]");
				}

				if (textView.Text.Length > 0 || compound != null)
				{
					parts.Add(name != null ? name + "=" + value : value);
				}

				return;
			}

			var group = view as ViewGroup;
			if (group != null && !(view is AdapterView))
			{
				foreach (var child in group.Children.ToList())
				{
					CollectRow(child, parts);
				}
			}
		}

		private static void RenderPreferences(PreferenceFragmentCompat fragment, StringBuilder text, string indent)
		{
			if (fragment.Root == null)
			{
				return;
			}

			var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(fragment.Activity);
			RenderPreference(fragment.Root, prefs, text, indent);
		}

		private static void RenderPreference(Preference preference, ISharedPreferences prefs, StringBuilder text, string indent)
		{
			if (!preference.Visible)
			{
				return;
			}

			if (PreferenceKinds.IsGroup(preference.Kind))
			{
				if (preference.Kind == "PreferenceCategory" && preference.Title != null)
				{
					text.Append(indent).Append("[").Append(preference.Title).AppendLine("]");
				}

				foreach (var child in preference.Children)
				{
					RenderPreference(child, prefs, text, indent);
				}

				return;
			}

			text.Append(indent).Append("pref ").Append(preference.Key ?? "(no key)").Append(": ").Append(Quote(preference.Title));
			if (preference.Key != null && prefs.Contains(preference.Key))
			{
				var value = prefs.All[preference.Key];
				text.Append(" = ").Append(value is bool ? ((bool)value ? "[x]" : "[ ]") : Quote(Convert.ToString(value, CultureInfo.InvariantCulture)));
			}

			if (!string.IsNullOrEmpty(preference.Summary))
			{
				text.Append(" (").Append(preference.Summary).Append(')');
			}

			text.AppendLine(preference.Enabled ? string.Empty : " (disabled)");
		}

		// ---- Finding what the user points at ----

		/// <summary>The shown windows, the topmost first: the current activity's dialogs, then its content.</summary>
		private static IEnumerable<View> Windows()
		{
			var activity = CurrentActivity;
			foreach (var dialog in dialogs.Where(d => d.OwnerActivity == activity || d.OwnerActivity == null).Reverse().ToList())
			{
				yield return dialog.Decor;
			}

			if (activity != null && activity.Decor != null)
			{
				yield return activity.Decor;
			}
		}

		private static View FindShown(View view, int id, ref int skip)
		{
			if (view.Visibility != ViewStates.Visible)
			{
				return null;
			}

			if (view.Id == id && !(view is DecorView) && skip-- == 0)
			{
				return view;
			}

			var pager = view as Android.Support.V4.View.ViewPager;
			var group = view as ViewGroup;
			if (group == null)
			{
				return null;
			}

			IEnumerable<View> children = group.Children.ToList();
			if (pager != null)
			{
				var page = pager.CurrentPage;
				children = page != null && page.View != null ? new[] { page.View } : new View[0];
			}

			foreach (var child in children)
			{
				var found = FindShown(child, id, ref skip);
				if (found != null)
				{
					return found;
				}
			}

			return null;
		}

		private static int IdOf(string name)
		{
			if (ResourceTable == null)
			{
				throw new DeviceException("The device has not been started.");
			}

			var id = ResourceTable.GetId("id", name);
			if (id == 0 && name.StartsWith("android:", StringComparison.Ordinal))
			{
				id = ResourceTable.GetId("id", name);
			}

			return id;
		}

		/// <summary>The shown view with this id name (the topmost window first; index: the n-th such view), or null.</summary>
		public static View FindView(string name, int index = 0)
		{
			var id = IdOf(name);
			if (id == 0)
			{
				return null;
			}

			View found = null;
			Execute(() =>
			{
				var skip = index;
				foreach (var window in Windows())
				{
					window.Layout();
					found = FindShown(window, id, ref skip);
					if (found != null)
					{
						return;
					}
				}

				var activity = CurrentActivity;
				if (activity != null && activity.OptionsMenu != null)
				{
					var item = activity.OptionsMenu.Items.FirstOrDefault(i => i.ItemId == id && i.Expanded && i.ActionView != null);
					if (item != null)
					{
						found = item.ActionView;
					}
				}
			});
			return found;
		}

		private static View Require(string name)
		{
			var view = FindView(name);
			if (view == null)
			{
				throw new DeviceException("No view '" + name + "' is shown.");
			}

			return view;
		}

		private static AlertDialog TopDialog
		{
			get
			{
				var activity = CurrentActivity;
				return dialogs.Where(d => d.OwnerActivity == activity || d.OwnerActivity == null).LastOrDefault() as AlertDialog;
			}
		}

		// ---- The user's acts ----

		private static void Interaction()
		{
			var activity = CurrentActivity;
			if (activity != null)
			{
				activity.OnUserInteraction();
			}
		}

		/// <summary>A tap: on a view by id name (index: the n-th shown view of that id), on a dialog button (positive, negative, neutral), on a preference by key, or on a menu item.</summary>
		public static void Tap(string name, int index = 0)
		{
			if (index > 0)
			{
				var nth = FindView(name, index);
				if (nth == null)
				{
					throw new DeviceException("No view '" + name + "' number " + index + " is shown.");
				}

				RunOnMainThread(() => Touch(nth, 0, 0, true, false));
				return;
			}

			var dialog = TopDialog;
			var button = ButtonOf(name);
			if (dialog != null && button.HasValue && FindView(name) == null)
			{
				if (!dialog.HasButton(button.Value))
				{
					throw new DeviceException("The dialog has no " + name + " button.");
				}

				RunOnMainThread(() =>
				{
					Interaction();
					dialog.ClickButton(button.Value);
				});
				return;
			}

			var view = FindView(name);
			if (view == null)
			{
				if (TapPreference(name))
				{
					return;
				}

				if (FindMenuItem(name) != null)
				{
					Menu(name);
					return;
				}

				throw new DeviceException("No view '" + name + "' is shown.");
			}

			RunOnMainThread(() => Touch(view, 0, 0, true, false));
		}

		private static DialogButtonType? ButtonOf(string name)
		{
			switch (name)
			{
				case "positive":
				case "button1": return DialogButtonType.Positive;
				case "negative":
				case "button2": return DialogButtonType.Negative;
				case "neutral":
				case "button3": return DialogButtonType.Neutral;
				default: return null;
			}
		}

		/// <summary>A press on a view: down and up go to the view, and to its parents while none takes them, as Android's touch dispatch does.</summary>
		private static void Touch(View view, float startX, float endX, bool tap, bool longPress)
		{
			Interaction();
			var field = view as EditText;
			// Android puts the cursor where the finger touches the text; here a tap on an enabled
			// field always puts the cursor at the end of its text.
			if (field != null && tap && field.Enabled)
			{
				field.RequestFocus();
				field.SetSelectionInternal(field.Text.Length, field.Text.Length);
				InputMethodManager.KeyboardShown = true;
			}

			float y = 0;
			var target = view;
			// Android sends a touch from the window root down, and a parent can intercept it
			// before its child sees it; here the event goes to the target view first and moves to
			// a parent only when the child does not take the down event, and the y coordinate is
			// set only for the rows of an AdapterView.
			while (target != null)
			{
				var down = MotionEvent.Create(MotionEventActions.Down, startX, y);
				if (target.DispatchTouchEvent(down))
				{
					target.DispatchTouchEvent(MotionEvent.Create(MotionEventActions.Up, endX, y, tap, longPress));
					return;
				}

				var parent = target.ParentGroup;
				if (parent is AdapterView)
				{
					y = parent.Children.IndexOf(target) * AdapterView.RowHeight + AdapterView.RowHeight / 2;
				}

				target = parent;
			}
		}

		/// <summary>Picks item n: a row of a list (a tap on it), the item of a spinner, the page of a pager, or the item of a dialog's list ("dialog").</summary>
		public static void Item(string name, int n)
		{
			if (name == "dialog")
			{
				var dialog = TopDialog;
				if (dialog == null || dialog.Items == null)
				{
					throw new DeviceException("No dialog with a list is shown.");
				}

				RunOnMainThread(() =>
				{
					Interaction();
					dialog.ClickItem(n);
				});
				return;
			}

			var view = Require(name);
			var spinner = view as AbsSpinner;
			if (spinner != null)
			{
				if (n < 0 || n >= spinner.Count)
				{
					throw new DeviceException("'" + name + "' has no item " + n + " (it has " + spinner.Count + ").");
				}

				RunOnMainThread(() =>
				{
					Interaction();
					spinner.SetSelection(n);
				});
				return;
			}

			var pager = view as Android.Support.V4.View.ViewPager;
			if (pager != null)
			{
				RunOnMainThread(() =>
				{
					Interaction();
					pager.CurrentItem = n;
				});
				return;
			}

			var list = view as AdapterView;
			if (list == null)
			{
				throw new DeviceException("'" + name + "' is not a list.");
			}

			PressRow(list, name, n, false);
		}

		private static void PressRow(AdapterView list, string name, int n, bool longPress)
		{
			RunOnMainThread(() =>
			{
				list.Layout();
				if (n < 0 || n >= list.ChildCount)
				{
					throw new DeviceException("'" + name + "' has no row " + n + " (it has " + list.ChildCount + ").");
				}

				Touch(list.GetChildAt(n), 0, 0, true, longPress);
			});
		}

		/// <summary>A long press: on row n of a list, or on a view.</summary>
		public static void LongPress(string name, int? n = null)
		{
			var view = Require(name);
			var list = view as AdapterView;
			if (list != null && n.HasValue)
			{
				PressRow(list, name, n.Value, true);
				return;
			}

			RunOnMainThread(() => Touch(view, 0, 0, true, true));
		}

		/// <summary>Types text into a text field or a search view, one character after the other, as the keyboard does.</summary>
		public static void Type(string name, string text)
		{
			var view = name == "dialog" ? DialogField() : Require(name);
			var search = view as Android.Support.V7.Widget.SearchView;
			if (search != null)
			{
				foreach (var c in text)
				{
					RunOnMainThread(() => search.Type(c.ToString()));
				}

				return;
			}

			var field = view as TextView;
			if (field == null || !field.IsEditable)
			{
				throw new DeviceException("'" + name + "' does not take text.");
			}

			if (!field.Enabled)
			{
				throw new DeviceException("'" + name + "' is disabled.");
			}

			RunOnMainThread(() =>
			{
				// A tap into a field that has not the focus puts the cursor at the end of its text; in the focused
				// field typing goes on where the cursor is.
				Interaction();
				if (FocusedView != field || field.SelectionStart < 0)
				{
					field.RequestFocus();
					field.SetSelectionInternal(field.Text.Length, field.Text.Length);
				}

				InputMethodManager.KeyboardShown = true;
			});

			foreach (var c in text)
			{
				RunOnMainThread(() => field.CommitText(c.ToString()));
			}
		}

		/// <summary>The text field of the topmost dialog.</summary>
		private static View DialogField()
		{
			var activity = CurrentActivity;
			var dialog = dialogs.Where(d => d.OwnerActivity == activity || d.OwnerActivity == null).LastOrDefault();
			var field = dialog == null ? null : Descendants(dialog.Decor).OfType<TextView>().FirstOrDefault(t => t.IsEditable && t.IsShown);
			if (field == null)
			{
				throw new DeviceException("No dialog with a text field is shown.");
			}

			return field;
		}

		/// <summary>Deletes all the text of a text field or search view ("dialog": the field of the topmost dialog).</summary>
		public static void Clear(string name)
		{
			var view = name == "dialog" ? DialogField() : Require(name);
			var search = view as Android.Support.V7.Widget.SearchView;
			if (search != null)
			{
				RunOnMainThread(() => search.SetQuery(string.Empty));
				return;
			}

			var field = view as TextView;
			if (field == null || !field.IsEditable)
			{
				throw new DeviceException("'" + name + "' does not take text.");
			}

			RunOnMainThread(() =>
			{
				Interaction();
				field.RequestFocus();
				field.SetSelectionInternal(0, field.Text.Length);
				field.CommitText(string.Empty);
			});
		}

		private static Android.Views.MenuItem FindMenuItem(string name)
		{
			var id = IdOf(name);
			if (id == 0)
			{
				return null;
			}

			if (OpenContextMenu != null)
			{
				return OpenContextMenu.FindItem(id) as Android.Views.MenuItem;
			}

			Android.Views.MenuItem found = null;
			Execute(() =>
			{
				foreach (var window in Windows())
				{
					foreach (var toolbar in Descendants(window).OfType<Android.Support.V7.Widget.Toolbar>())
					{
						if (toolbar.IsShown && toolbar.ToolbarMenu.FindItem(id) != null)
						{
							found = (Android.Views.MenuItem)toolbar.ToolbarMenu.FindItem(id);
							return;
						}
					}
				}

				var activity = CurrentActivity;
				if (activity != null && activity.OptionsMenuShown && activity.OptionsMenu != null)
				{
					found = activity.OptionsMenu.FindItem(id) as Android.Views.MenuItem;
				}
			});
			return found;
		}

		private static IEnumerable<View> Descendants(View view)
		{
			yield return view;
			var group = view as ViewGroup;
			if (group != null)
			{
				foreach (var child in group.Children.ToList())
				{
					foreach (var inner in Descendants(child))
					{
						yield return inner;
					}
				}
			}
		}

		/// <summary>Chooses a menu item: of the open context menu, of a shown toolbar, or of the options menu.</summary>
		public static void Menu(string name)
		{
			var id = IdOf(name);
			if (id == 0)
			{
				throw new DeviceException("Unknown menu item '" + name + "'.");
			}

			var contextMenu = OpenContextMenu;
			if (contextMenu != null)
			{
				var item = contextMenu.FindItem(id) as Android.Views.MenuItem;
				if (item == null || !item.Visible)
				{
					throw new DeviceException("The context menu has no item '" + name + "'.");
				}

				if (!item.Enabled)
				{
					throw new DeviceException("The menu item '" + name + "' is disabled.");
				}

				var activity = CurrentActivity;
				RunOnMainThread(() =>
				{
					CloseContextMenu();
					activity.ContextItemSelected(item);
				});
				return;
			}

			Android.Support.V7.Widget.Toolbar owner = null;
			Android.Views.MenuItem toolbarItem = null;
			Execute(() =>
			{
				foreach (var window in Windows())
				{
					foreach (var toolbar in Descendants(window).OfType<Android.Support.V7.Widget.Toolbar>())
					{
						var candidate = toolbar.ToolbarMenu.FindItem(id) as Android.Views.MenuItem;
						if (toolbar.IsShown && candidate != null)
						{
							owner = toolbar;
							toolbarItem = candidate;
							return;
						}
					}
				}
			});

			if (toolbarItem != null)
			{
				if (!toolbarItem.Visible || !toolbarItem.Enabled)
				{
					throw new DeviceException("The menu item '" + name + "' is not shown or disabled.");
				}

				RunOnMainThread(() =>
				{
					Interaction();
					owner.OnItemClick(toolbarItem);
				});
				return;
			}

			var current = CurrentActivity;
			if (current == null || current.OptionsMenu == null || !current.OptionsMenuShown)
			{
				throw new DeviceException("No menu is shown.");
			}

			Android.Views.MenuItem menuItem = null;
			Execute(() =>
			{
				current.PrepareOptionsMenu(current.OptionsMenu);
				menuItem = current.OptionsMenu.FindItem(id) as Android.Views.MenuItem;
			});

			if (menuItem == null || !menuItem.Visible)
			{
				throw new DeviceException("The menu has no item '" + name + "'.");
			}

			if (!menuItem.Enabled)
			{
				throw new DeviceException("The menu item '" + name + "' is disabled.");
			}

			RunOnMainThread(() =>
			{
				Interaction();
				if (menuItem.ActionView != null && menuItem.ExpandListener != null && !menuItem.Expanded)
				{
					if (menuItem.ExpandListener.OnMenuItemActionExpand(menuItem))
					{
						menuItem.Expanded = true;
					}

					return;
				}

				if (menuItem.ActionView != null && menuItem.ExpandListener == null && menuItem.ShowAsAction != null && menuItem.ShowAsAction.Contains("collapseActionView"))
				{
					menuItem.Expanded = true;
					return;
				}

				if (menuItem.ActionView != null)
				{
					// An item with its own action view: a tap goes to that view.
					Touch(menuItem.ActionView, 0, 0, true, false);
					return;
				}

				current.MenuItemSelected(menuItem);
			});
		}

		/// <summary>The back key: closes a menu, a dialog or an expanded search, else goes to the activity.</summary>
		public static void Back()
		{
			RunOnMainThread(() =>
			{
				Interaction();
				if (OpenContextMenu != null)
				{
					CloseContextMenu();
					return;
				}

				var activity = CurrentActivity;
				var dialog = dialogs.Where(d => d.OwnerActivity == activity || d.OwnerActivity == null).LastOrDefault();
				if (dialog != null)
				{
					if (dialog.Cancelable)
					{
						dialog.Cancel();
					}

					return;
				}

				if (activity == null)
				{
					return;
				}

				if (activity.OptionsMenu != null)
				{
					var expanded = activity.OptionsMenu.Items.FirstOrDefault(i => i.Expanded);
					if (expanded != null)
					{
						if (expanded.ExpandListener == null || expanded.ExpandListener.OnMenuItemActionCollapse(expanded))
						{
							expanded.Expanded = false;
						}

						return;
					}
				}

				activity.OnBackPressed();
			});
		}

		/// <summary>The up button (home as up) of the action bar.</summary>
		public static void Up()
		{
			var activity = CurrentActivity;
			if (activity == null || !activity.HomeAsUpEnabled)
			{
				throw new DeviceException("The action bar shows no up button.");
			}

			RunOnMainThread(() =>
			{
				Interaction();
				activity.MenuItemSelected(new Android.Views.MenuItem(new Menu(), Android.Resource.Id.Home) { Title = "Up" });
			});
		}

		/// <summary>Picks a date in the shown date picker and confirms it.</summary>
		public static void Date(DateTime date)
		{
			var picker = TopDialog as DatePickerDialog;
			if (picker == null)
			{
				throw new DeviceException("No date picker is shown.");
			}

			RunOnMainThread(() =>
			{
				Interaction();
				// DatePicker.UpdateDate takes a month counted from 0, as Android's does, so a date
				// such as 2024-03-05 becomes the arguments 2024, 2, 5.
				picker.DatePicker.UpdateDate(date.Year, date.Month - 1, date.Day);
				picker.ClickButton(DialogButtonType.Positive);
			});
		}

		/// <summary>A horizontal swipe on a view ("left": the finger moves to the left).</summary>
		public static void Swipe(string name, string direction)
		{
			var view = Require(name);
			// The finger's x positions are fixed at 100 and 600, and Touch sends only a down event
			// and an up event with no move events between them, whereas Android delivers a stream
			// of move events during a real swipe.
			float start = direction == "left" ? 600 : 100;
			float end = direction == "left" ? 100 : 600;
			RunOnMainThread(() => Touch(view, start, end, false, false));
		}

		/// <summary>A tap on the n-th clickable part (span) of a text view's text.</summary>
		public static void Span(string name, int n)
		{
			var view = Require(name) as TextView;
			if (view == null)
			{
				throw new DeviceException("'" + name + "' is not a text view.");
			}

			RunOnMainThread(() =>
			{
				var spans = Android.Text.SpanList.SpansOf(view.TextFormatted);
				var clickable = spans == null ? new List<Android.Text.SpanList.Span>() : spans.All.Where(s => s.What is Android.Text.Style.ClickableSpan).OrderBy(s => s.Start).ToList();
				if (n < 0 || n >= clickable.Count)
				{
					throw new DeviceException("'" + name + "' has no clickable part " + n + " (it has " + clickable.Count + ").");
				}

				if (!(view.MovementMethod is Android.Text.Method.LinkMovementMethod))
				{
					return;
				}

				Interaction();
				((Android.Text.Style.ClickableSpan)clickable[n].What).OnClick(view);
			});
		}

		/// <summary>Selects tab n of the action bar.</summary>
		public static void Tab(int n)
		{
			var compat = CurrentActivity as Android.Support.V7.App.AppCompatActivity;
			var bar = compat == null ? null : compat.DeviceActionBar;
			if (bar == null || n < 0 || n >= bar.Tabs.Count)
			{
				throw new DeviceException("The action bar has no tab " + n + ".");
			}

			RunOnMainThread(() =>
			{
				Interaction();
				bar.SelectTab(bar.Tabs[n]);
			});
		}

		private static bool TapPreference(string key)
		{
			var activity = CurrentActivity as Android.Support.V4.App.FragmentActivity;
			if (activity == null)
			{
				return false;
			}

			var fragment = activity.Fragments.AddedFragments.OfType<PreferenceFragmentCompat>().FirstOrDefault(f => f.FindPreference(key) != null);
			if (fragment == null)
			{
				return false;
			}

			var preference = fragment.FindPreference(key);
			if (!preference.Enabled)
			{
				throw new DeviceException("The preference '" + key + "' is disabled.");
			}

			RunOnMainThread(() =>
			{
				Interaction();
				ClickPreference(fragment, preference);
			});
			return true;
		}

		/// <summary>A tap on a preference: a check box toggles, a text or list preference opens its dialog, an intent starts.</summary>
		private static void ClickPreference(PreferenceFragmentCompat fragment, Preference preference)
		{
			var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(fragment.Activity);
			// Android first asks the preference's change listener and then lets the preference
			// store the value; here the value is written straight to the default shared
			// preferences, and no listener is consulted.
			if (PreferenceKinds.IsTwoState(preference.Kind))
			{
				var value = ((SharedPreferences)prefs).Get(preference.Key, false);
				prefs.Edit().PutBoolean(preference.Key, !value).Commit();
				return;
			}

			if (preference.Kind == "EditTextPreference")
			{
				var edit = new EditText(fragment.Activity) { Id = EditId };
				edit.Text = prefs.Contains(preference.Key) ? Convert.ToString(prefs.All[preference.Key], CultureInfo.InvariantCulture) : string.Empty;
				new AlertDialog.Builder(fragment.Activity)
					.SetTitle(preference.Title)
					.SetView(edit)
					.SetPositiveButton("OK", (s, e) => prefs.Edit().PutString(preference.Key, edit.Text).Commit())
					.SetNegativeButton("Cancel", null)
					.Create()
					.Show();
				return;
			}

			if (preference.Kind == "ListPreference" && preference.Entries != null)
			{
				// Android shows a single-choice list with the current value checked; here a plain
				// item list is shown. Entries stand in for the values when the preference has no
				// EntryValues.
				var values = preference.EntryValues ?? preference.Entries;
				new AlertDialog.Builder(fragment.Activity)
					.SetTitle(preference.Title)
					.SetItems(preference.Entries, (s, e) => prefs.Edit().PutString(preference.Key, values[e.Which]).Commit())
					.SetNegativeButton("Cancel", null)
					.Create()
					.Show();
				return;
			}

			if (preference.Intent != null)
			{
				fragment.Activity.StartActivity(preference.Intent);
			}
		}

		/// <summary>android.R.id.edit, the id of a text preference's field.</summary>
		internal const int EditId = 16908291;

		// ---- Commands ----

		/// <summary>
		/// Runs one command line (tap ID [N], type ID TEXT, clear ID, item ID N, longpress ID [N], menu ID, back, up,
		/// date YYYY-MM-DD, swipe ID left|right, span ID N, tab N, wait [MS], screen), waits until the app is idle
		/// and returns the screen. An error in the command itself is returned as "error: ...".
		/// </summary>
		public static string Execute(string line)
		{
			MarkSeen();
			var error = Run(line);
			WaitIdle();
			var screen = Screen();
			return error == null ? screen : screen + "error: " + error + Environment.NewLine;
		}

		private static string Run(string line)
		{
			line = (line ?? string.Empty).TrimEnd('\r', '\n').TrimStart();
			if (line.Trim().Length == 0)
			{
				return null;
			}

			var space = line.IndexOf(' ');
			var command = space < 0 ? line : line.Substring(0, space);
			var rest = space < 0 ? string.Empty : line.Substring(space + 1).TrimStart(' ');
			var args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (command)
				{
					case "tap":
						Need(args, 1);
						Tap(args[0], args.Length > 1 ? Number(args[1]) : 0);
						break;
					case "type":
						Need(args, 1);
						var id = args[0];
						var text = rest.Length > id.Length + 1 ? rest.Substring(id.Length + 1) : string.Empty;
						Type(id, text);
						break;
					case "clear":
						Need(args, 1);
						Clear(args[0]);
						break;
					case "item":
						Need(args, 2);
						Item(args[0], Number(args[1]));
						break;
					case "longpress":
						Need(args, 1);
						LongPress(args[0], args.Length > 1 ? Number(args[1]) : (int?)null);
						break;
					case "menu":
						Need(args, 1);
						Menu(args[0]);
						break;
					case "back":
						Back();
						break;
					case "up":
						Up();
						break;
					case "date":
						Need(args, 1);
						DateTime date;
						if (!DateTime.TryParseExact(args[0], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
						{
							return "a date is written YYYY-MM-DD";
						}

						Date(date);
						break;
					case "swipe":
						Need(args, 2);
						Swipe(args[0], args[1]);
						break;
					case "span":
						Need(args, 2);
						Span(args[0], Number(args[1]));
						break;
					case "tab":
						Need(args, 1);
						Tab(Number(args[0]));
						break;
					case "wait":
						var millis = args.Length > 0 ? Number(args[0]) : 0;
						var watch = System.Diagnostics.Stopwatch.StartNew();
						while (watch.ElapsedMilliseconds < millis)
						{
							Pump();
							System.Threading.Thread.Sleep(10);
						}

						break;
					case "screen":
						break;
					default:
						return "unknown command '" + command + "'";
				}
			}
			catch (DeviceException e)
			{
				return e.Message;
			}

			return null;
		}

		private static void Need(string[] args, int count)
		{
			if (args.Length < count)
			{
				throw new DeviceException("the command needs " + count + (count == 1 ? " argument" : " arguments"));
			}
		}

		private static int Number(string text)
		{
			int value;
			if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				throw new DeviceException("'" + text + "' is not a number");
			}

			return value;
		}
	}
}
