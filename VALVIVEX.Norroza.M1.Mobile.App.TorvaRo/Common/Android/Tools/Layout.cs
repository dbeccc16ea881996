using Android.Content;
using Android.Graphics;
using Android.Util;
using System;
using Java.Lang;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools
{
	/// <summary>
	/// Layout tools for XML to view translation.
	/// </summary>
	public static class Layout
	{
		/// <summary>
		/// Gets an attribute value from the attribute set.
		/// </summary>
		/// <typeparam name="T">The generic type of the attribute value.</typeparam>
		/// <param name="context">The Android context.</param>
		/// <param name="attrs">The attribute set to find the attribute value in.</param>
		/// <param name="namespace">The namespace.</param>
		/// <param name="attributeName">The attribute name.</param>
		/// <returns>The attribute value or null if not existing.</returns>
		public static T GetAttributeValue<T>(Context context, IAttributeSet attrs, string @namespace, string attributeName)
		{
			var value = attrs.GetAttributeValue(@namespace, attributeName);

			if (value == null)
			{
				// A missing attribute yields default(T), which is null only for reference types
				// and 0 or false for value types.
				return default(T);
			}

			// A value starting with "@" is taken as a resource id, e.g. "@123" becomes
			// GetString(123); int.Parse throws if the rest is not a number.
			if (value.StartsWith("@"))
			{
				value = context.Resources.GetString(int.Parse(value.Substring(1)));
			}

			// Throws if the string cannot be converted to T.
			return (T)Convert.ChangeType(value, typeof(T));
		}
	}
}
