/*
 * Builds the medical data expandable list. The constructor adds every file entry to a
 * PatientMedicalData instance, which groups them by file entry type. Its FileEntryTypes list maps
 * a group position to a type, its indexer gives that type's entries, and GetFileEntryTypeInfo
 * gives the group title. Each child row shows an entry's date on the left and its text on the
 * right.
 */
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
	public class PatientMedicalDataAdapter : PatientFileEntryGroupAdapter
	{
		PatientMedicalData data = new PatientMedicalData();

		public PatientMedicalDataAdapter(Activity context, IEnumerable<PatientFileEntry> entries)
			: base(context)
		{
			foreach (var entry in entries)
			{
				data.Add(entry);
			}
			// Reorder runs once, after every entry has been added. GetEntries and GetGroupTitle
			// read FileEntryTypes by position only after this call.
			data.Reorder();
		}

		protected override PatientFileEntry[] GetEntries(int groupPosition)
		{
			return data[data.FileEntryTypes[groupPosition]];
		}

		public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
				view = context.LayoutInflater.Inflate(Resource.Layout.ListViewItem2, null);

			var entry = GetEntries(groupPosition)[childPosition];

			// The date is shown in short date format.
			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewLeft), "{0:d}", entry.EffectiveDate);
			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewRight), entry.Text);

			return view;
		}

		protected override string GetGroupTitle(int groupPosition)
		{
			// The group title is the type name that the data holds for the type at this position.
			return data.GetFileEntryTypeInfo(data.FileEntryTypes[groupPosition]).TypeName;
		}

		public override int GroupCount
		{
			get { return data.Count; }
		}
	}
}
