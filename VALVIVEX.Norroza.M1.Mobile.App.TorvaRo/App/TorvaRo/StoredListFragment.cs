/*
 * Base fragment for lists kept in the shared DataStorage: on each resume it looks up the object
 * under the subclass's StorageKey and, if it is a TList, asks the subclass to load that list's
 * items. Subclasses supply the adapter, the fetch and the patient id of an item; the fetch runs on
 * a background task and the result is pushed into the adapter on the UI thread. Tapping a row
 * stores that item's patient as the selected patient and opens PatientDetailsActivity.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.OS;
using Android.Views;
using Android.Widget;

using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// Zeigt die Einträge der im DataStorage unter StorageKey abgelegten Liste (Warteliste, Recallliste);
    /// ein Eintrag öffnet seinen Patienten.
    /// </summary>
    public abstract class StoredListFragment<TList, TItem> : ListFragment
    {
        private ListView listView;
        private BaseAdapter<TItem> listViewAdapter;

        protected abstract string StorageKey { get; }

        protected abstract BaseAdapter<TItem> CreateAdapter();

        protected abstract long? GetPatientId(TItem item);

        public abstract void LoadAndShowList(TList list);

        protected void LoadAndShowItems<TResponse>(string listName, Func<TResponse> load, Func<TResponse, IEnumerable<ISearchableItem>> items) where TResponse : IResponse
        {
            Task.Factory.StartNew(load).ContinueWith(task =>
                {
                    // HandleResponseErrors sees the finished task first; when it returns true the
                    // list, title and info text are left untouched.
                    if (HandleResponseErrors(task))
                        return;

                    Activity.RunOnUiThread(() =>
                    {
                        SetActionBarTitle(listName);

                        ((ISearchableItemAdapter)listViewAdapter).Items = items(task.Result);
                        listViewAdapter.NotifyDataSetChanged();

                        // Shows the no-entries text only when the loaded list is empty.
                        SetInfoText(listViewAdapter.Count == 0, Resources.GetString(Resource.String.text_List_NoEntries));
                    });
                }
            );
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_list, container, false);

            infoPane = view.FindViewById<View>(Resource.Id.infoPane);
            textViewInfo = view.FindViewById<TextView>(Resource.Id.textViewInfo);

            listView = view.FindViewById<ListView>(Resource.Id.list);
            listViewAdapter = CreateAdapter();
            listView.Adapter = listViewAdapter;
            listView.ItemClick += listView_ItemClick;

            SetInfoText(false, null);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            object list;
            // Nothing is loaded when the key is absent or holds another type.
            if (GlobalContext.CurrentContext.DataStorage.TryGetValue(StorageKey, out list) && list is TList)
            {
                LoadAndShowList((TList)list);
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // OnCreateView builds a fresh adapter whenever the view is created again.
            listViewAdapter.Dispose();
        }

        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The selection is overwritten even with null, but navigation only happens for a real
            // patient id.
            GlobalContext.CurrentContext.SelectedPatientId = GetPatientId(listViewAdapter[e.Position]);

            if (GlobalContext.CurrentContext.SelectedPatientId != null)
            {
                this.NavigateTo<PatientDetailsActivity>();
            }
        }
    }
}
