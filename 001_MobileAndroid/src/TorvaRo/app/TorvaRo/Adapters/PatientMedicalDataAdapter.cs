using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	/// <summary>
	/// Adapter of the medical data view: one group per file entry type, the entries of the type as children.
	/// </summary>
	public class PatientMedicalDataAdapter : BaseExpandableListAdapter
	{
		Activity context;
		PatientMedicalData data = new PatientMedicalData();

		public PatientMedicalDataAdapter(Activity context, IEnumerable<PatientFileEntry> entries)
		{
			this.context = context;

			foreach (var entry in entries)
			{
				data.Add(entry);
			}
			data.Reorder();
		}

		PatientFileEntry[] GetEntries(int groupPosition)
		{
			return data[data.FileEntryTypes[groupPosition]];
		}

		public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
		{
			return null;
		}

		public override long GetChildId(int groupPosition, int childPosition)
		{
			return childPosition;
		}

		public override int GetChildrenCount(int groupPosition)
		{
			return GetEntries(groupPosition).Length;
		}

		public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
				view = context.LayoutInflater.Inflate(Resource.Layout.ListViewItem2, null);

			var entry = GetEntries(groupPosition)[childPosition];

			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewLeft), "{0:d}", entry.EffectiveDate);
			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewRight), entry.Text);

			return view;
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

			var typeInfo = data.GetFileEntryTypeInfo(data.FileEntryTypes[groupPosition]);

			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewLeft), typeInfo.TypeName);
			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewRight), "{0}", GetChildrenCount(groupPosition));

			return view;
		}

		public override bool IsChildSelectable(int groupPosition, int childPosition)
		{
			return false;
		}

		public override int GroupCount
		{
			get { return data.Count; }
		}

		public override bool HasStableIds
		{
			get { return true; }
		}
	}
}
