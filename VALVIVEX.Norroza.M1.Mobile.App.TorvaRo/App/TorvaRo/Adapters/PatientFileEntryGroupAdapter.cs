/*
 * Provides the shared part of the patient file expandable lists. Group titles, child counts and
 * the number shown on each group row come from the two abstract methods, which derived adapters
 * answer per group position. GetChildrenCount and GetGroupView call GetEntries again on every
 * call. GetChild and GetGroup return null, so callers use the derived adapter's data rather than
 * the list's item objects.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	/// <summary>
	/// Expandable list of patient file entries in groups (title and count); the derived adapter groups the entries
	/// and shows an entry.
	/// </summary>
	public abstract class PatientFileEntryGroupAdapter : BaseExpandableListAdapter
	{
		protected Activity context;

		protected PatientFileEntryGroupAdapter(Activity context)
		{
			this.context = context;
		}

		protected abstract PatientFileEntry[] GetEntries(int groupPosition);

		protected abstract string GetGroupTitle(int groupPosition);

		/// <summary>
		/// Returns null because entries are not handed out as Java objects; derived views read them
		/// through GetEntries.
		/// </summary>
		public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
		{
			return null;
		}

		public override long GetChildId(int groupPosition, int childPosition)
		{
			return childPosition;
		}

		/// <summary>
		/// The count is the length of the group's entry array, so a group with no entries has no
		/// children.
		/// </summary>
		public override int GetChildrenCount(int groupPosition)
		{
			return GetEntries(groupPosition).Length;
		}

		public override Java.Lang.Object GetGroup(int groupPosition)
		{
			return null;
		}

		public override long GetGroupId(int groupPosition)
		{
			return groupPosition;
		}

		public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
				view = context.LayoutInflater.Inflate(Resource.Layout.ListViewGroupItem, null);

			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewLeft), GetGroupTitle(groupPosition));
			// The right side shows the number of entries in the group, for example "3" for three
			// entries.
			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewRight), "{0}", GetChildrenCount(groupPosition));

			return view;
		}

		/// <summary>
		/// Entry rows are display only and cannot be selected.
		/// </summary>
		public override bool IsChildSelectable(int groupPosition, int childPosition)
		{
			return false;
		}

		/// <summary>
		/// Ids are positions, so they match the data only while groups and entries keep their
		/// order.
		/// </summary>
		public override bool HasStableIds
		{
			get { return true; }
		}
	}
}
