/*
 * Screen for patient file type settings; it sets its layout and action bar title and does nothing
 * else itself.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	/// <summary>
	/// Register fixes the Java class name, and the intent filter lets the activity be started by an
	/// intent whose action is that same name in the default category.
	/// </summary>
	[Register("valvivex.norroza.m1.mobile.app.torvaro.PatientFileTypeSettingsActivity")]
	[Activity(Label = "PatientFileTypeSettingsActivity", ParentActivity = typeof(OptionsActivity), LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
	[IntentFilter(new[] { "valvivex.norroza.m1.mobile.app.torvaro.PatientFileTypeSettingsActivity" },
		Categories = new[] { Intent.CategoryDefault })]
	public class PatientFileTypeSettingsActivity : ActivityBase
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.PatientFileTypeSettingsActivity);

			SupportActionBar.SetTitle(Resource.String.fileTypes_settings_title);
		}
	}
}
