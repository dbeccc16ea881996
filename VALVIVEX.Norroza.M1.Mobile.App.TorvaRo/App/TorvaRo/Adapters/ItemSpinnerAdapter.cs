/*
 * Shows a sequence of items in a spinner. Derived classes supply a key and a display text per
 * item. GetPosition matches items by that key, so an item that is a different instance but has the
 * same id is still found. SetItems swaps the sequence without notifying the spinner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	/// <summary>
	/// Spinner adapter of the entry screen: one row (ListViewItem2) an item, found again by its id.
	/// </summary>
	public abstract class ItemSpinnerAdapter<T> : BaseAdapter<T>
	{
		IEnumerable<T> _items;
		Activity context;

		protected ItemSpinnerAdapter(Activity context, IEnumerable<T> items)
		{
			this.context = context;
			this._items = items;
		}

		protected abstract long GetId(T item);

		protected abstract string GetText(T item);

		public void SetItems(IEnumerable<T> items)
		{
			this._items = items;
		}

		/// <summary>
		/// The sequence is copied into a list and searched for the first item whose GetId equals
		/// the given item's. For example, with ids 7, 3, 9, asking for id 3 gives 1. FindIndex
		/// returns -1 when no id matches.
		/// </summary>
		public int GetPosition(T item)
		{
			return _items.ToList().FindIndex(x => GetId(x) == GetId(item));
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override T this[int position]
		{
			get { return _items.ElementAt(position); }
		}

		public override int Count
		{
			get
			{
				// No items give 0 rows. Count() enumerates the sequence on each call unless it is
				// a collection.
				return _items != null ? _items.Count() : 0;
			}
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
				view = context.LayoutInflater.Inflate(Resource.Layout.ListViewItem2, null);

			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewLeft), GetText(_items.ElementAt(position)));
			// The right text view of the shared row layout is set to empty on every call, so a
			// recycled view keeps no earlier text.
			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewRight), string.Empty);

			return view;
		}
	}
}
