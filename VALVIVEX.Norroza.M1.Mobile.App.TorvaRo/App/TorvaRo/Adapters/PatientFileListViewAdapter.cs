/*
 * Feeds patient file entries into Android list rows, each with text fields, two tag symbols, two
 * status icons and an optional checkbox. Items holds the full sequence and FilteredItems the one
 * shown; the indexer, Count and GetView all read FilteredItems, and the ItemFilter made in the
 * constructor is handed this adapter. With ShowCheckBox on, row checkboxes report to
 * checkBox_CheckedChange, which keeps the selection in checkedItems for GetCheckedItems to read
 * and ClearCheckedItems to empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	public class PatientFileListViewAdapter : BaseAdapter<PatientFileEntry>, IFilterable, ISearchableItemAdapter
	{
		IEnumerable<ISearchableItem> _filteredItems;
		IEnumerable<ISearchableItem> _items;
		ItemFilter _filter;
		Activity context;
		Color textColor;
		Color iconColor;

		bool _showCheckBox;
		public bool ShowCheckBox
		{
			get { return _showCheckBox; }
			set { _showCheckBox = value; }
		}

		public IEnumerable<ISearchableItem>  FilteredItems
		{
			get { return _filteredItems; }
			set { _filteredItems = value; }
		}

		public IEnumerable<ISearchableItem> Items
		{
			get { return _items; }
			// Assigning a new list also resets the shown sequence to all of it, so any earlier
			// filter result is dropped.
			set
			{
				_items = value;
				_filteredItems = _items;
			}
		}

		public Filter Filter
		{
			get { return _filter; }
		}

		int count;
		public PatientFileListViewAdapter(Activity context, IEnumerable<PatientFileEntry> items, bool showCheckBox)
		{
			this.ShowCheckBox = showCheckBox;
			this.context = context;
			this._items = items;
			_filteredItems = items;
			_filter = new ItemFilter(this);
			textColor = context.Resources.GetColor(Resource.Color.colorBase);
			iconColor  = context.Resources.GetColor(Resource.Color.colorPrimaryDark);
		}

		public override void NotifyDataSetChanged()
		{
			base.NotifyDataSetChanged();
		}

		/// <summary>
		/// The id is the position in the filtered sequence, so the same entry gets a different id
		/// once the list is filtered.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}

		public override PatientFileEntry this[int position]
		{
			// ElementAt reaches the position within the filtered sequence, and the cast throws if
			// that element is not a PatientFileEntry.
			get { return (PatientFileEntry)FilteredItems.ElementAt(position); }
		}

		public override int Count
		{
			get
			{
				return FilteredItems != null ? FilteredItems.Count() : 0;
			}
		}

		/// <summary>
		/// A recycled convertView is reused as it is, and only a null one causes listPatientFileRow
		/// to be inflated, so every field below must be set again on each call.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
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
			ImageView imgEditLabel = view.FindViewById<ImageView>(Resource.Id.imgSwipeEditLabel);
			ImageView imgDeleteLabel = view.FindViewById<ImageView>(Resource.Id.imgSwipeDeleteLabel);
			CheckBox chkCheck = view.FindViewById<CheckBox>(Resource.Id.chkCheck);

			// Fetch data --------------------------
			var item = (PatientFileEntry)FilteredItems.ElementAt(position);
			
			// Both icons are fetched and tinted with iconColor by multiplication on every call,
			// then attached only where the entry's attributes call for them.
			Drawable imgDeleteDrawable = ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.baseline_undo_24, context.Theme);
			Drawable imgEditDrawable = ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.baseline_keyboard_arrow_right_24, context.Theme);
			PorterDuff.Mode modo = PorterDuff.Mode.Multiply;
			Control.SetDrawableColor(imgDeleteDrawable, iconColor, modo);
			Control.SetDrawableColor(imgEditDrawable, iconColor, modo);

			view.Tag = item.ToJavaObject();

			if (chkCheck != null)
			{
				if (ShowCheckBox)
				{
					chkCheck.Visibility = ViewStates.Visible;
					// The Tag is set before Checked because setting Checked on a recycled box can
					// fire a handler still attached from an earlier binding; that handler then
					// reads this entry, and since Checked mirrors checkedItems.Contains, it finds
					// nothing to add or remove.
					chkCheck.Tag = item.ToJavaObject();
					chkCheck.Checked = checkedItems.Contains(item);
					// Detaching before attaching keeps one subscription per checkbox however often
					// the view is recycled, so one tap updates checkedItems once.
					chkCheck.CheckedChange -= checkBox_CheckedChange;
					chkCheck.CheckedChange += checkBox_CheckedChange;
				}
				else
				{
					chkCheck.Visibility = ViewStates.Gone;
				}
			}

			Control.SetText(txtTime, item.EffectiveDate.TimeOfDay.ToString(@"hh\:mm"));
			Control.SetText(txtBillingCertificate, "{0}", item.BillingCertificate);
			Control.SetText(txtMedicalSpeciality, "{0}", item.MedicalSpeciality);
			Control.SetText(txtAuthor, "{0}/{1}", item.Author, item.Physician);
			Control.SetText(txtType, "{0}", item.TypeName);
			Control.SetText(txtInfo, "{0}", item.Text);

			// The destination symbol stays blank only when an establishment is selected and its Id
			// equals the entry's EstablishmentId; with no selection it is always shown.
			if (GlobalContext.CurrentContext.SelectedEstablishment != null && GlobalContext.CurrentContext.SelectedEstablishment.Id == item.EstablishmentId)
				Control.SetText(txtDestinationTag, "");
			else
				Control.SetText(txtDestinationTag, Resource.String.font_chkSymbol);
			Control.SetText(txtBillingTag, Resource.String.textCertified);

			// The icons mark what the entry does not allow: the undo icon appears when it is not
			// deletable and the arrow when it is not editable; with no attributes both are hidden.
			if (item.Attributes != null)
			{
				if (!item.Attributes.Deletable)
				{
					Control.SetVisibility(imgDeleteLabel, ViewStates.Visible);
					Control.SetImageDrawable(imgDeleteLabel, imgDeleteDrawable);
				}
				else
				{
					Control.SetVisibility(imgDeleteLabel, ViewStates.Gone);
				}
				if (!item.Attributes.Editable)
				{
					Control.SetVisibility(imgEditLabel, ViewStates.Visible);
					Control.SetImageDrawable(imgEditLabel, imgEditDrawable);
				}
				else
				{
					Control.SetVisibility(imgEditLabel, ViewStates.Gone);
				}
			}
			else
			{
				Control.SetVisibility(imgDeleteLabel, ViewStates.Gone);
				Control.SetVisibility(imgEditLabel, ViewStates.Gone);
			}
			return view;
		}


		/// <summary>
		/// The selection lives here rather than in the views, so it survives scrolling; Contains
		/// and Remove compare entries by PatientFileEntry's own equality.
		/// </summary>
		List<PatientFileEntry> checkedItems = new List<PatientFileEntry>();
		public PatientFileEntry[] GetCheckedItems()
		{
			return checkedItems.ToArray();
		}

		public void ClearCheckedItems()
		{
			checkedItems.Clear();
		}

		/// <summary>
		/// A box turned on adds its entry only if absent and a box turned off removes it only if
		/// present, so repeated events leave no duplicates.
		/// </summary>
		private void checkBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			if (sender is CheckBox)
			{
				PatientFileEntry file = ((CheckBox)sender).Tag.ToNetObject<PatientFileEntry>();
				bool contains = checkedItems.Contains(file);

				if (contains && !e.IsChecked)
				{
					//Remover
					checkedItems.Remove(file);
				}
				else if (!contains && e.IsChecked)
				{
					checkedItems.Add(file);
				}
			}
		}
	}
}
