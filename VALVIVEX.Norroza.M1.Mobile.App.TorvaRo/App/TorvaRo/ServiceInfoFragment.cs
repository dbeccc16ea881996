/*
 * Shows the service info string resource as formatted text with working links.
 */
using System;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public class ServiceInfoFragment : FragmentBase
	{
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = inflater.Inflate(Resource.Layout.ServiceInfo, container, false);
			var textView = view.FindViewById<TextView>(Resource.Id.serviceInfoTextView);

			// The resource holds HTML markup; FromHtml turns it into styled text, and
			// LinkMovementMethod makes its links react to taps.
			textView.TextFormatted = Html.FromHtml(Resources.GetString(Resource.String.service_info_text));
			textView.MovementMethod = LinkMovementMethod.Instance;

			return view;
		}
	}
}
