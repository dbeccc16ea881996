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
    /// Zeigt die Einträge der im DataStorage unter EXTRA_PRE_SELECTED_WAITING_LIST abgelegten Warteliste.
    /// </summary>
    public class WaitingListFragment : ListFragment
    {
        private ListView listView;
        private WaitingListListViewAdapter listViewAdapter;

        public void LoadAndShowList(WaitingList waitingList)
        {
            Task.Factory.StartNew(() =>
                {
                    return ServiceFactory.GetInstance().GetWaitingListItems(
                        ServiceFactory.GetDataServiceConnection(),
                        GlobalContext.CurrentContext.GetServiceCredentials(), waitingList.Id,
                        GlobalContext.CurrentContext.ListDateFrom, GlobalContext.CurrentContext.ListDateTo);
                }
            ).ContinueWith(task =>
                {
                    if (HandleResponseErrors(task))
                        return;

                    Activity.RunOnUiThread(() =>
                    {
                        SetActionBarTitle(waitingList.Name);

                        listViewAdapter.Items = task.Result.WaitingListItems;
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
            listViewAdapter = new WaitingListListViewAdapter(Activity, null);
            listView.Adapter = listViewAdapter;
            listView.ItemClick += listView_ItemClick;

            SetInfoText(false, null);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            object waitingList;
            if (GlobalContext.CurrentContext.DataStorage.TryGetValue(GlobalContext.EXTRA_PRE_SELECTED_WAITING_LIST, out waitingList) && waitingList is WaitingList)
            {
                LoadAndShowList((WaitingList)waitingList);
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
