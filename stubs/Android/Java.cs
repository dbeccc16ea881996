// Stand-in for Mono.Android: the Java.* types (Java.Lang, Java.IO, Java.Util) and Android.Runtime that the app calls,
// written as plain .NET classes. No Java VM stands behind them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
		public GeneratedEnumAttribute()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	public static class Extensions
	{
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			if (instance == null)
			{
				return null;
			}

			var result = instance as TResult;
			if (result == null)
			{
				throw new InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.", instance.GetType().FullName, typeof(TResult).FullName));
			}

			return result;
		}
	}
}

namespace Java.Lang
{
	using Android.Runtime;

	public class Object : IJavaObject
	{
		public Object()
		{
		}

		/// <summary>
		/// Ignores both arguments in this stub; Mono.Android wraps the given JNI handle and takes
		/// ownership of it as the transfer value says.
		/// </summary>
		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
		}

		public IntPtr Handle
		{
			// Always zero in this stub, whereas in Mono.Android a live object's Handle is the JNI
			// reference to its Java peer.
			get { return IntPtr.Zero; }
		}

		internal bool IsDisposed { get; private set; }

		/// <summary>
		/// Only marks the object as disposed here; Mono.Android also releases the JNI reference to
		/// the Java peer.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			IsDisposed = true;
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public static Object FromArray<T>(T[] value)
		{
			return value == null ? null : new JavaArray(value.Cast<object>().ToArray());
		}

		public T[] ToArray<T>()
		{
			var array = this as JavaArray;
			if (array == null)
			{
				throw new InvalidCastException("The Java object is not an array.");
			}

			return array.Items.Cast<T>().ToArray();
		}

		public static implicit operator Object(int value)
		{
			return new Integer(value);
		}

		public static implicit operator Object(long value)
		{
			return new Long(value);
		}

