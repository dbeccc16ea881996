// Stand-in for Mono.Android: Android.Widget (text views, buttons, lists, spinners, adapters, filters, toasts) and
// Android.Webkit.WebView, as far as the app calls them. Widgets keep their state and raise their events when the
// device acts on them; adapter views build their rows through the adapter's GetView in the device's layout pass.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Database
{
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged()
		{
		}

		public virtual void OnInvalidated()
		{
		}
	}
}

namespace Android.Widget
{
	using Android.Database;

	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1
	}

	public class TextView : View
	{
		private ICharSequence text = new Java.Lang.String(string.Empty);
		private int selectionStart = -1;
		private int selectionEnd = -1;
		private IMovementMethod movementMethod;

		public TextView(Context context)
			: base(context)
		{
			InitDefaults();
		}

		public TextView(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		public TextView(Context context, IAttributeSet attrs, int defStyleAttr)
			: this(context, attrs, defStyleAttr, 0)
		{
		}

		public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base(context, attrs, defStyleAttr, defStyleRes)
		{
			InitDefaults();
			var xml = attrs as XmlAttributeSet;
			if (xml != null)
			{
				Hint = xml.Text("hint");
				var inputType = xml.Android("inputType");
				if (inputType != null)
				{
					InputType = InputTypesParser.Parse(inputType);
				}

				var password = xml.Bool("password");
				if (password == true)
				{
					InputType |= InputTypes.TextVariationPassword;
				}

				var value = xml.Text("text");
				if (value != null)
				{
					SetText(value, BufferType.Normal);
				}
			}
		}

		protected TextView(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			InitDefaults();
		}

		private void InitDefaults()
		{
			if (IsEditable)
			{
				text = new SpannableStringBuilder { Watcher = this };
				movementMethod = ArrowKeyMovementMethod.Default;
				Focusable = true;
				Clickable = true;
				selectionStart = selectionEnd = 0;
			}
		}

		/// <summary>Editable views (EditText) keep their text in an editable buffer and have a cursor.</summary>
		internal virtual bool IsEditable
		{
			get { return false; }
		}

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public string Text
		{
			get
			{
				return text.ToString();
			}

			set
			{
				SetText(value ?? string.Empty, BufferType.Normal);
			}
		}

		public ICharSequence TextFormatted
		{
			get
			{
				return text;
			}

			set
			{
				SetText(value, BufferType.Normal);
			}
		}

		internal string Hint { get; set; }

		internal InputTypes InputType { get; set; }

		public bool LinksClickable { get; set; }

		public IMovementMethod MovementMethod
		{
			get
			{
				return movementMethod;
			}

			set
			{
				movementMethod = value;
				if (value != null)
				{
					ApplyMovementSelection();
				}
			}
		}

		public int SelectionStart
		{
			get { return selectionStart; }
		}

		internal int SelectionEnd
		{
			get { return selectionEnd; }
		}

		internal Color? TextColor { get; private set; }

		internal Typeface Typeface { get; private set; }

		internal bool SingleLine { get; private set; }

		/// <summary>
		/// The buffer type is ignored in this stub. On Android, Spannable or Editable makes the
		/// view keep its text in a buffer of that kind. Here only whether the view is an EditText
		/// decides the buffer.
		/// </summary>
		public void SetText(ICharSequence text, BufferType type)
		{
			ReplaceAll(text == null ? (ICharSequence)new Java.Lang.String(string.Empty) : text);
		}

		public void SetText(string text, BufferType type)
		{
			ReplaceAll(new Java.Lang.String(text ?? string.Empty));
		}

		public void SetText(int resid)
		{
			SetText(Resources.GetText(resid), BufferType.Normal);
		}

		public void Append(string text)
		{
			if (IsEditable)
			{
				((SpannableStringBuilder)this.text).Append(text ?? string.Empty);
				return;
			}

			var builder = new SpannableStringBuilder(this.text);
			builder.Append(text ?? string.Empty);
			ReplaceAll(builder);
		}

		private void ReplaceAll(ICharSequence value)
		{
			var oldLength = text.Length();
			var newLength = value.Length();
			RaiseBefore(text, 0, oldLength, newLength);

			if (IsEditable)
			{
				if (text is SpannableStringBuilder)
				{
					((SpannableStringBuilder)text).Watcher = null;
				}

				var editable = new SpannableStringBuilder(value);
				editable.Watcher = this;
				text = editable;
			}
			else
			{
				text = value is SpannableStringBuilder ? new SpannedString(value) : value;
			}

			ApplyMovementSelection();
			NotifyChanged(text, 0, oldLength, newLength);
		}

		private void ApplyMovementSelection()
		{
			if (movementMethod is ArrowKeyMovementMethod)
			{
				selectionStart = selectionEnd = 0;
			}
			else
			{
				selectionStart = selectionEnd = -1;
			}
		}

		/// <summary>
		/// Empty in this stub. Android's TextView calls beforeTextChanged on its watchers before
		/// each change, but here no one is told before a change.
		/// </summary>
		private void RaiseBefore(ICharSequence current, int start, int count, int after)
		{
		}

		private void NotifyChanged(ICharSequence current, int start, int before, int after)
		{
			var handler = TextChanged;
			if (handler != null)
			{
				handler(this, new TextChangedEventArgs(current, start, before, after));
			}

			OnTextChanged(current, start, before, after);
		}

		/// <summary>Called by the editable buffer when it changes in place (typing, Append).</summary>
		internal void OnEditableChanging(SpannableStringBuilder buffer, int start, int before, int after)
		{
			if (buffer == text)
			{
				RaiseBefore(buffer, start, before, after);
			}
		}

		internal void OnEditableChanged(SpannableStringBuilder buffer, int start, int before, int after)
		{
			if (buffer != text)
			{
				return;
			}

			// The cursor moves with the text, as Android's selection spans do.
			selectionStart = MoveIndex(selectionStart, start, before, after);
			selectionEnd = MoveIndex(selectionEnd, start, before, after);
			NotifyChanged(buffer, start, before, after);
		}

		private static int MoveIndex(int index, int start, int before, int after)
		{
			if (index < 0 || index < start)
			{
				return index;
			}

			if (index >= start + before)
			{
				return index + after - before;
			}

			return start + after;
		}

		protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
		{
		}

		internal void SetSelectionInternal(int start, int end)
		{
			var length = text.Length();
			if (start < 0 || start > length || end < 0 || end > length)
			{
				// Android throws IndexOutOfBoundsException with this message, but this stub throws
				// .NET's IndexOutOfRangeException instead.
				throw new IndexOutOfRangeException(string.Format("setSpan ({0} ... {1}) ends beyond length {2}", start, end, length));
			}

			selectionStart = start;
			selectionEnd = end;
		}

		/// <summary>The device's keyboard: replaces the selection with the text, as the input method commits it.</summary>
		internal void CommitText(string value)
		{
			var editable = text as SpannableStringBuilder;
			if (editable == null || !IsEditable)
			{
				throw new InvalidOperationException("The view does not take text input.");
			}

			if (selectionStart < 0)
			{
				selectionStart = selectionEnd = editable.Length();
			}

			var start = System.Math.Min(selectionStart, selectionEnd);
			var end = System.Math.Max(selectionStart, selectionEnd);
			editable.Replace(start, end, value);
		}

		public virtual void SetRawInputType(InputTypes type)
		{
			InputType = type;
		}

		public virtual void SetSingleLine(bool singleLine)
		{
			SingleLine = singleLine;
		}

		/// <summary>
		/// Empty in this stub. Android applies the style's text color, size and typeface to the
		/// view, but here nothing changes.
		/// </summary>
		public virtual void SetTextAppearance(Context context, int resId)
		{
		}

		public virtual void SetTextColor(Color color)
		{
			TextColor = color;
		}

		/// <summary>
		/// The style argument is ignored in this stub. Android applies it, and fakes bold or italic
		/// where the typeface lacks that style.
		/// </summary>
		public virtual void SetTypeface(Typeface tf, TypefaceStyle style)
		{
			Typeface = tf;
		}

		public enum BufferType
		{
			Normal = 0,
			Spannable = 1,
			Editable = 2
		}
	}

	internal static class InputTypesParser
	{
		internal static InputTypes Parse(string value)
		{
			InputTypes result = 0;
			foreach (var part in value.Split('|').Select(p => p.Trim()))
			{
				switch (part)
				{
					case "text": result |= InputTypes.ClassText; break;
					case "textPassword": result |= InputTypes.ClassText | InputTypes.TextVariationPassword; break;
					case "numberPassword": result |= InputTypes.ClassNumber | InputTypes.NumberVariationPassword; break;
					case "textVisiblePassword": result |= InputTypes.ClassText | InputTypes.TextVariationVisiblePassword; break;
					case "textMultiLine": result |= InputTypes.ClassText | InputTypes.TextFlagMultiLine; break;
					case "textEmailAddress": result |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress; break;
					case "textUri": result |= InputTypes.ClassText | InputTypes.TextVariationUri; break;
					case "number": result |= InputTypes.ClassNumber; break;
					case "phone": result |= InputTypes.ClassPhone; break;
					case "date":
					case "datetime": result |= InputTypes.ClassDatetime; break;
					default: result |= InputTypes.ClassText; break;
				}
			}

			return result;
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context)
			: base(context)
		{
		}

		public EditText(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public EditText(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected EditText(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		internal override bool IsEditable
		{
			get { return true; }
		}

		public virtual void SetSelection(int index)
		{
			SetSelectionInternal(index, index);
		}
	}

	public class Button : TextView
	{
		public Button(Context context)
			: base(context)
		{
			Clickable = true;
		}

		public Button(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		public Button(Context context, IAttributeSet attrs, int defStyleAttr)
			: this(context, attrs, defStyleAttr, 0)
		{
		}

		public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base(context, attrs, defStyleAttr, defStyleRes)
		{
			var xml = attrs as XmlAttributeSet;
			Clickable = xml == null || xml.Bool("clickable") != false;
		}

		protected Button(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			Clickable = true;
		}
	}

	public abstract class CompoundButton : Button
	{
		private bool isChecked;

		protected CompoundButton(Context context)
			: base(context)
		{
		}

		protected CompoundButton(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			var xml = attrs as XmlAttributeSet;
			if (xml != null)
			{
				isChecked = xml.Bool("checked") ?? false;
			}
		}

		protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public virtual bool Checked
		{
			get
			{
				return isChecked;
			}

			set
			{
				if (isChecked == value)
				{
					return;
				}

				isChecked = value;
				var handler = CheckedChange;
				if (handler != null)
				{
					handler(this, new CheckedChangeEventArgs(value));
				}

				var group = ParentGroup as RadioGroup;
				if (group != null && value && this is RadioButton)
				{
					group.OnChildChecked((RadioButton)this);
				}
			}
		}

		public virtual void Toggle()
		{
			Checked = !Checked;
		}

		public override bool PerformClick()
		{
			Toggle();
			return base.PerformClick();
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; private set; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context)
			: base(context)
		{
		}

		public CheckBox(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context)
			: base(context)
		{
		}

		public RadioButton(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		/// <summary>A radio button is only checked by a tap, never unchecked.</summary>
		public override void Toggle()
		{
			if (!Checked)
			{
				base.Toggle();
			}
		}
	}

	public class ImageView : View
	{
		private ScaleType scaleType = ScaleType.FitCenter;

		public ImageView(Context context)
			: base(context)
		{
		}

		public ImageView(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			var xml = attrs as XmlAttributeSet;
			if (xml != null)
			{
				var src = xml.Android("src") ?? xml.Any("srcCompat");
				if (src != null && src.StartsWith("@", StringComparison.Ordinal))
				{
					var id = Device.ResourceTable.ResolveReference(src);
					if (id != 0)
					{
						Drawable = ResourceDrawable.Load(id);
					}
				}
			}
		}

		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public virtual Drawable Drawable { get; private set; }

		public virtual void SetImageBitmap(Bitmap bm)
		{
			Drawable = bm == null ? null : new BitmapDrawable(bm);
		}

		public virtual void SetImageDrawable(Drawable drawable)
		{
			Drawable = drawable;
		}

		public virtual void SetImageResource(int resId)
		{
			Drawable = resId == 0 ? null : ResourceDrawable.Load(resId);
		}

		public virtual ScaleType GetScaleType()
		{
			return scaleType;
		}

		public virtual void SetScaleType(ScaleType scaleType)
		{
			this.scaleType = scaleType;
		}

		public sealed class ScaleType : Java.Lang.Object
		{
			private readonly string name;

			private ScaleType(string name)
			{
				this.name = name;
			}

			/// <summary>
			/// Only two of Android's scale types exist in this stub. Android also has Center,
			/// CenterInside, FitXY, FitStart, FitEnd and Matrix.
			/// </summary>
			public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");

			public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");

			public override string ToString()
			{
				return name;
			}
		}
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context)
			: base(context)
		{
		}

		public ProgressBar(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context)
			: base(context)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context)
			: base(context)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			var xml = attrs as XmlAttributeSet;
			if (xml != null && xml.Android("orientation") == "vertical")
			{
				Orientation = Orientation.Vertical;
			}
		}

		protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public virtual Orientation Orientation { get; set; }

		internal GravityFlags Gravity { get; private set; }

		public virtual void SetGravity(GravityFlags gravity)
		{
			Gravity = gravity;
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height)
				: base(width, height)
			{
			}

			internal LayoutParams(int width, int height, float weight)
				: base(width, height)
			{
				Weight = weight;
			}

			internal float Weight { get; private set; }
		}
	}

	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context)
			: base(context)
		{
		}

		public RadioGroup(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		internal void OnChildChecked(RadioButton button)
		{
			foreach (var other in Children.OfType<RadioButton>().Where(b => b != button && b.Checked).ToList())
			{
				other.Checked = false;
			}
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context)
			: base(context)
		{
		}

		public RelativeLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}

	public class AbsoluteLayout : ViewGroup
	{
		public AbsoluteLayout(Context context)
			: base(context)
		{
		}

		public AbsoluteLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}

	public class DatePicker : FrameLayout
	{
		public DatePicker(Context context)
			: base(context)
		{
			var today = DateTime.Today;
			Year = today.Year;
			Month = today.Month - 1;
			DayOfMonth = today.Day;
			// Android's picker starts with bounds near the years 1900 and 2100. This stub starts
			// unbounded, so UpdateDate clamps nothing until MinDate or MaxDate is set.
			MaxDate = long.MaxValue;
			MinDate = long.MinValue;
		}

		public virtual long MaxDate { get; set; }

		public virtual long MinDate { get; set; }

		internal int Year { get; private set; }

		/// <summary>The month, from 0.</summary>
		internal int Month { get; private set; }

		internal int DayOfMonth { get; private set; }

		internal DateTime Date
		{
			get { return new DateTime(Year, Month + 1, DayOfMonth); }
		}

		internal void UpdateDate(int year, int month, int dayOfMonth)
		{
			// The picker keeps its date between the minimum and the maximum date.
			var date = new DateTime(year, 1, 1).AddMonths(month).AddDays(dayOfMonth - 1);
			var millis = ToMillis(date);
			if (MinDate != long.MinValue && millis < MinDate)
			{
				date = FromMillis(MinDate).Date;
			}

			if (MaxDate != long.MaxValue && millis > MaxDate)
			{
				date = FromMillis(MaxDate).Date;
			}

			Year = date.Year;
			Month = date.Month - 1;
			DayOfMonth = date.Day;
		}

		internal static long ToMillis(DateTime localDate)
		{
			return (long)(DateTime.SpecifyKind(localDate, DateTimeKind.Local).ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		}

		internal static DateTime FromMillis(long millis)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(millis).ToLocalTime();
		}
	}

	public interface IAdapter : IJavaObject
	{
		int Count { get; }

		bool HasStableIds { get; }

		long GetItemId(int position);

		View GetView(int position, View convertView, ViewGroup parent);

		void RegisterDataSetObserver(DataSetObserver observer);

		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
		bool IsEnabled(int position);
	}

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView(int position, View convertView, ViewGroup parent);
	}

	public interface IFilterable : IJavaObject
	{
		Filter Filter { get; }
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

		protected BaseAdapter()
		{
		}

		public abstract int Count { get; }

		public virtual bool HasStableIds
		{
			get { return false; }
		}

		public abstract Java.Lang.Object GetItem(int position);

		public abstract long GetItemId(int position);

		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			return GetView(position, convertView, parent);
		}

		public virtual bool IsEnabled(int position)
		{
			return true;
		}

		public virtual void NotifyDataSetChanged()
		{
			foreach (var observer in Observers())
			{
				observer.OnChanged();
			}
		}

		private DataSetObserver[] Observers()
		{
			lock (observers)
			{
				return observers.ToArray();
			}
		}

		public virtual void RegisterDataSetObserver(DataSetObserver observer)
		{
			// Android's observable throws IllegalArgumentException for a null observer and
			// IllegalStateException for one already registered. This stub accepts null and throws
			// InvalidOperationException for a repeat.
			lock (observers)
			{
				if (observers.Contains(observer))
				{
					throw new InvalidOperationException("Observer " + observer + " is already registered.");
				}

				observers.Add(observer);
			}
		}

		public virtual void UnregisterDataSetObserver(DataSetObserver observer)
		{
			// Android throws IllegalStateException when the observer was never registered, but
			// this stub ignores it.
			lock (observers)
			{
				observers.Remove(observer);
			}
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter()
		{
		}

		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position)
		{
			return this[position] as Java.Lang.Object;
		}
	}

	public interface IExpandableListAdapter : IJavaObject
	{
		int GroupCount { get; }

		bool HasStableIds { get; }

		int GetChildrenCount(int groupPosition);

		Java.Lang.Object GetGroup(int groupPosition);

		Java.Lang.Object GetChild(int groupPosition, int childPosition);

		long GetGroupId(int groupPosition);

		long GetChildId(int groupPosition, int childPosition);

		View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

		View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

		bool IsChildSelectable(int groupPosition, int childPosition);

		void RegisterDataSetObserver(DataSetObserver observer);

		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
	{
		private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

		protected BaseExpandableListAdapter()
		{
		}

		public abstract int GroupCount { get; }

		public abstract bool HasStableIds { get; }

		public abstract int GetChildrenCount(int groupPosition);

		public abstract Java.Lang.Object GetGroup(int groupPosition);

		public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

		public abstract long GetGroupId(int groupPosition);

		public abstract long GetChildId(int groupPosition, int childPosition);

		public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

		public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

		public abstract bool IsChildSelectable(int groupPosition, int childPosition);

		public virtual void NotifyDataSetChanged()
		{
			DataSetObserver[] copy;
			lock (observers)
			{
				copy = observers.ToArray();
			}

			foreach (var observer in copy)
			{
				observer.OnChanged();
			}
		}

		public virtual void RegisterDataSetObserver(DataSetObserver observer)
		{
			// Unlike Android, which throws IllegalStateException for an observer registered twice,
			// this stub adds it again. That observer then hears of each change once per
			// registration.
			lock (observers)
			{
				observers.Add(observer);
			}
		}

		public virtual void UnregisterDataSetObserver(DataSetObserver observer)
		{
			// An observer that was never registered is ignored here, whereas Android throws
			// IllegalStateException. Remove takes out only one of several repeated registrations.
			lock (observers)
			{
				observers.Remove(observer);
			}
		}
	}

	/// <summary>A view whose children are rows built from an adapter, in the device's layout pass.</summary>
	public abstract class AdapterView : ViewGroup
	{
		/// <summary>The height of a row, to place touches on rows.</summary>
		internal const int RowHeight = 100;

		private readonly RowObserver observer;
		private bool dirty = true;
		private int downRow = -1;

		protected AdapterView(Context context)
			: base(context)
		{
			observer = new RowObserver(this);
		}

		protected AdapterView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			observer = new RowObserver(this);
		}

		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			observer = new RowObserver(this);
		}

		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			observer = new RowObserver(this);
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		internal int SelectedItemPosition { get; set; } = -1;

		internal int Count
		{
			get { return RowCount; }
		}

		public abstract void SetSelection(int position);

		internal DataSetObserver Observer
		{
			get { return observer; }
		}

		/// <summary>The number of rows (for an expandable list, the visible groups and children).</summary>
		internal abstract int RowCount { get; }

		internal abstract View BuildRow(int row, View convertView);

		internal virtual long RowId(int row)
		{
			return row;
		}

		internal void MarkDirty()
		{
			dirty = true;
		}

		internal override void Layout()
		{
			if (dirty)
			{
				dirty = false;
				RebuildRows();
			}

			base.Layout();
		}

		internal virtual void RebuildRows()
		{
			var old = Children.ToList();
			RemoveAllViews();
			// Each rebuild makes every row up to 1000, so the adapter's GetView runs for positions
			// off screen too. Android's ListView builds only the rows on screen and recycles them
			// while scrolling.
			var count = System.Math.Min(RowCount, 1000);
			for (var i = 0; i < count; i++)
			{
				var convert = i < old.Count ? old[i] : null;
				var row = BuildRow(i, convert);
				if (row != null)
				{
					if (row.ParentGroup != null)
					{
						row.ParentGroup.RemoveView(row);
					}

					AddView(row);
				}
			}
		}

		internal bool PerformItemClick(View view, int position, long id)
		{
			var handler = ItemClick;
			if (handler != null)
			{
				handler(this, new ItemClickEventArgs(this, view, position, id));
				return true;
			}

			return false;
		}

		internal virtual bool OnRowClick(View view, int row)
		{
			return PerformItemClick(view, row, RowId(row));
		}

		internal virtual bool OnRowLongClick(View view, int row)
		{
			return Device.ShowContextMenuFor(this, new AdapterContextMenuInfo(view, row, RowId(row)));
		}

		internal void FireSelected(int position)
		{
			if (position >= 0)
			{
				var handler = ItemSelected;
				if (handler != null)
				{
					handler(this, new ItemSelectedEventArgs(this, GetChildAt(0), position, RowId(position)));
				}
			}

		}

		/// <summary>A touch on the rows: a tap on a row clicks the item, a long press long-clicks it.</summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			if (!Enabled)
			{
				return false;
			}

			// Rows are taken to have a fixed height here, so a touch at Y 250 lands on row 2.
			// Android finds the row from the children's measured positions instead.
			var row = (int)(e.GetY() / RowHeight);
			switch (e.Action & MotionEventActions.Mask)
			{
				case MotionEventActions.Down:
					downRow = row;
					return true;
				case MotionEventActions.Up:
					var wasRow = downRow;
					downRow = -1;
					if (e.IsTap && wasRow == row && row >= 0 && row < RowCount)
					{
						Layout();
						var view = GetChildAt(row);
						if (e.IsLong)
						{
							if (!OnRowLongClick(view, row))
							{
								OnRowClick(view, row);
							}
						}
						else
						{
							OnRowClick(view, row);
						}
					}

					return true;
				default:
					return true;
			}
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; private set; }

			public View View { get; private set; }

			public int Position { get; private set; }

			public long Id { get; private set; }
		}

		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; private set; }

			public View View { get; private set; }

			public int Position { get; private set; }

			public long Id { get; private set; }
		}

		public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
		{
			internal AdapterContextMenuInfo(View targetView, int position, long id)
			{
				TargetView = targetView;
				Position = position;
				Id = id;
			}

			internal View TargetView { get; set; }

			public int Position { get; set; }

			internal long Id { get; set; }
		}

		private sealed class RowObserver : DataSetObserver
		{
			private readonly AdapterView owner;

			internal RowObserver(AdapterView owner)
			{
				this.owner = owner;
			}

			public override void OnChanged()
			{
				owner.MarkDirty();
			}

			public override void OnInvalidated()
			{
				owner.MarkDirty();
			}
		}
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		protected AdapterView(Context context)
			: base(context)
		{
		}

		protected AdapterView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public abstract T Adapter { get; set; }
	}

	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		protected AbsListView(Context context)
			: base(context)
		{
		}

		protected AbsListView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}
	}

	public class ListView : AbsListView
	{
		private IListAdapter adapter;

		public ListView(Context context)
			: base(context)
		{
		}

		public ListView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public ListView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		protected ListView(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public override IListAdapter Adapter
		{
			get
			{
				return adapter;
			}

			set
			{
				if (adapter != null)
				{
					adapter.UnregisterDataSetObserver(Observer);
				}

				adapter = value;
				if (adapter != null)
				{
					adapter.RegisterDataSetObserver(Observer);
				}

				RemoveAllViews();
				MarkDirty();
			}
		}

		/// <summary>In touch mode a list has no selection: the position is only scrolled to.</summary>
		public override void SetSelection(int position)
		{
			ScrollPosition = position;
		}

		internal int ScrollPosition { get; private set; }

		internal override int RowCount
		{
			get { return adapter == null ? 0 : adapter.Count; }
		}

		internal override View BuildRow(int row, View convertView)
		{
			return adapter.GetView(row, convertView, this);
		}

		internal override long RowId(int row)
		{
			return adapter == null ? row : adapter.GetItemId(row);
		}

		internal override bool OnRowClick(View view, int row)
		{
			if (adapter != null && !adapter.IsEnabled(row))
			{
				return false;
			}

			return base.OnRowClick(view, row);
		}
	}

	public class ExpandableListView : ListView
	{
		private readonly HashSet<int> expanded = new HashSet<int>();
		private readonly HashSet<View> groupRows = new HashSet<View>();
		private readonly List<KeyValuePair<int, int>> flat = new List<KeyValuePair<int, int>>();
		private IExpandableListAdapter expandableAdapter;

		public ExpandableListView(Context context)
			: base(context)
		{
		}

		public ExpandableListView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public event EventHandler<GroupClickEventArgs> GroupClick;

		public event EventHandler<ChildClickEventArgs> ChildClick;

		internal Drawable GroupIndicator { get; private set; }

		public virtual void SetAdapter(IExpandableListAdapter adapter)
		{
			if (expandableAdapter != null)
			{
				expandableAdapter.UnregisterDataSetObserver(Observer);
			}

			expandableAdapter = adapter;
			expanded.Clear();
			if (adapter != null)
			{
				adapter.RegisterDataSetObserver(Observer);
			}

			RemoveAllViews();
			MarkDirty();
		}

		public virtual void SetGroupIndicator(Drawable groupIndicator)
		{
			GroupIndicator = groupIndicator;
		}

		public virtual bool ExpandGroup(int groupPos)
		{
			if (expandableAdapter == null || groupPos < 0 || groupPos >= expandableAdapter.GroupCount)
			{
				return false;
			}

			var added = expanded.Add(groupPos);
			MarkDirty();
			return added;
		}

		internal bool CollapseGroup(int groupPos)
		{
			var removed = expanded.Remove(groupPos);
			MarkDirty();
			return removed;
		}

		internal bool IsGroupExpanded(int groupPosition)
		{
			return expanded.Contains(groupPosition);
		}

		private void Flatten()
		{
			flat.Clear();
			if (expandableAdapter == null)
			{
				return;
			}

			for (var group = 0; group < expandableAdapter.GroupCount; group++)
			{
				flat.Add(new KeyValuePair<int, int>(group, -1));
				if (expanded.Contains(group))
				{
					var children = expandableAdapter.GetChildrenCount(group);
					for (var child = 0; child < children; child++)
					{
						flat.Add(new KeyValuePair<int, int>(group, child));
					}
				}
			}
		}

		internal override int RowCount
		{
			get
			{
				Flatten();
				return flat.Count;
			}
		}

		/// <summary>The group and child (-1 for a group row) of a row.</summary>
		internal KeyValuePair<int, int> RowAt(int row)
		{
			Flatten();
			return flat[row];
		}

		internal override View BuildRow(int row, View convertView)
		{
			// Group rows and child rows are of different view types: a row is only recycled for a row of its kind.
			var entry = flat[row];
			var isGroup = entry.Value < 0;
			if (convertView != null && groupRows.Contains(convertView) != isGroup)
			{
				convertView = null;
			}

			View view;
			if (isGroup)
			{
				view = expandableAdapter.GetGroupView(entry.Key, expanded.Contains(entry.Key), convertView, this);
			}
			else
			{
				var last = entry.Value == expandableAdapter.GetChildrenCount(entry.Key) - 1;
				view = expandableAdapter.GetChildView(entry.Key, entry.Value, last, convertView, this);
			}

			if (view != null)
			{
				if (isGroup)
				{
					groupRows.Add(view);
				}
				else
				{
					groupRows.Remove(view);
				}
			}

			return view;
		}

		internal override long RowId(int row)
		{
			var entry = RowAt(row);
			return entry.Value < 0 ? expandableAdapter.GetGroupId(entry.Key) : expandableAdapter.GetChildId(entry.Key, entry.Value);
		}

		internal override bool OnRowClick(View view, int row)
		{
			var entry = RowAt(row);
			if (entry.Value < 0)
			{
				var handler = GroupClick;
				if (handler != null)
				{
					var args = new GroupClickEventArgs(true, this, view, entry.Key, expandableAdapter.GetGroupId(entry.Key));
					handler(this, args);
					if (args.Handled)
					{
						return true;
					}
				}

				if (expanded.Contains(entry.Key))
				{
					CollapseGroup(entry.Key);
				}
				else
				{
					ExpandGroup(entry.Key);
				}

				return true;
			}

			var childHandler = ChildClick;
			if (childHandler != null)
			{
				var args = new ChildClickEventArgs(true, this, view, entry.Key, entry.Value, expandableAdapter.GetChildId(entry.Key, entry.Value));
				childHandler(this, args);
				return args.Handled;
			}

			return false;
		}

		public class GroupClickEventArgs : EventArgs
		{
			public GroupClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id)
			{
				Handled = handled;
				Parent = parent;
				ClickedView = clickedView;
				GroupPosition = groupPosition;
				Id = id;
			}

			public bool Handled { get; set; }

			public ExpandableListView Parent { get; private set; }

			public View ClickedView { get; private set; }

			public int GroupPosition { get; private set; }

			public long Id { get; private set; }
		}

		public class ChildClickEventArgs : EventArgs
		{
			public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
			{
				Handled = handled;
				Parent = parent;
				ClickedView = clickedView;
				GroupPosition = groupPosition;
				ChildPosition = childPosition;
				Id = id;
			}

			public bool Handled { get; set; }

			public ExpandableListView Parent { get; private set; }

			public View ClickedView { get; private set; }

			public int GroupPosition { get; private set; }

			public int ChildPosition { get; private set; }

			public long Id { get; private set; }
		}
	}

	public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
	{
		private ISpinnerAdapter adapter;
		private int notifiedPosition = -1;
		private long notifiedId = long.MinValue;

		protected AbsSpinner(Context context)
			: base(context)
		{
		}

		protected AbsSpinner(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public override ISpinnerAdapter Adapter
		{
			get
			{
				return adapter;
			}

			set
			{
				if (adapter != null)
				{
					adapter.UnregisterDataSetObserver(Observer);
				}

				adapter = value;
				SelectedItemPosition = -1;
				if (adapter != null)
				{
					adapter.RegisterDataSetObserver(Observer);
				}

				MarkDirty();
			}
		}

		public override void SetSelection(int position)
		{
			SelectedItemPosition = position;
			MarkDirty();
		}

		public virtual void SetSelection(int position, bool animate)
		{
			SetSelection(position);
		}

		internal override int RowCount
		{
			get { return adapter == null ? 0 : adapter.Count; }
		}

		internal override View BuildRow(int row, View convertView)
		{
			return adapter.GetView(row, convertView, this);
		}

		internal View BuildDropDownRow(int row)
		{
			return adapter.GetDropDownView(row, null, this);
		}

		internal override long RowId(int row)
		{
			return adapter == null || row < 0 || row >= adapter.Count ? long.MinValue : adapter.GetItemId(row);
		}

		internal override void Layout()
		{
			var count = RowCount;
			if (count == 0)
			{
				SelectedItemPosition = -1;
			}
			else if (SelectedItemPosition < 0 || SelectedItemPosition >= count)
			{
				SelectedItemPosition = SelectedItemPosition >= count ? count - 1 : 0;
			}

			base.Layout();

			// The listener hears of a new selection in the layout that follows it, as on Android.
			var id = RowId(SelectedItemPosition);
			if (SelectedItemPosition != notifiedPosition || id != notifiedId)
			{
				notifiedPosition = SelectedItemPosition;
				notifiedId = id;
				FireSelected(SelectedItemPosition);
			}
		}

		/// <summary>A spinner shows only its selected item.</summary>
		internal override void RebuildRows()
		{
			var old = ChildCount > 0 ? GetChildAt(0) : null;
			RemoveAllViews();
			if (SelectedItemPosition >= 0 && SelectedItemPosition < RowCount)
			{
				var view = BuildRow(SelectedItemPosition, old);
				if (view != null)
				{
					if (view.ParentGroup != null)
					{
						view.ParentGroup.RemoveView(view);
					}

					AddView(view);
				}
			}
		}

		/// <summary>A tap on a spinner opens its list; the device picks an item with SetSelection.</summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			return Enabled;
		}
	}

	public class Spinner : AbsSpinner
	{
		public Spinner(Context context)
			: base(context)
		{
		}

		public Spinner(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}

	public abstract class Filter : Java.Lang.Object
	{
		private readonly object sync = new object();
		private Task pending = Task.CompletedTask;

		protected Filter()
		{
		}

		protected abstract FilterResults PerformFiltering(ICharSequence constraint);

		protected abstract void PublishResults(ICharSequence constraint, FilterResults results);

		public void InvokeFilter(string constraint)
		{
			InvokeFilter(constraint == null ? null : new Java.Lang.String(constraint));
		}

		/// <summary>Filters on a worker thread, one request after the other, and publishes on the main thread.</summary>
		internal void InvokeFilter(ICharSequence constraint)
		{
			lock (sync)
			{
				// Android's Filter drops any request still waiting when a new one comes, so only
				// the latest constraint is filtered. This stub chains every request, runs each in
				// turn and publishes every result.
				pending = pending.ContinueWith(_ =>
				{
					FilterResults results;
					try
					{
						results = PerformFiltering(constraint);
					}
					catch (System.Exception e)
					{
						Console.Error.WriteLine("Filter: an exception occurred during performFiltering()! " + e);
						results = new FilterResults();
					}

					Device.Post(() => PublishResults(constraint, results), 0);
				}, TaskScheduler.Default);
			}
		}

		public class FilterResults : Java.Lang.Object
		{
			public FilterResults()
			{
			}

			public int Count { get; set; }

			public Java.Lang.Object Values { get; set; }
		}
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	public class Toast : Java.Lang.Object
	{
		private Toast(string text, ToastLength duration)
		{
			Text = text;
			Duration = duration;
		}

		internal string Text { get; private set; }

		internal ToastLength Duration { get; private set; }

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(text, duration);
		}

		public static Toast MakeText(Context context, int resId, ToastLength duration)
		{
			return new Toast(context.Resources.GetText(resId), duration);
		}

		public virtual void Show()
		{
			// Android makes this check when the toast is made, in MakeText, and lets any thread
			// with a Looper toast. This stub checks in Show and lets only the main thread through.
			if (!Device.OnMainThread)
			{
				throw new Java.Lang.RuntimeException("Can't toast on a thread that has not called Looper.prepare()");
			}

			// The duration is not passed to the device in this stub. Android uses it to show the
			// toast for a short or a long time.
			Device.ShowToast(Text);
		}
	}

	/// <summary>android.widget.PopupMenu (aliased by the app, not used).</summary>
	public class PopupMenu : Java.Lang.Object
	{
	}
}

namespace Android.Webkit
{
	public class WebView : Android.Widget.AbsoluteLayout
	{
		public WebView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		internal string Data { get; private set; }

		public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			// Only the data string is kept in this stub. The base URL, MIME type, encoding and
			// history URL are ignored and nothing is rendered, whereas Android loads and displays
			// the content.
			Data = data;
		}
	}
}
