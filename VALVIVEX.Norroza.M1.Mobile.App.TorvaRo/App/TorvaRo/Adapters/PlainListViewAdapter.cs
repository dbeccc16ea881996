/*
 * Shows searchable two-column rows: each PlainListViewItem's Label on the left and its RightText
 * on the right, using the ListViewItem2 layout. The adapter keeps the full Items and the
 * FilteredItems that are displayed. Setting Items resets FilteredItems to match, and the
 * ItemFilter returned by Filter replaces FilteredItems after a search. Count, the indexer and
 * GetView all read FilteredItems, so positions refer to the filtered list.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Graphics;
using Android.Widget;

using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
    /// <summary>
    /// Adds right-column text to the base item, whose Label also serves as its SearchableText.
    /// </summary>
    public class PlainListViewItem : ListViewItem
    {
        public string RightText { get; set; }

        public PlainListViewItem()
        {
        }
    }

    public class PlainListViewAdapter : BaseAdapter<PlainListViewItem>, IFilterable, ISearchableItemAdapter
    {
        private IEnumerable<ISearchableItem> _filteredItems;
        private IEnumerable<ISearchableItem> _items;
        private ItemFilter _filter;

        public IEnumerable<ISearchableItem> FilteredItems
        {
            get { return _filteredItems; }
            set { _filteredItems = value; }
        }

        public IEnumerable<ISearchableItem> Items
        {
            get { return _items; }
            // Resets the filter output so the whole new list shows until the next search.
            set { _items = value; _filteredItems = _items; }
        }

        public Filter Filter
        {
            get
            {
                return _filter;
            }
        }

        private Activity context = null;
        
        private Color normalTextColor;
        private Color selectedTextColor;

        /// <summary>
        /// The filter is given this adapter so it can read Items and write FilteredItems.
        /// </summary>
        public PlainListViewAdapter(Activity context, IEnumerable<PlainListViewItem> items) : base()
        {
            this.context = context;
            _items = items;
            _filteredItems = items;

            _filter = new ItemFilter(this);
            normalTextColor = context.Resources.GetColor(Resource.Color.secondaryColor);
            selectedTextColor = context.Resources.GetColor(Resource.Color.highlightColor);
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        /// <summary>
        /// Ids are positions in the filtered list, so an item's id changes when a search changes
        /// what is shown.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override PlainListViewItem this[int position]
        {
            // Every element of FilteredItems must be a PlainListViewItem. Any other
            // ISearchableItem assigned through Items makes this cast throw InvalidCastException.
            get { return (PlainListViewItem)FilteredItems.ElementAt(position); }
        }

        public override int Count
        {
            get
            {
                if (FilteredItems != null)
                    return FilteredItems.Count();
                else
                    return 0;
            }
        }

        /// <summary>
        /// convertView is not reused; a new row is inflated on every call.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = null;

            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.ListViewItem2, null);
            }

            TextView textViewLeft = view.FindViewById<TextView>(Resource.Id.textViewLeft);
            TextView textViewRight = view.FindViewById<TextView>(Resource.Id.textViewRight);

            PlainListViewItem item = (PlainListViewItem)FilteredItems.ElementAt(position);

            if (textViewLeft != null)
            {
                textViewLeft.Text = item.Label;
            }

            if (textViewRight != null)
            {
                textViewRight.Text = item.RightText;
            }
           
            return view;
        }
    }
}
