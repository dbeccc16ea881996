// Stand-in for Mono.Android: Android.Content (Context, Intent, shared preferences, dialog interfaces),
// Android.Content.Res (Resources read from the app's values XML, assets) and Android.Content.PM.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.Runtime;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater";
		public const string InputMethodService = "input_method";

		public virtual Resources Resources
		{
			get { return Device.AppResources; }
		}

		public virtual AssetManager Assets
		{
			get { return Device.Assets; }
		}

		public virtual Java.IO.File FilesDir
		{
			get
			{
				var dir = new Java.IO.File(Device.FilesPath);
				dir.Mkdirs();
				return dir;
			}
		}

		public virtual PackageManager PackageManager
		{
			get { return Device.PackageManager; }
		}

		public virtual string PackageName
		{
			get { return Device.PackageName; }
		}

		public virtual Resources.Theme Theme
		{
			get { return Device.DefaultTheme; }
		}

		public virtual Context ApplicationContext
		{
			get { return Device.Application; }
		}

		public virtual ContentResolver ContentResolver
		{
			get { return Device.ContentResolver; }
		}

		public string GetString(int resId)
		{
			return Resources.GetString(resId);
		}

		public string GetString(int resId, params Java.Lang.Object[] formatArgs)
		{
			return Resources.GetString(resId, formatArgs);
		}

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case LayoutInflaterService:
					return new Android.Views.LayoutInflater(this);
				case InputMethodService:
					return Device.InputMethodManager;
				default:
					// Any service name other than the two constants gives null in this stub, while
					// Android returns a manager for each of its documented system service names,
					// such as "clipboard" or "window".
					return null;
			}
		}

		public virtual void StartActivity(Intent intent)
		{
			Device.StartActivity(this, intent, -1);
		}
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper(Context @base)
		{
			BaseContext = @base;
		}

		public Context BaseContext { get; private set; }
	}

	/// <summary>The device's content resolver (it answers the secure settings).</summary>
	public abstract class ContentResolver : Java.Lang.Object
	{
	}

	internal sealed class DeviceContentResolver : ContentResolver
	{
	}

	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 0x00000001,
		GrantWriteUriPermission = 0x00000002,
		NoHistory = 0x40000000,
		SingleTop = 0x20000000,
		NewTask = 0x10000000,
		ClearTop = 0x04000000,
		ReorderToFront = 0x00020000,
		ClearTask = 0x00008000
	}

	public sealed class ComponentName : Java.Lang.Object
	{
		internal ComponentName(string pkg, string cls)
		{
			PackageName = pkg;
			ClassName = cls;
		}

		internal string PackageName { get; private set; }

		internal string ClassName { get; private set; }

		public override string ToString()
		{
			return "ComponentInfo{" + PackageName + "/" + ClassName + "}";
		}
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";

		private readonly Dictionary<string, object> extras = new Dictionary<string, object>(StringComparer.Ordinal);

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent(Context packageContext, Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			ComponentType = type;
			// This stub ignores packageContext and takes the package from the device; Android
			// builds the component from the given context's package name.
			Component = new ComponentName(Device.PackageName, Java.Lang.Class.JavaName(type));
		}

		internal Intent(Intent other)
		{
			Action = other.Action;
			Data = other.Data;
			Type = other.Type;
			Flags = other.Flags;
			Component = other.Component;
			ComponentType = other.ComponentType;
			foreach (var pair in other.extras)
			{
				extras[pair.Key] = pair.Value;
			}
		}

		public virtual string Action { get; set; }

		internal Android.Net.Uri Data { get; set; }

		internal string Type { get; set; }

		internal ActivityFlags Flags { get; set; }

		internal ComponentName Component { get; set; }

		internal Type ComponentType { get; set; }

		internal IEnumerable<KeyValuePair<string, object>> ExtraEntries
		{
			get { return extras; }
		}

		public virtual Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public virtual Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public virtual Intent PutExtra(string name, string value)
		{
			extras[name] = value;
			return this;
		}

		public virtual Intent PutExtra(string name, bool value)
		{
			extras[name] = value;
			return this;
		}

		public virtual Intent PutExtra(string name, long value)
		{
			extras[name] = value;
			return this;
		}

		public virtual Intent PutExtra(string name, byte[] value)
		{
			extras[name] = value;
			return this;
		}

		public virtual Intent PutExtra(string name, Android.OS.IParcelable value)
		{
			extras[name] = value;
			return this;
		}

		public virtual string GetStringExtra(string name)
		{
			object value;
			return extras.TryGetValue(name, out value) ? value as string : null;
		}

		public virtual bool GetBooleanExtra(string name, bool defaultValue)
		{
			object value;
			return extras.TryGetValue(name, out value) && value is bool ? (bool)value : defaultValue;
		}

		public virtual long GetLongExtra(string name, long defaultValue)
		{
			object value;
			return extras.TryGetValue(name, out value) && value is long ? (long)value : defaultValue;
		}

		public virtual byte[] GetByteArrayExtra(string name)
		{
			object value;
			return extras.TryGetValue(name, out value) ? value as byte[] : null;
		}

		internal object GetExtra(string name)
		{
			object value;
			return extras.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>The activity that handles this intent on the device, or null.</summary>
		public virtual ComponentName ResolveActivity(PackageManager pm)
		{
			// This stub ignores pm and asks the device; Android queries the given package manager.
			return Device.Resolve(this);
		}

		public override string ToString()
		{
			var text = new StringBuilder("Intent {");
			if (Action != null)
			{
				text.Append(" act=").Append(Action);
			}

			if (Data != null)
			{
				text.Append(" dat=").Append(Data);
			}

			if (Type != null)
			{
				text.Append(" typ=").Append(Type);
			}

			if (Component != null)
			{
				text.Append(" cmp=").Append(Component.ClassName);
			}

			if (extras.Count > 0)
			{
				text.Append(" (has extras)");
			}

			return text.Append(" }").ToString();
		}
	}

	public interface IDialogInterface : IJavaObject
	{
		void Cancel();

		void Dismiss();
	}

	public interface IDialogInterfaceOnShowListener : IJavaObject
	{
		void OnShow(IDialogInterface dialog);
	}

	public enum DialogButtonType
	{
		Neutral = -3,
		Negative = -2,
		Positive = -1
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; private set; }
	}

	public interface ISharedPreferences : IJavaObject
	{
		IDictionary<string, object> All { get; }

		bool Contains(string key);

		ISharedPreferencesEditor Edit();

		void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);

		void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
	}

	public interface ISharedPreferencesEditor : IJavaObject
	{
		bool Commit();

		ISharedPreferencesEditor PutBoolean(string key, bool value);

		ISharedPreferencesEditor PutString(string key, string value);
	}

	public interface ISharedPreferencesOnSharedPreferenceChangeListener : IJavaObject
	{
		void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x0080,
		KeyboardHidden = 0x0020,
		ScreenSize = 0x0400
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3
	}

	/// <summary>The device's package manager: the app's activities and the other apps installed (phone, mail, maps, camera).</summary>
	public abstract class PackageManager : Java.Lang.Object
	{
	}

	internal sealed class DevicePackageManager : PackageManager
	{
	}
}

