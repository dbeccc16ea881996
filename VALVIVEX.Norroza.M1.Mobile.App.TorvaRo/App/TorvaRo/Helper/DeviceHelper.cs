/*
 * Holds static helpers that take an Activity or Context: screen size and orientation checks,
 * hiding the keyboard, unit conversion to pixels, device identification, and starting the dialer,
 * the mail app or a map. Each intent is started through the private StartActivity, which checks
 * first that an app can handle it. For empty or whitespace input, nothing happens.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views.InputMethods;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper
{
	/// <summary>
	/// Device related helpers: screen configuration, dimensions and the intents for phone, e-mail and map.
	/// </summary>
	public static class DeviceHelper
	{
		/// <summary>
		/// Smallest screen width, in dp, from which a device counts as a tablet.
		/// </summary>
		private const int TabletSmallestScreenWidthDp = 600;

		public static bool IsTablet(Activity activity)
		{
			// The smallest width does not change with rotation. For example, a device with 720dp
			// and 400dp edges has a smallest width of 400, so it is not a tablet in either
			// orientation.
			return activity.Resources.Configuration.SmallestScreenWidthDp >= TabletSmallestScreenWidthDp;
		}

		public static bool IsLandscape(Activity activity)
		{
			return activity.Resources.Configuration.Orientation == Orientation.Landscape;
		}

		public static void HideSoftInput(Activity activity)
		{
			// When no view has focus, the keyboard is left as it is. Focus is cleared before the
			// keyboard is hidden through the focused view's window token.
			var view = activity.CurrentFocus;
			if (view != null)
			{
				view.ClearFocus();
				var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
				inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
			}
		}

		/// <summary>
		/// Converts a value of the given unit into pixels of the device.
		/// </summary>
		public static float GetDimension(Context context, ComplexUnitType unit, float value)
		{
			return TypedValue.ApplyDimension(unit, value, context.Resources.DisplayMetrics);
		}

		public static bool CanMakePhoneCalls(Activity activity)
		{
			// An empty tel: dial intent probes whether any app on the device can dial.
			var intent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:"));
			return intent.ResolveActivity(activity.PackageManager) != null;
		}

		public static void MakePhoneCall(Activity activity, string number)
		{
			if (string.IsNullOrWhiteSpace(number))
			{
				return;
			}

			// The number is trimmed before use. ActionDial opens the dialer with the number filled
			// in and does not place the call.
			var intent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + number.Trim()));
			StartActivity(activity, intent);
		}

		public static void SendEMail(Activity activity, string address, string subject, string text)
		{
			if (string.IsNullOrWhiteSpace(address))
			{
				return;
			}

			// The address goes into a mailto: URI. Subject and text are added as extras only when
			// they are not null.
			var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:" + address.Trim()));
			if (subject != null)
			{
				intent.PutExtra(Intent.ExtraSubject, subject);
			}
			if (text != null)
			{
				intent.PutExtra(Intent.ExtraText, text);
			}
			StartActivity(activity, intent);
		}

		public static void ShowLocation(Activity activity, string formattedAddress)
		{
			if (string.IsNullOrWhiteSpace(formattedAddress))
			{
				return;
			}

			// The address is percent-escaped into a geo query. For example, "Main St 1" becomes
			// "geo:0,0?q=Main%20St%201".
			var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("geo:0,0?q=" + Uri.EscapeDataString(formattedAddress)));
			StartActivity(activity, intent);
		}

		public static DeviceInfo GetDeviceInfo(Activity activity)
		{
			return new DeviceInfo()
			{
				Id = Settings.Secure.GetString(activity.ContentResolver, Settings.Secure.AndroidId),
				Name = Build.Model
			};
		}

		/// <summary>
		/// Intents that no app can handle are dropped without notice.
		/// </summary>
		private static void StartActivity(Activity activity, Intent intent)
		{
			// only if an app on the device handles the intent
			if (intent.ResolveActivity(activity.PackageManager) != null)
			{
				activity.StartActivity(intent);
			}
		}
	}
}
