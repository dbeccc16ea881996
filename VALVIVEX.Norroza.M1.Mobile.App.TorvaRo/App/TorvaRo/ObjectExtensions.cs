/*
 * Wraps any .NET object in a Java.Lang.Object so it can pass through Android APIs that take Java
 * objects, and unwraps it again. Only JavaHolder instances can be unwrapped.
 */
using System;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public class JavaHolder : Java.Lang.Object
	{
		public readonly object Instance;

		public JavaHolder(object instance)
		{
			Instance = instance;
		}
	}

	public static class ObjectExtensions
	{
		public static TObject ToNetObject<TObject>(this Java.Lang.Object value)
		{
			if (value == null)
				return default(TObject);

			if (!(value is JavaHolder))
				throw new InvalidOperationException("Unable to convert to .NET object. Only Java.Lang.Object created with .ToJavaObject() can be converted.");

			return (TObject)((JavaHolder)value).Instance;
		}

		public static Java.Lang.Object ToJavaObject<TObject>(this TObject value)
		{
			// Null references become null, but value types are always wrapped, so 0.ToJavaObject()
			// gives a holder, not null.
			if (Equals(value, default(TObject)) && !typeof(TObject).IsValueType)
				return null;

			return new JavaHolder(value);
		}
	}
}
