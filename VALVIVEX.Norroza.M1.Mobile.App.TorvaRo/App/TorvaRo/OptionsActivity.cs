/*
 * Hosts the options screen and defines the preference key names used across the app. OnCreate
 * places an OptionsFragment in the layout. While the activity is resumed it listens for shared
 * preference changes and pushes each relevant change into GlobalContext or the data service
 * connection. Changes made while it is paused trigger nothing here.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	[Activity(Label = "OptionsActivity", ParentActivity = typeof(MainActivity))]
	public class OptionsActivity : Android.Support.V7.App.AppCompatActivity, ISharedPreferencesOnSharedPreferenceChangeListener
	{
		/// <summary>
		/// Key strings under which each setting is stored in shared preferences; the last three are
		/// compile-time constants.
		/// </summary>
		public static string PREFERENCE_KEY__PRACTICE_ID = "PRACTICE_ID";
		public static string PREFERENCE_KEY__CONFIGURATION_ID = "CONFIGURATION_ID";
		public static string PREFERENCE_KEY__USER = "USER";
		public static string PREFERENCE_KEY__RSS_CHANNELS = "RSS_CHANNELS";
		public static string PREFERENCE_KEY__MEDICAL_DATA_TIMESPAN = "MEDICAL_DATA_TIMESPAN";
		public static string PREFERENCE_KEY__DEVICE_NAME = "DEVICE_NAME";
		public static string PREFERENCE_KEY__DEVICE_ID = "DEVICE_ID";
		public static string PREFERENCE_KEY__PATIENT_FILE_TYPES = "PATIENT_FILE_TYPES";
		public static string PREFERENCE_KEY__VERSION_NUMBER = "VERSION_NUMBER";
		public static string PREFERENCE_KEY__LOGIN_TIMEOUT = "LOGIN_TIMEOUT";
		public static string PREFERENCE_KEY__USE_TEXT_MODULES = "USE_TEXT_MODULES";
		public const string PREFERENCE_KEY__VALVIVEX_LIFE_ID = "VALVIVEX_LIFE_ID";
		public const string PREFERENCE_KEY__VALVIVEX_LIFE_SERVER = "VALVIVEX_LIFE_SERVER";
		public const string PREFERENCE_KEY__LOAD_IMAGES = "LOAD_IMAGES";

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.Options);

			SupportActionBar.SetTitle(Resource.String.main_menu_options);

			var optionsFragment = new OptionsFragment();
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.optionsFragment, optionsFragment).Commit();
		}

		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Registering here pairs with unregistering in OnPause, so a paused activity is not
			// left as a listener on the default preferences.
			Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this).RegisterOnSharedPreferenceChangeListener(this);
		}

		protected override void OnPause()
		{
			base.OnPause();
			Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this).UnregisterOnSharedPreferenceChangeListener(this);
		}

		/// <summary>
		/// Receives the key that changed; keys not matched below are ignored.
		/// </summary>
		public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
		{
			if (key == OptionsActivity.PREFERENCE_KEY__LOAD_IMAGES)
			{
				// A missing value defaults to true, so preview image loading is on unless it is
				// switched off.
				GlobalContext.CurrentContext.LoadPatientPreviewImages = GlobalContext.CurrentContext.GetPreference(this, key, true, true);
			}
			else if (key == PREFERENCE_KEY__VALVIVEX_LIFE_ID)
			{
				// Both values are read again because the connection string combines the server and
				// the ID.
				var lifeId = GlobalContext.CurrentContext.GetPreference(this, key, string.Empty, true);
				var lifeServer = GlobalContext.CurrentContext.GetPreference(this, PREFERENCE_KEY__VALVIVEX_LIFE_SERVER, string.Empty, true);

				// Unlike EServiceSettingsActivity, this resets the session on every change of
				// either key, before the new connection string is set.
				ServiceFactory.GetDataServiceConnection().ResetSession();
				ServiceFactory.GetDataServiceConnection().ConnectionString = ServiceFactory.CreateConnectionString(lifeServer, lifeId);
			}
			else if (key == PREFERENCE_KEY__VALVIVEX_LIFE_SERVER)
			{
				var lifeId = GlobalContext.CurrentContext.GetPreference(this, PREFERENCE_KEY__VALVIVEX_LIFE_ID, string.Empty, true);
				var lifeServer = GlobalContext.CurrentContext.GetPreference(this, key, string.Empty, true);

				ServiceFactory.GetDataServiceConnection().ResetSession();
				ServiceFactory.GetDataServiceConnection().ConnectionString = ServiceFactory.CreateConnectionString(lifeServer, lifeId);
			}
			else if (key == OptionsActivity.PREFERENCE_KEY__LOGIN_TIMEOUT)
			{
				var timeout = GlobalContext.CurrentContext.GetPreference(this, key, GlobalContext.CurrentContext.DefaultLoginTimeoutMinutes, true);
			}
			else if (key == PREFERENCE_KEY__USE_TEXT_MODULES)
			{
				// Text modules default to enabled when no value is stored.
				GlobalContext.CurrentContext.TextModulesEnabled = GlobalContext.CurrentContext.GetPreference(this, key, true, true);
			}
		}
	}
}
