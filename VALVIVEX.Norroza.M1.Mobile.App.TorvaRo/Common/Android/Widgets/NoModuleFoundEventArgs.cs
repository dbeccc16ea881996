using System;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Widgets
{
	/// <summary>
	/// Event data of TextModuleView.NoModuleFound: the code of the text module that was not found.
	/// </summary>
	public class NoModuleFoundEventArgs : EventArgs
	{
		/// <summary>
		/// Lower-cased, without the leading marker or the trailing whitespace.
		/// </summary>
		public string Code { get; set; }
	}
}
