/*
 * Waiting-list variant of StoredListFragment: it finds its list under the waiting list storage
 * key, shows the items in a WaitingListListViewAdapter and fetches the items of that list from the
 * data service.
 */
using System;

using Android.Widget;

using VALVIVEX.Norroza.M1.Mobile.ClientModel;

using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// Zeigt die Einträge der im DataStorage unter EXTRA_PRE_SELECTED_WAITING_LIST abgelegten Warteliste.
    /// </summary>
    public class WaitingListFragment : StoredListFragment<WaitingList, WaitingListItem>
    {
        protected override string StorageKey
        {
            get { return GlobalContext.EXTRA_PRE_SELECTED_WAITING_LIST; }
        }

        protected override BaseAdapter<WaitingListItem> CreateAdapter()
        {
            // Starts without items; LoadAndShowItems sets them once the fetch returns.
            return new WaitingListListViewAdapter(Activity, null);
        }

        protected override long? GetPatientId(WaitingListItem item)
        {
            return item.PatientId;
        }

        public override void LoadAndShowList(WaitingList waitingList)
        {
            // The list name becomes the title; the fetch asks for the items of this list within
            // the context's ListDateFrom to ListDateTo range and runs off the UI thread.
            LoadAndShowItems(waitingList.Name,
                () => ServiceFactory.GetInstance().GetWaitingListItems(
                    ServiceFactory.GetDataServiceConnection(),
                    GlobalContext.CurrentContext.GetServiceCredentials(), waitingList.Id,
                    GlobalContext.CurrentContext.ListDateFrom, GlobalContext.CurrentContext.ListDateTo),
                response => response.WaitingListItems);
        }
    }
}
