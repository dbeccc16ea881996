/*
 * Lets the user edit the life ID and life server and keeps them in step with the shared data
 * service connection. OnCreate fills both fields from stored preferences. OnPause writes the
 * edited text back to preferences and rebuilds the connection string from the server and ID. The
 * session is reset only when that rebuilt string differs from the connection's current one, so
 * leaving the screen without changes keeps the session.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	[Activity(Label = "EServiceSettingsActivity", ParentActivity = typeof(OptionsActivity), LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
	public class EServiceSettingsActivity : ActivityBase
	{
		private EditText editTextLifeId;
		private EditText editTextLifeServer;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.EServiceSettings);

			SupportActionBar.Title = string.Format("{0} {1}",
				Resources.GetString(Resource.String.eservice_settings_title),
				Resources.GetString(Resource.String.main_menu_options));

			editTextLifeId = FindViewById<EditText>(Resource.Id.editTextLifeId);
			editTextLifeServer = FindViewById<EditText>(Resource.Id.editTextLifeServer);

			Control.SetText(editTextLifeId, GlobalContext.CurrentContext.GetPreference<string>(this, OptionsActivity.PREFERENCE_KEY__VALVIVEX_LIFE_ID, null, true));
			// An unset server preference falls back to the default given here, while an unset ID
			// gives the field a null default.
			Control.SetText(editTextLifeServer, GlobalContext.CurrentContext.GetPreference<string>(this, OptionsActivity.PREFERENCE_KEY__VALVIVEX_LIFE_SERVER, "server.example", true));
		}

		protected override void OnPause()
		{
			base.OnPause();

			var lifeId = Control.GetText(editTextLifeId);
			var lifeServer = Control.GetText(editTextLifeServer);

			GlobalContext.CurrentContext.SetPreference(this, OptionsActivity.PREFERENCE_KEY__VALVIVEX_LIFE_ID, lifeId, true);
			GlobalContext.CurrentContext.SetPreference(this, OptionsActivity.PREFERENCE_KEY__VALVIVEX_LIFE_SERVER, lifeServer, true);

			// The comparison has to run before the assignment below, because once the new string
			// is assigned both sides would match and the reset could never happen.
			if (ServiceFactory.GetDataServiceConnection().ConnectionString != ServiceFactory.CreateConnectionString(lifeServer, lifeId))
			{
				ServiceFactory.GetDataServiceConnection().ResetSession();
			}

			ServiceFactory.GetDataServiceConnection().ConnectionString = ServiceFactory.CreateConnectionString(lifeServer, lifeId);
		}
	}
}
