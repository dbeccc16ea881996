/*
 * Recall-list variant of StoredListFragment: it finds its list under the recall storage key, shows
 * the items in a RecallListListViewAdapter and fetches the items of that list from the data
 * service.
 */
using System;

using Android.Widget;

using VALVIVEX.Norroza.M1.Mobile.ClientModel;

using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// Zeigt die Einträge der im DataStorage unter EXTRA_PRE_SELECTED_RECALL_LIST abgelegten Recallliste.
    /// </summary>
    public class RecallListFragment : StoredListFragment<RecallList, RecallListItem>
    {
        protected override string StorageKey
        {
            get { return GlobalContext.EXTRA_PRE_SELECTED_RECALL_LIST; }
        }

        protected override BaseAdapter<RecallListItem> CreateAdapter()
        {
            // Starts without items; LoadAndShowItems sets them once the fetch returns.
            return new RecallListListViewAdapter(Activity, null);
        }

        protected override long? GetPatientId(RecallListItem item)
        {
            return item.PatientId;
        }

        public override void LoadAndShowList(RecallList recallList)
        {
            // The list name becomes the title; the fetch asks for the items of this list within
            // the context's ListDateFrom to ListDateTo range and runs off the UI thread.
            LoadAndShowItems(recallList.Name,
                () => ServiceFactory.GetInstance().GetRecallListItems(
                    ServiceFactory.GetDataServiceConnection(),
                    GlobalContext.CurrentContext.GetServiceCredentials(), recallList.Id,
                    GlobalContext.CurrentContext.ListDateFrom, GlobalContext.CurrentContext.ListDateTo),
                response => response.RecallListItems);
        }
    }
}
