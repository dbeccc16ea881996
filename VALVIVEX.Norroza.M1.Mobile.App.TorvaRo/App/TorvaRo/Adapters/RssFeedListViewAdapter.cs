/*
 * Shows RSS items as list rows with a checkbox, a title coloured by read state and the publication
 * date. The checked state is stored on each RssItem rather than in the adapter: GetView tags every
 * checkbox with its row position, checkBox_CheckedChange writes the new state into the item at
 * that position in FilteredItems, and GetCheckedItems collects the checked ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	public class RssFeedListViewAdapter : BaseAdapter<RssItem>, IFilterable, ISearchableItemAdapter
	{
		IEnumerable<RssItem> _filteredItems;
		IEnumerable<RssItem> _items;
		ItemFilter _filter;
		Activity context;
		public IEnumerable<ISearchableItem> FilteredItems
		{
			get { return _filteredItems; }
			// The setter casts, so the runtime sequence must be an IEnumerable<RssItem> or an
			// InvalidCastException is thrown.
			set { _filteredItems = (IEnumerable<RssItem>)value; }
		}

		public IEnumerable<ISearchableItem> Items
		{
			get { return _items; }
			set
			{
				_items = (IEnumerable<RssItem>)value;
				_filteredItems = _items;
			}
		}
		public Filter Filter
		{
			get { return _filter; }
		}

		public RssFeedListViewAdapter(Activity context, IEnumerable<RssItem> items)
		{
			this.context = context;
			this._items = items;
			_filteredItems = items;
			_filter = new ItemFilter(this);
		}

		public override void NotifyDataSetChanged()
		{
			base.NotifyDataSetChanged();
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override RssItem this[int position]
		{
			get { return (RssItem)FilteredItems.ElementAt(position); }
		}

		public override int Count
		{
			get
			{
				return FilteredItems != null ? FilteredItems.Count() : 0;
			}
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
				view = context.LayoutInflater.Inflate(Resource.Layout.listFeedRow, null);

			RssItem item = (RssItem)FilteredItems.ElementAt(position);

			var chkCheck = view.FindViewById<CheckBox>(Resource.Id.chkCheck);
			var txtFeed = view.FindViewById<TextView>(Resource.Id.txtFeed);
			var txtDate = view.FindViewById<TextView>(Resource.Id.txtDate);

			if (chkCheck != null)
			{
				chkCheck.Tag = position;
				// Checked is set after the Tag, so a handler left from an earlier binding writes
				// the same value back into this row's item; detaching before attaching keeps a
				// single subscription.
				chkCheck.Checked = item.Checked;
				chkCheck.CheckedChange -= checkBox_CheckedChange;
				chkCheck.CheckedChange += checkBox_CheckedChange;
			}

			// Unread titles use colorBase and read ones colorInfo.
			var color = context.Resources.GetColor(Resource.Color.colorBase);
			if (item.Read)
				color = context.Resources.GetColor(Resource.Color.colorInfo);
			if (txtFeed != null)
			{
				txtFeed.SetTextColor(color);
				txtFeed.Text = item.Title;
			}
			if (txtDate != null)
			{
				// The "f" format gives the long date with a short time in the current culture; a
				// missing date leaves the field empty.
				txtDate.Text = item.PubDate.HasValue ? item.PubDate.Value.ToString("f") : string.Empty;
			}
			return view;
		}

		public IEnumerable<VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss.RssItem> GetCheckedItems()
		{
			// Only the filtered items are searched, so checked items hidden by the current filter
			// are left out; the result is copied into a list.
			return _filteredItems.Where(x => x.Checked).ToList();
		}

		private void checkBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			CheckBox checkbox = (CheckBox)sender;

			if (checkbox != null)
			{
				((RssItem)FilteredItems.ElementAt((int)checkbox.Tag)).Checked = e.IsChecked;
			}
		}
	}
}
