/*
 * Formats a DateTime as round-trip ISO 8601 text using the "O" format specifier.
 */
using System;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public static class DateTimeExtensions
	{
		public static string ToISOString(this DateTime value)
		{
			return value.ToString("O");
		}
	}
}
