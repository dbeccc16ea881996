/*
 * Runs screen-level checks on the device host. Each test starts a HostActivity and places one view
 * or adapter on it through Show with a resource id. It then drives the view on the main thread
 * through Device and reads back either the adapter's state or the text dump that Device.Screen
 * returns. MenuHostActivity inflates the patient-file entry menu and keeps the IMenu so a test can
 * reach its items after launch. All tests share the xUnit collection, so they don't run in
 * parallel with the other classes in it. Dispose stops the device after every test so the next one
 * starts afresh.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EServiceProxy;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.Tests.Service;
using Xunit;
using Device = Android.Host.Device;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.OnDevice
{
	/// <summary>The rules the screens rest on: the appointment list's search, the patient file's rows, the image cache, the connection string, the state of a menu item.</summary>
	/// <summary>A host screen with the patient-file entry's menu, whose text-modules item has no icon.</summary>
	public class MenuHostActivity : HostActivity
	{
		/// <summary>
		/// Set when Android creates the options menu and null before that, so it is read only after
		/// launch, from the main thread.
		/// </summary>
		public IMenu Menu { get; private set; }

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.patientFileEntryMenu, menu);
			// The inflated menu is kept so a test can find the text-modules item. Returning true
			// lets Android show the menu.
			Menu = menu;
			return true;
		}
	}

	[Collection("EService")]
	public class ScreenRuleTests : IDisposable
	{
		private readonly EServiceFixture fixture;
		public ScreenRuleTests(EServiceFixture fixture) { this.fixture = fixture; }

		/// <summary>
		/// xUnit disposes the class instance once per test, so the device is stopped after each
		/// test and no activity carries over.
		/// </summary>
		public void Dispose()
		{
			Device.Stop();
		}

		[Fact]
		public void AppointmentListFilterKeepsThePatientsWhoseNameMatches()
		{
			var host = HostActivity.Start();
			var items = new[]
			{
				new AppointmentListItem { Id = 1, PatientId = 1001, Forename = "Erika", Surname = "Mustermann", Appointment = DateTime.Today.AddHours(8.5) },
				new AppointmentListItem { Id = 2, PatientId = 1003, Forename = "Sophie", Surname = "Wagner", Appointment = DateTime.Today.AddHours(9) },
				new AppointmentListItem { Id = 3, PatientId = 1002, Forename = "Max", Surname = "Mustermann", Appointment = DateTime.Today.AddHours(10) }
			};
			AppointmentListListViewAdapter adapter = null;
			host.Show(context => new ListView(context) { Adapter = adapter = new AppointmentListListViewAdapter((Activity)context, items) }, Resource.Id.list);

			// Android runs the filter off the main thread and publishes its result later, so the
			// count is polled with WaitUntil instead of read at once.
			Device.RunOnMainThread(() => adapter.Filter.InvokeFilter("MUSTER"));

			// The upper-case query matches both surnames that contain it regardless of case. Of
			// the three items, two remain and the one with the other surname is dropped.
			Assert.True(Device.WaitUntil(() => adapter.Count == 2));
			// The remaining rows keep the order of the input array: items 1 and 3.
			Assert.Equal(new[] { "Erika", "Max" }, Enumerable.Range(0, adapter.Count).Select(i => adapter[i].Forename));
			// The screen dump must also report two rows, which shows the ListView took the change
			// and not just the adapter.
			Assert.Contains("list: ListView 2 rows", Device.Screen());
		}

		[Fact]
		public void PatientFileShowsADateRowPerDayWithItsEntries()
		{
			var host = HostActivity.Start();
			var day = new DateTime(2024, 3, 14);
			var entries = new[]
			{
				new PatientFileEntry { Id = 1, EffectiveDate = day, TypeName = "Anamnese", Text = "Seit 3 Tagen Husten.", Author = "dr.hartmann", Physician = "Dr. Julia Hartmann", BillingCertificate = "AOK" },
				new PatientFileEntry { Id = 2, EffectiveDate = day, TypeName = "Diagnose", Text = "Akute Bronchitis", Author = "dr.hartmann", Physician = "Dr. Julia Hartmann", BillingCertificate = "AOK" },
				new PatientFileEntry { Id = 3, EffectiveDate = day.AddDays(-7), TypeName = "Labor", Text = "HbA1c 7,1 %", Author = "Labor" }
			};

			// as PatientDetailFragment shows the patient file
			host.Show(context =>
			{
				var list = new ExpandableListView(context);
				list.SetAdapter(new PatientFileDataAdapter((Activity)context, entries));
				// Only the first group is expanded. That is why the earlier day's date row shows
				// collapsed with its count instead of its entries.
				Control.ExpandGroup(list, 0);
				return list;
			}, Resource.Id.listViewFileData);

			// Group rows show the day in the current culture's short date pattern and the number
			// of that day's entries. The expanded day is marked with a minus and has two entries.
			DeviceSteps.Shows("[0] - textViewLeft=\"" + day.ToString("d") + "\" textViewRight=\"2\"");
			// Only the indexed row lines of the dump are kept, trimmed, so rows[i] is the i-th
			// visible list row.
			var rows = Device.Screen().Split('\n').Select(x => x.Trim()).Where(x => x.StartsWith("[")).ToList();
			// There are four rows: the date row and two entries of the day, then the collapsed
			// date row of the week before with its single entry.
			Assert.Equal(4, rows.Count);
			Assert.Contains("txtType=\"Anamnese\"", rows[1]);
			// The author cell joins author and physician with a slash.
			Assert.Contains("txtInfoMedical=\"Seit 3 Tagen Husten.\" txtAuthor=\"dr.hartmann/Dr. Julia Hartmann\" txtBillingCertificate=\"AOK\"", rows[1]);
			Assert.Contains("txtType=\"Diagnose\"", rows[2]);
			// The newer day comes first, and the older day's collapsed row is last.
			Assert.Equal("[3] + textViewLeft=\"" + day.AddDays(-7).ToString("d") + "\" textViewRight=\"1\"", rows[3]);
		}

		[Fact]
		public void DiskCacheKeepsAnImageUntilItExpires()
		{
			// A fresh folder per run under the temp path keeps files of other runs out. The
			// finally block removes it even when an assert fails.
			var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "torvaro-imagecache-" + Guid.NewGuid().ToString("N"));
			try
			{
				var cache = new DiskCache(folder);
				// One image lasts a year and the other expires after 100 ms. Sleeping 200 ms means
				// only the second is past its expiry when read.
				cache.AddOrUpdate("patient_1001", Bitmap.CreateBitmap(64, 48, Bitmap.Config.Argb8888), TimeSpan.FromDays(365));
				cache.AddOrUpdate("patient_1002", Bitmap.CreateBitmap(64, 48, Bitmap.Config.Argb8888), TimeSpan.FromMilliseconds(100));
				Thread.Sleep(200);

				Bitmap image;
				DateTime inserted;
				// Reading at 32 by 32 halves the 64 by 48 image so it fits while keeping its
				// ratio, which gives 32 by 24.
				Assert.True(cache.TryGet("patient_1001", 32, 32, out image, out inserted));
				Assert.Equal((32, 24), (image.Width, image.Height));
				// The insertion time is compared against local time and must fall within the last
				// minute.
				Assert.InRange(inserted, DateTime.Now.AddMinutes(-1), DateTime.Now);

				// An expired entry reads as a miss with a null image. Its file is also gone,
				// leaving only the live image's file in the folder.
				Assert.False(cache.TryGet("patient_1002", 32, 32, out image, out inserted));
				Assert.Null(image);
				Assert.Single(Directory.GetFiles(folder));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void SwipeRowShowsTheLabelsOfTheActionsTheEntryAllows()
		{
			var host = HostActivity.Start();
			// The attributes allow deleting but not editing.
			var entries = new[] { new PatientFileEntry { Id = 1, TypeName = "Text", Text = "Kontrolle", Attributes = new PatientFileEntryAttributes { Deletable = true, Editable = false } } };
			PatientFileSwipeListViewAdapter adapter = null;
			host.Show(context => new ListView(context) { Adapter = adapter = new PatientFileSwipeListViewAdapter((Activity)context, entries, false) }, Resource.Id.list);

			Android.Graphics.Drawables.Drawable delete = null, edit = null;
			Device.RunOnMainThread(() =>
			{
				// Passing no view to reuse makes the adapter build a new row. This runs on the
				// main thread because it creates views.
				var row = adapter.GetView(0, null, null);
				delete = row.FindViewById<ImageView>(Resource.Id.imgSwipeDeleteLabel).Drawable;
				edit = row.FindViewById<ImageView>(Resource.Id.imgSwipeEditLabel).Drawable;
			});

			// Only the delete label gets an image, because the entry is deletable but not
			// editable.
			Assert.NotNull(delete);
			Assert.Null(edit);
		}

		[Fact]
		public void RecycledAppointmentRowForgetsThePatientWhoseImageItAwaited()
		{
			var host = HostActivity.Start();
			// The small image of the first item's patient is put into the shared image cache
			// before the rows are built.
			GlobalContext.CurrentContext.PatientImageCache.AddOrUpdate("patient_small_1001", Bitmap.CreateBitmap(40, 40, Bitmap.Config.Argb8888), TimeSpan.FromDays(1));
			var items = new[]
			{
				new AppointmentListItem { Id = 1, PatientId = 1001, Forename = "Erika", Surname = "Mustermann", Appointment = DateTime.Today.AddHours(8.5), PatientImageUpdate = DateTime.Today.AddDays(-1) },
				new AppointmentListItem { Id = 2, Comment = "Rückruf Labor", Appointment = DateTime.Today.AddHours(9) }
			};
			AppointmentListListViewAdapter adapter = null;
			host.Show(context => new ListView(context) { Adapter = adapter = new AppointmentListListViewAdapter((Activity)context, items) }, Resource.Id.list);

			Java.Lang.Object patientTag = null, taskTag = null;
			Device.RunOnMainThread(() =>
			{
				var row = adapter.GetView(0, null, null);
				patientTag = row.FindViewById<ImageView>(Resource.Id.image).Tag;
				// The row built for the patient is handed back as the view to reuse for the item
				// without a patient, as a ListView does when it recycles rows.
				taskTag = adapter.GetView(1, row, null).FindViewById<ImageView>(Resource.Id.image).Tag;
			});
			// Lets queued main-thread work finish before the tags are checked.
			Device.WaitIdle();

			// The patient row's image view is tagged with the patient id. After reuse for the item
			// without a patient, the tag must be cleared so the row no longer refers to the first
			// patient.
			Assert.Equal("1001", patientTag.ToString());
			Assert.Null(taskTag);
		}

		[Fact]
		public void TapThatDriftsAPixelClicksTheRowOfTheDayList()
		{
			var host = HostActivity.Start();
			var items = new[] { new AppointmentListItem { Id = 1, PatientId = 1001, Forename = "Erika", Surname = "Mustermann", Appointment = DateTime.Today.AddHours(8.5) } };
			// MyListView raises OnFling in addition to the usual ItemClick.
			var list = host.Show(context => new MyListView(context) { Adapter = new AppointmentListListViewAdapter((Activity)context, items) }, Resource.Id.list);
			// -1 means nothing was clicked; a click stores the row position.
			var clicked = -1;
			var flings = 0;
			list.ItemClick += (sender, e) => clicked = e.Position;
			list.OnFling += (sender, e) => flings++;
			// MotionEvent's Create is not public here, so it is invoked through reflection to
			// build the down and up events.
			var create = typeof(MotionEvent).GetMethod("Create", BindingFlags.NonPublic | BindingFlags.Static);
			// Each touch sends a down at startX and an up at endX at the same height, straight to
			// the list on the main thread. The tap flag is passed only to the up event.
			Action<float, float, bool> touch = (startX, endX, tap) => Device.RunOnMainThread(() =>
			{
				list.OnTouchEvent((MotionEvent)create.Invoke(null, new object[] { MotionEventActions.Down, startX, 1f, false, false }));
				list.OnTouchEvent((MotionEvent)create.Invoke(null, new object[] { MotionEventActions.Up, endX, 1f, tap, false }));
			});

			// A drift of one pixel, from 100 to 101, must still count as a tap: row 0 is clicked
			// and no fling is counted.
			touch(100, 101, true);
			Assert.Equal((0, 0), (clicked, flings));

			// A 500-pixel move to the left is a fling and is counted once.
			touch(600, 100, false);
			Assert.Equal(1, flings);
		}

		[Fact]
		public void FragmentWithoutAnActivityLoadsTheSymbolsAndTakesAFailedResponse()
		{
			HostActivity.Start();
			// Symbols are cleared first, so handling the error has to load them again.
			GlobalContext.CurrentContext.Symbols = null;
			var response = new PatientInfoResponse();
			response.ResponseInfo.ErrorCode = ErrorCode.E500_Internal_Server_Error;

			var handled = false;
			// The fragment is created without being attached to any activity, and handling the 500
			// response must still report it as handled.
			Device.RunOnMainThread(() => handled = new FragmentBase().HandleResponseError(response));

			Assert.Empty(Device.Crashes);
			Assert.True(handled);
			Assert.NotNull(GlobalContext.CurrentContext.Symbols);
		}

		[Fact]
		public void FileTypeStoreLeavesNoDatabaseOpen()
		{
			HostActivity.Start();
			var types = new[] { new PatientFileType { ConfigurationId = 7, Type = "A", TypeInternal = "A", TypeName = "Anamnese", OrderNr = 1, Visible = true } };

			// The types are stored, read back by configuration id 7 and reset, so the store is
			// opened three times before the check.
			GlobalContext.CurrentContext.PersistPatientFilesTypes(types);
			var stored = GlobalContext.CurrentContext.GetPatientFilesTypes(7);
			GlobalContext.CurrentContext.ResetPatientFilesTypes();

			Assert.Equal("Anamnese", stored.Single().TypeName);
			// Each entry in /proc/self/fd is a link to a file the process holds open. None may
			// point at the file types database, which means every one of those calls closed it.
			Assert.DoesNotContain(new DirectoryInfo("/proc/self/fd").GetFiles(), fd => (fd.LinkTarget ?? "").EndsWith("patientfileTypes.db3"));
		}

		[Fact]
		public void ConnectionStringCarriesServerAndLifeIdToTheConnection()
		{
			// The connection string is built from the fixture's server and life id. Opening a
			// session succeeds only if both reached the connection.
			var connection = new EServiceConnection() { ConnectionString = ServiceFactory.CreateConnectionString(fixture.Server.Server, EServiceFixture.LifeId) };

			connection.OpenSession();

			// A non-empty session key shows the server accepted the session.
			Assert.NotEmpty(connection.SessionKey);
		}

		[Fact]
		public void MenuItemWithoutAnIconIsDisabled()
		{
			// A HostActivity is started before the menu host is launched.
			HostActivity.Start();
			var host = Device.Launch<MenuHostActivity>();

			// Disabling the text-modules item, which has no icon, must not throw.
			Device.RunOnMainThread(() => host.Menu.FindItem(Resource.Id.boot_menu_item_text_modules).SetMenuItemState(false));

			Assert.Empty(Device.Crashes);
			// The screen dump lists the item with its title, marked as disabled.
			Assert.Contains("boot_menu_item_text_modules \"Textbausteine\" (disabled)", Device.Screen());
		}
	}
}
