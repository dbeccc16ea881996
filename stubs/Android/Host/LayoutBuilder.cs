// Stand-in for Mono.Android's layout inflation: builds the view tree of a layout XML of the app. Element names map to
// the stand-in's views (TextView, Button, ListView, LinearLayout, ...), fully qualified names to the support views or to
// the app's own view classes (constructed with (Context, IAttributeSet)); <fragment>, <include> and <merge> work as on
// Android.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
	public class InflateException : Exception
	{
		public InflateException(string message, Exception inner) : base(message, inner)
		{
		}

		public InflateException(string message) : base(message)
		{
		}
	}

	internal static class LayoutBuilder
	{
		private static readonly Dictionary<string, Type> views = new Dictionary<string, Type>(StringComparer.Ordinal)
		{
			{ "View", typeof(View) },
			{ "TextView", typeof(TextView) },
			{ "EditText", typeof(EditText) },
			{ "Button", typeof(Button) },
			{ "ImageView", typeof(ImageView) },
			{ "CheckBox", typeof(CheckBox) },
			{ "RadioButton", typeof(RadioButton) },
			{ "RadioGroup", typeof(RadioGroup) },
			{ "Spinner", typeof(Spinner) },
			{ "ListView", typeof(ListView) },
			{ "ExpandableListView", typeof(ExpandableListView) },
			{ "LinearLayout", typeof(LinearLayout) },
			{ "RelativeLayout", typeof(RelativeLayout) },
			{ "FrameLayout", typeof(FrameLayout) },
			{ "ProgressBar", typeof(ProgressBar) },
			{ "WebView", typeof(Android.Webkit.WebView) },
			{ "android.support.v7.widget.Toolbar", typeof(Android.Support.V7.Widget.Toolbar) },
			{ "android.support.v7.widget.CardView", typeof(Android.Support.V7.Widget.CardView) },
			{ "android.support.v7.widget.SearchView", typeof(Android.Support.V7.Widget.SearchView) },
			{ "android.support.v7.widget.LinearLayoutCompat", typeof(Android.Support.V7.Widget.LinearLayoutCompat) },
			{ "android.support.design.widget.FloatingActionButton", typeof(Android.Support.Design.Widget.FloatingActionButton) },
			{ "android.support.v4.view.ViewPager", typeof(Android.Support.V4.View.ViewPager) },
			{ "android.support.v4.view.PagerTabStrip", typeof(Android.Support.V4.View.PagerTabStrip) },
			{ "android.support.v4.view.PagerTitleStrip", typeof(Android.Support.V4.View.PagerTitleStrip) }
		};

		internal static View Inflate(LayoutInflater inflater, XElement root, ViewGroup parent, bool attachToRoot, string layoutName)
		{
			try
			{
				if (root.Name.LocalName == "merge")
				{
					if (parent == null || !attachToRoot)
					{
						throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
					}

					InflateChildren(inflater, root, parent);
					return parent;
				}

				var view = root.Name.LocalName == "fragment" ? CreateFragment(inflater, root, parent) : CreateFromElement(inflater, root, parent);
				var group = view as ViewGroup;
				if (group != null)
				{
					InflateChildren(inflater, root, group);
				}

				if (parent != null && attachToRoot)
				{
					parent.AddView(view);
					return parent;
				}

				return view;
			}
			catch (InflateException)
			{
				throw;
			}
			catch (Exception e)
			{
				var info = (System.Xml.IXmlLineInfo)root;
				throw new InflateException("Binary XML file Resources/layout/" + layoutName + ".xml: Error inflating: " + e.Message, e);
			}
		}

		private static void InflateChildren(LayoutInflater inflater, XElement element, ViewGroup parent)
		{
			foreach (var child in element.Elements())
			{
				var name = child.Name.LocalName;
				// The stub skips <requestFocus> entirely; Android gives focus to the enclosing
				// view.
				if (name == "requestFocus")
				{
					continue;
				}

				if (name == "fragment")
				{
					parent.AddView(CreateFragment(inflater, child, parent));
					continue;
				}

				if (name == "include")
				{
					parent.AddView(Include(inflater, child, parent));
					continue;
				}

				var view = CreateFromElement(inflater, child, parent);
				var group = view as ViewGroup;
				if (group != null)
				{
					InflateChildren(inflater, child, group);
				}

				parent.AddView(view);
			}
		}

		private static View Include(LayoutInflater inflater, XElement element, ViewGroup parent)
		{
			var layout = (string)element.Attribute("layout");
			if (layout == null)
			{
				throw new InflateException("You must specify a layout in the include tag: <include layout=\"@layout/layoutID\" />");
			}

			var id = Device.ResourceTable.ResolveReference(layout);
			var doc = Device.ResourceTable.LoadXml(id, "layout");
			// Unlike Android, an included layout whose root is <merge> throws here, since
			// attachToRoot is false; Android merges its children into the parent.
			var view = Inflate(inflater, doc.Root, parent, false, Device.ResourceTable.GetName(id));
			var attrs = new XmlAttributeSet(element);
			// Only id and visibility carry over from the include tag; on Android its layout_width
			// and layout_height also replace the included root's.
			var includeId = attrs.Android("id");
			if (includeId != null)
			{
				view.Id = Device.ResourceTable.ResolveReference(includeId);
			}

			switch (attrs.Android("visibility"))
			{
				case "gone": view.Visibility = ViewStates.Gone; break;
				case "invisible": view.Visibility = ViewStates.Invisible; break;
				case "visible": view.Visibility = ViewStates.Visible; break;
			}

			return view;
		}

		private static View CreateFragment(LayoutInflater inflater, XElement element, ViewGroup parent)
		{
			var attrs = new XmlAttributeSet(element);
			var className = attrs.Android("name") ?? (string)element.Attribute("class");
			if (className == null)
			{
				throw new InflateException("<fragment> needs android:name or class");
			}

			var idText = attrs.Android("id");
			var id = idText == null ? 0 : Device.ResourceTable.ResolveReference(idText);
			var tag = attrs.Android("tag");
			var host = inflater.FragmentHost as Android.Support.V4.App.FragmentManagerImpl;
			if (host == null)
			{
				throw new InflateException("<fragment> " + className + " needs a FragmentActivity (or a fragment) as its host");
			}

			return host.CreateFromLayout(inflater.Context, className, id, tag, parent);
		}

		private static View CreateFromElement(LayoutInflater inflater, XElement element, ViewGroup parent)
		{
			var name = element.Name.LocalName;
			if (name == "view")
			{
				name = (string)element.Attribute("class") ?? name;
			}

			var attrs = new XmlAttributeSet(element);
			var view = CreateView(inflater.Context, name, attrs);
			// The stub sets params even on a parentless root view, which Android leaves without
			// any.
			view.LayoutParameters = CreateLayoutParams(attrs, parent);
			return view;
		}

		internal static View CreateView(Context context, string name, IAttributeSet attrs)
		{
			Type type;
			if (!views.TryGetValue(name, out type))
			{
				type = name.Contains(".") ? Java.Lang.Class.ForName(name) : null;
			}

			if (type == null || !typeof(View).IsAssignableFrom(type))
			{
				throw new InflateException("Error inflating class " + name + ((attrs is XmlAttributeSet) ? " (" + ((XmlAttributeSet)attrs).Describe() + ")" : string.Empty));
			}

			var constructor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
			if (constructor == null)
			{
				throw new InflateException("Error inflating class " + name + ": it has no constructor (Context, IAttributeSet)");
			}

			try
			{
				return (View)constructor.Invoke(new object[] { context, attrs });
			}
			catch (TargetInvocationException e)
			{
				throw new InflateException("Error inflating class " + name + ": " + e.InnerException.Message, e.InnerException);
			}
		}

		/// <summary>
		/// Only width, height and LinearLayout weight are read; margins, gravity and RelativeLayout
		/// rules are ignored, whereas Android's parent builds its own params from all layout_
		/// attributes.
		/// </summary>
		private static ViewGroup.LayoutParams CreateLayoutParams(XmlAttributeSet attrs, ViewGroup parent)
		{
			var width = Size(attrs.Android("layout_width"));
			var height = Size(attrs.Android("layout_height"));
			if (parent is LinearLayout)
			{
				float weight;
				var weightText = attrs.Android("layout_weight");
				return weightText != null && float.TryParse(weightText, NumberStyles.Float, CultureInfo.InvariantCulture, out weight)
					? new LinearLayout.LayoutParams(width, height, weight)
					: new LinearLayout.LayoutParams(width, height);
			}

			return new ViewGroup.MarginLayoutParams(width, height);
		}

		private static int Size(string value)
		{
			switch (value)
			{
				// A missing or unparsable size gives wrap_content here; Android throws instead.
				case null:
				case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
				case "match_parent":
				case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
				default:
					try
					{
						return (int)ResourceTable.ParseDimension(Device.ResourceTable.ResolveValueText("dimen", value));
					}
					catch (FormatException)
					{
						return ViewGroup.LayoutParams.WrapContent;
					}
			}
		}

	}
}
