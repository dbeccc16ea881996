using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo;
using VALVIVEX.Norroza.M1.Mobile.Tests.Service;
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
			// Stop comes first, so no activity of an earlier test is left when the resources are
			// loaded and the host is launched.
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
			// This waits up to 30000 ms. On failure the whole screen goes into the message, so the
			// log shows what was there instead.
			Assert.True(Device.WaitUntil(() => Device.Screen().Contains(text), 30000), "The screen does not show " + text + Environment.NewLine + Device.Screen());
		}

		/// <summary>The number of the shown list row with the text.</summary>
		public static int RowOf(string text)
		{
			// Rows read "[n] ..." once trimmed; the first matching row wins, and no match throws.
			// For "[12] textViewLeft=\"X\"" the result is 12.
			var row = Device.Screen().Split('\n').Select(x => x.Trim()).First(x => x.StartsWith("[") && x.Contains(text));
			return int.Parse(row.Substring(1, row.IndexOf(']') - 1));
		}

		/// <summary>The launcher screen (on a data folder of its own, if one is named); the Life ID and server go in through the eService settings, then user and password.</summary>
		public static void LogIn(EServiceFixture fixture, string password, string dataPath = null)
		{
			Device.Start(typeof(VALVIVEX.Norroza.M1.Mobile.Resource).Assembly, dataPath);
			Assert.IsType<LoginActivity>(Device.CurrentActivity);
			Device.Tap("buttonEServiceSettings");
			Shows("== EServiceSettingsActivity");
			// The field may still hold an earlier value, so it is cleared first and only the typed
			// one remains.
			Device.Clear("editTextLifeId");
			Device.Type("editTextLifeId", EServiceFixture.LifeId);
			Device.Clear("editTextLifeServer");
			Device.Type("editTextLifeServer", fixture.Server.Server);
			// Back leaves the settings, and the wait makes sure the login screen is back before
			// the user is typed.
			Device.Back();
			Shows("== LoginActivity");

			Device.Clear("editTextUser");
			Device.Type("editTextUser", EServiceFixture.User);
			Device.Type("editTextPassword", password);
			Device.Tap("buttonLogin");
		}

		/// <summary>Logs in with the sample user and chooses the practice and the configuration "Standard".</summary>
		public static void LogInToMainScreen(EServiceFixture fixture, string dataPath = null)
		{
			LogIn(fixture, EServiceFixture.Password, dataPath);
			Shows("[0] textViewLeft=\"Gemeinschaftspraxis Hartmann & Brandt\"");
			Device.Item("listViewEstablishments", 0);
			Shows("[0] textViewLeft=\"Standard\"");
			Device.Item("listViewConfigurations", 0);
			Shows("== MainActivity");
		}

		/// <summary>From the main screen, once the drawer has the day's counts: the first appointment list.</summary>
		public static void OpenFirstAppointmentList()
		{
			Shows("[0] + groupName=\"Terminlisten\" itemCount=\"4\"");
			// Row 0 is the group "Terminlisten". Opening it makes row 1 its first list.
			Device.Item("drawerMenu", 0);
			Device.Item("drawerMenu", 1);
			Shows("list: MyListView 4 rows");
		}

		/// <summary>From the main screen: the first patient of the first appointment list.</summary>
		public static void OpenFirstPatient()
		{
			OpenFirstAppointmentList();
			Device.Item("list", 0);
			Shows("textViewPatientName: TextView \"Erika Mustermann\"");
		}
	}
}
