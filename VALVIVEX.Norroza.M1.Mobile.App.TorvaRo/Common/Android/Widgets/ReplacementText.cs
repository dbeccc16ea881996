using System;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Widgets
{
	/// <summary>
	/// A text module of a TextModuleView: the key (code) and the text that replaces it.
	/// </summary>
	public class ReplacementText
	{
		/// <summary>
		/// Matched case-insensitively and without the leading marker.
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// For a selection module, options are separated by commas.
		/// </summary>
		public string Text { get; set; }
	}
}
