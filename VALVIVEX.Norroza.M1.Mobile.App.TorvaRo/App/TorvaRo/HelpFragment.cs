/*
 * Shows the help screen: it inflates the help layout, renders the help string resource as HTML
 * into its text view and sets the action bar title.
 */
using System;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public class HelpFragment : FragmentBase
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = inflater.Inflate(Resource.Layout.Help, container, false);
			var textView = view.FindViewById<TextView>(Resource.Id.helpTextView);

			var helpText = Html.FromHtml(Resources.GetString(Resource.String.help_text));
			textView.TextFormatted = helpText;
			// LinkMovementMethod makes links in the rendered HTML respond to taps.
			textView.MovementMethod = LinkMovementMethod.Instance;

			SetActionBarTitle(Resource.String.help_title);

			return view;
		}
	}
}
