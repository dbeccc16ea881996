using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Widget;

using Android.Support.V4.View;
using Android.Support.V4.App;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
    /// <summary>
    /// Pairs a page fragment with its tab title.
    /// </summary>
    public class FragementPagerInfo
    {
        public Fragment Fragement { get; set; }
        public string FragementTitle { get; set; }
    }

    /// <summary>
    /// Pager adapter over a fixed list of fragments given at construction.
    /// </summary>
    public class SimpleFragmentPagerAdapter : FragmentPagerAdapter
    {
        
        private List<FragementPagerInfo> Fragments {
             get { return _fragments; }
            set { _fragments = value; }
        }

        private FragmentManager fragmentManager;
        private List<FragementPagerInfo> _fragments = new List<FragementPagerInfo>();

        public SimpleFragmentPagerAdapter(IEnumerable<FragementPagerInfo> fragments, FragmentManager fm) : base (fm)
        {
            fragmentManager = fm;
            // Copies the sequence, so later changes to the source do not reach the pager and Count
            // stays constant.
            Fragments = new List<FragementPagerInfo>(fragments);
        }

        /// <summary>
        /// Return the Fragment associated with a specified position.
        /// </summary>
        /// <returns>The item.</returns>
        /// <param name="position">Position.</param>
        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // Returns the stored instance rather than a new fragment, so a position always maps to
            // the same object.
            return Fragments[position].Fragement;
        }

        /// <summary>
        /// Return the number of views available.
        /// </summary>
        /// <value>The count.</value>
        public override int Count
        {
            get
            {
                return Fragments.Count();
            }
        }

        /// <summary>
        /// This method may be called by the ViewPager to obtain a title string to describe the specified page.  
        /// This method may return null indicating no title for this page.  The default implementation returns null.
        /// </summary>
        /// <returns>The page title formatted.</returns>
        /// <param name="position">Position.</param>
        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // Wraps the stored title in a Java string for the pager.
            return new Java.Lang.String(Fragments[position].FragementTitle);
        }
    }
}
