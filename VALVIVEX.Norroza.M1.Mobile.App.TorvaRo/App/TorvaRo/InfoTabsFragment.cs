/*
 * Shows two action-bar tabs, support and help, in the hosting AppCompatActivity and swaps a child
 * fragment into contentPane for each. OnCreateView clears existing tabs, switches to tab
 * navigation and adds both tabs, each tagged with its child fragment's tag. OnTabSelected reuses a
 * fragment found by that tag or creates and adds one, OnTabUnselected hides it, and OnDetach
 * removes the tabs again. ListFragment adds a fading info pane that subclasses can show or hide
 * from any thread.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Android.Support.V7.App;

using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;

using AndroidToolbar = Android.Support.V7.Widget.Toolbar;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;
using Android.Views.InputMethods;
using Android.Support.V4.App;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// INFO ACTIVITY
    /// </summary>
    [Activity(Label = "InfoActivity")]
    public class InfoTabsFragment : FragmentBase , Android.Support.V7.App.ActionBar.ITabListener
    {
        /// <summary>
        /// These strings serve both as fragment-manager tags and as tab tags, so OnTabUnselected
        /// can look up a tab's fragment from its tag.
        /// </summary>
        private string HELP_FRAGMENT = "HELP_FRAGMENT";
        private string SERVICE_FRAGMENT = "SERVICE_FRAGMENT";

        /// <summary>
        /// Holds the fragment most recently shown by OnTabSelected, which OnTabUnselected hides
        /// when the tab changes.
        /// </summary>
        private Android.Support.V4.App.Fragment fragment;
        private Android.Support.V7.App.ActionBar.Tab tabHotline;
        private Android.Support.V7.App.ActionBar.Tab tabHelp;

        private Android.Support.V4.View.ViewPager viewPager;
        
        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            this.SetActionBarTitle(Resource.String.information_title);
            View view = inflater.Inflate(Resource.Layout.infoactivity, container, false);

            ((AppCompatActivity)this.Activity).SupportActionBar.RemoveAllTabs();
            ((AppCompatActivity)this.Activity).SupportActionBar.NavigationMode = (int) Android.App.ActionBarNavigationMode.Tabs;

            // Tabs are removed and tab navigation set first, so recreating the view does not
            // duplicate tabs. Adding the first tab to the action bar selects it, which calls
            // OnTabSelected.
            tabHotline = ((AppCompatActivity)this.Activity).SupportActionBar.NewTab();
            tabHotline.SetTabListener(this);
            // SetTag takes a Java object, so the tag is wrapped in a Java string;
            // tab.Tag.ToString() later returns the plain tag text.
            tabHotline.SetTag(new Java.Lang.String(SERVICE_FRAGMENT));
            ((AppCompatActivity)this.Activity).SupportActionBar.AddTab(tabHotline);
            tabHotline.SetText(Resource.String.information_title_support);

            tabHelp = ((AppCompatActivity)this.Activity).SupportActionBar.NewTab();
            tabHelp.SetTabListener(this);
            tabHelp.SetTag(new Java.Lang.String(HELP_FRAGMENT));
            ((AppCompatActivity)this.Activity).SupportActionBar.AddTab(tabHelp);
            tabHelp.SetText(Resource.String.information_title_help);

            return view;
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
        }
        public override void OnResume()
        {
            base.OnResume();

            View newsView;
            newsView = View.FindViewById <View>(Resource.Id.contentPane);
        }

        public override void OnDetach()
        {
            // Removing the tabs on detach keeps them from staying on the activity's action bar for
            // other screens.
            base.OnDetach();

            ((AppCompatActivity)this.Activity).SupportActionBar.RemoveAllTabs();
        }


        /// <summary>
        /// Reselecting the current tab is ignored, leaving its fragment as it is.
        /// </summary>
        public void OnTabReselected(Android.Support.V7.App.ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
        {
        }

        public void OnTabSelected(Android.Support.V7.App.ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
        {
            // Tab callbacks can arrive while this fragment is detached; without an activity there
            // is no fragment manager to use.
            if (this.Activity == null) return;

            {
                if (tab == tabHotline)
                {
                    // Reusing the fragment found by tag means switching back to a tab shows the
                    // existing instance instead of adding a second one.
                    fragment = Activity.SupportFragmentManager.FindFragmentByTag(SERVICE_FRAGMENT);
                    if (fragment == null)
                    {
                        fragment = Android.Support.V4.App.Fragment.Instantiate(this.Activity,
                            GetFragmentFullName<ServiceInfoFragment>()) as ServiceInfoFragment;

                        // Added with its tag so that the next selection finds this instance and
                        // only shows it.
                        ft.Add(Resource.Id.contentPane, fragment, SERVICE_FRAGMENT);
                    }
                    else
                    {
                        ft.Show(fragment);
                    }
                }
                else if (tab == tabHelp)
                {
                    fragment = Activity.SupportFragmentManager.FindFragmentByTag(HELP_FRAGMENT);
                    if (fragment == null)
                    {
                        
                        fragment = Android.Support.V4.App.Fragment.Instantiate(this.Activity,
                            GetFragmentFullName<HelpFragment>()) as HelpFragment;
                            ft.Add(Resource.Id.contentPane, fragment, HELP_FRAGMENT);
                    }
                    else
                    {
                        ft.Show(fragment);
                    }
                }
            }
        }

        public void OnTabUnselected(Android.Support.V7.App.ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
        {
            // Tabs without a tag are skipped; otherwise the fragment stored in the field is hidden
            // once the tag lookup finds a match.
            if (tab.Tag != null)
            {
                if (this.FragmentManager.FindFragmentByTag(tab.Tag.ToString()) != null)
                {
                    ft.Hide(fragment);
                }
            }
        }
    }

    /// <summary>
    /// A base for list screens with an info message pane; subclasses assign textViewInfo and
    /// infoPane before SetInfoText has any effect.
    /// </summary>
    public class ListFragment : FragmentBase
    {
        protected TextView textViewInfo;
        protected View infoPane;

        protected void SetInfoText(bool visible, string text)

        {
            // Does nothing until both views are assigned, so an early call is dropped silently.
            if(infoPane != null && textViewInfo != null)
            {
                // Posted to the UI thread, so background work such as a load callback can call it.
                Activity.RunOnUiThread(() =>
                {

                    textViewInfo.Text = text;
                    Android.Views.Animations.Animation anim;

                    if (visible)
                    {
                        infoPane.Visibility = ViewStates.Visible;
                        anim = Android.Views.Animations.AnimationUtils.LoadAnimation(Activity, Android.Resource.Animation.FadeIn);
                        infoPane.StartAnimation(anim);
                    }
                    else
                    {
                        anim = Android.Views.Animations.AnimationUtils.LoadAnimation(Activity, Android.Resource.Animation.FadeOut);
                        infoPane.StartAnimation(anim);
                        infoPane.Visibility = ViewStates.Gone;
                    }
                });
            }
        }
    }
}
