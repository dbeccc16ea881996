/*
 * Runs the app end to end on the device against the eService fixture. DeviceSteps logs in or opens
 * a patient, and Device taps, types and reads the screen dump. Each test then checks the text of
 * that dump, the current activity and that no crash was recorded. The tests share one fixture
 * through the xUnit collection and stop the device after each test.
 */
using System;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo;
using VALVIVEX.Norroza.M1.Mobile.Tests.Service;
using Xunit;
using Device = Android.Host.Device;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.OnDevice
{
	/// <summary>The start of the app on the device against the eService stand-in: login, the main screen's drawer, a patient.</summary>
	[Collection("EService")]
	public class StartTests : IDisposable
	{
		private readonly EServiceFixture fixture;
		public StartTests(EServiceFixture fixture) { this.fixture = fixture; }

		public void Dispose()
		{
			Device.Stop();
		}

		[Fact]
		public void LoginOpensTheDrawerWithTheDaysListsAndTheirCounts()
		{
			DeviceSteps.LogInToMainScreen(fixture);

			DeviceSteps.Shows("[0] + groupName=\"Terminlisten\" itemCount=\"4\"");
			DeviceSteps.Shows("[1] + groupName=\"Wartezimmer\" itemCount=\"4\"");
			DeviceSteps.Shows("[2] + groupName=\"Recall\" itemCount=\"3\"");
			// Groups are expanded from last to first so that opening one does not shift the
			// positions of the groups still to be tapped.
			Device.Item("drawerMenu", 2);
			Device.Item("drawerMenu", 1);
			Device.Item("drawerMenu", 0);

			var screen = Device.Screen();
			// With all groups expanded, each child follows its group, and each group's count is
			// the sum of its children's counts. For example, the two waiting rooms give 3 plus 1,
			// which is the waiting-room group's 4.
			Assert.Contains("[1]     childName=\"Sprechstunde Dr. Hartmann\" itemCount=\"4\"", screen);
			Assert.Contains("[3]     childName=\"Wartezimmer Hauptpraxis\" itemCount=\"3\"", screen);
			Assert.Contains("[4]     childName=\"Wartezimmer Zweigpraxis\" itemCount=\"1\"", screen);
			Assert.Contains("[6]     childName=\"Recall Vorsorge\" itemCount=\"2\"", screen);
			Assert.Contains("[7]     childName=\"Recall Nachsorge\" itemCount=\"1\"", screen);
			Assert.Empty(Device.Crashes);
		}

		[Fact]
		public void WrongPasswordShowsTheErrorAndStaysOnTheLoginScreen()
		{
			DeviceSteps.LogIn(fixture, "falsch");

			DeviceSteps.Shows("-- dialog \"Anmeldung fehlgeschlagen\" --");
			Assert.Contains("message: Benutzername oder Passwort ist falsch, oder die Life ID ist unbekannt.", Device.Screen());
			// A failed login leaves the login screen as the only activity, and its establishments
			// list stays empty.
			Assert.IsType<LoginActivity>(Device.CurrentActivity);
			Assert.Single(Device.Activities);
			Assert.Contains("listViewEstablishments: ListView 0 rows", Device.Screen());
		}

		[Fact]
		public void ChangedLifeIdIsUsedByTheNextLogin()
		{
			DeviceSteps.LogIn(fixture, EServiceFixture.Password);
			DeviceSteps.Shows("listViewEstablishments: ListView 3 rows");

			// After a working login has filled the establishments, the life id is changed in the
			// settings and the login is repeated. Failing now, with the list emptied, shows that
			// the new id was used and the old list was not kept.
			Device.Tap("buttonEServiceSettings");
			DeviceSteps.Shows("== EServiceSettingsActivity");
			Device.Clear("editTextLifeId");
			Device.Type("editTextLifeId", "1111111");
			Device.Back();
			Device.Tap("buttonLogin");

			DeviceSteps.Shows("-- dialog \"Anmeldung fehlgeschlagen\" --");
			Assert.Contains("listViewEstablishments: ListView 0 rows", Device.Screen());
		}

		[Fact]
		public void PatientOfAnAppointmentListShowsNameAndContactData()
		{
			DeviceSteps.LogInToMainScreen(fixture);

			DeviceSteps.OpenFirstPatient();

			Assert.IsType<PatientDetailsActivity>(Device.CurrentActivity);
			var screen = Device.Screen();
			Assert.Contains("textViewPhone: TextView \"+49 030 1234567\"", screen);
			Assert.Contains("textViewPhone: TextView \"+49 0171 9876543\"", screen);
			Assert.Contains("textViewAddress: TextView \"Lindenstraße 40, 10115 Berlin\"", screen);
			Assert.Contains("textViewEmail: TextView \"erika.mustermann@example.org\"", screen);
			Assert.Empty(Device.Crashes);
		}
	}
}
