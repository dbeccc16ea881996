using System;
using System.IO;
using System.Linq;
using EService;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Tests.Service;
using Xunit;
using Device = Android.Host.Device;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.OnDevice
{
	/// <summary>Jobs on the device past the start: a message's details, the file-type settings, writing patient-file entries.</summary>
	[Collection("EService")]
	public class ScreenJobTests : IDisposable
	{
		private readonly EServiceFixture fixture;
		private readonly string dataPath = Path.Combine(Path.GetTempPath(), "torvaro-device-" + Guid.NewGuid().ToString("N"));
		private readonly Newtonsoft.Json.Linq.JArray patientFile;
		private readonly int storedEntries;

		public ScreenJobTests(EServiceFixture fixture)
		{
			this.fixture = fixture;
			patientFile = PracticeData.ArrayOf(fixture.Server.Data.FindPatient(1001), "patientFile");
			storedEntries = patientFile.Count;
		}

		/// <summary>Stops the app, forgets its data folder and the entries a test wrote, so that the other tests see the sample as it is.</summary>
		public void Dispose()
		{
			Device.Stop();
			Device.Configure(false, false);
			if (Directory.Exists(dataPath))
			{
				Directory.Delete(dataPath, true);
			}

			lock (fixture.Server.Data.Gate)
			{
				while (patientFile.Count > storedEntries)
				{
					patientFile.Last.Remove();
				}
			}
		}

		/// <summary>Logs in, opens the first patient's file tab and its add button, with the documentation licence set by the test itself.</summary>
		private void OpenPatientFileLicensed()
		{
			DeviceSteps.LogInToMainScreen(fixture);
			DeviceSteps.OpenFirstPatient();
			Device.Back();
			Device.Item("list", 0); // a second time: the screen draws the patient the app holds
			DeviceSteps.Shows("textViewPatientName: TextView \"Erika Mustermann\"");
			Device.Tap("buttonPatientFile");
			DeviceSteps.Shows("listViewFileData: ExpandableListView");
			Assert.Null(Device.FindView("buttonAddMedicalData"));

			Device.RunOnMainThread(() => GlobalContext.CurrentContext.SetActivationState(ApplicationModule.Documentation, ActivationState.Activated));
			Device.Tap("buttonContact");
			Device.Tap("buttonPatientFile");
			Device.Tap("buttonAddMedicalData");
		}

		[Fact]
		public void MessageOfTheNewsOpensItsDetails()
		{
			DeviceSteps.LogInToMainScreen(fixture, dataPath);
			Device.Item("drawerMenu", 3);
			DeviceSteps.Shows("[0] chkCheck=[ ] txtFeed=\"Neue Version der mobilen App\"");

			Device.Item("ListView", 0);

			DeviceSteps.Shows("textViewHeader: TextView \"Neue Version der mobilen App\"");
			Assert.IsType<MessageDetailsActivity>(Device.CurrentActivity);
			Assert.Contains("webViewContent: WebView \"Textbausteine mit Auswahl- und Eingabefeldern.\"", Device.Screen());
		}

		[Fact]
		public void HiddenFileTypeLeavesTheMedicalDataTab()
		{
			DeviceSteps.LogInToMainScreen(fixture, dataPath);
			Device.Item("drawerMenu", 6);
			Device.Tap("PATIENT_FILE_TYPES");
			DeviceSteps.Shows("[1] patientFileViewableItemsType=\"B\" patientFileViewableItemsName=\"Befund\"");

			Device.Tap("patientFileViewableItemsVisibleOption", 1);
			Device.Back();
			Device.Back();
			DeviceSteps.OpenFirstPatient();
			Device.Tap("buttonMedicalData");

			DeviceSteps.Shows("listViewMedicalData: ExpandableListView 10 rows");
			var screen = Device.Screen();
			Assert.Contains("textViewLeft=\"Diagnose\"", screen);
			Assert.DoesNotContain("textViewLeft=\"Befund\"", screen);
		}

		/// <summary>From the shown add button: a text entry, saved; the day's file lists it.</summary>
		private static void WriteTextEntry()
		{
			Device.Menu("itemtype");
			DeviceSteps.Shows("[4] patientFileViewableItemsType=\"TXT\"");
			Device.Item("patientFileTypeList", 4);
			DeviceSteps.Shows("== PatientFileEntryActivity \"Text\"");
			Device.Type("TEXT_MODULE_VIEW", "Kontrolle in zwei Wochen.");
			Device.Menu("boot_menu_item_save");

			DeviceSteps.Shows("txtInfoMedical=\"Kontrolle in zwei Wochen.\"");
			Assert.IsType<PatientFileActivity>(Device.CurrentActivity);
		}

		[Fact]
		public void LicensedUserWritesATextEntryAndThePatientScreenShowsIt()
		{
			OpenPatientFileLicensed();
			WriteTextEntry();

			Device.Back();

			DeviceSteps.Shows("textViewRight=\"5\"");
			Assert.Contains("txtInfoMedical=\"Kontrolle in zwei Wochen.\"", Device.Screen());
			DeviceSteps.Shows("textViewPatientName: TextView \"Erika Mustermann\"");
			Assert.Equal(2, Device.Activities.Count(a => a is MainActivity || a is PatientDetailsActivity));
			Assert.Empty(Device.Crashes);
		}

		[Fact]
		public void OnATabletInLandscapeTheListsPatientPaneShowsTheNewEntry()
		{
			Device.Configure(true, true);
			DeviceSteps.LogInToMainScreen(fixture);
			Device.RunOnMainThread(() => GlobalContext.CurrentContext.SetActivationState(ApplicationModule.Documentation, ActivationState.Activated));
			DeviceSteps.OpenFirstAppointmentList();
			DeviceSteps.Shows("textViewPatientName: TextView \"Erika Mustermann\"");
			Device.Tap("buttonPatientFile");
			Device.Tap("buttonAddMedicalData");
			WriteTextEntry();

			Device.Back();

			DeviceSteps.Shows("textViewRight=\"5\"");
			Assert.IsType<MainActivity>(Device.CurrentActivity);
			Assert.Contains("list: MyListView 4 rows", Device.Screen());
		}

		[Fact]
		public void LicensedUserStoresAPhotoFromTheCamera()
		{
			OpenPatientFileLicensed();
			Device.Menu("itemimage");
			DeviceSteps.Shows("== PatientFileEntryActivity \"Foto\"");
			Assert.Contains(Device.Intents, i => i.Action == "android.media.action.IMAGE_CAPTURE");
			Device.Menu("boot_menu_item_save");

			DeviceSteps.Shows("[4] txtHour=\"00:00\" txtType=\"Foto\"");
			var stored = (Newtonsoft.Json.Linq.JObject)patientFile.Last;
			Assert.Equal("DAT", (string)stored["TYPEINTERNAL"]);
			var image = Convert.FromBase64String((string)stored["ATTACHMENTS"].Single()["BODY"]["DATA"]);
			Assert.Equal(new byte[] { 0xFF, 0xD8 }, image.Take(2));
		}
	}
}
