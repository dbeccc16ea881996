/*
 * Defines ListViewItem, the basic searchable row model, and SimpleListViewAdapter, which shows
 * such items either as two-column rows or as section headers. Items holds the full list and
 * FilteredItems the subset on screen. An ItemFilter bound to this adapter replaces FilteredItems
 * when a search runs, and every position refers to FilteredItems. GetView picks a layout for each
 * item from IsGroupHeader and colours the text from the Clickable and Disabled flags.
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
    /// Filtering matches on Label only, since SearchableText returns it.
    /// </summary>
    public class ListViewItem : ISearchableItem
    {
        public string Label { get; set; }

        public object Tag { get; set; }

        public bool Clickable { get; set; }

        /// <summary>
        /// In SimpleListViewAdapter, Clickable and Disabled only change text colour and enabled
        /// state; Disabled wins when both are set.
        /// </summary>
        public bool Disabled { get; set; }

        /// <summary>
        /// Shown in the right column of both kinds of row.
        /// </summary>
        public string Value { get; set; }

        public bool IsGroupHeader { get; set; }

        public string SearchableText
        {
            get { return Label; }
        }

        public ListViewItem()
        {
        }
    }

    public class SimpleListViewAdapter : BaseAdapter<ListViewItem>, IFilterable, ISearchableItemAdapter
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
            // Assigning a new list also resets FilteredItems to it, which drops any earlier search
            // result.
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

        /// <summary>
        /// Resolved once in the constructor from secondaryColor, highlightColor and tertiaryColor.
        /// </summary>
        private Color normalTextColor;
        private Color selectedTextColor;
        private Color disabledTextColor;

        public SimpleListViewAdapter(Activity context, IEnumerable<ListViewItem> items) : base()
        {
            this.context = context;
            _items = items;
            _filteredItems = items;

            _filter = new ItemFilter(this);
            normalTextColor = context.Resources.GetColor(Resource.Color.secondaryColor);
            selectedTextColor = context.Resources.GetColor(Resource.Color.highlightColor);
            disabledTextColor = context.Resources.GetColor(Resource.Color.tertiaryColor);
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Elements must be ListViewItem or a subclass such as PlainListViewItem, or the cast
        /// throws.
        /// </summary>
        public override ListViewItem this[int position]
        {
            get { return (ListViewItem)FilteredItems.ElementAt(position); }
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

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The item decides the layout, and a new view is inflated on every call. convertView
            // is never reused, so a header layout never carries over to a regular row, or the
            // reverse.
            ListViewItem item = (ListViewItem)FilteredItems.ElementAt(position);
            View view;

            if (!item.IsGroupHeader)
            {
                view = null;

                if (view == null)
                {
                    view = context.LayoutInflater.Inflate(Resource.Layout.ListViewItem2, null);
                }
                TextView textViewLeft = view.FindViewById<TextView>(Resource.Id.textViewLeft);
                TextView textViewRight = view.FindViewById<TextView>(Resource.Id.textViewRight);

                // A disabled row is made not enabled and loses its click listener; the text colour
                // below marks it as well.
                if (item.Disabled)
                {
                    view.Enabled = false;
                    view.SetOnClickListener(null);
                }

                if (textViewLeft != null)
                {
                    textViewLeft.Text = item.Label;
                    // Colours are applied in order, each overriding the one before: normal first,
                    // highlight if Clickable, then tertiary if Disabled. An item that is both
                    // Clickable and Disabled ends up in tertiaryColor.
                    textViewLeft.SetTextColor(normalTextColor);
                    if (item.Clickable)
                        textViewLeft.SetTextColor(selectedTextColor);
                    if (item.Disabled)
                        textViewLeft.SetTextColor(disabledTextColor);
                }

                if (textViewRight != null)
                {
                    textViewRight.Text = item.Value;
                    textViewRight.SetTextColor(normalTextColor);
                    if (item.Clickable)
                        textViewRight.SetTextColor(selectedTextColor);
                    if (item.Disabled)
                        textViewRight.SetTextColor(disabledTextColor);
                }
            }
            else
            {
                // Headers are always disabled and unclickable, whatever the item's flags; only
                // their text colour follows Clickable and Disabled.
                view = context.LayoutInflater.Inflate(Resource.Layout.ListViewGroupItem, null);
                view.Enabled = false;
                view.SetOnClickListener(null);

                TextView textViewLeft = view.FindViewById<TextView>(Resource.Id.textViewLeft);
                TextView textViewRight = view.FindViewById<TextView>(Resource.Id.textViewRight);

                if (textViewLeft != null)
                {
                    // The header label is upper-cased using the current culture, and a null label
                    // becomes an empty string. Regular rows assign Label unchanged.
                    textViewLeft.Text = item.Label != null ? item.Label.ToUpper() : string.Empty;
                    textViewLeft.SetTextColor(normalTextColor);
                    if (item.Clickable)
                        textViewLeft.SetTextColor(selectedTextColor);
                    if (item.Disabled)
                        textViewLeft.SetTextColor(disabledTextColor);
                }

                if (textViewRight != null)
                {
                    textViewRight.Text = item.Value;
                    textViewRight.SetTextColor(normalTextColor);
                    if (item.Clickable)
                        textViewRight.SetTextColor(selectedTextColor);
                    if (item.Disabled)
                        textViewRight.SetTextColor(disabledTextColor);
                }
            }            
            return view;
        }
    }
}
