/*
 * Feeds an appointment list view from appointment list items and lets a filter narrow them. The
 * constructor and the Items setter set both the full and the filtered sequence. Count, the indexer
 * and GetView read only the filtered sequence, which the ItemFilter built on this adapter can
 * replace through FilteredItems. GetView handles two kinds of row. Patient rows show name and age,
 * time and comment, and may load a preview picture. Task rows show the comment and the time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.Common.Formatting;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	public class AppointmentListListViewAdapter : BaseAdapter<AppointmentListItem>, IFilterable, ISearchableItemAdapter
	{
		private IEnumerable<ISearchableItem> _filteredItems;
		private IEnumerable<ISearchableItem> _items;
		/// <summary>
		/// Row positions count within this sequence. After a filter, position 0 is the first match,
		/// not the first item.
		/// </summary>
		public IEnumerable<ISearchableItem> FilteredItems
		{
			get { return _filteredItems; }
			set { _filteredItems = value; }
		}
		public IEnumerable<ISearchableItem> Items
		{
			get { return _items; }
			set
			{
				_items = value;
				// Setting new items drops any filter result, so every item shows until the filter
				// runs again.
				_filteredItems = _items;
			}
		}
		public Filter Filter
		{
			get { return _filter; }
		}

		private ItemFilter _filter;
		private Activity context;

		private Bitmap defaultBitmap;
		private Bitmap defaultTaskBitmap;

		public AppointmentListListViewAdapter(Activity context, IEnumerable<AppointmentListItem> items)
			: base()
		{
			this.context = context;
			_items = items;
			_filteredItems = items;
			_filter = new ItemFilter(this);
		}

		public override long GetItemId(int position)
		{
			return position;
		}
		public override AppointmentListItem this[int position]
		{
			// ElementAt walks the sequence up to the position unless it is a list. The cast needs
			// every filtered item to be an AppointmentListItem.
			get { return (AppointmentListItem)FilteredItems.ElementAt(position); }
		}
		public override int Count
		{
			// A null sequence gives 0 rows. Otherwise Count() enumerates the sequence on every
			// call unless it is a collection.
			get { return FilteredItems == null ? 0 : FilteredItems.Count(); }
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView; // re-use an existing view, if one is available
			if (view == null) // otherwise create a new one
				view = context.LayoutInflater.Inflate(Resource.Layout.listLayoutRecallList, null);

			var itemText = view.FindViewById<TextView>(Resource.Id.Text1);
			var text2 = view.FindViewById<TextView>(Resource.Id.Text2);
			var image = view.FindViewById<ImageView>(Resource.Id.image);

			// Both default pictures are built on the first GetView and then shared by all rows.
			// Each is a circle of radius 40 cut from the centre of its drawable, with a grey
			// border.
			if (defaultBitmap == null)
			{
				defaultBitmap = GraphicsHelper.CreateCircleShape(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.ic_patient_defaultpic), 40, context.Resources.GetColor(Resource.Color.background_grey));
			}

			if (defaultTaskBitmap == null)
			{
				defaultTaskBitmap = GraphicsHelper.CreateCircleShape(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.ic_patient_defaultTaskpic), 40, context.Resources.GetColor(Resource.Color.background_grey));
			}

			var item = (AppointmentListItem)FilteredItems.ElementAt(position);
			image.Tag = null; // ein noch laufendes Laden für den vorigen Eintrag des Views zeigt sein Bild nicht mehr
			if (item.IsPatientItem)
			{
				image.SetImageBitmap(defaultBitmap);

				Control.SetText(itemText, Formatter.FormatPerson(PersonFormat.NameAndAge, item.Forename, item.Surname, null, item.DateOfBirth, null));
				// For a 14:30 appointment with the comment Checkup, the second line reads "14:30
				// Checkup", using the short time format.
				Control.SetText(text2, "{0:t} {1}", item.Appointment, item.Comment);

				if (GlobalContext.CurrentContext.LoadPatientPreviewImages)
				{
					if (item.PatientId.HasValue)
					{
						// A preview is requested only when the setting allows it and the item has
						// both a patient id and an image update time. In every other case the
						// default picture set above stays.
						if (item.PatientImageUpdate.HasValue)
						{
							image.Tag = item.PatientId.Value;
							ImageLoader.LoadImage(context, ImageLoader.ImageType.Patient, item.PatientId.Value, item.PatientImageUpdate, true, image, defaultBitmap, 40, 40, true);
						}
					}
				}
			}
			else
			{
				image.SetImageBitmap(defaultTaskBitmap);

				Control.SetText(itemText, item.Comment);
				Control.SetText(text2, "{0:t}", item.Appointment);
			}

			return view;
		}
	}
}
