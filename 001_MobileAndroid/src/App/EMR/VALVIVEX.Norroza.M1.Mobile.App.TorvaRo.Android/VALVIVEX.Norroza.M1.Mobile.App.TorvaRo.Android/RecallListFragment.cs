using System;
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
    /// Zeigt die Einträge der im DataStorage unter EXTRA_PRE_SELECTED_RECALL_LIST abgelegten Recallliste.
    /// </summary>
    public class RecallListFragment : ListFragment
    {
        private ListView listView;
        private RecallListListViewAdapter listViewAdapter;

        public void LoadAndShowList(RecallList recallList)
        {
            Task.Factory.StartNew(() =>
                {
                    return ServiceFactory.GetInstance().GetRecallListItems(
                        ServiceFactory.GetDataServiceConnection(),
                        GlobalContext.CurrentContext.GetServiceCredentials(), recallList.Id,
                        GlobalContext.CurrentContext.ListDateFrom, GlobalContext.CurrentContext.ListDateTo);
                }
            ).ContinueWith(task =>
                {
                    if (HandleResponseErrors(task))
                        return;

                    Activity.RunOnUiThread(() =>
                    {
                        SetActionBarTitle(recallList.Name);

                        listViewAdapter.Items = task.Result.RecallListItems;
                        listViewAdapter.NotifyDataSetChanged();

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
            listViewAdapter = new RecallListListViewAdapter(Activity, null);
            listView.Adapter = listViewAdapter;
            listView.ItemClick += listView_ItemClick;

            SetInfoText(false, null);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            object recallList;
            if (GlobalContext.CurrentContext.DataStorage.TryGetValue(GlobalContext.EXTRA_PRE_SELECTED_RECALL_LIST, out recallList) && recallList is RecallList)
            {
                LoadAndShowList((RecallList)recallList);
            }
        }

        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            GlobalContext.CurrentContext.SelectedPatientId = listViewAdapter[e.Position].PatientId;

            if (GlobalContext.CurrentContext.SelectedPatientId != null)
            {
                this.NavigateTo<PatientDetailsActivity>();
            }
        }
    }
}
