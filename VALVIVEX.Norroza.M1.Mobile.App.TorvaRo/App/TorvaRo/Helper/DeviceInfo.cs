using System;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper
{
	/// <summary>
	/// Identification of the device the app runs on.
	/// </summary>
	public class DeviceInfo
	{
		/// <summary>
		/// Nothing here checks, formats or fills in these values; either may be null.
		/// </summary>
		public string Id { get; set; }

		public string Name { get; set; }
	}
}
