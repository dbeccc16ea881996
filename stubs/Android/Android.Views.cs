// Stand-in for Mono.Android: Android.Views (View, ViewGroup, LayoutInflater, menus, touch and key events),
// Android.Views.Animations, Android.Animation and Android.Views.InputMethods. Views hold their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper(Context @base, int themeResId)
			: base(@base)
		{
			ThemeResId = themeResId;
		}

		internal ContextThemeWrapper()
			: base(null)
		{
		}

		internal int ThemeResId { get; set; }
	}

	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		CenterHorizontal = 1,
		Left = 3,
		Right = 5,
		Top = 48,
		Bottom = 80,
		CenterVertical = 16,
		Center = 17
	}

	public interface IViewParent : IJavaObject
	{
	}

	public class View : Java.Lang.Object
	{
		private ViewStates visibility = ViewStates.Visible;
		private IOnClickListener clickListener;
		private ClickEventDispatcher clickDispatcher;
		private IOnKeyListener keyListener;
		private Context context;

		public View(Context context)
		{
			this.context = context;
			Enabled = true;
		}

		public View(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		public View(Context context, IAttributeSet attrs, int defStyleAttr)
			: this(context, attrs, defStyleAttr, 0)
		{
		}

		public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
		{
			this.context = context;
			// Only attribute sets read from layout XML are applied here; the view then takes its
			// id, visibility, enabled, clickable, tag and background from them.
			var xml = attrs as XmlAttributeSet;
			if (xml != null)
			{
				var id = xml.Android("id");
				if (id != null)
				{
					Id = Device.ResourceTable.ResolveReference(id);
				}

				switch (xml.Android("visibility"))
				{
					case "gone": visibility = ViewStates.Gone; break;
					case "invisible": visibility = ViewStates.Invisible; break;
				}

				Enabled = xml.Bool("enabled") ?? true;
				var clickable = xml.Bool("clickable");
				if (clickable.HasValue)
				{
					Clickable = clickable.Value;
				}

				var tag = xml.Android("tag");
				if (tag != null)
				{
					Tag = new Java.Lang.String(xml.Text("tag"));
				}

				// Only a background that references a drawable resource is loaded in this stub,
				// unlike Android, which also accepts a color value here.
				var background = xml.Android("background");
				if (background != null && background.StartsWith("@", StringComparison.Ordinal))
				{
					var backgroundId = Device.ResourceTable.ResolveReference(background);
					if (Device.ResourceTable.GetTypeName(backgroundId) == "drawable")
					{
						Background = ResourceDrawable.Load(backgroundId);
					}
				}
			}
			else
			{
				Enabled = true;
			}
		}

		public View(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			Enabled = true;
			this.context = Device.Application;
		}

		public Context Context
		{
			get { return context; }
		}

		public Resources Resources
		{
			get { return (context ?? Device.Application).Resources; }
		}

		public virtual int Id { get; set; }

		/// <summary>The token of the window the view is in (one window token for the device).</summary>
		public Android.OS.IBinder WindowToken
		{
			// Always gives the one device token in this stub, even for a view that is not
			// attached, unlike Android, which gives null while detached.
			get { return Android.OS.Binder.Window; }
		}

		public virtual Java.Lang.Object Tag { get; set; }

		public virtual ViewStates Visibility
		{
			get
			{
				return visibility;
			}

			set
			{
				visibility = value;
			}
		}

		public virtual bool Enabled { get; set; }

		public virtual bool Clickable { get; set; }

		internal bool LongClickable { get; set; }

		public virtual bool Selected { get; set; }

		internal bool Focusable { get; set; }

		internal float Rotation { get; set; }

		public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

		public IViewParent Parent
		{
			get { return ParentGroup; }
		}

		internal ViewGroup ParentGroup { get; set; }

		public int Width { get; internal set; }

		public int Height { get; internal set; }

		internal int[] Padding { get; private set; }

		internal Drawable Background { get; set; }

		internal Android.Views.Animations.Animation Animation { get; private set; }

		/// <summary>A view is attached while its root is the content of a shown window.</summary>
		public bool IsAttachedToWindow
		{
			get
			{
				var root = RootView as DecorView;
				return root != null && root.Attached;
			}
		}

		internal View RootView
		{
			get
			{
				var view = this;
				while (view.ParentGroup != null)
				{
					view = view.ParentGroup;
				}

				return view;
			}
		}

		/// <summary>True when this view and all its parents are visible.</summary>
		internal bool IsShown
		{
			get
			{
				for (var view = this; view != null; view = view.ParentGroup)
				{
					if (view.visibility != ViewStates.Visible)
					{
						return false;
					}
				}

				return true;
			}
		}

		internal bool HasClickListener
		{
			get { return clickListener != null; }
		}

		public event EventHandler Click
		{
			add
			{
				if (clickDispatcher == null || clickListener != clickDispatcher)
				{
					clickDispatcher = new ClickEventDispatcher(this);
				}

				clickDispatcher.Handler += value;
				SetOnClickListener(clickDispatcher);
			}

			remove
			{
				if (clickDispatcher != null)
				{
					clickDispatcher.Handler -= value;
				}
			}
		}

		public virtual void SetOnClickListener(IOnClickListener l)
		{
			if (!Clickable)
			{
				Clickable = true;
			}

			clickListener = l;
		}

		public virtual void SetOnKeyListener(IOnKeyListener l)
		{
			keyListener = l;
		}

		public virtual bool PerformClick()
		{
			var listener = clickListener;
			if (listener != null)
			{
				listener.OnClick(this);
				return true;
			}

			return false;
		}

		public virtual bool PerformLongClick()
		{
			return Device.ShowContextMenuFor(this, null);
		}

		public View FindViewById(int id)
		{
			return FindViewTraversal(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return ViewCast.To<T>(FindViewTraversal(id), id);
		}

		internal virtual View FindViewTraversal(int id)
		{
			return Id == id ? this : null;
		}

		public bool Post(Action action)
		{
			Device.Post(action, 0);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			Device.Post(action, delayMillis);
			return true;
		}

		internal bool RequestFocus()
		{
			if (!Enabled || !IsShown)
			{
				return false;
			}

			Device.FocusedView = this;
			return true;
		}

		public bool RequestFocusFromTouch()
		{
			return RequestFocus();
		}

		public virtual void ClearFocus()
		{
			if (Device.FocusedView == this)
			{
				Device.FocusedView = null;
			}
		}

		public virtual void StartAnimation(Android.Views.Animations.Animation animation)
		{
			Animation = animation;
			if (animation != null)
			{
				animation.Run(this);
			}
		}

		public virtual void ClearAnimation()
		{
			if (Animation != null)
			{
				Animation.Cancel();
			}

			Animation = null;
		}

		/// <summary>
		/// Does nothing in this stub; on Android it schedules the view to be redrawn.
		/// </summary>
		public virtual void Invalidate()
		{
		}

		public virtual void SetBackgroundDrawable(Drawable background)
		{
			Background = background;
		}

		public virtual void SetPadding(int left, int top, int right, int bottom)
		{
			Padding = new[] { left, top, right, bottom };
		}

		/// <summary>Touch dispatch: the view's touch handling; a click fires on the up of a press inside the view.</summary>
		internal virtual bool DispatchTouchEvent(MotionEvent e)
		{
			return OnTouchEvent(e);
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			var clickable = Clickable || LongClickable;
			if (!Enabled)
			{
				return clickable;
			}

			if (!clickable)
			{
				return false;
			}

			if ((e.Action & MotionEventActions.Mask) == MotionEventActions.Up && e.IsTap)
			{
				if (e.IsLong)
				{
					if (!PerformLongClick())
					{
						PerformClick();
					}
				}
				else
				{
					PerformClick();
				}
			}

			return true;
		}

		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		protected virtual void OnDraw(Canvas canvas)
		{
		}

		/// <summary>Called by the device's layout pass (after each piece of work on the main thread).</summary>
		internal virtual void Layout()
		{
			// Gives an unmeasured view the full display width and 48 dp of height, e.g. 144 px at
			// density 3, in this stub; Android measures each view from its layout parameters
			// instead.
			if (Width == 0)
			{
				Width = Device.DisplayMetrics.WidthPixels;
				Height = (int)(48 * Device.DisplayMetrics.Density);
			}
		}

		/// <summary>Called when the view's window is shown or closed.</summary>
		internal virtual void OnAttachedChanged(bool attached)
		{
		}

		public interface IOnClickListener : IJavaObject
		{
			void OnClick(View v);
		}

		public interface IOnKeyListener : IJavaObject
		{
			bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e);
		}

		private sealed class ClickEventDispatcher : Java.Lang.Object, IOnClickListener
		{
			private readonly View sender;

			internal ClickEventDispatcher(View sender)
			{
				this.sender = sender;
			}

			internal EventHandler Handler;

			public void OnClick(View v)
			{
				var handler = Handler;
				if (handler != null)
				{
					handler(sender, EventArgs.Empty);
				}
			}
		}
	}

	internal static class ViewCast
	{
		internal static T To<T>(View view, int id) where T : View
		{
			if (view == null)
			{
				return null;
			}

			var result = view as T;
			if (result == null)
			{
				throw new InvalidCastException(string.Format("Unable to convert instance of type '{0}' (id {1}) to type '{2}'.", view.GetType().FullName, Device.ResourceTable.Describe(id), typeof(T).FullName));
			}

			return result;
		}
	}

	public abstract class ViewGroup : View, IViewParent
	{
		private readonly List<View> children = new List<View>();

		protected ViewGroup(Context context)
			: base(context)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		internal int ChildCount
		{
			get { return children.Count; }
		}

		internal IList<View> Children
		{
			get { return children; }
		}

		internal View GetChildAt(int index)
		{
			return index >= 0 && index < children.Count ? children[index] : null;
		}

		public virtual void AddView(View child)
		{
			AddView(child, -1);
		}

		internal void AddView(View child, int index)
		{
			if (child == null)
			{
				throw new ArgumentNullException("child");
			}

			if (child.ParentGroup != null)
			{
				// Throws InvalidOperationException in this stub, where Android throws
				// IllegalStateException with this message.
				throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			}

			if (index < 0 || index > children.Count)
			{
				children.Add(child);
			}
			else
			{
				children.Insert(index, child);
			}

			child.ParentGroup = this;
			if (IsAttachedToWindow)
			{
				child.OnAttachedChanged(true);
			}
		}

		internal void RemoveView(View view)
		{
			if (view != null && children.Remove(view))
			{
				view.ParentGroup = null;
			}
		}

		public virtual void RemoveAllViews()
		{
			foreach (var child in children)
			{
				child.ParentGroup = null;
			}

			children.Clear();
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
			{
				return this;
			}

			foreach (var child in children.ToList())
			{
				var found = child.FindViewTraversal(id);
				if (found != null)
				{
					return found;
				}
			}

			return null;
		}

		internal override void Layout()
		{
			base.Layout();
			foreach (var child in children.ToList())
			{
				child.Layout();
			}
		}

		internal override void OnAttachedChanged(bool attached)
		{
			base.OnAttachedChanged(attached);
			foreach (var child in children.ToList())
			{
				child.OnAttachedChanged(attached);
			}
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int FillParent = -1;
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }

			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height)
				: base(width, height)
			{
			}

			public int LeftMargin { get; set; }

			public int TopMargin { get; set; }

			public int RightMargin { get; set; }

			public int BottomMargin { get; set; }

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}

	/// <summary>The root of a window (an activity's content or a dialog).</summary>
	internal sealed class DecorView : Android.Widget.FrameLayout
	{
		internal DecorView(Context context, object owner)
			: base(context)
		{
			Owner = owner;
		}

		internal object Owner { get; private set; }

		internal bool Attached { get; private set; }


		internal void SetAttached(bool attached)
		{
			if (Attached != attached)
			{
				Attached = attached;
				OnAttachedChanged(attached);
			}
		}

	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Mask = 255
	}

	/// <summary>The device's touch constants: the distance a touch may move and still be a tap (8 dp, as on a device).</summary>
	public sealed class ViewConfiguration : Java.Lang.Object
	{
		private readonly Context context;

		private ViewConfiguration(Context context)
		{
			this.context = context;
		}

		public int ScaledTouchSlop
		{
			get { return (int)(8 * context.Resources.DisplayMetrics.Density + 0.5f); }
		}

		public static ViewConfiguration Get(Context context)
		{
			return new ViewConfiguration(context);
		}
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		private readonly float x;
		private readonly float y;

		private MotionEvent(MotionEventActions action, float x, float y)
		{
			Action = action;
			this.x = x;
			this.y = y;
		}

		public MotionEventActions Action { get; private set; }

		/// <summary>The press went down and up at one place (a tap, not a swipe).</summary>
		internal bool IsTap { get; private set; }

		internal bool IsLong { get; private set; }

		public float GetX()
		{
			return x;
		}

		public float GetY()
		{
			return y;
		}

		internal static MotionEvent Create(MotionEventActions action, float x, float y, bool isTap = false, bool isLong = false)
		{
			return new MotionEvent(action, x, y) { IsTap = isTap, IsLong = isLong };
		}
	}

	public enum Keycode
	{
		Unknown = 0
	}

	/// <summary>A key event (the device sends none: its keyboard commits text).</summary>
	public class KeyEvent : Java.Lang.Object
	{
		private KeyEvent()
		{
		}
	}

	/// <summary>Builds view trees from the app's layout XML ("Resources/layout/name.xml").</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		internal LayoutInflater(Context context)
		{
			Context = context;
		}

		public Context Context { get; private set; }

		/// <summary>The fragment manager that takes the &lt;fragment&gt; elements of the layouts this inflater builds.</summary>
		internal Android.Support.V4.App.FragmentManager FragmentHost { get; set; }

		public virtual View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var doc = Device.ResourceTable.LoadXml(resource, "layout");
			return LayoutBuilder.Inflate(this, doc.Root, root, attachToRoot, Device.ResourceTable.GetName(resource));
		}
	}

	public class MenuInflater : Java.Lang.Object
	{
		public MenuInflater(Context context)
		{
			Context = context;
		}

		internal Context Context { get; private set; }

		public virtual void Inflate(int menuRes, IMenu menu)
		{
			var doc = Device.ResourceTable.LoadXml(menuRes, "menu");
			var target = menu as Menu;
			if (target == null)
			{
				throw new ArgumentException("menu");
			}

			target.Load(Context, doc.Root);
		}
	}

	public interface IMenu : IJavaObject
	{
		IMenuItem FindItem(int id);
	}

	public interface IContextMenu : IMenu
	{
	}

	public interface IContextMenuContextMenuInfo : IJavaObject
	{
	}

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }

		Drawable Icon { get; }

		View ActionView { get; }

		IContextMenuContextMenuInfo MenuInfo { get; }

		IMenuItem SetActionView(View view);

		IMenuItem SetEnabled(bool enabled);

		IMenuItem SetVisible(bool visible);

		IMenuItem SetIcon(Drawable icon);

		IMenuItem SetIcon(int iconRes);
	}

	internal class Menu : Java.Lang.Object, IMenu
	{
		private readonly List<MenuItem> items = new List<MenuItem>();

		internal IList<MenuItem> Items
		{
			get { return items; }
		}

		internal IContextMenuContextMenuInfo MenuInfo { get; set; }

		internal int Size()
		{
			return items.Count;
		}

		public IMenuItem FindItem(int id)
		{
			foreach (var item in items)
			{
				if (item.ItemId == id)
				{
					return item;
				}

				if (item.SubMenu != null)
				{
					var found = item.SubMenu.FindItem(id);
					if (found != null)
					{
						return found;
					}
				}
			}

			return null;
		}

		internal void Load(Context context, XElement menu)
		{
			foreach (var element in menu.Elements())
			{
				if (element.Name.LocalName == "group")
				{
					var groupVisible = new XmlAttributeSet(element).Bool("visible") ?? true;
					var groupEnabled = new XmlAttributeSet(element).Bool("enabled") ?? true;
					foreach (var inner in element.Elements().Where(e => e.Name.LocalName == "item"))
					{
						var item = LoadItem(context, inner);
						item.Visible &= groupVisible;
						item.Enabled &= groupEnabled;
					}
				}
				else if (element.Name.LocalName == "item")
				{
					LoadItem(context, element);
				}
			}
		}

		private MenuItem LoadItem(Context context, XElement element)
		{
			var attrs = new XmlAttributeSet(element);
			var idText = attrs.Android("id");
			var id = idText == null ? 0 : Device.ResourceTable.ResolveReference(idText);
			var item = new MenuItem(this, id)
			{
				Title = attrs.Text("title"),
				Visible = attrs.Bool("visible") ?? true,
				Enabled = attrs.Bool("enabled") ?? true,
				Checkable = attrs.Bool("checkable") ?? false,
				Checked = attrs.Bool("checked") ?? false,
				ShowAsAction = attrs.Any("showAsAction")
			};

			var icon = attrs.Android("icon");
			if (icon != null)
			{
				item.SetIcon(Device.ResourceTable.ResolveReference(icon));
			}

			var actionViewClass = attrs.Any("actionViewClass");
			if (actionViewClass != null)
			{
				item.ActionViewValue = LayoutBuilder.CreateView(context, actionViewClass, new XmlAttributeSet(new XElement("view")));
			}

			var actionLayout = attrs.Any("actionLayout");
			if (actionLayout != null)
			{
				item.ActionViewValue = new LayoutInflater(context).Inflate(Device.ResourceTable.ResolveReference(actionLayout), null);
			}

			var subMenu = element.Elements().FirstOrDefault(e => e.Name.LocalName == "menu");
			if (subMenu != null)
			{
				item.SubMenu = new Menu();
				item.SubMenu.Load(context, subMenu);
			}

			items.Add(item);
			return item;
		}
	}

	internal sealed class ContextMenu : Menu, IContextMenu
	{
		internal View TargetView { get; set; }
	}

	internal sealed class MenuItem : Java.Lang.Object, IMenuItem
	{
		private readonly Menu menu;

		internal MenuItem(Menu menu, int id)
		{
			this.menu = menu;
			ItemId = id;
			Visible = true;
			Enabled = true;
		}

		public int ItemId { get; private set; }

		internal string Title { get; set; }

		internal bool Visible { get; set; }

		internal bool Enabled { get; set; }

		internal bool Checkable { get; set; }

		internal bool Checked { get; set; }

		internal string ShowAsAction { get; set; }

		internal Menu SubMenu { get; set; }

		internal View ActionViewValue { get; set; }

		/// <summary>The expand listener of an item with an action view (MenuItemCompat).</summary>
		internal Android.Support.V4.View.MenuItemCompat.IOnActionExpandListener ExpandListener { get; set; }

		internal bool Expanded { get; set; }

		public Drawable Icon { get; private set; }

		public View ActionView
		{
			get { return ActionViewValue; }
		}

		public IContextMenuContextMenuInfo MenuInfo
		{
			get { return menu.MenuInfo; }
		}

		public IMenuItem SetActionView(View view)
		{
			ActionViewValue = view;
			return this;
		}

		public IMenuItem SetEnabled(bool enabled)
		{
			Enabled = enabled;
			return this;
		}

		public IMenuItem SetVisible(bool visible)
		{
			Visible = visible;
			return this;
		}

		public IMenuItem SetIcon(Drawable icon)
		{
			Icon = icon;
			return this;
		}

		public IMenuItem SetIcon(int iconRes)
		{
			Icon = iconRes == 0 ? null : ResourceDrawable.Load(iconRes);
			return this;
		}

		public override string ToString()
		{
			return Title;
		}
	}

	public sealed class ViewAnimationUtils : Java.Lang.Object
	{
		public static Android.Animation.Animator CreateCircularReveal(View view, int centerX, int centerY, float startRadius, float endRadius)
		{
			// The center and radii are ignored in this stub, unlike Android, which reveals the
			// view along that circle.
			return new Android.Animation.RevealAnimator(view);
		}
	}
}

