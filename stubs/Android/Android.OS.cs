// Stand-in for Mono.Android: Android.OS, Android.Net, Android.Provider, Android.Preferences and Android.Util,
// as far as the app calls them. Preferences are kept per app in memory and, when the device names a data folder,
// in an XML file there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Host;
using Android.Runtime;

namespace Android
{
	/// <summary>The framework's resource ids (android.R) that the app names.</summary>
	public sealed class Resource
	{
		public sealed class Animation
		{
			public const int FadeIn = 17432576;
			public const int FadeOut = 17432577;
		}

		public sealed class Id
		{
			public const int Home = 16908332;
		}
	}
}

namespace Android.OS
{
	public interface IBinder : Android.Runtime.IJavaObject
	{
	}

	/// <summary>A window's token.</summary>
	public sealed class Binder : Java.Lang.Object, IBinder
	{
		internal static readonly Binder Window = new Binder();
	}

	public sealed class Bundle : Java.Lang.Object
	{
		public Bundle()
		{
		}
	}

	public interface IParcelable : IJavaObject
	{
	}

	public class Message : Java.Lang.Object
	{
	}

	public enum BuildVersionCodes
	{
		Lollipop = 21,
		M = 23,
		N = 24,
		O = 26,
		P = 28
	}

	public class Build : Java.Lang.Object
	{
		public static string Model
		{
			get { return Device.Model; }
		}

		public class VERSION : Java.Lang.Object
		{
			public static BuildVersionCodes SdkInt
			{
				get { return Device.SdkInt; }
			}
		}
	}

	/// <summary>android.os.AsyncTask (aliased by the app, not used).</summary>
	public abstract class AsyncTask : Java.Lang.Object
	{
	}
}

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		public static Uri Parse(string uriString)
		{
			if (uriString == null)
			{
				throw new ArgumentNullException("uriString");
			}

			return new StringUri(uriString);
		}

		internal abstract string Scheme { get; }

		/// <summary>The file a file: or content: URI stands for on the device, or null.</summary>
		internal abstract string LocalPath { get; }
	}

	internal sealed class StringUri : Uri
	{
		private readonly string text;

		internal StringUri(string text, string localPath = null)
		{
			this.text = text;
			if (localPath == null && text.StartsWith("file://", StringComparison.Ordinal))
			{
				localPath = text.Substring("file://".Length);
			}

			LocalPathValue = localPath;
		}

		private string LocalPathValue { get; set; }

		internal override string LocalPath
		{
			get { return LocalPathValue; }
		}

		internal override string Scheme
		{
			get
			{
				var colon = text.IndexOf(':');
				return colon > 0 ? text.Substring(0, colon) : null;
			}
		}

		public override string ToString()
		{
			return text;
		}

		public override bool Equals(object obj)
		{
			return obj is StringUri && ((StringUri)obj).text == text;
		}

		public override int GetHashCode()
		{
			return text.GetHashCode();
		}
	}
}

namespace Android.Provider
{
	public sealed class MediaStore : Java.Lang.Object
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";
	}

	public sealed class Settings : Java.Lang.Object
	{
		public sealed class Secure : Java.Lang.Object
		{
			public const string AndroidId = "android_id";

			/// <summary>A secure setting of the device; the device answers its id (android_id).</summary>
			public static string GetString(Android.Content.ContentResolver resolver, string name)
			{
				// This stub ignores resolver and gives null for every name but android_id; Android
				// reads any secure setting through the resolver.
				return name == AndroidId ? Device.AndroidId : null;
			}
		}
	}
}

namespace Android.Preferences
{
	public class PreferenceManager : Java.Lang.Object
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context)
		{
			// This stub ignores context and uses the device's package name; Android takes the
			// package name from the given context.
			return Device.GetSharedPreferences(Device.PackageName + "_preferences");
		}
	}
}

