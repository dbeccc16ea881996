/*
 * Shows text modules as list rows with code, comment and text, each drawn through
 * Control.SetHighlightText with the filter's CurrentConstraint and highlightColor. Items holds the
 * full sequence and FilteredItems the one shown; the indexer, Count and GetView read
 * FilteredItems, and the ItemFilter made in the constructor is handed this adapter.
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
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	public class TextModuleListViewAdapter : BaseAdapter<TextModule>, IFilterable, ISearchableItemAdapter
	{
		IEnumerable<ISearchableItem> _filteredItems;
		IEnumerable<ISearchableItem> _items;
		ItemFilter _filter;
		Activity context;
		Color textColor;
		Color invisibleColor;
		Color highlightColor;

		bool _showCheckBox;
		public IEnumerable<ISearchableItem> FilteredItems
		{
			get { return _filteredItems; }
			set { _filteredItems = value; }
		}

		public IEnumerable<ISearchableItem> Items
		{
			get { return _items; }
			// Setting Items resets the shown sequence to the whole new list.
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

		bool _showVisibility = true;
		/// <summary>
		/// Colours are read once here rather than on every row.
		/// </summary>
		public TextModuleListViewAdapter(Activity context, IEnumerable<TextModule> items)
		{
			this.context = context;
			this._items = items;
			_filteredItems = items;
			_filter = new ItemFilter(this);

			textColor = context.Resources.GetColor(Resource.Color.colorBase);
			invisibleColor = context.Resources.GetColor(Resource.Color.colorInfo);
			highlightColor = context.Resources.GetColor(Resource.Color.colorBasicList3);
		}

		public override void NotifyDataSetChanged()
		{
			base.NotifyDataSetChanged();
		}

		public override long GetItemId(int position)
		{
			// Ids are positions in the filtered sequence, not stable module ids.
			return position;
		}

		public override TextModule this[int position]
		{
			// ElementAt reaches the position within the filtered sequence; the cast throws if that
			// element is not a TextModule.
			get { return (TextModule)FilteredItems.ElementAt(position); }
		}

		public override int Count
		{
			get
			{
				return FilteredItems != null ? FilteredItems.Count() : 0;
			}
		}

		/// <summary>
		/// A recycled convertView is reused, and listTextModuleRow is inflated only when it is
		/// null, so all three fields are set again on each call.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
				view = context.LayoutInflater.Inflate(Resource.Layout.listTextModuleRow, null);
			TextView txtCode = view.FindViewById<TextView>(Resource.Id.txtCode);
			TextView txtComment = view.FindViewById<TextView>(Resource.Id.txtComment);
			TextView txtText = view.FindViewById<TextView>(Resource.Id.txtText);

			// Fetch data --------------------------
			var item = (TextModule)FilteredItems.ElementAt(position);

			view.Tag = item.ToJavaObject();

			// The filter is cast back to ItemFilter to reach CurrentConstraint, which is read
			// separately for each of the three fields.
			Control.SetHighlightText(txtCode, item.Code, ((ItemFilter)Filter).CurrentConstraint, highlightColor);
			Control.SetHighlightText(txtComment, item.Comment, ((ItemFilter)Filter).CurrentConstraint, highlightColor);
			Control.SetHighlightText(txtText, item.Text, ((ItemFilter)Filter).CurrentConstraint, highlightColor);

			return view;
		}

		List<TextModule> checkedItems = new List<TextModule>();
		/// <summary>
		/// Returns an array copy, so callers cannot change the list through the result.
		/// </summary>
		public TextModule[] GetCheckedItems()
		{
			return checkedItems.ToArray();
		}

		public void ClearCheckedItems()
		{
			checkedItems.Clear();
		}
	}
}
