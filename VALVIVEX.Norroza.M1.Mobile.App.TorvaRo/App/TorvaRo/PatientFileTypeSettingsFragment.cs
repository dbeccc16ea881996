/*
 * Lets the user view, reorder and extend the list of patient file types for the current
 * configuration. On each start, Refresh fetches the types from the data service in the background,
 * merges them with the locally stored ones and binds them, sorted, to a list adapter on the UI
 * thread. The context menu moves an entry up or inserts chosen types before it, and renumbers
 * OrderNr after each edit. When the fragment is destroyed, the adapter's current order is written
 * to GlobalContext and persisted in a background task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public class PatientFileTypeSettingsFragment : FragmentBase
	{
		/// <summary>
		/// Stays null until the first Refresh finishes, so the menu actions do nothing before then.
		/// </summary>
		private PatientFileTypeListViewAdapter adapter;
		private ListView listView;
		/// <summary>
		/// Holds the list as loaded by the last Refresh; edits replace adapter.Items, not this
		/// list.
		/// </summary>
		private List<PatientFileType> items;
		private View infoPane;
		private TextView textViewInfo;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		/// <summary>
		/// Does nothing until OnCreateView has found both views. The update is posted to the UI
		/// thread, so background tasks can call this.
		/// </summary>
		public void SetInfoText(bool visible, string text)
		{
			if (infoPane != null && textViewInfo != null)
			{
				Activity.RunOnUiThread(() =>
				{
					textViewInfo.Text = text;

					if (visible)
					{
						infoPane.Visibility = ViewStates.Visible;
					}
					else
					{
						infoPane.Visibility = ViewStates.Gone;
					}
				});
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = inflater.Inflate(Resource.Layout.PatientFileTypeSettings, container, false);

			if (view != null)
			{
				listView = view.FindViewById<ListView>(Resource.Id.listView);
				RegisterForContextMenu(listView);
			}

			infoPane = view.FindViewById(Resource.Id.infoPane);
			textViewInfo = view.FindViewById<TextView>(Resource.Id.infoPaneTextView);
			SetInfoText(false, null);

			return view;
		}

		/// <summary>
		/// Offers every loaded type except the one at position, then moves the checked types to
		/// just before that entry. For example, with [A, B, C, D] and position 2, checking A
		/// removes A, finds C at index 1 and inserts there, giving [B, A, C, D] with OrderNr 0 to
		/// 3.
		/// </summary>
		private void InsertTypes(int position)
		{
			if (adapter != null)
			{
				var remainingItems = new List<PatientFileType>(items);
				remainingItems.Remove(adapter[position]);

				AppDialogs.ShowPatientFileTypeSelection(Activity, string.Empty, remainingItems, (dlg, checkedItems) =>
				{
					if (checkedItems != null && checkedItems.Length > 0)
					{
						var result = new List<PatientFileType>(adapter.Items.Cast<PatientFileType>());
						var typeAtPosition = result[position];

						// Entries are matched by TypeInternal and ConfigurationId rather than by
						// reference, so an entry equal in those two fields is removed even when it
						// is a different object.
						result.RemoveAll(type =>
						{
							if (checkedItems.FirstOrDefault(t => type.TypeInternal.Equals(t.TypeInternal) && type.ConfigurationId == t.ConfigurationId) != null)
								return true;
							else
								return false;
						});

						checkedItems.ToList().ForEach(i =>
							{ i.Visible = true; }
						);

						var index = result.IndexOf(typeAtPosition);

						result.InsertRange(index, checkedItems);

						var order = 0;
						result.ForEach(x =>
							{
								x.OrderNr = order++;
							}
						);

						adapter.Items = result;
						adapter.NotifyDataSetChanged();
					}
				}, null);
			}
		}

		public override void OnPause()
		{
			base.OnPause();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			// Saving runs as a started background task after base.OnDestroy and is not awaited.
			Task.Factory.StartNew(() =>
			{
				if (adapter != null && adapter.Items != null)
				{
					GlobalContext.CurrentContext.PatientFileTypes = adapter.Items.Cast<PatientFileType>();
					GlobalContext.CurrentContext.PersistPatientFilesTypes(GlobalContext.CurrentContext.PatientFileTypes);
				}
			});
		}

		public override void OnStart()
		{
			base.OnStart();

			Refresh();
		}

		private void Refresh()
		{
			// Shows the download notice, then fetches the types; the merge with stored types
			// happens only for a successful response.
			Task<PatientFileTypesResponse>.Factory.StartNew(() =>
			{
				SetInfoText(true, Resources.GetText(Resource.String.dialog_fileTypes_downloadTypes_text));

				var tmpPatientFileTypes = GlobalContext.CurrentContext.GetPatientFilesTypes(GlobalContext.CurrentContext.ConfigurationId);
				var response = ServiceFactory.GetInstance().GetPatientFileTypes(
					   ServiceFactory.GetDataServiceConnection(),
					   GlobalContext.CurrentContext.GetServiceCredentials(),
					   GlobalContext.CurrentContext.ConfigurationId
				);

				if (!response.ResponseInfo.Failed)
				{
					response.PatientFileTypes = PatientFileType.Update(response.PatientFileTypes, tmpPatientFileTypes).ToArray();
				}

				return response;
			}).ContinueWith(task =>
			{
				// A detached fragment drops the result entirely.
				if (Activity == null)
					return;

				SetInfoText(false, null);

				// Task faults are checked first, so task.Result below is never read from a faulted
				// task.
				if (HandleTaskError(task))
					return;

				if (HandleResponseError(task.Result))
					return;

				Activity.RunOnUiThread(() =>
				{
					// Sorted by OrderNr, with ties ordered by Type.
					items = new List<PatientFileType>(task.Result.PatientFileTypes.OrderBy(x => x.OrderNr).ThenBy(x => x.Type));

					adapter = new PatientFileTypeListViewAdapter(
						Activity,
						items,
						false,
						true
						);
					listView.Adapter = adapter;
					adapter.NotifyDataSetChanged();
				});
			});
		}

		public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
			base.OnCreateContextMenu(menu, v, menuInfo);

			Activity.MenuInflater.Inflate(Resource.Menu.PatientFileTypes_Settings_Menu, menu);
		}

		public override bool OnContextItemSelected(IMenuItem item)
		{
			var info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;

			switch (item.ItemId)
			{
			case Resource.Id.menu_fileTypes_move_up:
				{
					if (adapter != null && info.Position > 0)
					{
						var result = new List<PatientFileType>(adapter.Items.Cast<PatientFileType>());
						// Reversing the two-item range starting at position - 1 swaps the entry
						// with the one above it; for example, position 3 trades places with 2. The
						// first entry cannot move.
						result.Reverse(info.Position - 1, 2);

						var order = 0;
						result.ForEach(x =>
							{
								x.OrderNr = order++;
							}
						);

						adapter.Items = result;
						adapter.NotifyDataSetChanged();
					}
					// The item is reported as handled even when nothing moved.
					return true;
				}

			case Resource.Id.menu_fileTypes_insert:
				{
					InsertTypes(info.Position);
					return true;
				}
			}
			return base.OnContextItemSelected(item);
		}
	}
}
