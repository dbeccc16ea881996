/*
 * Shows a two-page swipeable view inside a fragment, one page with service information and one
 * with help. OnCreate builds both child fragments from their type names, and OnCreateView inflates
 * the layout, detaches those children from the activity's support fragment manager and hands them,
 * with their titles, to a pager adapter set on the ViewPager. Errors while building the adapter go
 * to HandleException and do not stop view creation.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using System.Collections.Generic;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    [Activity(Label = "InfoActivity")]
    public class InfoFragment : FragmentBase
    {
        /// <summary>
        /// First pager page; created once in OnCreate and reused by each OnCreateView.
        /// </summary>
        private Android.Support.V4.App.Fragment serviceInfoFragment;

        private Android.Support.V4.App.Fragment helpFragment;

        private Android.Support.V4.View.ViewPager viewPager;

        private SimpleFragmentPagerAdapter fragmentPagerAdapter;

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The null checks keep any existing child instances if OnCreate runs again on this
            // object, so the pages are not rebuilt.
            if (serviceInfoFragment == null)
            {
                serviceInfoFragment =
                    Android.Support.V4.App.Fragment.Instantiate(this.Activity, FragmentBase.GetFragmentFullName<ServiceInfoFragment>())
                    as ServiceInfoFragment;
            }

            if (helpFragment == null)
            {
                helpFragment = Android.Support.V4.App.Fragment.Instantiate(this.Activity, FragmentBase.GetFragmentFullName<HelpFragment>()) as HelpFragment;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            this.SetActionBarTitle(Resource.String.Fragment_Info_Name);

            View view = inflater.Inflate(Resource.Layout.info_fragment, container, false);

            this.viewPager = view.FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.viewpager);
            Android.Support.V4.View.PagerTabStrip pagerTabStrip = null;
            if (pagerTabStrip != null)
            {
                pagerTabStrip.SetTabIndicatorColorResource(Resource.Color.colorAccent);
            }

            try
            {
                this.Activity.SupportFragmentManager.BeginTransaction().Detach(this.serviceInfoFragment).Commit();
                this.Activity.SupportFragmentManager.BeginTransaction().Detach(this.helpFragment).Commit();

                // List order sets page order: service info is at index 0 and help at index 1. The
                // first page reuses the same title string as this fragment's action bar.
                List<FragementPagerInfo> pagerInfos = new List<FragementPagerInfo>();
                pagerInfos.Add(new FragementPagerInfo()
                {
                    Fragement = this.serviceInfoFragment,
                    FragementTitle = this.Resources.GetString(Resource.String.Fragment_Info_Name)
                });
                pagerInfos.Add(new FragementPagerInfo()
                {
                    Fragement = this.helpFragment,
                    FragementTitle = this.Resources.GetString(Resource.String.Fragment_Help_Name)
                });

                this.fragmentPagerAdapter = new SimpleFragmentPagerAdapter(pagerInfos, this.Activity.SupportFragmentManager);
            }
            catch (System.Exception ex)
            {
                HandleException(ex);
            }

            // If the try block failed before the adapter was built, the field keeps its earlier
            // value, which is null on first creation, so the pager has no pages.
            this.viewPager.Adapter = this.fragmentPagerAdapter;
            return view;
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
        }

        public override void OnResume()
        {
            base.OnResume();
        }
    }
}