namespace Android.Host
{
	/// <summary>One preferences file of the app: values in memory, saved as XML in the device's data folder if it has one.</summary>
	internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		private readonly object sync = new object();
		private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.Ordinal);
		private readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();
		private readonly string file;

		internal SharedPreferences(string name, string folder)
		{
			Name = name;
			if (folder != null)
			{
				file = System.IO.Path.Combine(folder, "shared_prefs", name + ".xml");
				Load();
			}
		}

		internal string Name { get; private set; }

		public IDictionary<string, object> All
		{
			get
			{
				lock (sync)
				{
					return new Dictionary<string, object>(values);
				}
			}
		}

		public bool Contains(string key)
		{
			lock (sync)
			{
				return values.ContainsKey(key);
			}
		}

		public ISharedPreferencesEditor Edit()
		{
			return new Editor(this);
		}

		internal T Get<T>(string key, T defValue)
		{
			lock (sync)
			{
				object value;
				if (!values.TryGetValue(key, out value))
				{
					return defValue;
				}

				if (!(value is T))
				{
					// A value of another type throws InvalidCastException here, where Android's
					// typed getters throw ClassCastException.
					throw new InvalidCastException(string.Format("The preference '{0}' holds a {1}, not a {2}.", key, value.GetType().Name, typeof(T).Name));
				}

				return (T)value;
			}
		}

		public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
		{
			lock (sync)
			{
				if (!listeners.Contains(listener))
				{
					// This stub holds listeners by strong reference, so a registered listener
					// stays alive until it is unregistered; Android keeps them only weakly, so an
					// otherwise unreferenced listener can be collected there and stop hearing
					// changes.
					listeners.Add(listener);
				}
			}
		}

		public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
		{
			lock (sync)
			{
				listeners.Remove(listener);
			}
		}

		private void Apply(Dictionary<string, object> changes, HashSet<string> removed, bool clear)
		{
			List<string> changedKeys = new List<string>();
			ISharedPreferencesOnSharedPreferenceChangeListener[] toNotify;

			lock (sync)
			{
				if (clear)
				{
					changedKeys.AddRange(values.Keys);
					values.Clear();
				}

				foreach (var key in removed)
				{
					if (values.Remove(key) && !changedKeys.Contains(key))
					{
						changedKeys.Add(key);
					}
				}

				foreach (var pair in changes)
				{
					object old;
					if (!values.TryGetValue(pair.Key, out old) || !Equals(old, pair.Value))
					{
						values[pair.Key] = pair.Value;
						if (!changedKeys.Contains(pair.Key))
						{
							changedKeys.Add(pair.Key);
						}
					}
				}

				Save();
				toNotify = listeners.ToArray();
			}

			if (changedKeys.Count > 0 && toNotify.Length > 0)
			{
				// Listeners are called on the main thread.
				Device.RunOnUiThread(() =>
				{
					foreach (var key in changedKeys)
					{
						foreach (var listener in toNotify)
						{
							listener.OnSharedPreferenceChanged(this, key);
						}
					}
				});
			}
		}

		private void Load()
		{
			if (file == null || !File.Exists(file))
			{
				return;
			}

			var doc = XDocument.Load(file);
			foreach (var element in doc.Root.Elements())
			{
				var key = (string)element.Attribute("name");
				if (key == null)
				{
					continue;
				}

				var value = (string)element.Attribute("value");
				switch (element.Name.LocalName)
				{
					case "string": values[key] = element.Value; break;
					case "boolean": values[key] = bool.Parse(value); break;
					case "int": values[key] = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
					case "long": values[key] = long.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
					case "float": values[key] = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
				}
			}
		}

		private void Save()
		{
			if (file == null)
			{
				return;
			}

			var map = new XElement("map");
			foreach (var pair in values)
			{
				var value = pair.Value;
				if (value is string)
				{
					map.Add(new XElement("string", new XAttribute("name", pair.Key), (string)value));
				}
				else if (value is bool)
				{
					map.Add(new XElement("boolean", new XAttribute("name", pair.Key), new XAttribute("value", (bool)value ? "true" : "false")));
				}
				else if (value is int)
				{
					map.Add(new XElement("int", new XAttribute("name", pair.Key), new XAttribute("value", value)));
				}
				else if (value is long)
				{
					map.Add(new XElement("long", new XAttribute("name", pair.Key), new XAttribute("value", value)));
				}
				else if (value is float)
				{
					map.Add(new XElement("float", new XAttribute("name", pair.Key), new XAttribute("value", ((float)value).ToString(System.Globalization.CultureInfo.InvariantCulture))));
				}
			}

			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
			new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(file);
		}

		private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			private readonly SharedPreferences owner;
			private readonly Dictionary<string, object> changes = new Dictionary<string, object>(StringComparer.Ordinal);
			private readonly HashSet<string> removed = new HashSet<string>(StringComparer.Ordinal);
			private bool clear;

			internal Editor(SharedPreferences owner)
			{
				this.owner = owner;
			}

			public bool Commit()
			{
				owner.Apply(changes, removed, clear);
				changes.Clear();
				removed.Clear();
				clear = false;
				// This stub never returns false: a failed save throws out of Apply, while
				// Android's commit reports a failed write by returning false.
				return true;
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value)
			{
				return Put(key, value);
			}

			public ISharedPreferencesEditor PutString(string key, string value)
			{
				if (value == null)
				{
					return Remove(key);
				}

				return Put(key, value);
			}

			private ISharedPreferencesEditor Put(string key, object value)
			{
				removed.Remove(key);
				changes[key] = value;
				return this;
			}

			private ISharedPreferencesEditor Remove(string key)
			{
				changes.Remove(key);
				removed.Add(key);
				return this;
			}
		}
	}
}

