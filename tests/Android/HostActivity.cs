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
			return DeviceSteps.Open<HostActivity>();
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

	/// <summary>
	/// Steps on the device that wait for the state they need. Device.Start, Launch and Execute wait until the whole
	/// thread pool is idle, which it never is while the test runner's own threads block on it; so the tests start an
	/// activity through the app's context and wait on the screen instead.
	/// </summary>
	internal static class DeviceSteps
	{
		/// <summary>Stops the device, loads the app and opens the activity as the launcher opens it.</summary>
		public static T Open<T>() where T : Activity
		{
			Device.Stop();
			Device.Load(typeof(VALVIVEX.Norroza.M1.Mobile.Resource).Assembly);
			Device.RunOnMainThread(() => Application.Context.StartActivity(new Intent(Application.Context, typeof(T))));
			Assert.True(Device.WaitUntil(() => Device.CurrentActivity is T), "the activity " + typeof(T).Name + " did not open");
			return (T)Device.CurrentActivity;
		}

		/// <summary>Waits until the screen shows the text.</summary>
		public static void Shows(string text)
		{
			Assert.True(Device.WaitUntil(() => Device.Screen().Contains(text), 30000), "The screen does not show " + text + Environment.NewLine + Device.Screen());
		}
	}
}