namespace Android.Content.Res
{
	using Android.Graphics;
	using Android.Graphics.Drawables;

	public class Resources : Java.Lang.Object
	{
		internal Resources()
		{
		}

		private static ResourceTable Table
		{
			get { return Device.ResourceTable; }
		}

		public virtual Android.Util.DisplayMetrics DisplayMetrics
		{
			get { return Device.DisplayMetrics; }
		}

		public virtual Configuration Configuration
		{
			get { return Device.Configuration; }
		}

		public virtual string GetString(int id)
		{
			return Table.GetString(id);
		}

		public virtual string GetString(int id, params Java.Lang.Object[] formatArgs)
		{
			return JavaFormat.Format(Table.GetString(id), formatArgs == null ? new object[0] : formatArgs.Cast<object>().ToArray());
		}

		public virtual string GetText(int id)
		{
			return Table.GetString(id);
		}

		internal string[] GetStringArray(int id)
		{
			return Table.GetStringArray(id);
		}

		public virtual Color GetColor(int id)
		{
			return Table.GetColor(id);
		}

		public virtual float GetDimension(int id)
		{
			return Table.GetDimension(id);
		}

		public virtual Drawable GetDrawable(int id)
		{
			return ResourceDrawable.Load(id);
		}

		/// <summary>The app's theme; styles are not applied by the stand-in.</summary>
		public sealed class Theme : Java.Lang.Object
		{
			internal Theme(int styleId)
			{
				StyleId = styleId;
			}

