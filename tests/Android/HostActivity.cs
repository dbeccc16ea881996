using System;
using Android.App;
using Android.Content;
using Android.Views;
using Xunit;
using Device = Android.Host.Device;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.OnDevice
{
	/// <summary>A test's own screen on the device: it shows the one view the test puts on it.</summary>
	public class HostActivity : Activity
	{
		/// <summary>Starts the device afresh with an empty host screen.</summary>
		public static HostActivity Start()
		{
			Device.Stop();
			Device.Load(typeof(VALVIVEX.Norroza.M1.Mobile.Resource).Assembly);
			return Device.Launch<HostActivity>();
		}

		/// <summary>Makes a view on the main thread, gives it the id of a layout (so the device finds it by that name) and shows it.</summary>
		public T Show<T>(Func<Context, T> create, int id) where T : View
		{
			T view = null;
			Device.RunOnMainThread(() =>
			{
				view = create(this);
				view.Id = id;
				SetContentView(view);
			});
			return view;
		}
	}

	/// <summary>Steps on the device that wait for the state they need.</summary>
	internal static class DeviceSteps
	{
		/// <summary>Waits until the screen shows the text.</summary>
		public static void Shows(string text)
		{
			Assert.True(Device.WaitUntil(() => Device.Screen().Contains(text), 30000), "The screen does not show " + text + Environment.NewLine + Device.Screen());
		}
	}
}
