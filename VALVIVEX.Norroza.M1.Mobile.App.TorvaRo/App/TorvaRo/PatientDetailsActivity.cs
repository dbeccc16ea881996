/*
 * Phone host for PatientDetailFragment: it puts the fragment into the details container and turns
 * on the action bar's up arrow.
 */
using System;
using Android.App;
using Android.OS;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	/// <summary>
	/// Hosts the PatientDetailFragment on phones; the fragment shows the patient GlobalContext.SelectedPatientId names.
	/// </summary>
	[Activity(Label = "PatientDetailsActivity", ParentActivity = typeof(MainActivity), LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
	public class PatientDetailsActivity : ActivityBase
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.activity_patientdetails);

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			// Only on first creation; after a restore the fragment manager re-creates the fragment
			// itself, and adding another would stack a second copy.
			if (bundle == null)
			{
				SupportFragmentManager.BeginTransaction().Replace(Resource.Id.patientDetailContainer, new PatientDetailFragment()).Commit();
			}
		}
	}
}
