/*
 * Sets up the main screen. The drawer menu lists three groups of patient lists, news, benefits,
 * info and options, and a patient search sits beside it. OnCreate builds the menu, then starts one
 * background load per list group. Each load fills its group with one child per list once the
 * service answers. Choosing an entry either replaces the fragment in the content frame through
 * ShowFragment or opens another activity. ShowFragment remembers the fragment type in the global
 * context, so OnCreate can show that screen again when the activity is recreated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	/// <summary>
	/// Main screen: the drawer menu with the practice's appointment, waiting and recall lists of the day, news, benefits,
	/// info and options, the content pane for the chosen entry and the patient search.
	/// </summary>
	[Activity(Label = "TorvaRo", Icon = "@drawable/Icon", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
	public class MainActivity : ActivityBase
	{
		private ExpandableListView drawerMenuView;
		private DrawerMenuAdapter drawerMenuAdapter;
		private DrawerMenuItem itemAppointmentLists;
		private DrawerMenuItem itemWaitingLists;
		private DrawerMenuItem itemRecallLists;
		private DrawerMenuItem itemNews;
		private DrawerMenuItem itemBenefits;
		private DrawerMenuItem itemInfo;
		private DrawerMenuItem itemOptions;

		private EditText editTextPatientSearch;
		private ListView listViewPatients;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.activity_main);

			// The three list groups start with count 0, sum their children's counts and show
			// progress until LoadMenuGroup has finished for them.
			itemAppointmentLists = new DrawerMenuItem(null, Resources.GetString(Resource.String.main_menu_appointmentlists), 0, CounterBehavior.SumChildrenCountValue) { ShowProgress = true };
			itemWaitingLists = new DrawerMenuItem(null, Resources.GetString(Resource.String.main_menu_waitinglists), 0, CounterBehavior.SumChildrenCountValue) { ShowProgress = true };
			itemRecallLists = new DrawerMenuItem(null, Resources.GetString(Resource.String.main_menu_recalllists), 0, CounterBehavior.SumChildrenCountValue) { ShowProgress = true };
			// Plain entries without counters; each one opens a screen when its group row is
			// clicked.
			itemNews = new DrawerMenuItem(null, Resources.GetString(Resource.String.NewsListTitle));
			itemBenefits = new DrawerMenuItem(null, Resources.GetString(Resource.String.AufLohnPlus));
			itemInfo = new DrawerMenuItem(null, Resources.GetString(Resource.String.information_title));
			itemOptions = new DrawerMenuItem(null, Resources.GetString(Resource.String.main_menu_options));

			// The order of the Add calls sets the group positions that the click handlers pass to
			// the adapter.
			var drawerMenu = new DrawerMenu();
			drawerMenu.Add(itemAppointmentLists);
			drawerMenu.Add(itemWaitingLists);
			drawerMenu.Add(itemRecallLists);
			drawerMenu.Add(itemNews);
			drawerMenu.Add(itemBenefits);
			drawerMenu.Add(itemInfo);
			drawerMenu.Add(itemOptions);

			drawerMenuAdapter = new DrawerMenuAdapter(this, drawerMenu);
			drawerMenuView = FindViewById<ExpandableListView>(Resource.Id.drawerMenu);
			drawerMenuView.SetAdapter(drawerMenuAdapter);
			drawerMenuView.GroupClick += DrawerMenuView_GroupClick;
			drawerMenuView.ChildClick += DrawerMenuView_ChildClick;

			editTextPatientSearch = FindViewById<EditText>(Resource.Id.editTextPatientSearch);
			FindViewById<Button>(Resource.Id.buttonPatientSearch).Click += ButtonPatientSearch_Click;
			listViewPatients = FindViewById<ListView>(Resource.Id.listViewPatients);
			listViewPatients.ItemClick += ListViewPatients_ItemClick;

			var context = GlobalContext.CurrentContext;
			// The three loads run concurrently and finish in any order. Each list becomes a child
			// showing its item count, with the list object kept in Tag for the child click
			// handler.
			LoadMenuGroup(itemAppointmentLists,
				() => ServiceFactory.GetInstance().GetAppointmentLists(ServiceFactory.GetDataServiceConnection(), context.GetServiceCredentials(), context.SelectedPractice.Id, context.ConfigurationId, context.ListDateFrom, context.ListDateTo),
				response => response.AppointmentLists.Select(x => new DrawerMenuItem(null, x.Name, x.ItemCount, CounterBehavior.UseCountValue, x)));
			LoadMenuGroup(itemWaitingLists,
				() => ServiceFactory.GetInstance().GetWaitingLists(ServiceFactory.GetDataServiceConnection(), context.GetServiceCredentials(), context.SelectedPractice.Id, context.ConfigurationId, context.ListDateFrom, context.ListDateTo),
				response => response.WaitingLists.Select(x => new DrawerMenuItem(null, x.Name, x.ItemCount, CounterBehavior.UseCountValue, x)));
			LoadMenuGroup(itemRecallLists,
				() => ServiceFactory.GetInstance().GetRecallLists(ServiceFactory.GetDataServiceConnection(), context.GetServiceCredentials(), context.SelectedPractice.Id, context.ConfigurationId, context.ListDateFrom, context.ListDateTo),
				response => response.RecallLists.Select(x => new DrawerMenuItem(null, x.Name, x.ItemCount, CounterBehavior.UseCountValue, x)));

			// show the screen of the session's last choice again (e.g. after the login timeout)
			if (context.RecentFragmentType != null)
			{
				// Activator.CreateInstance needs a public parameterless constructor on the stored
				// fragment type.
				ShowFragment((Android.Support.V4.App.Fragment)Activator.CreateInstance(context.RecentFragmentType));
			}
		}

		/// <summary>
		/// The load runs on a background task. HandleResponseErrors decides on the worker thread
		/// whether the result counts as failed. The group is then updated on the UI thread:
		/// progress is turned off in both cases, children are added only on success, and the
		/// adapter is notified so counts and rows redraw.
		/// </summary>
		private void LoadMenuGroup<TResponse>(DrawerMenuItem group, Func<TResponse> load, Func<TResponse, IEnumerable<DrawerMenuItem>> children) where TResponse : IResponse
		{
			Task.Factory.StartNew(load).ContinueWith(task =>
			{
				bool failed = HandleResponseErrors(task);

				RunOnUiThread(() =>
				{
					group.ShowProgress = false;
					if (!failed)
					{
						foreach (var child in children(task.Result))
						{
							group.Children.Add(child);
						}
					}
					drawerMenuAdapter.NotifyDataSetChanged();
				});
			});
		}

		/// <summary>
		/// Replaces whatever is in the content frame. The fragment and its type are stored so that
		/// the activity and the next OnCreate can use them.
		/// </summary>
		private void ShowFragment(Android.Support.V4.App.Fragment fragment)
		{
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrame, fragment).Commit();

			ActiveFragment = fragment;
			GlobalContext.CurrentContext.RecentFragmentType = fragment.GetType();
		}

		private void DrawerMenuView_GroupClick(object sender, ExpandableListView.GroupClickEventArgs e)
		{
			var item = drawerMenuAdapter.GetItem(e.GroupPosition);

			// Handled is true for the plain entries so their group does not expand; it is reset
			// below for the list groups.
			e.Handled = true;
			if (item == itemNews)
				ShowFragment(new NewsFragment());
			else if (item == itemBenefits)
				ShowFragment(new BenefitOverviewFragment());
			else if (item == itemInfo)
				ShowFragment(new InfoFragment());
			else if (item == itemOptions)
				NavigateTo<OptionsActivity>();
			else
				e.Handled = false; // the list groups expand and collapse
		}

		private void DrawerMenuView_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
		{
			// The Tag is the list object from LoadMenuGroup, and its type chooses the screen. An
			// appointment list is passed as a property, while waiting and recall lists go through
			// the shared data storage under their keys.
			var list = drawerMenuAdapter.GetChildItem(e.GroupPosition, e.ChildPosition).Tag;

			if (list is AppointmentList)
			{
				ShowFragment(new AppointmentListsFragment() { SelectedList = (AppointmentList)list });
			}
			else if (list is WaitingList)
			{
				GlobalContext.CurrentContext.DataStorage[GlobalContext.EXTRA_PRE_SELECTED_WAITING_LIST] = list;
				ShowFragment(new WaitingListFragment());
			}
			else if (list is RecallList)
			{
				GlobalContext.CurrentContext.DataStorage[GlobalContext.EXTRA_PRE_SELECTED_RECALL_LIST] = list;
				ShowFragment(new RecallListFragment());
			}
			// The click counts as handled even when the Tag is of none of the three types, in
			// which case no screen changes.
			e.Handled = true;
		}

		private void ButtonPatientSearch_Click(object sender, EventArgs e)
		{
			var context = GlobalContext.CurrentContext;
			// The search text is read on the UI thread before the background task starts.
			var searchText = Control.GetText(editTextPatientSearch);

			Task.Factory.StartNew(() =>
			{
				return ServiceFactory.GetInstance().FindPatients(ServiceFactory.GetDataServiceConnection(), context.GetServiceCredentials(), context.SelectedPractice.Id, searchText);
			}).ContinueWith(task =>
			{
				// On failure the previous result list stays as it was.
				if (HandleResponseErrors(task))
					return;

				RunOnUiThread(() => listViewPatients.Adapter = new PatientTagListViewAdapter(this, task.Result.PatientTags));
			});
		}

		private void ListViewPatients_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// The patient id is stored in the global context before PatientDetailsActivity starts.
			GlobalContext.CurrentContext.SelectedPatientId = ((PatientTagListViewAdapter)listViewPatients.Adapter)[e.Position].Id;
			NavigateTo<PatientDetailsActivity>();
		}
	}
}
