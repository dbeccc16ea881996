/*
 * Shows the items of an appointment list for a date range and lets the user change the day with
 * buttons, a date picker or horizontal swipes, and open patient details for a tapped item.
 * LoadAndShowList fetches the items on a background task and sorts them. It caches them in
 * lastListItems and hands them to ShowListItems, which updates the adapter on the UI thread. The
 * chosen list is mirrored into the shared GlobalContext data storage, so OnAttach can restore and
 * reload it when no items are cached. On tablets in landscape the first item's patient goes into
 * the embedded detail fragment; elsewhere a detail activity is opened.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Runtime;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views.Animations;

using SearchView = Android.Support.V7.Widget.SearchView;

using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// OnDateChoosen reloads the current list for a single chosen day, with from and to both set to
    /// that date.
    /// </summary>
    public class AppointmentListsFragment : ListFragment, IDateChangeRecognizer
    {
        private AppointmentList _selectedList;
        public AppointmentList SelectedList 
        { 
            get { return _selectedList; }
            set
            {
                // The value is written through to the shared data storage only when it changes,
                // and the entry is created first if missing, so OnAttach can later restore the
                // list from there.
                if (_selectedList != value)
                {
                    _selectedList = value;
                    if (!GlobalContext.CurrentContext.DataStorage.ContainsKey(DATASTORAGE_KEY_APPOINTMENTLIST))
                    {
                        GlobalContext.CurrentContext.DataStorage.Add(DATASTORAGE_KEY_APPOINTMENTLIST, null);
                    }
                    GlobalContext.CurrentContext.DataStorage[DATASTORAGE_KEY_APPOINTMENTLIST] = SelectedList;
                }
            }
        }

        private MyListView listView;
        private Button buttonDate;
        private Button buttonPrevious;
        private Button buttonNext;

        /// <summary>
        /// The initial range comes from the global context; after that, LoadAndShowList overwrites
        /// both values at the start of every load, and day stepping shifts both by one day.
        /// </summary>
        private DateTime dateFrom = GlobalContext.CurrentContext.ListDateFrom;
        private DateTime dateTo = GlobalContext.CurrentContext.ListDateTo;

        private string searchQuery = string.Empty;

        private PatientDetailFragment detailFragment;
        private SearchView searchView;

        private AppointmentListListViewAdapter listViewAdapter;
        /// <summary>
        /// Holds the last loaded items with their range. OnCreateView redisplays them when the view
        /// is recreated, and OnAttach takes a null Items as the sign that nothing has been loaded
        /// yet.
        /// </summary>
        private ListData lastListItems = new ListData();

        /// <summary>
        /// Lädt die angegebene Appointmentlist, setzt den übergebenen From/To Zeitraum und gibt die Items der Liste
        /// aus.
        /// </summary>
        /// <param name="appointmentList">Die zu ladende Liste</param>
        /// <param name="from">Start des Zeitraums</param>
        /// <param name="to">Ende des Zeitraums</param>
        /// <param name="animationResource">Falls angegeben, wird die Liste zunächst mit einer Animation ausgeblendet, bevor die neuen Daten geladen werden.</param>
        public void LoadAndShowList(AppointmentList appointmentList, DateTime from, DateTime to, int? animationResource)
        {
            // The range is stored before the fetch starts, so a day step pressed while a load runs
            // already builds on the new range, even if that load shows nothing.
            dateFrom = from;
            dateTo = to;

            Task.Factory.StartNew(() =>
                {
                    AppointmentListItemsResponse response = ServiceFactory.GetInstance().GetAppointmentListItems(
                        ServiceFactory.GetDataServiceConnection(),
                        GlobalContext.CurrentContext.GetServiceCredentials(), appointmentList.Id, from, to);

                    //sortieren
                    if (!response.ResponseInfo.Failed && response.AppointmentListItems != null)
                    {
                        // Sorting runs only on a successful response that has items; the order is
                        // ascending by each item's Appointment.
                        response.AppointmentListItems = response.AppointmentListItems.OrderBy(item => item.Appointment).ToArray();
                    }

                    return response;
                }
            ).ContinueWith(task =>
                {
                    // When HandleResponseErrors returns true, nothing is shown and lastListItems
                    // keeps the previous result.
                    if (HandleResponseErrors(task))
                        return;

                    if (task.Result != null)
                    {
                        // Listendaten zwischenspeichern
                        lastListItems.Items = task.Result.AppointmentListItems;
                        lastListItems.From = from;
                        lastListItems.To = to;

                        // ShowListItems switches to the UI thread itself, so it can be called from
                        // this continuation.
                        ShowListItems(lastListItems.Items, lastListItems.From, lastListItems.To, animationResource);

                        // SelectedList and the title are updated only after a successful load, so
                        // a failed load keeps the previous list selected.
                        Activity.RunOnUiThread(() => {
                            if (DeviceHelper.IsTablet(Activity) && DeviceHelper.IsLandscape(Activity))
                            {
                                // With an empty list, position 0 is not below Count, so the
                                // selected patient is cleared and no details load.
                                LoadAndShowPatientDetails(0);
                            }

                            // Listenname setzen bzw. merken
                            SelectedList = appointmentList;
                            SetActionBarTitle(appointmentList.Name);
                        });
                    }
                }
            );
        }

        /// <summary>
        /// Zeigt die angegebenen Listeneinträge im Listview an. Wird <ListItems> nicht angegeben, bleibt der bestehende Inhalt in der Liste
        /// unverändert. Bei anderen Parametern (from/to) sind Seiteneffekte möglich.
        /// </summary>
        public void ShowListItems(IEnumerable<AppointmentListItem> items, DateTime from, DateTime to, int? animationResource)
        {
            // All view updates happen inside RunOnUiThread, so callers may be on any thread; a
            // null animationResource skips the animation.
            Activity.RunOnUiThread(() =>
                {
                    // Animation - falls angegeben
                    if (animationResource != null)
                    {
                        Animation animation = AnimationUtils.LoadAnimation(Activity, animationResource.Value);
                        listView.StartAnimation(animation);
                    }

                    // Anzeigedatum setzen
                    VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools.Control.SetDateText(Activity, buttonDate, from, to, Resources.GetString(Resource.String.text_thisDay));

                    // Liste des Adapters aktualisieren
                    listViewAdapter.Items = items;
                    // The adapter is created with null items in OnCreateView, and Reset passes
                    // null again; NotifyDataSetChanged makes the list view read the new items.
                    listViewAdapter.NotifyDataSetChanged();


                    //Infotext anpassen, wenn keine Listeneinträge vorhanden sind
                    if (items == null || items.Count() == 0)
                    {
                        // Both a null and an empty sequence show the "no appointments" info text.
                        SetInfoText(true, Resources.GetString(Resource.String.text_AppointmentList_NoNewAppointmentsYet));
                    }
                    else
                    {
                        SetInfoText(false, null);
                    }
                }
            );
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);

            if (detailFragment != null)
            {
                detailFragment.OnAttach(activity);
            }

            // When nothing has been loaded, the list is first restored from shared data storage;
            // the as-cast yields null if the stored value is not an AppointmentList.
            if (lastListItems.Items == null && SelectedList == null)
            {
                if (GlobalContext.CurrentContext.DataStorage.ContainsKey(DATASTORAGE_KEY_APPOINTMENTLIST))
                    SelectedList = GlobalContext.CurrentContext.DataStorage[DATASTORAGE_KEY_APPOINTMENTLIST] as AppointmentList;
            }

            // A fetch runs only when no items are cached, so reattaching after a successful load
            // shows the cached data instead of loading again.
            if (lastListItems.Items == null && SelectedList != null)
            {
                LoadAndShowList(SelectedList, dateFrom, dateTo, null);
            }
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_appointmentlist, container, false);

            // The detail fragment is found only in layouts that contain container_patientdetail;
            // otherwise it stays null and LoadAndShowPatientDetails navigates to a separate
            // activity.
            detailFragment = ChildFragmentManager.FindFragmentById(Resource.Id.container_patientdetail) as PatientDetailFragment;

            //controls laden
            infoPane = view.FindViewById<View>(Resource.Id.infoPane);
            textViewInfo = view.FindViewById<TextView>(Resource.Id.textViewInfo);

            buttonDate = view.FindViewById<Button>(Resource.Id.buttonActualDate);
            buttonPrevious = view.FindViewById<Button>(Resource.Id.buttonPrevious);
            buttonNext = view.FindViewById<Button>(Resource.Id.buttonNext);
            buttonNext.Click += buttonNext_Click;
            buttonPrevious.Click += buttonPrevious_Click;
            buttonDate.Click += buttonDate_Click;

            listView = view.FindViewById<MyListView>(Resource.Id.list);
            listView.OnFling += listView_Fling;
            // The adapter starts with no items; ShowListItems fills it later.
            listViewAdapter = new AppointmentListListViewAdapter(Activity, null);
            listView.Adapter = listViewAdapter;
            listView.ItemClick += listView_ItemClick;

            // HasOptionsMenu makes the host call OnCreateOptionsMenu, which connects the search
            // view to this adapter's filter.
            HasOptionsMenu = true;
            SetInfoText(false, null);

            //Wenn es nicht der erste Aufruf ist, zeige die letztbekannten Elemente direkt an
            if (!FirstStart)
            {
                // On a recreated view, the cached items and their range are shown without a new
                // fetch.
                ShowListItems(lastListItems.Items, lastListItems.From, lastListItems.To, null);
            }

            return view;
        }

        void listView_Fling(object sender, SimpleGestureEventArgs e)
        {
            // A left-to-right swipe goes back one day and a right-to-left swipe goes forward one
            // day.
            switch (e.Gesture)
            {
                case SimpleGesture.LeftToRightFling:
                    LoadAndShowPreviousDay();
                    break;
                case SimpleGesture.RightToLeftFling:
                    LoadAndShowNextDay();
                    break;
            }
        }

        void buttonDate_Click(object sender, EventArgs e)
        {
            Activity.ShowDialog((int)DialogType.DatePicker);
        }

        public void OnDateChoosen(DateTime date)
        {
            // The picked date becomes a single-day range.
            LoadAndShowList(SelectedList, date, date, null);
        }

        void buttonPrevious_Click(object sender, EventArgs e)
        {
            LoadAndShowPreviousDay();
        }

        void buttonNext_Click(object sender, EventArgs e)
        {
            LoadAndShowNextDay();
        }

        void LoadAndShowNextDay()
        {
            // Both ends move by one day, so a multi-day range keeps its length; for example, the
            // 3rd to the 5th becomes the 4th to the 6th. SelectedList is passed as it is, and
            // LoadAndShowList reads its Id inside the background task.
            LoadAndShowList(SelectedList, dateFrom.AddDays(1), dateTo.AddDays(1), Resource.Anim.slide_out_to_left);
        }

        void LoadAndShowPreviousDay()
        {
            LoadAndShowList(SelectedList, dateFrom.AddDays(-1), dateTo.AddDays(-1), Resource.Anim.slide_out_to_right);
        }

        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Vorsichtshalber: Tastatur ausblenden
            DeviceHelper.HideSoftInput(Activity);

            LoadAndShowPatientDetails(e.Position);
        }

        /// <summary>
        /// Records the patient at the position as SelectedPatientId in the global context. If the
        /// embedded detail fragment exists and a practice is selected, the patient is shown there;
        /// otherwise PatientDetailsActivity opens. A position at or past Count clears the selection
        /// and returns.
        /// </summary>
        public void LoadAndShowPatientDetails(int itemPosition)
        {
            //Patient bestimmen und Detailfragment aktualisieren
            if (listViewAdapter != null && itemPosition < listViewAdapter.Count)
                GlobalContext.CurrentContext.SelectedPatientId = listViewAdapter[itemPosition].PatientId;
            else
                GlobalContext.CurrentContext.SelectedPatientId = null;

            if (GlobalContext.CurrentContext.SelectedPatientId == null)
            {
                return;
            }

            // Sicherheitshalber prüfen, ob das Objekt bereits vorhanden ist
            if (detailFragment == null)
            {
                // The fragment is looked up again if OnCreateView did not find it.
                detailFragment = ChildFragmentManager.FindFragmentById(Resource.Id.container_patientdetail) as PatientDetailFragment;
            }
            if (detailFragment != null && GlobalContext.CurrentContext.SelectedPatientId != null && GlobalContext.CurrentContext.SelectedPractice != null)
            {
                detailFragment.LoadAndShowPatient(GlobalContext.CurrentContext.SelectedPatientId.Value);
            }
            else
            {
                this.NavigateTo<PatientDetailsActivity>();
            }
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Aktuellen Listennamen an die ActionBars setzen
            if (SelectedList != null)
            {
                SetActionBarTitle(SelectedList.Name);
            }

            // Auf Tablets: Detailfragment einblenden
            if (DeviceHelper.IsTablet(Activity))
            {
                bool animate = false;
                // The slide-in animation for the detail container plays only while FirstStart is
                // true.
                if (FirstStart)
                {
                    animate = true;
                }

                // Layouts without the container return null here, and then nothing is animated.
                View view = View.FindViewById<View>(Resource.Id.container_patientdetail);
                if (view != null)
                {
                    if (animate)
                    {
                        Animation slide_in_from_right_Animation = AnimationUtils.LoadAnimation(Activity, Resource.Anim.slide_in_from_right);
                        view.StartAnimation(slide_in_from_right_Animation);
                    }
                }
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.appointmentlist, menu);

            //Suchfunktion hinzufügen
            IMenuItem itemSearch = menu.FindItem(Resource.Id.menuitem_search);
            // The expand listener and the query handler both work on the same adapter, the first
            // through its IFilterable interface.
            MenuItemCompat.SetOnActionExpandListener(itemSearch, new SearchViewExpandListener(listView.Adapter as IFilterable));

            View view = MenuItemCompat.GetActionView(itemSearch);
            this.searchView = view.JavaCast<SearchView>();
            searchView.QueryHint = Resources.GetString(Resource.String.text_Search_Patient_Hint);

            // Removing the handler before adding it keeps a single subscription even if the menu
            // is created repeatedly.
            searchView.QueryTextChange -= searchView_QueryTextChange;
            searchView.QueryTextChange += searchView_QueryTextChange;

            // Clearing the stored query means the next non-empty text always runs the filter.
            searchQuery = string.Empty;
        }

        // Setzt die Suchanfrage auf die neue Suchphrase
        void searchView_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            // The comparison ignores case, so a change in letter case alone does not refilter; for
            // example, "Mai" after "mai" is skipped.
            if (string.Compare(this.searchQuery, e.NewText, true) != 0)
            {
                this.listViewAdapter.Filter.InvokeFilter(e.NewText);
                this.searchQuery = e.NewText;
            }
        }

        public override void Reset()
        {
            base.Reset();

            // durch Einzelaufrufe wird Resume nach dem Fragment aufgerrufen, so dass die Actionbar.title immer gesetzt wird
            SelectedList = null;
            // Showing an empty list for today clears the adapter and shows the "no appointments"
            // text; lastListItems, dateFrom and dateTo keep their values.
            ShowListItems(null, DateTime.Today, DateTime.Today, null);   // Leere Liste anzeigen
            if (detailFragment != null)
            {
                detailFragment.Reset();
            }
            // With a null query, any later text compares as different, so the first new query is
            // always filtered.
            searchQuery = null;
            SetActionBarTitle(Resource.String.title_AppointmentList);
        }

        #region statics

        /// <summary>
        /// Holds one loaded result: the items plus the range they were fetched for.
        /// </summary>
        private class ListData
        {
            public IEnumerable<AppointmentListItem> Items;
            public DateTime From;
            public DateTime To;
        }

        #endregion


        #region static members

        /// <summary>
        /// A fresh GUID is created at each process start, so the stored list can be found again
        /// only within the same process.
        /// </summary>
        static string DATASTORAGE_KEY_APPOINTMENTLIST = Guid.NewGuid().ToString();

        #endregion
    }
}