			internal int StyleId { get; private set; }
		}

		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message)
			{
			}
		}
	}

	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2
	}

	/// <summary>The device's configuration: its size and orientation.</summary>
	public sealed class Configuration : Java.Lang.Object
	{
		internal Configuration()
		{
		}

		public int SmallestScreenWidthDp { get; internal set; }

		internal int ScreenWidthDp { get; set; }

		internal int ScreenHeightDp { get; set; }

		public Orientation Orientation { get; internal set; }
	}

	/// <summary>The app's assets, embedded in the app assembly as "Assets/...".</summary>
	public sealed class AssetManager : Java.Lang.Object
	{
		internal AssetManager()
		{
		}

		public Stream Open(string fileName)
		{
			var stream = Device.ResourceTable.OpenEmbedded("Assets/" + fileName);
			if (stream == null)
			{
				throw new FileNotFoundException(fileName);
			}

			return stream;
		}

		internal bool Exists(string fileName)
		{
			return Device.ResourceTable.HasEmbedded("Assets/" + fileName);
		}
	}

	/// <summary>java.util.Formatter's conversions used by Android format strings (%s, %d, %1$s, %%), else .NET's {0}.</summary>
	internal static class JavaFormat
	{
		internal static string Format(string format, object[] args)
		{
			if (format == null)
			{
				return null;
			}

			if (!format.Contains("%"))
			{
				// A format without % goes through .NET's {0} placeholders here, so a brace in the
				// text can throw; java.util.Formatter leaves such text unchanged and ignores the
				// extra arguments.
				return args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args);
			}

			var result = new StringBuilder();
			var next = 0;
			for (var i = 0; i < format.Length; i++)
			{
				var c = format[i];
				if (c != '%' || i + 1 >= format.Length)
				{
					result.Append(c);
					continue;
				}

				var j = i + 1;
				if (format[j] == '%')
				{
					result.Append('%');
					i = j;
					continue;
				}

				if (format[j] == 'n')
				{
					result.Append('\n');
					i = j;
					continue;
				}

				var index = -1;
				var start = j;
				while (j < format.Length && char.IsDigit(format[j]))
				{
					j++;
				}

				if (j < format.Length && format[j] == '$' && j > start)
				{
					index = int.Parse(format.Substring(start, j - start), CultureInfo.InvariantCulture) - 1;
					j++;
				}
				else
				{
					j = start;
				}

				var spec = new StringBuilder();
				while (j < format.Length && !char.IsLetter(format[j]))
				{
					spec.Append(format[j]);
					j++;
				}

				if (j >= format.Length)
				{
					result.Append(format.Substring(i));
					break;
				}

				var conversion = format[j];
				// A missing argument prints as "null" here; java.util.Formatter throws
				// MissingFormatArgumentException instead.
				var arg = index >= 0 ? (index < args.Length ? args[index] : null) : (next < args.Length ? args[next++] : null);
				var text = arg == null ? "null" : arg.ToString();
				var precision = spec.ToString();
				// This stub drops the width and flags in spec and applies precision only to %f,
				// and every other conversion prints arg.ToString(); java.util.Formatter honours
				// them all, so %5d, %.2s or %x (hex) print differently there.
				if ((conversion == 'f') && precision.StartsWith(".", StringComparison.Ordinal))
				{
					double number;
					if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					{
						text = number.ToString("F" + precision.Substring(1), CultureInfo.CurrentCulture);
					}
				}

				result.Append(text);
				i = j;
			}

			return result.ToString();
		}
	}
}
