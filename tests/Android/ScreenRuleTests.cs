using System;
using System.IO;
using System.Linq;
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
using VALVIVEX.Norroza.M1.Mobile.Tests.Service;
using Xunit;
using Device = Android.Host.Device;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.OnDevice
{
	/// <summary>The rules the screens rest on: the appointment list's search, the patient file's rows, the image cache, the connection string, the state of a menu item.</summary>
	/// <summary>A host screen with the patient-file entry's menu, whose text-modules item has no icon.</summary>
	public class MenuHostActivity : HostActivity
	{
		public IMenu Menu { get; private set; }

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.patientFileEntryMenu, menu);
			Menu = menu;
			return true;
		}
	}

	[Collection("EService")]
	public class ScreenRuleTests : IDisposable
	{
		private readonly EServiceFixture fixture;
		public ScreenRuleTests(EServiceFixture fixture) { this.fixture = fixture; }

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

			Device.RunOnMainThread(() => adapter.Filter.InvokeFilter("MUSTER"));

			Assert.True(Device.WaitUntil(() => adapter.Count == 2));
			Assert.Equal(new[] { "Erika", "Max" }, Enumerable.Range(0, adapter.Count).Select(i => adapter[i].Forename));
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
				Control.ExpandGroup(list, 0);
				return list;
			}, Resource.Id.listViewFileData);

			DeviceSteps.Shows("[0] - textViewLeft=\"" + day.ToString("d") + "\" textViewRight=\"2\"");
			var rows = Device.Screen().Split('\n').Select(x => x.Trim()).Where(x => x.StartsWith("[")).ToList();
			Assert.Equal(4, rows.Count);
			Assert.Contains("txtType=\"Anamnese\"", rows[1]);
			Assert.Contains("txtInfoMedical=\"Seit 3 Tagen Husten.\" txtAuthor=\"dr.hartmann/Dr. Julia Hartmann\" txtBillingCertificate=\"AOK\"", rows[1]);
			Assert.Contains("txtType=\"Diagnose\"", rows[2]);
			Assert.Equal("[3] + textViewLeft=\"" + day.AddDays(-7).ToString("d") + "\" textViewRight=\"1\"", rows[3]);
		}

		[Fact]
		public void DiskCacheKeepsAnImageUntilItExpires()
		{
			var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "torvaro-imagecache-" + Guid.NewGuid().ToString("N"));
			try
			{
				var cache = new DiskCache(folder);
				cache.AddOrUpdate("patient_1001", Bitmap.CreateBitmap(64, 48, Bitmap.Config.Argb8888), TimeSpan.FromDays(365));
				cache.AddOrUpdate("patient_1002", Bitmap.CreateBitmap(64, 48, Bitmap.Config.Argb8888), TimeSpan.FromMilliseconds(100));
				Thread.Sleep(200);

				Bitmap image;
				DateTime inserted;
				Assert.True(cache.TryGet("patient_1001", 32, 32, out image, out inserted));
				Assert.Equal((32, 24), (image.Width, image.Height));
				Assert.InRange(inserted, DateTime.Now.AddMinutes(-1), DateTime.Now);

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
		public void ConnectionStringCarriesServerAndLifeIdToTheConnection()
		{
			var connection = new EServiceConnection() { ConnectionString = ServiceFactory.CreateConnectionString(fixture.Server.Server, EServiceFixture.LifeId) };

			connection.OpenSession();

			Assert.NotEmpty(connection.SessionKey);
		}

		[Fact]
		public void MenuItemWithoutAnIconIsDisabled()
		{
			HostActivity.Start();
			var host = Device.Launch<MenuHostActivity>();

			Device.RunOnMainThread(() => host.Menu.FindItem(Resource.Id.boot_menu_item_text_modules).SetMenuItemState(false));

			Assert.Empty(Device.Crashes);
			Assert.Contains("boot_menu_item_text_modules \"Textbausteine\" (disabled)", Device.Screen());
		}
	}
}
