/*
 * Shows a list of RSS items gathered from several channels, first from copies saved on the device
 * and then refreshed from the web, and lets the user open, mark as read and delete items.
 * LoadAndShowNews runs the loading on a background task. It shows the cached items at once,
 * fetches a channel index, merges each channel's web feed into its saved file through MergeList,
 * and passes the result to ShowItems, which filters and sorts the items on the UI thread. A timer
 * repeats the load every ten minutes; OnPause stops it, and OnResume starts a load that asks for
 * the timer to restart. Reading and deleting change flags on the items and rewrite the owning
 * document's file, so the flags last across loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss;
using Android.Support.V4.App;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    [Register("valvivex.norroza.m1.mobile.app.torvaro.NewsFragment")]
    [Activity(Label = "News", MainLauncher = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, Icon = "@drawable/Icon", Theme = "@android:style/Theme.NoTitleBar")]
    public class NewsFragment : ListFragment
    {
        private ListView listView;
        /// <summary>
        /// Reload timer. OnCreate sets its interval and handler; each load stops it, and it
        /// restarts after a load only when asked and the fragment is not paused.
        /// </summary>
        Timer updateTimer = new Timer();
        /// <summary>
        /// Set only on tablets whose layout has a details pane (see OnResume); while it is null,
        /// selecting an item opens MessageDetailsActivity instead.
        /// </summary>
        private MessageDetailFragment detailFragment;
        /// <summary>
        /// Created in OnCreateView only when the layout contains the list view.
        /// </summary>
        private RssFeedListViewAdapter listViewAdapter;
        
        /// <summary>
        /// restartTimer decides whether the timer runs again after this load; the timer is stopped
        /// first so it does not fire while the load is running.
        /// </summary>
        public void LoadAndShowNews(bool restartTimer)
        {
            updateTimer.Stop();
            Task<List<RssItem>>.Factory.StartNew(() =>
            {
                var loadedItems = new List<RssItem>();

                string prefValue = GlobalContext.CurrentContext.GetPreference<string>(Activity, OptionsActivity.PREFERENCE_KEY__RSS_CHANNELS, string.Empty, true);
                // Channel names are kept as one semicolon-separated string: "a;b" gives channels a
                // and b, and empty entries are dropped, so an empty preference yields no channels.
                string[] channelNames = prefValue.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var channelName in channelNames)
                {
                    string path = GlobalContext.CurrentContext.GetFeedPath(channelName);
                    // A missing or unreadable cached file yields null, and that channel is
                    // skipped.
                    var doc = RssDocument.TryLoad(path, null);
                    if (doc != null)
                    {
                        doc.DocumentUri = path;
                        loadedItems.AddRange(doc.Channel.Items);
                    }
                }
                // The cached items appear before any network access, so the list is filled while
                // the web feeds load.
                ShowItems(loadedItems);

                string strUri = Resources.GetString(Resource.String.RssChannelIndex);
                ChannelIndex channelIndex = ChannelIndex.TryLoad(strUri);
                // The same list is reused for the merged result, so cached items are not counted
                // twice.
                loadedItems.Clear();
                // When the index cannot be loaded, the index address itself is treated as one
                // feed, saved under the name DefaultChannel.
                if (channelIndex == null)
                {
                    MergeList(loadedItems, "DefaultChannel", strUri);
                    return loadedItems;
                }

                // Сохранить имена каналов в настройках.
                prefValue = string.Join(";", channelIndex.Select(x => x.Name));
                // Storing the names lets the next load find these channels' cached files before
                // the index is fetched again.
                GlobalContext.CurrentContext.SetPreference(Activity, OptionsActivity.PREFERENCE_KEY__RSS_CHANNELS, prefValue, true);

                foreach (var channel in channelIndex)
                {
                    MergeList(loadedItems, channel.Name, channel.Url);
                }
                return loadedItems;
            }).ContinueWith(task =>
            {
                // Only when HandleTaskError reports no error do the merged items replace the
                // cached ones already shown.
                if (!HandleTaskError(task))
                {
                    ShowItems(task.Result);
                }
                // The timer restarts even after a failed load, but not while paused, so a load
                // that finishes late does not undo the stop in OnPause.
                if (restartTimer && !FragmentPaused)
                {
                    updateTimer.Start();
                }
            });
        }

        /// <summary>
        /// Combines the web and saved copies of one channel. With both, the web items are merged
        /// into the file copy; with only the web copy, it becomes the file copy at path; with only
        /// the file copy, that copy is kept. The remaining copy is written back to path and its
        /// items are appended to list; if both loads fail, nothing is added.
        /// </summary>
        private void MergeList(List<RssItem> list, string channelName, string uriString)
        {
            RssDocument webDoc = RssDocument.TryLoad(uriString);
            string path = GlobalContext.CurrentContext.GetFeedPath(channelName);
            RssDocument fileDoc = RssDocument.TryLoad(path, null);
            if (webDoc != null)
            {
                if (fileDoc == null)
                {
                    fileDoc = webDoc;
                    fileDoc.DocumentUri = path;
                }
                else
                {
                    fileDoc.MergeItems(webDoc);
                }
            }
            if (fileDoc != null)
            {
                SaveRssDocumentAs(fileDoc, path);
                list.AddRange(fileDoc.Channel.Items);
            }
        }

        private void ShowItems(IEnumerable<RssItem> items)
        {
            // The copy is taken before switching threads, because LoadAndShowNews clears its list
            // right after this call.
            var listCopy = new List<RssItem>(items);
            Activity.RunOnUiThread(() =>
            {
                // Hides deleted items and items dated later than GlobalContext's current time,
                // then orders the rest newest first.
                var itemsView = listCopy.Where(x => !x.Deleted && (x.PubDate <= GlobalContext.CurrentContext.Now)).OrderByDescending(x => x.PubDate).ToList();
                listViewAdapter.Items = itemsView;
                listViewAdapter.NotifyDataSetChanged();
                // An empty result shows the no-messages text.
                if (itemsView.Count == 0)
                {
                    SetInfoText(true, Resources.GetString(Resource.String.LoadingFinishedNoMessages));
                }
                else
                {
                    SetInfoText(false, null);
                }

                if (DeviceHelper.IsTablet(Activity))
                {
                    // On tablets the first item opens in the detail pane only when the pane shows
                    // nothing yet, so a refresh does not replace the item the user chose.
                    if (itemsView != null && itemsView.Count > 0 && detailFragment != null && detailFragment.CurrentItem == null)
                    {
                        ShowMessageDetails(listViewAdapter[0]);
                    }
                }
            });
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            if (detailFragment != null)
            {
                detailFragment.OnAttach(activity);
            }
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            //Интервал: 10 минут
            updateTimer.Elapsed -= updateTimer_Elapsed;
            updateTimer.Elapsed += updateTimer_Elapsed;
            // 10 * 60 * 1000 = 600000 ms, ten minutes.
            updateTimer.Interval = 10 * 60 * 1000;
        }

        private void updateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Passing true makes the load start the timer again when it finishes, which gives a
            // repeating refresh.
            updateTimer.Stop();
            LoadAndShowNews(true);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = inflater.Inflate(Resource.Layout.NewsListFragmentLayout, container, false);
            SetActionBarTitle(Resources.GetString(Resource.String.NewsListTitle));

            var root = v.FindViewById<View>(Resource.Id.Root);
            if (root != null)
            {
                root.Visibility = ViewStates.Gone;
            }

            infoPane = v.FindViewById<View>(Resource.Id.InfoPane_);
            textViewInfo = v.FindViewById<TextView>(Resource.Id.InfoText);

            listView = v.FindViewById<ListView>(Resource.Id.ListView);
            if (listView != null)
            {
                listViewAdapter = new RssFeedListViewAdapter(Activity, null);
                listView.Adapter = listViewAdapter;

                listView.ItemClick += listView_ItemClick;
                listView.ItemSelected += listView_ItemSelected;
            }

            HasOptionsMenu = true;
            // Reset here; OnResume creates it again when the layout has a details pane.
            detailFragment = null;
            return v;
        }
        /// <summary>
        /// Selection and click both open the item at that position.
        /// </summary>
        void listView_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            ShowMessageDetails(listViewAdapter[e.Position]);
        }
        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ShowMessageDetails(listViewAdapter[e.Position]);
        }

        /// <summary>
        /// Marks the item read and saves its channel document so the flag persists. A save failure
        /// goes to ActivityBase.HandleException and does not stop the item from being shown.
        /// </summary>
        private void ShowMessageDetails(RssItem item)
        {
            item.Read = true;
            listViewAdapter.NotifyDataSetChanged();
            try
            {
                SaveRssDocument(item.Channel.Document);
            }
            catch (Exception ex)
            {
                ActivityBase.HandleException(Activity, ex);
            }

            GlobalContext.CurrentContext.SelectedNews = item;
            if (detailFragment != null)
            {
                detailFragment.CurrentItem = item;
            }
            else
            {
                this.NavigateTo<MessageDetailsActivity>();
            }
        }

        /// <summary>
        /// Overwrites the file at the document's DocumentUri, so that value must be a local file
        /// path, as set by the load code.
        /// </summary>
        private void SaveRssDocument(RssDocument doc)
        {
            using (var fs = File.Create(doc.DocumentUri))
            {
                doc.Save(fs);
            }
        }

        /// <summary>
        /// Records uri as the document's location after writing, so later SaveRssDocument calls
        /// write to the same file.
        /// </summary>
        private void SaveRssDocumentAs(RssDocument doc, string uri)
        {
            using (var fs = File.Create(uri))
            {
                doc.Save(fs);
                doc.DocumentUri = uri;
            }
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Together with the FragmentPaused check after a load, this keeps refreshes from
            // running while the fragment is paused.
            updateTimer.Stop();
        }

        public override void OnResume()
        {
            base.OnResume();

            // On tablets the detail fragment is created anew on each resume and placed in the
            // details pane, keeping the item it showed before.
            if (DeviceHelper.IsTablet(Activity))
            {
                var detailPane = this.View.FindViewById(Resource.Id.FrameLayout_Details);
                if (detailPane != null)
                {
                    var curItem = detailFragment != null ? detailFragment.CurrentItem : null;
                    detailFragment = Android.Support.V4.App.Fragment.Instantiate(Activity, FragmentBase.GetFragmentFullName<MessageDetailFragment>()) as MessageDetailFragment;
                    var fragmentTransaction = FragmentManager.BeginTransaction();
                    fragmentTransaction.Replace(Resource.Id.FrameLayout_Details, detailFragment);
                    fragmentTransaction.Commit();

                    detailFragment.CurrentItem = curItem;
                }
            }
            LoadAndShowNews(true);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.Tools, menu);
            menu.FindItem(Resource.Id.menuToolsDelete);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Delete acts on the checked items and consumes the menu event.
                case Resource.Id.menuToolsDelete:
                    DeleteSelectedItems();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Flags the checked items as deleted rather than removing them, then saves each affected
        /// channel document once. For example, three checked items from two channels cause two file
        /// writes. Finally the deleted items are dropped from the adapter.
        /// </summary>
        private void DeleteSelectedItems()
        {
            if (listViewAdapter != null)
            {
                var chkItems = listViewAdapter.GetCheckedItems();
                if (chkItems.Count() > 0)
                {
                    foreach (var item in chkItems)
                    {
                        item.Deleted = true;
                    }
                    foreach (var document in chkItems.Select(x => x.Channel.Document).Distinct())
                    {
                        SaveRssDocument(document);
                    }

                    // The deleted items stay in the saved files with the flag set; ShowItems
                    // filters them out on later loads.
                    listViewAdapter.Items = listViewAdapter.Items.Select(x => x as RssItem).Where(x => !x.Deleted);
                    listViewAdapter.NotifyDataSetChanged();
                }
            }
        }
    }
}