namespace Android.Util
{
	public interface IAttributeSet : IJavaObject
	{
		string GetAttributeValue(string @namespace, string name);
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
		Pt = 3,
		In = 4,
		Mm = 5
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; internal set; }

		internal float ScaledDensity { get; set; }

		internal int WidthPixels { get; set; }

		internal int HeightPixels { get; set; }

		internal float Xdpi { get; set; }
	}

	public class TypedValue : Java.Lang.Object
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Px: return value;
				case ComplexUnitType.Dip: return value * metrics.Density;
				case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
				case ComplexUnitType.Pt: return value * metrics.Xdpi * (1.0f / 72);
				case ComplexUnitType.In: return value * metrics.Xdpi;
				case ComplexUnitType.Mm: return value * metrics.Xdpi * (1.0f / 25.4f);
				default: return 0;
			}
		}

		internal static ComplexUnitType UnitOf(string suffix)
		{
			switch (suffix)
			{
				case "dp":
				case "dip": return ComplexUnitType.Dip;
				case "sp": return ComplexUnitType.Sp;
				case "pt": return ComplexUnitType.Pt;
				case "in": return ComplexUnitType.In;
				case "mm": return ComplexUnitType.Mm;
				default: return ComplexUnitType.Px;
			}
		}
	}

	/// <summary>The attributes of one element of a layout or menu XML. Values that reference resources read "@id" as in compiled XML.</summary>
	internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		internal XmlAttributeSet(XElement element)
		{
			Element = element;
		}

		internal XElement Element { get; private set; }

		public string GetAttributeValue(string @namespace, string name)
		{
			var attribute = @namespace == null
				? Element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)
				: Element.Attribute(XName.Get(name, @namespace));
			if (attribute == null)
			{
				return null;
			}

			var value = attribute.Value;
			if (value.StartsWith("@", StringComparison.Ordinal))
			{
				var id = Device.ResourceTable.ResolveReference(value);
				if (id != 0)
				{
					return "@" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
			}

			return value;
		}

		/// <summary>The raw value of an android: attribute, or null.</summary>
		internal string Android(string name)
		{
			var attribute = Element.Attribute(XName.Get(name, ResourceTable.AndroidNs));
			return attribute == null ? null : attribute.Value;
		}

		/// <summary>The raw value of an attribute of any namespace (app:, res-auto, android:), or null.</summary>
		internal string Any(string name)
		{
			var attribute = Element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
			return attribute == null ? null : attribute.Value;
		}

		/// <summary>The text of an attribute: a string resource or the literal.</summary>
		internal string Text(string name)
		{
			var value = Android(name);
			if (value == null)
			{
				return null;
			}

			if (value.StartsWith("@", StringComparison.Ordinal) && !value.StartsWith("@@", StringComparison.Ordinal))
			{
				var id = Device.ResourceTable.ResolveReference(value);
				if (id == 0)
				{
					throw new Android.Content.Res.Resources.NotFoundException("Unknown reference " + value + " in " + Describe());
				}

				return Device.ResourceTable.GetString(id);
			}

			return ResourceTable.Unescape(value);
		}

		internal bool? Bool(string name)
		{
			var value = Device.ResourceTable.ResolveValueText("bool", Android(name));
			if (value == null)
			{
				return null;
			}

			return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
		}

		internal string Describe()
		{
			var info = (System.Xml.IXmlLineInfo)Element;
			return "<" + Element.Name.LocalName + ">" + (info.HasLineInfo() ? " line " + info.LineNumber : string.Empty);
		}
	}
}
