/*
 * Shows one news or message item in a detail screen and lets the user delete it.
 * MessageDetailsActivity hosts a MessageDetailFragment in detailspane and offers a delete menu
 * action. The fragment renders the item's title, publication date and HTML description, using
 * CurrentItem when set and GlobalContext.CurrentContext.SelectedNews otherwise. Deleting marks the
 * item as deleted, rewrites its channel document to its file, and closes the activity.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.PM;

using Android.Graphics.Drawables;

using Android.Support.V4.App;
using Android.Support.V7.App;

using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;


namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// Activity which handles the unread messages
    /// </summary>
    [Activity(Label = "MessageDetails", ParentActivity = typeof(MainActivity),
        Icon = "@drawable/Icon", ConfigurationChanges = ConfigChanges.Orientation| ConfigChanges.ScreenSize)]
    public class MessageDetailsActivity : ActivityBase
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.SetContentView(Resource.Layout.activitymessagedetails);

            // Finally - for low API versions set Action Bar background color
            this.SupportActionBar.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.actionbarback));
            // A transparent icon keeps the action bar from showing the app icon next to the title.
            this.SupportActionBar.SetIcon(new ColorDrawable(Android.Graphics.Color.Transparent));

            this.SupportActionBar.SetTitle(Resource.String.myinfo_messageinbox_messagedetails_header);

            // Enables the up arrow; the parent declared in the Activity attribute is MainActivity.
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);

            this.MenuInflater.Inflate(Resource.Menu.messagedetailsmenu, menu);

            IMenuItem refresh = menu.FindItem(Resource.Id.action_delete_selecteditem);

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the delete item is handled here; every other item goes to the base
            // implementation.
            if (item.ItemId == Resource.Id.action_delete_selecteditem)
            {
                this.DeleteItem();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void DeleteItem ()
        {
            // If detailspane does not hold a MessageDetailFragment, nothing is deleted and the
            // activity stays open.
            var frag = this.SupportFragmentManager.FindFragmentById(Resource.Id.detailspane) as  MessageDetailFragment;

            if(frag != null)
            {
                frag.DeleteMessage();
                this.Finish();
            }


        }
    }

 
    public class MessageDetailFragment : FragmentBase
    {
        private TextView textViewHeader;
        private TextView textViewPubDate;
        private Android.Webkit.WebView webView;

        private VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss.RssItem _currentItem;

        /// <summary>
        /// The setter renders straight away; if the views are not created yet, UpdateView's null
        /// checks skip them and OnResume renders the item later.
        /// </summary>
        public VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss.RssItem CurrentItem
        {
            get { return this._currentItem; }
            set {
                this._currentItem = value; this.UpdateView(this._currentItem);
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        private void UpdateView (VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss.RssItem item)
        {
            // A null item empties the header, date and web content instead of leaving the old item
            // visible.
            if(item == null)
            {
                this.ClearView();
                return;
            }

            // On phones the action bar title is blanked because the header view shows the title;
            // tablets keep their title.
            if (Activity != null && !DeviceHelper.IsTablet(Activity))
            {
                SetActionBarTitle(string.Empty);
            }

            // SET NEWS HEADER
            if(this.textViewHeader != null)
            {
                this.textViewHeader.Text = item.Title;
            }

            //SET DATE
            if(this.textViewPubDate != null && item != null)
            {
                // PubDate is nullable; when it is missing, the date view keeps its earlier text.
                // The "f" format gives a long date with a short time in the current culture.
                if(item.PubDate != null)
                {
                    this.textViewPubDate.Text = item.PubDate.Value.ToString("f");
                }
            }

            if(this.webView != null)
            {
                // The description is loaded as UTF-8 HTML with no base URL.
                this.webView.LoadDataWithBaseURL(null, item.Description, "text/html", "UTF-8", null);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate (Resource.Layout.messagedetails, container, false);

            // The views are kept in fields so that UpdateView and ClearView can reach them later.
            this.textViewHeader = view.FindViewById<TextView>(Resource.Id.textViewHeader);
            this.textViewPubDate = view.FindViewById<TextView>(Resource.Id.textviewPublishingData);
            this.webView = view.FindViewById<Android.Webkit.WebView>(Resource.Id.webViewContent);

            return view;
        }

        private void ClearView()
        {
            if (this.textViewHeader != null)
            {
                this.textViewHeader.Text = string.Empty;
            }
            if (this.textViewPubDate != null)
            {
                this.textViewPubDate.Text = string.Empty;
            }
            if (this.webView != null)
            {
                this.webView.LoadDataWithBaseURL(null, string.Empty, "text/html", "UTF-8", null);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Falls back to the globally selected news item when no item was passed in directly.
            if (this.CurrentItem == null)
            {
                this.UpdateView(GlobalContext.CurrentContext.SelectedNews);
            }
            else
            {
                this.UpdateView(this.CurrentItem);
            }
        }

        public void DeleteMessage()
        {
            // Uses the same order as OnResume: CurrentItem first, then SelectedNews.
            VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss.RssItem item = null;

            if (this.CurrentItem != null)
            {
                item = this.CurrentItem;
            }
            else
            {
                item = GlobalContext.CurrentContext.SelectedNews;
            }

            if (item != null)
            {
                // The flag is set on the in-memory item, and then its whole channel document is
                // written out.
                item.Deleted = true;

                // File.Create replaces any existing file at DocumentUri, so the saved document,
                // including the Deleted flag, becomes the file's full contents.
                using (var xw = System.IO.File.Create(item.Channel.Document.DocumentUri))
                {
                        item.Channel.Document.Save(xw);
                }
            }

        }

   }
}
