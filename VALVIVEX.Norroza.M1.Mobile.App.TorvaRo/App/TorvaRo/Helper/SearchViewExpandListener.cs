using System;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper
{
	/// <summary>
	/// Resets the filter of the list when the search view of the action bar is closed.
	/// </summary>
	public class SearchViewExpandListener : Java.Lang.Object, MenuItemCompat.IOnActionExpandListener
	{
		private readonly IFilterable filterable;

		public SearchViewExpandListener(IFilterable filterable)
		{
			this.filterable = filterable;
		}

		public bool OnMenuItemActionExpand(IMenuItem item)
		{
			// Returning true lets the search view expand.
			return true;
		}

		public bool OnMenuItemActionCollapse(IMenuItem item)
		{
			if (filterable != null && filterable.Filter != null)
			{
				// The filter is rerun with an empty constraint. Returning true lets the item
				// collapse.
				filterable.Filter.InvokeFilter(string.Empty);
			}

			return true;
		}
	}
}
