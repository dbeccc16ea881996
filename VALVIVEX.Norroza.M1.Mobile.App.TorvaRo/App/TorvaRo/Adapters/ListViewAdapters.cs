/*
 * Three list adapters bind recall entries, patient file types and waiting-room entries to Android
 * list rows. Each keeps the full source in Items and the shown subset in FilteredItems, which
 * Count, the indexer and GetView read; assigning Items resets the subset to the whole source.
 * GetView reuses a recycled row when given one and rewrites each field it fills. The recall and
 * waiting adapters show round default pictures and may request patient previews through
 * ImageLoader, while the file type adapter tracks checked items and toggles each type's Visible
 * flag. The waiting adapter redraws every minute so the shown waiting times advance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using System.Text;
using VALVIVEX.Norroza.M1.Mobile.Common.Android;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.Common.Formatting;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	public enum CounterBehavior
	{
		DoNotShowCounter,
		UseCountValue, // count int from getCount()
		SumChildrenCountValue, // sum up getCount() from childrens
		ReserveButShowNoCounter // keeps the place of the counter, shows no counter
	}
}


namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	/// <summary>
	/// Adapter for recall rows, where an item is either a patient entry showing name with age and a
	/// description, or a task entry showing only a description.
	/// </summary>
	public class RecallListListViewAdapter : BaseAdapter<RecallListItem>, IFilterable, ISearchableItemAdapter
    {
        /// <summary>
        /// Subset currently shown; every position-based member reads this, not _items.
        /// </summary>
        private IEnumerable<ISearchableItem> _filteredItems;
        private IEnumerable<ISearchableItem> _items;
        public IEnumerable<ISearchableItem> FilteredItems
        {
            get { return _filteredItems; }
            set { _filteredItems = value; }
        }
        /// <summary>
        /// Setting a new source also drops any earlier filter result and clears imageLoadedStates,
        /// so state from the old list does not carry over.
        /// </summary>
        public IEnumerable<ISearchableItem> Items
        {
            get { return _items; }
            set
            {
				_items = value;
                _filteredItems = _items;
				imageLoadedStates.Clear();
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

		/// <summary>
		/// Per-id flags keyed by long, emptied whenever Items is replaced.
		/// </summary>
		Dictionary<long, bool> imageLoadedStates = new Dictionary<long, bool>();


		public RecallListListViewAdapter(Activity context, IEnumerable<RecallListItem> items)
            : base()
        {
            this.context = context;
            _items = items;
            _filteredItems = items;
            _filter = new ItemFilter(this);
        }

        /// <summary>
        /// Ids are positions in the filtered list, so the same item gets a different id once the
        /// filter changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override RecallListItem this[int position]
        {
            // ElementAt walks the sequence, so position must be below Count; an element that is
            // not a RecallListItem makes the cast throw.
            get { return (RecallListItem)FilteredItems.ElementAt(position); }
        }
        public override int Count
        {
            // A null subset counts as empty; Count() may enumerate the whole sequence on every
            // call.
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

			// The default pictures are decoded and rounded once, on the first GetView call, and
			// then shared by all rows.
			if (defaultBitmap == null)
			{
				defaultBitmap = GraphicsHelper.CreateCircleShape(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.ic_patient_defaultpic), 40, context.Resources.GetColor(Resource.Color.background_grey));
			}

			if (defaultTaskBitmap == null)
			{
				defaultTaskBitmap = GraphicsHelper.CreateCircleShape(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.ic_patient_defaultTaskpic), 40, context.Resources.GetColor(Resource.Color.background_grey));
			}

			var item = (RecallListItem)FilteredItems.ElementAt(position);
			image.Tag = null; // ein noch laufendes Laden für den vorigen Eintrag des Views zeigt sein Bild nicht mehr
			// Patient rows show name with age and the description; every other row is treated as a
			// task row.
			if (item.IsPatientItem)
			{
				// The default is set first so a recycled row never keeps the previous patient's
				// picture while a preview loads or when none is requested.
				image.SetImageBitmap(defaultBitmap);

				if (itemText != null)
				{
					itemText.Text = Formatter.FormatPerson(PersonFormat.NameAndAge, item.Forename, item.Surname, null, item.DateOfBirth, null);
				}

				if (text2 != null)
				{
					text2.Text = item.Description;
				}

				// A preview is requested only when the global setting allows it and the item has
				// both a patient id and an image update value; the tag records the id this row now
				// expects.
				if (GlobalContext.CurrentContext.LoadPatientPreviewImages)
				{
					if (item.PatientId.HasValue)
					{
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
				// Task rows clear the second line, otherwise a recycled patient row would keep its
				// description.
				image.SetImageBitmap(defaultTaskBitmap);

				Control.SetText(itemText, item.Description);
				Control.SetText(text2, string.Empty);
			}

			return view;
		}
	}

	/// <summary>
	/// Adapter for patient file types that can show a checkbox per row and a tappable symbol whose
	/// color reflects the type's Visible flag.
	/// </summary>
	public class PatientFileTypeListViewAdapter : BaseAdapter<PatientFileType>, IFilterable, ISearchableItemAdapter
    {
        private IEnumerable<ISearchableItem> _filteredItems;
        private IEnumerable<ISearchableItem> _items;

		/// <summary>
		/// The field defaults below are overwritten by the constructor; changing either later takes
		/// effect on the next GetView.
		/// </summary>
		public bool ShowVisibility
		{
			get { return _showVisibility; }
			set { _showVisibility = value; }
		}
		bool _showVisibility = true;

		public bool ShowCheckBox
		{
			get { return _showCheckBox; }
			set { _showCheckBox = value; }
		}
		bool _showCheckBox = false;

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
                _filteredItems = _items;
            }
        }
        public Filter Filter
        {
            get { return _filter; }
        }

        private ItemFilter _filter;
        private Activity context;
		private Color textColor;
		private Color invisibleColor;
		/// <summary>
		/// The selection lives in the adapter rather than in the row views, so it survives row
		/// recycling and filtering; membership uses PatientFileType's equality.
		/// </summary>
		List<PatientFileType> checkedItems = new List<PatientFileType>();

		public PatientFileTypeListViewAdapter(Activity context, IEnumerable<PatientFileType> items, bool showCheckBox, bool showVisibility)
            : base()
        {
			ShowCheckBox = showCheckBox;
			ShowVisibility = showVisibility;

			this.context = context;
            _items = items;
            _filteredItems = items;
            _filter = new ItemFilter(this);

			textColor = context.Resources.GetColor(Resource.Color.dark_text_color);
			invisibleColor = context.Resources.GetColor(Resource.Color.grey);
		}

		/// <summary>
		/// Only forwards to the base class.
		/// </summary>
		public override void NotifyDataSetChanged()
		{
			base.NotifyDataSetChanged();
		}

		public override long GetItemId(int position)
        {
            return position;
        }
        public override PatientFileType this[int position]
        {
            get { return (PatientFileType)FilteredItems.ElementAt(position); }
        }
        public override int Count
        {
            get { return FilteredItems == null ? 0 : FilteredItems.Count(); }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView; // re-use an existing view, if one is available
            if (view == null) // otherwise create a new one
                view = context.LayoutInflater.Inflate(Resource.Layout.listItem_PatientFileContent, null);

            var itemText = view.FindViewById<TextView>(Resource.Id.patientFileViewableItemsName);
            var text2 = view.FindViewById<TextView>(Resource.Id.patientFileViewableItemsType);
			var image = view.FindViewById<TextView>(Resource.Id.patientFileViewableItemsVisibleOption);
			var check = view.FindViewById<CheckBox>(Resource.Id.patientFileViewableItemsCheckBox);

			var item = (PatientFileType)FilteredItems.ElementAt(position);
            // The row, checkbox and symbol each carry the item wrapped as a Java object so the
            // handlers can read it back.
            view.Tag = item.ToJavaObject();

			if (check != null)
			{
				if (ShowCheckBox)
				{
					check.Visibility = ViewStates.Visible;
					// The tag is updated before Checked, so if the handler is still attached from
					// an earlier binding the event already refers to this item, and because the
					// new state matches checkedItems the handler changes nothing.
					check.Tag = item.ToJavaObject();
					check.Checked = checkedItems.Contains(item);
					// Removing before adding leaves exactly one subscription on a recycled
					// checkbox.
					check.CheckedChange -= checkBox_CheckedChange;
					check.CheckedChange += checkBox_CheckedChange;
				}
				else
				{
					check.Visibility = ViewStates.Gone;
				}
			}


            if (text2 != null)
            {
				text2.Text = item.Type;
			}

			if (itemText != null)
			{
				// Formatting with "{0}" turns a null TypeName into an empty string.
				itemText.Text = string.Format("{0}", item.TypeName);
			}

            if (image != null)
            {
                if (ShowVisibility)
                {
					image.Visibility = ViewStates.Visible;
					image.Tag = item.ToJavaObject();
                    // Same remove-then-add pattern, so a recycled symbol never fires the handler
                    // twice.
                    image.Click -= symbolViewVisible_Click;
                    image.Click += symbolViewVisible_Click;

					// Visible types use the normal text color, hidden ones grey.
					Color color = item.Visible ? textColor : invisibleColor;
					image.SetTextColor(color);
				}
				else
				{
					image.Visibility = ViewStates.Gone;
				}
            }

            return view;
        }

		/// <summary>
		/// Returns a copy in the order items were checked; later changes to the selection do not
		/// affect it.
		/// </summary>
		public PatientFileType[] GetCheckedItems()
		{
			return checkedItems.ToArray();
		}

		/// <summary>
		/// Only empties the selection; checkboxes reflect it on the next GetView.
		/// </summary>
		public void ClearCheckedItems()
		{
			checkedItems.Clear();
		}

		/// <summary>
		/// Reacts only when the sender is a SymbolView; flips Visible on the object read back from
		/// the tag and recolors the symbol at once, without a full redraw.
		/// </summary>
		void symbolViewVisible_Click(object sender, EventArgs e)
		{
			if (sender is SymbolView)
			{
				PatientFileType item = ((View)sender).Tag.ToNetObject<PatientFileType>();
				item.Visible = !item.Visible;
				Color color = item.Visible ? textColor : invisibleColor;
				((SymbolView)sender).SetTextColor(color);
			}
		}

		/// <summary>
		/// Keeps checkedItems free of duplicates: an item is added only when checked and absent and
		/// removed only when unchecked and present, so repeated events with the same state do
		/// nothing.
		/// </summary>
		void checkBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			if (sender is CheckBox)
			{
				PatientFileType item = ((CheckBox)sender).Tag.ToNetObject<PatientFileType>();
				bool contains = checkedItems.Contains(item);
				if (contains && !e.IsChecked)
				{
					checkedItems.Remove(item);
				}
				else
				if (!contains && e.IsChecked)
				{
					checkedItems.Add(item);
				}
			}
		}

	}

	/// <summary>
	/// Adapter for waiting-room rows showing name with age, reason, waiting time against an
	/// optional maximum, and an emergency or appointment note.
	/// </summary>
	public class WaitingListListViewAdapter : BaseAdapter<WaitingListItem>, IFilterable, ISearchableItemAdapter
	{
		private IEnumerable<ISearchableItem> _filteredItems;
		private IEnumerable<ISearchableItem> _items;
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
				_filteredItems = _items;
			}
		}
		public Filter Filter
		{
			get { return _filter; }
		}

		private ItemFilter _filter;
		private Activity context;

		private Color normalTextColor;
		private Color selectedTextColor;

		private Bitmap defaultBitmap;
		private Bitmap defaultTaskBitmap;

		/// <summary>
		/// Drives the periodic redraw and is disposed together with the adapter.
		/// </summary>
		System.Threading.Timer timer;


		public WaitingListListViewAdapter(Activity context, IEnumerable<WaitingListItem> items)
			: base()
		{
			this.context = context;
			_items = items;
			_filteredItems = items;
			_filter = new ItemFilter(this);
			normalTextColor = context.Resources.GetColor(Resource.Color.dark_text_color);
			selectedTextColor = context.Resources.GetColor(Resource.Color.white);

			// First tick after 60000 ms and then every 60000 ms, so waiting times refresh once a
			// minute.
			timer = new System.Threading.Timer(TimerCallback);
			timer.Change(60000, 60000);
		}

		/// <summary>
		/// Runs on a thread-pool thread; the overridden NotifyDataSetChanged moves the work to the
		/// UI thread.
		/// </summary>
		void TimerCallback(object state)
		{
			this.NotifyDataSetChanged();
		}

		protected override void Dispose(bool disposing)
		{
			timer.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Every call, including those from the timer, is posted to the UI thread through the
		/// activity, so the base notification runs there rather than on the calling thread.
		/// </summary>
		public override void NotifyDataSetChanged()
		{
			context.RunOnUiThread
				(
				  () =>
				  {
					  base.NotifyDataSetChanged();
				  }
				 );
		}

		public override long GetItemId(int position)
		{
			return position;
		}
		public override WaitingListItem this[int position]
		{
			get { return (WaitingListItem)FilteredItems.ElementAt(position); }
		}
		public override int Count
		{
			get { return FilteredItems == null ? 0 : FilteredItems.Count(); }
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView; // re-use an existing view, if one is available
			if (view == null) // otherwise create a new one
				view = context.LayoutInflater.Inflate(Resource.Layout.listLayoutWaitingList, null);

			var itemText = view.FindViewById<TextView>(Resource.Id.Text1);
			var text2 = view.FindViewById<TextView>(Resource.Id.Text2);
			var text3 = view.FindViewById<TextView>(Resource.Id.Text3);
			var text4 = view.FindViewById<TextView>(Resource.Id.Text4);
			var image = view.FindViewById<ImageView>(Resource.Id.image);

			if (defaultBitmap == null)
			{
				defaultBitmap = GraphicsHelper.CreateCircleShape(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.ic_patient_defaultpic), 40, context.Resources.GetColor(Resource.Color.background_grey));
			}

			if (defaultTaskBitmap == null)
			{
				defaultTaskBitmap = GraphicsHelper.CreateCircleShape(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.ic_patient_defaultTaskpic), 40, context.Resources.GetColor(Resource.Color.background_grey));
			}

			var item = (WaitingListItem)FilteredItems.ElementAt(position);
			image.Tag = null; // ein noch laufendes Laden für den vorigen Eintrag des Views zeigt sein Bild nicht mehr
			// The name is drawn in white when the row view is selected, otherwise in the dark text
			// color.
			Color textColor = normalTextColor;
			if (view.Selected)
			{
				textColor = selectedTextColor;
			}

			if (item.IsPatientItem)
			{
				if (itemText != null)
				{
					itemText.Text = string.Format("{0}", Formatter.FormatPerson(PersonFormat.NameAndAge, item.Forename, item.Surname, null, item.DateOfBirth, null));
					itemText.SetTextColor(textColor);
				}

				if (text2 != null)
				{
					text2.Text = string.Format("{0}", item.Reason);
				}

				if (text3 != null)
				{
					// An entry with no arrival yet shows "--" in black.
					if (item.Arrival == null)
					{
						text3.Text = string.Format("--");
						text3.SetTextColor(Color.Black);
					}
					else
					{

						DateTime now = DateTime.Now;
						TimeSpan timeSpan = GetWaitingTime(item.Arrival.Value);
						double waitingTimeInMinutes = timeSpan.TotalMinutes;
						int number;
						Formatter.MinuteFormat wMinutes;
						// FormatMinutes returns the text and, through out parameters, the number
						// and the unit it chose.
						string waitingM = Formatter.FormatMinutes(waitingTimeInMinutes, out number, out wMinutes);

						// A missing, zero or negative maximum counts as no maximum.
						if (item.MaxWaitingTime != null && item.MaxWaitingTime > 0)
						{
							int maxNumber;
							Formatter.MinuteFormat maxMinutes;
							string maxM = Formatter.FormatMinutes(item.MaxWaitingTime.Value, out maxNumber, out maxMinutes);

							// When both values share a unit, only the bare number is shown before
							// the slash, so the unit appears once, after the maximum.
							if (maxMinutes == wMinutes)
							{
								text3.Text = string.Format("{0} / {1}", number, maxM);
							}
							else
							{
								text3.Text = string.Format("{0} / {1}", waitingM, maxM);
							}

							// Example with a maximum of 25: 80% truncates to 20, so 19.5 minutes
							// is green, 20 up to just under 25 is orange, and 25 or more is red.
							if (waitingTimeInMinutes >= item.MaxWaitingTime)
							{
								// waiting time is bigger or equal to max time - max reached
								text3.SetTextColor(context.Resources.GetColor(Resource.Color.red));
							}
							else
							if (waitingTimeInMinutes >= Math.Truncate(item.MaxWaitingTime.Value * 0.8))
							{
								// waiting time is bigger than 80% of maxtime
								text3.SetTextColor(context.Resources.GetColor(Resource.Color.orange));
							}
							else
							{
								text3.SetTextColor(context.Resources.GetColor(Resource.Color.green));
							}

						}
						else
						{
							// no max time given
							text3.Text = string.Format("{0}", waitingM);
							text3.SetTextColor(context.Resources.GetColor(Resource.Color.dark_text_color));
						}
					}
				}

				if (text4 != null)
				{
					// Defaults to the appointment prompt in grey; an emergency overrides it in red
					// and takes precedence over an appointment, which otherwise adds its time in
					// short time format.
					string text = context.Resources.GetString(Resource.String.prompt_appointmentInfo);
					Color color = context.Resources.GetColor(Resource.Color.grey);

					if (item.Emergency)
					{
						text = string.Format("{0}", context.Resources.GetString(Resource.String.prompt_emergencyInfo));
						color = context.Resources.GetColor(Resource.Color.red);
					}
					else
					if (item.Appointment != null)
					{
						text = string.Format("{0} {1:t}", context.Resources.GetString(Resource.String.prompt_appointmentInfo_1), item.Appointment.Value);
					}

					text4.Text = text;
					text4.SetTextColor(color);
				}

				// The default picture is set only when no preview was requested; when one is,
				// defaultBitmap is handed to the loader instead.
				bool imageRequested = false;
				if (GlobalContext.CurrentContext.LoadPatientPreviewImages)
				{
					if (item.PatientId.HasValue)
					{
						if (item.PatientImageUpdate.HasValue)
						{
							image.Tag = item.PatientId.Value;
							ImageLoader.LoadImage(context, ImageLoader.ImageType.Patient, item.PatientId.Value, item.PatientImageUpdate, true, image, defaultBitmap, 40, 40, true);
							imageRequested = true;
						}
					}
				}

				if (!imageRequested)
				{
					image.SetImageBitmap(defaultBitmap);
				}
			}
			else
			{
				// Task rows show the reason in the first line and clear the other three, so a
				// recycled patient row leaves nothing behind.
				image.SetImageBitmap(defaultTaskBitmap);

				Control.SetText(itemText, item.Reason);
				Control.SetTextColor(text2, textColor);
				Control.SetText(text2, string.Empty);
				Control.SetText(text3, string.Empty);
				Control.SetText(text4, string.Empty);
			}

			return view;
		}

		/// <summary>
		/// Converts the arrival from the server's time zone to local time and subtracts it from the
		/// app's current time; an arrival in the future gives a negative span.
		/// </summary>
		TimeSpan GetWaitingTime(DateTime arrival)
		{
			DateTime arrivalTime = Time.ConvertTime(arrival, ServiceFactory.GetDataServiceConnection().ServerTimeZone, DateTimeHandling.Local);

			return GlobalContext.CurrentContext.Now - arrivalTime;
		}
	}
}