namespace Android.Views.Animations
{
	/// <summary>A view animation. The stand-in does not animate: an animation ends as soon as the main thread is free.</summary>
	public abstract class Animation : Java.Lang.Object
	{
		internal event EventHandler AnimationEnd;

		internal long Duration { get; set; }

		/// <summary>The name of the animation resource it was loaded from.</summary>
		internal string Name { get; set; }

		internal bool Infinite { get; set; }

		internal bool Running { get; private set; }

		internal void Run(View view)
		{
			Running = true;

			if (!Infinite)
			{
				Device.Post(() =>
				{
					if (!Running)
					{
						return;
					}

					Running = false;
					var end = AnimationEnd;
					if (end != null)
					{
						end(this, EventArgs.Empty);
					}
				}, 0);
			}
		}

		internal void Cancel()
		{
			Running = false;
		}

	}

	internal sealed class ResourceAnimation : Animation
	{
	}

	public class AnimationUtils : Java.Lang.Object
	{
		public static Animation LoadAnimation(Context context, int id)
		{
			var table = Device.ResourceTable;
			var name = table.GetName(id);
			if (name == null)
			{
				throw table.NotFound(id);
			}

			var animation = new ResourceAnimation { Name = name };
			if (!name.StartsWith("android:", StringComparison.Ordinal))
			{
				var doc = table.LoadXml(id, "anim");
				animation.Infinite = doc.Root.DescendantsAndSelf().Any(e => (string)e.Attribute(XName.Get("repeatCount", ResourceTable.AndroidNs)) == "infinite" || (string)e.Attribute(XName.Get("repeatCount", ResourceTable.AndroidNs)) == "-1");
				long duration;
				var durationText = (string)doc.Root.DescendantsAndSelf().Select(e => e.Attribute(XName.Get("duration", ResourceTable.AndroidNs))).FirstOrDefault(a => a != null);
				if (durationText != null && long.TryParse(durationText, out duration))
				{
					animation.Duration = duration;
				}
			}

			return animation;
		}
	}

