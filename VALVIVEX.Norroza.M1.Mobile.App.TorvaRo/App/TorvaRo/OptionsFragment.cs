/*
 * Builds the settings screen from the preferences XML resource and fills in the summaries of
 * display-only entries. These are the running assembly's version, the device id and name from
 * DeviceHelper, and strings stored under the keys VALVIVEX_LIFE_ID and VALVIVEX_LIFE_SERVER. An
 * entry's summary is updated only when the resource defines that key.
 */
using Android.OS;
using Android.Support.V7.Preferences;
using System;
using System.Reflection;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    public class OptionsFragment : PreferenceFragmentCompat
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            SetPreferencesFromResource(Resource.Xml.preferences, rootKey);

            // FindPreference returns null for keys not in the resource, so each summary is set
            // only when its entry exists.
            Preference pref = FindPreference(OptionsActivity.PREFERENCE_KEY__VERSION_NUMBER);
            if (pref != null)
            {
                // This is the version of the assembly containing this code, printed by
                // Version.ToString in four parts, such as 1.2.0.0.
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                pref.Summary = version.ToString();
            }

            // The device info is fetched once and serves both the id and name entries.
            DeviceInfo devInfo = DeviceHelper.GetDeviceInfo(Activity);
            pref = FindPreference(OptionsActivity.PREFERENCE_KEY__DEVICE_ID);
            if (pref != null)
            {
                pref.Summary = devInfo.Id;
            }

            pref = FindPreference(OptionsActivity.PREFERENCE_KEY__DEVICE_NAME);
            if (pref != null)
            {
                pref.Summary = devInfo.Name;
            }

            pref = FindPreference("VALVIVEX_LIFE_ID");
            if (pref != null)
            {
                // The summary shows an empty string when no value is stored.
                pref.Summary = GlobalContext.CurrentContext.GetPreference<string>(Activity, "VALVIVEX_LIFE_ID", String.Empty, true);
            }

            pref = FindPreference("VALVIVEX_LIFE_SERVER");
            if (pref != null)
            {
                pref.Summary = GlobalContext.CurrentContext.GetPreference<string>(Activity, "VALVIVEX_LIFE_SERVER", String.Empty, true);
            }

            pref = FindPreference("VALVIVEX_LIFE_SERVER");
            if (pref != null)
            {
                pref.Summary = GlobalContext.CurrentContext.GetPreference<string>(Activity, "VALVIVEX_LIFE_SERVER", String.Empty, true);
            }
        }
    }
}