		public static explicit operator int(Object value)
		{
			if (value is Integer)
			{
				return ((Integer)value).Value;
			}

			if (value is Long)
			{
				return checked((int)((Long)value).Value);
			}

			throw new InvalidCastException(value == null ? "null cannot be converted to int." : "Unable to convert instance of type '" + value.GetType().FullName + "' to int.");
		}
	}

	/// <summary>java.lang.Integer, the box of an int.</summary>
	public sealed class Integer : Object
	{
		internal Integer(int value)
		{
			Value = value;
		}

		internal int Value { get; private set; }

		public override bool Equals(object obj)
		{
			return obj is Integer && ((Integer)obj).Value == Value;
		}

		public override int GetHashCode()
		{
			return Value;
		}

		public override string ToString()
		{
			return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>java.lang.Long, the box of a long.</summary>
	public sealed class Long : Object
	{
		internal Long(long value)
		{
			Value = value;
		}

		internal long Value { get; private set; }

		public override bool Equals(object obj)
		{
			return obj is Long && ((Long)obj).Value == Value;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	internal sealed class JavaArray : Object
	{
		internal JavaArray(object[] items)
		{
			Items = items;
		}

		internal object[] Items { get; private set; }
	}

	public interface ICharSequence : IJavaObject, IEnumerable<char>
	{
		char CharAt(int index);

		int Length();

		ICharSequence SubSequenceFormatted(int start, int end);

		string ToString();
	}

	public static class ICharSequenceExtensions
	{
		public static string SubSequence(this ICharSequence self, int start, int end)
		{
			if (self == null)
			{
				throw new ArgumentNullException("self");
			}

			return self.SubSequenceFormatted(start, end).ToString();
		}
	}

	public sealed class String : Object, ICharSequence
	{
		private readonly string value;

		public String(string value)
		{
			this.value = value ?? string.Empty;
		}

		public char CharAt(int index)
		{
			return value[index];
		}

		public int Length()
		{
			return value.Length;
		}

		public ICharSequence SubSequenceFormatted(int start, int end)
		{
			CharSequences.CheckRange(start, end, value.Length);
			return new String(value.Substring(start, end - start));
		}

		public IEnumerator<char> GetEnumerator()
		{
			return value.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			return value;
		}

		public override bool Equals(object obj)
		{
			return obj is String && ((String)obj).value == value;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}
	}

	internal static class CharSequences
	{
		internal static void CheckRange(int start, int end, int length)
		{
			// Throws .NET's IndexOutOfRangeException, where Java's subSequence throws
			// StringIndexOutOfBoundsException (Java.Lang.StringIndexOutOfBoundsException in
			// Mono.Android), so a catch written for the Java type does not see it here.
			if (start < 0 || end < start || end > length)
			{
				throw new IndexOutOfRangeException(string.Format("start {0}, end {1}, length {2}", start, end, length));
			}
		}

		internal static string ToString(ICharSequence text)
		{
			return text == null ? null : text.ToString();
		}
	}

	public sealed class Class : Object
	{
		private static readonly Dictionary<string, Type> byName = new Dictionary<string, Type>(StringComparer.Ordinal);

		private Class(Type type)
		{
			Type = type;
			Name = JavaName(type);
		}

		internal Type Type { get; private set; }

		public string Name { get; private set; }

		public static Class FromType(Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			return new Class(type);
		}

		/// <summary>The Java name of a managed type: the [Register] name, else the lower-cased namespace and the type name.</summary>
		internal static string JavaName(Type type)
		{
			var register = type.GetCustomAttribute<RegisterAttribute>(false);
			if (register != null && !string.IsNullOrEmpty(register.Name))
			{
				return register.Name.Replace('/', '.');
			}

			var name = type.Name;
			var declaring = type.DeclaringType;
			while (declaring != null)
			{
				name = declaring.Name + "_" + name;
				declaring = declaring.DeclaringType;
			}

			var outer = type;
			while (outer.DeclaringType != null)
			{
				outer = outer.DeclaringType;
			}

			return string.IsNullOrEmpty(outer.Namespace) ? name : outer.Namespace.ToLowerInvariant() + "." + name;
		}

		/// <summary>Finds the managed type with this Java name or .NET full name among the loaded assemblies.</summary>
		internal static Type ForName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			lock (byName)
			{
				Type found;
				if (byName.TryGetValue(name, out found))
				{
					return found;
				}

				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (assembly.IsDynamic)
					{
						continue;
					}

					Type[] types;
					try
					{
						types = assembly.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = e.Types.Where(t => t != null).ToArray();
					}

					foreach (var type in types)
					{
						if (string.Equals(type.FullName, name, StringComparison.Ordinal)
							|| (typeof(Object).IsAssignableFrom(type) && string.Equals(JavaName(type), name, StringComparison.Ordinal)))
						{
							byName[name] = type;
							return type;
						}
					}
				}

				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (assembly.IsDynamic)
					{
						continue;
					}

					Type[] types;
					try
					{
						types = assembly.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = e.Types.Where(t => t != null).ToArray();
					}

					// This second pass ignores case, which Java's case-sensitive Class.forName
					// does not do; when nothing matches, this returns null rather than throwing
					// ClassNotFoundException.
					var match = types.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase)
						|| (typeof(Object).IsAssignableFrom(t) && string.Equals(JavaName(t), name, StringComparison.OrdinalIgnoreCase)));
					if (match != null)
					{
						byName[name] = match;
						return match;
					}
				}

				return null;
			}
		}
	}

	/// <summary>java.lang.RuntimeException, thrown where Android throws one.</summary>
	public class RuntimeException : System.Exception
	{
		/// <summary>
		/// Derives from System.Exception in this stub, not from Java.Lang.Throwable as in
		/// Mono.Android, so a catch of Java.Lang.Exception or Java.Lang.Throwable misses it here.
		/// </summary>
		public RuntimeException(string message) : base(message)
		{
		}

		public RuntimeException(string message, System.Exception inner) : base(message, inner)
		{
		}
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		private readonly string path;

		public File(string path)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			this.path = path;
		}

		public File(File parent, string child)
			: this(parent == null ? child : System.IO.Path.Combine(parent.path, child))
		{
		}

		public File(string parent, string child)
			: this(parent == null ? child : System.IO.Path.Combine(parent, child))
		{
		}

		public virtual string AbsolutePath
		{
			// Path.GetFullPath also resolves "." and ".." segments, which Java's getAbsolutePath
			// leaves as they are.
			get { return System.IO.Path.GetFullPath(path); }
		}

		public virtual string Path
		{
			get { return path; }
		}

		public virtual string Name
		{
			get { return System.IO.Path.GetFileName(path.TrimEnd('/')); }
		}

		public virtual bool Exists()
		{
			return System.IO.File.Exists(path) || System.IO.Directory.Exists(path);
		}

		public virtual bool Delete()
		{
			try
			{
				if (System.IO.File.Exists(path))
				{
					System.IO.File.Delete(path);
					return true;
				}

				if (System.IO.Directory.Exists(path) && !System.IO.Directory.EnumerateFileSystemEntries(path).Any())
				{
					System.IO.Directory.Delete(path);
					return true;
				}
			}
			catch (System.IO.IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}

			return false;
		}

		public virtual bool Mkdirs()
		{
			if (System.IO.Directory.Exists(path) || System.IO.File.Exists(path))
			{
				return false;
			}

			try
			{
				System.IO.Directory.CreateDirectory(path);
				return true;
			}
			catch (System.IO.IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		public override string ToString()
		{
			return path;
		}
	}
}

namespace Java.Util
{
	public class Date : Java.Lang.Object
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>A date at local midnight: year since 1900, month from 0.</summary>
		public Date(int year, int month, int date)
		{
			var local = new DateTime(1900 + year, 1, 1, 0, 0, 0, DateTimeKind.Local).AddMonths(month).AddDays(date - 1);
			Time = (long)(local.ToUniversalTime() - Epoch).TotalMilliseconds;
		}

		/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
		public virtual long Time { get; set; }

		public override string ToString()
		{
			// Leaves out the time zone that Java's Date.toString prints between the time and the
			// year.
			return Epoch.AddMilliseconds(Time).ToLocalTime().ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