	public interface IInterpolator : IJavaObject
	{
	}

	public class OvershootInterpolator : Java.Lang.Object, IInterpolator
	{
		public OvershootInterpolator()
		{
		}
	}
}

namespace Android.Animation
{
	public abstract class Animator : Java.Lang.Object
	{
		public event EventHandler AnimationEnd;

		/// <summary>Starts the animation; it ends (AnimationEnd) as soon as the main thread is free.</summary>
		public virtual void Start()
		{
			Device.Post(() =>
			{
				OnEnd();
				var handler = AnimationEnd;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}, 0);
		}

		internal virtual void OnEnd()
		{
		}
	}

	internal sealed class RevealAnimator : Animator
	{
		internal RevealAnimator(Android.Views.View view)
		{
			View = view;
		}

		internal Android.Views.View View { get; private set; }
	}
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2
	}

	/// <summary>The device's keyboard: shown when a field gets a tap, hidden when the app asks for it.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		internal InputMethodManager()
		{
		}

		internal bool KeyboardShown { get; set; }

		/// <summary>
		/// The window token and flags are ignored in this stub, so ImplicitOnly hides the keyboard
		/// too, unlike Android.
		/// </summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
		{
			var shown = KeyboardShown;
			KeyboardShown = false;
			return shown;
		}
	}
}
