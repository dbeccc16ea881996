/*
 * Builds the patient file expandable list from file entries. The constructor adds every entry to a
 * PatientFileData instance, which then answers everything else. Its Dates list maps a group
 * position to a date, its indexer gives that date's entries, and its Count is the number of
 * groups. The base class draws the group rows from GetGroupTitle and GetEntries. This class draws
 * each entry row with time, certificate, speciality, author, type and text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.Common.Formatting;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	/// <summary>
	/// Adapter of the patient file view: one group per effective date, the entries of the date as children.
	/// </summary>
	public class PatientFileDataAdapter : PatientFileEntryGroupAdapter
	{
		/// <summary>
		/// Group position, date list and entry arrays all come from this one object, filled once in
		/// the constructor.
		/// </summary>
		PatientFileData data = new PatientFileData();

		public PatientFileDataAdapter(Activity context, IEnumerable<PatientFileEntry> entries)
			: base(context)
		{
			foreach (var entry in entries)
			{
				data.Add(entry);
			}
		}

		protected override PatientFileEntry[] GetEntries(int groupPosition)
		{
			// A group position is first turned into its date; the entries are then looked up by
			// that date.
			return data[data.Dates[groupPosition]];
		}

		public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
				view = context.LayoutInflater.Inflate(Resource.Layout.listPatientFileRow, null);
			TextView txtTime = view.FindViewById<TextView>(Resource.Id.txtHour);
			TextView txtBillingCertificate = view.FindViewById<TextView>(Resource.Id.txtBillingCertificate);
			TextView txtAuthor = view.FindViewById<TextView>(Resource.Id.txtAuthor);
			TextView txtType = view.FindViewById<TextView>(Resource.Id.txtType);
			TextView txtInfo = view.FindViewById<TextView>(Resource.Id.txtInfoMedical);
			TextView txtMedicalSpeciality = view.FindViewById<TextView>(Resource.Id.txtMedicalSpeciality);
			SymbolView txtBillingTag = view.FindViewById<SymbolView>(Resource.Id.txtBillingTag);
			SymbolView txtDestinationTag = view.FindViewById<SymbolView>(Resource.Id.txtDestinationTag);

			var item = GetEntries(groupPosition)[childPosition];

			// This list shows neither the swipe labels nor the check box of the row layout, so
			// they are hidden on every call, including on recycled views.
			Control.SetVisibility(view.FindViewById<ImageView>(Resource.Id.imgSwipeEditLabel), ViewStates.Gone);
			Control.SetVisibility(view.FindViewById<ImageView>(Resource.Id.imgSwipeDeleteLabel), ViewStates.Gone);
			Control.SetVisibility(view.FindViewById<CheckBox>(Resource.Id.chkCheck), ViewStates.Gone);

			// Only the time of day is shown, since the group row already gives the date. For
			// example, 08:05:30 becomes 08:05.
			Control.SetText(txtTime, item.EffectiveDate.TimeOfDay.ToString(@"hh\:mm"));
			Control.SetText(txtBillingCertificate, "{0}", item.BillingCertificate);
			Control.SetText(txtMedicalSpeciality, "{0}", item.MedicalSpeciality);
			// Author and physician are joined with a slash, for example "A/B".
			Control.SetText(txtAuthor, "{0}/{1}", item.Author, item.Physician);
			Control.SetText(txtType, "{0}", item.TypeName);
			Control.SetText(txtInfo, "{0}", item.Text);

			// The destination tag is empty only when an establishment is selected and it matches
			// the entry's establishment. Otherwise, including when no establishment is selected,
			// the symbol is shown.
			if (GlobalContext.CurrentContext.SelectedEstablishment != null && GlobalContext.CurrentContext.SelectedEstablishment.Id == item.EstablishmentId)
				Control.SetText(txtDestinationTag, "");
			else
				Control.SetText(txtDestinationTag, Resource.String.font_chkSymbol);
			Control.SetText(txtBillingTag, Resource.String.textCertified);

			return view;
		}

		protected override string GetGroupTitle(int groupPosition)
		{
			// A group's title is its date in short date format.
			return Formatter.FormatDateTime(DateTimeFormat.ShortDate, data.Dates[groupPosition]);
		}

		public override int GroupCount
		{
			get { return data.Count; }
		}
	}
}
