using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Widget;
using EService;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Tests.Service;
using Xunit;
using Device = Android.Host.Device;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.OnDevice
{
	/// <summary>Jobs on the device past the start: the news, the benefits, the file-type settings, writing patient-file entries.</summary>
	[Collection("EService")]
	public class ScreenJobTests : IDisposable
	{
		private readonly EServiceFixture fixture;
		/// <summary>
		/// Each instance gets a new temporary folder; tests that pass it to login start with an
		/// empty app data folder, and Dispose deletes it.
		/// </summary>
		private readonly string dataPath = Path.Combine(Path.GetTempPath(), "torvaro-device-" + Guid.NewGuid().ToString("N"));
		private readonly Newtonsoft.Json.Linq.JArray patientFile;
		private readonly int storedEntries;
		/// <summary>
		/// Filled by Change and run by Dispose while it holds the data's lock.
		/// </summary>
		private readonly List<Action> restore = new List<Action>();

		public ScreenJobTests(EServiceFixture fixture)
		{
			this.fixture = fixture;
			patientFile = PracticeData.ArrayOf(fixture.Server.Data.FindPatient(1001), "patientFile");
			storedEntries = patientFile.Count;
		}

		/// <summary>Stops the app, forgets its data folder, the entries a test wrote and its changes to the data, so that the other tests see the sample as it is.</summary>
		public void Dispose()
		{
			// The device is stopped and idle before its folder is deleted and the data restored.
			// Configure(false, false) undoes the Configure(true, true) of the tablet tests.
			Device.Stop();
			Device.WaitIdle();
			Device.Configure(false, false);
			if (Directory.Exists(dataPath))
			{
				Directory.Delete(dataPath, true);
			}

			// This is the same lock Change takes to write, so trimming and undoing are not
			// interleaved with those writes.
			lock (fixture.Server.Data.Gate)
			{
				// New entries sit at the end: if a test saved one entry, the count is
				// storedEntries + 1, and one removal of the last entry restores it.
				while (patientFile.Count > storedEntries)
				{
					patientFile.Last.Remove();
				}

				// The undos run in the order Change recorded them.
				restore.ForEach(x => x());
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
			// Without the documentation licence there is no add button. The test sets the licence
			// itself, then goes to the contact tab and back before tapping the button.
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

		/// <summary>Changes a value of the stand-in's data (null removes it) until the test ends.</summary>
		private void Change(Newtonsoft.Json.Linq.JObject owner, string name, string value)
		{
			// The old value is read before the lock is taken; the undo writes it back into the
			// same owner object.
			var old = owner[name];
			lock (fixture.Server.Data.Gate)
			{
				owner[name] = value;
				// A null value does not stay as a null: the property is removed entirely.
				if (value == null)
				{
					owner.Remove(name);
				}
			}

			restore.Add(() => owner[name] = old);
		}

		[Fact]
		public void DeletedMessagesOfTwoChannelsStayDeleted()
		{
			DeviceSteps.LogInToMainScreen(fixture, dataPath);
			Device.Item("drawerMenu", 3);
			DeviceSteps.Shows("ListView: ListView 4 rows");
			// Rows 1 and 2 are checked and deleted, so the news list goes from 4 to 2 rows.
			Device.Tap("chkCheck", 1);
			Device.Tap("chkCheck", 2);
			Device.Menu("menuToolsDelete");
			DeviceSteps.Shows("ListView: ListView 2 rows");

			// Leaving for drawer item 4 and opening the news again reloads the list; the returned
			// screen must still lack both deleted titles.
			Device.Execute("item drawerMenu 4");
			var screen = Device.Execute("item drawerMenu 3");

			Assert.Contains("ListView: ListView 2 rows", screen);
			Assert.DoesNotContain("Wartungsfenster eService", screen);
			Assert.DoesNotContain("Praxis zwischen den Feiertagen", screen);
		}

		[Fact]
		public void FeedWithOnlyFutureMessagesSaysThereAreNone()
		{
			var channels = PracticeData.Array((Newtonsoft.Json.Linq.JObject)fixture.Server.Data.Root["news"], "channels");
			// Every item of every news channel gets a date five days ahead, so the feed holds only
			// future messages and must show 0 rows and the empty text.
			foreach (var item in channels.SelectMany(c => PracticeData.Array(c, "items")).ToList())
			{
				Change(item, "pubDate", "@today+5 08:00");
			}

			DeviceSteps.LogInToMainScreen(fixture, dataPath);
			var screen = Device.Execute("item drawerMenu 3");

			Assert.Contains("ListView: ListView 0 rows", screen);
			Assert.Contains("InfoText: TextView \"Keine Nachrichten vorhanden.\"", screen);
		}

		[Fact]
		public void BenefitWithoutAMultiplierCountsOne()
		{
			DeviceSteps.LogInToMainScreen(fixture);
			// Joins drawer item 4's "value: TextView" lines with "|", so two readings compare as
			// one string.
			Func<string> monthValues = () => string.Join("|", Device.Execute("item drawerMenu 4").Split('\n').Where(l => l.Contains("value: TextView")));
			var withMultiplierOne = monthValues();
			// F5005 is removed from every benefit of every patient; the values must equal the
			// first reading, which this test names withMultiplierOne.
			foreach (var benefit in fixture.Server.Data.Array("patients").SelectMany(p => PracticeData.Array(p, "benefits")))
			{
				Change(benefit, "F5005", null);
			}

			Assert.Equal(withMultiplierOne, monthValues());
			// This checks that the compared reading holds value lines at all, so the equality
			// above did not compare two empty strings.
			Assert.Contains("thirdvalue: TextView", withMultiplierOne);
		}

		/// <summary>Logs in and opens Einstellungen, Aktentypen, in the sample's order.</summary>
		private void OpenFileTypeSettings()
		{
			DeviceSteps.LogInToMainScreen(fixture, dataPath);
			Device.Item("drawerMenu", 6);
			Device.Tap("PATIENT_FILE_TYPES");
			DeviceSteps.Shows("[1] patientFileViewableItemsType=\"B\" patientFileViewableItemsName=\"Befund\"");
		}

		[Fact]
		public void HiddenFileTypeLeavesTheMedicalDataTab()
		{
			OpenFileTypeSettings();

			// Row 1 is Befund. Unchecking its visibility and going back twice returns to the main
			// screen.
			Device.Tap("patientFileViewableItemsVisibleOption", 1);
			Device.Back();
			Device.Back();
			DeviceSteps.OpenFirstPatient();
			Device.Tap("buttonMedicalData");

			// With Befund hidden, the medical data tab must still list Diagnose and show 10 rows.
			DeviceSteps.Shows("listViewMedicalData: ExpandableListView 10 rows");
			var screen = Device.Screen();
			Assert.Contains("textViewLeft=\"Diagnose\"", screen);
			Assert.DoesNotContain("textViewLeft=\"Befund\"", screen);
		}

		[Fact]
		public void MoveUpPutsTheFileTypeOnePlaceHigherAndLeavingKeepsIt()
		{
			OpenFileTypeSettings();

			// Row 1, Befund, moves up to 0. The second move-up acts on the top row and must leave
			// the order as it is: Befund at 0, Anamnese at 1.
			Device.LongPress("listView", 1);
			Device.Menu("menu_fileTypes_move_up");
			Device.LongPress("listView", 0);
			Device.Menu("menu_fileTypes_move_up");
			Device.Back();
			// Reopening the settings shows whether the order was kept after leaving.
			Device.Tap("PATIENT_FILE_TYPES");

			DeviceSteps.Shows("[0] patientFileViewableItemsType=\"B\" patientFileViewableItemsName=\"Befund\"");
			Assert.Contains("[1] patientFileViewableItemsType=\"A\" patientFileViewableItemsName=\"Anamnese\"", Device.Screen());
		}

		/// <summary>From the shown add button: a text entry, saved; the day's file lists it.</summary>
		private static void WriteTextEntry()
		{
			Device.Menu("itemtype");
			// Row 4 of the type list is the text type, TXT.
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
			// The row is found by its text, not by a fixed number.
			Device.LongPress("patient_file_fragment_list", DeviceSteps.RowOf("Kontrolle in zwei Wochen."));
			Device.Menu("patient_file_fragment_context_show_full");
			DeviceSteps.Shows("-- dialog \"Text\" --");
			Assert.Contains("message: Kontrolle in zwei Wochen.", Device.Screen());
			Device.Tap("positive");
			Assert.Empty(Device.Dialogs);

			Device.Back();

			DeviceSteps.Shows("textViewRight=\"5\"");
			Assert.Contains("txtInfoMedical=\"Kontrolle in zwei Wochen.\"", Device.Screen());
			DeviceSteps.Shows("textViewPatientName: TextView \"Erika Mustermann\"");
			// The activity list must hold exactly two screens that are MainActivity or
			// PatientDetailsActivity.
			Assert.Equal(2, Device.Activities.Count(a => a is MainActivity || a is PatientDetailsActivity));
			Assert.Empty(Device.Crashes);
		}

		[Fact]
		public void OnATabletInLandscapeTheListsPatientPaneShowsTheNewEntry()
		{
			// Tablet in landscape: after the entry is saved, Back must land on MainActivity with
			// the list still showing 4 rows.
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
			// The photo screen must have sent the camera's IMAGE_CAPTURE intent before saving.
			Assert.Contains(Device.Intents, i => i.Action == "android.media.action.IMAGE_CAPTURE");
			Device.Menu("boot_menu_item_save");

			DeviceSteps.Shows("txtHour=\"00:00\" txtType=\"Foto\""); // the day's entries stand newest first
			var stored = (Newtonsoft.Json.Linq.JObject)patientFile.Last;
			Assert.Equal("DAT", (string)stored["TYPEINTERNAL"]);
			var image = Convert.FromBase64String((string)stored["ATTACHMENTS"].Single()["BODY"]["DATA"]);
			Assert.Equal(new byte[] { 0xFF, 0xD8 }, image.Take(2));
		}

		[Fact]
		public void TimespanChosenWhileNoPatientIsSelectedKeepsTheScreen()
		{
			DeviceSteps.LogInToMainScreen(fixture);
			DeviceSteps.OpenFirstPatient();
			Device.Tap("buttonMedicalData");
			// The selected patient is cleared after the screen is open; confirming the time span
			// must then neither crash nor leave PatientDetailsActivity.
			Device.RunOnMainThread(() => GlobalContext.CurrentContext.SelectedPatientId = null);

			Device.Tap("textViewTime");
			Device.Tap("positive");

			Assert.Empty(Device.Crashes);
			Assert.IsType<PatientDetailsActivity>(Device.CurrentActivity);
		}

		[Fact]
		public void RepeatedImageLoadsIntoOneViewKeepTheSilhouette()
		{
			DeviceSteps.LogInToMainScreen(fixture);
			var activity = Device.CurrentActivity;
			// This 40 x 40 bitmap is passed as the placeholder for every load and must not be
			// recycled after three loads.
			var silhouette = Bitmap.CreateBitmap(40, 40, Bitmap.Config.Argb8888);
			ImageView view = null;
			Device.RunOnMainThread(() => view = new ImageView(activity));

			for (var i = 0; i < 3; i++)
			{
				// a patient the practice does not have: each load shows the silhouette, freeing what the view showed before
				Device.RunOnMainThread(() => ImageLoader.LoadImage(activity, ImageLoader.ImageType.Patient, 999999, null, false, view, silhouette, 40, 40, true, true));
				Device.WaitIdle();
			}

			Assert.False(silhouette.IsRecycled);
		}

		[Fact]
		public void InfoTabsShowTheirPagesOneAtATime()
		{
			DeviceSteps.LogInToMainScreen(fixture);
			// InfoTabsFragment is put straight into contentFrame. Switching to tab 1 and back to 0
			// must leave only the first page's view on the screen.
			Device.RunOnMainThread(() => ((MainActivity)Device.CurrentActivity).SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrame, new InfoTabsFragment()).Commit());
			Device.WaitIdle();

			Device.Tab(1);
			Device.Tab(0);

			var screen = Device.Screen();
			Assert.Empty(Device.Crashes);
			Assert.Contains("serviceInfoTextView", screen);
			Assert.DoesNotContain("helpTextView", screen);
		}

		[Fact]
		public void PatientFileOpenedWithoutAParentGoesUpToTheMainScreen()
		{
			DeviceSteps.LogInToMainScreen(fixture);
			// The patient file is opened from the main screen with no parent; Up must go back to
			// MainActivity without a crash.
			Device.RunOnMainThread(() => PatientFileActivity.NavigateTo(Device.CurrentActivity));
			DeviceSteps.Shows("== PatientFileActivity");

			Device.Up();

			Assert.Empty(Device.Crashes);
			Assert.IsType<MainActivity>(Device.CurrentActivity);
		}

		[Fact]
		public void TabletNewsShowsOneMessagePaneAfterAnotherScreen()
		{
			Device.Configure(true, true);
			DeviceSteps.LogInToMainScreen(fixture, dataPath);
			Device.Item("drawerMenu", 3);
			DeviceSteps.Shows("ListView: ListView 4 rows");
			Device.Item("ListView", 1);
			Device.Item("drawerMenu", 6);
			DeviceSteps.Shows("== OptionsActivity");

			Device.Back();

			DeviceSteps.Shows("textViewHeader: TextView \"Praxis zwischen den Feiertagen geöffnet\"");
			// After news message 1 is opened, the options are opened and Back is pressed, exactly
			// one textViewHeader may show.
			Assert.Single(Regex.Matches(Device.Screen(), "textViewHeader:"));
			Assert.Empty(Device.Crashes);
		}

		[Fact]
		public void ClosedWaitingListStopsItsRefreshTimer()
		{
			DeviceSteps.LogInToMainScreen(fixture);
			DeviceSteps.Shows("[1] + groupName=\"Wartezimmer\" itemCount=\"4\"");
			Device.Item("drawerMenu", 1);
			Device.Item("drawerMenu", 2);
			DeviceSteps.Shows("list: ListView 3 rows");
			var adapter = ((ListView)Device.FindView("list")).Adapter;
			// Reads the adapter's private field "timer" by reflection while the waiting list is
			// open; if no field has that name, GetField gives null and the next call throws.
			var timer = (System.Threading.Timer)adapter.GetType().GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(adapter);

			// Drawer item 5 replaces the waiting list with another list of 4 rows.
			Device.Item("drawerMenu", 5);
			DeviceSteps.Shows("ListView: ListView 4 rows");

			Assert.False(timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite)); // false: the timer is disposed
		}
	}
}
