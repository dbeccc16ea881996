/*
 * Implements Android's Filter for any adapter that exposes ISearchableItem lists through
 * ISearchableItemAdapter. PerformFiltering, run by the Filter framework off the UI thread, selects
 * items from Items whose SearchableText contains the constraint, ignoring case, and passes them on
 * as Java objects. PublishResults converts them back, stores them in FilteredItems and asks the
 * adapter to refresh. The filter only reads Items and only writes FilteredItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
    public interface ISearchableItemAdapter
    {
        IEnumerable<ISearchableItem> FilteredItems { get; set; }

        IEnumerable<ISearchableItem> Items { get; set; }

        void NotifyDataSetChanged ();
    }
        
    public class ItemFilter : Android.Widget.Filter
    {
        private ISearchableItemAdapter _adapter;
        private string _currentConstraint;

        public ItemFilter(ISearchableItemAdapter adapter) : base ()
        {
            _adapter = adapter;
        }

        /// <summary>
        /// Copy of the last constraint seen by PerformFiltering; it is set to null when the
        /// constraint is null.
        /// </summary>
        public string CurrentConstraint
        {
            get { return _currentConstraint; }
            private set { _currentConstraint = value; }
        }

        protected override Android.Widget.Filter.FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
        {
            var returnObj = new FilterResults();
            var results = new List<ISearchableItem>();
            
            //the constraint may already be disposed by another thread
            try
            {
                if (constraint == null)
                    CurrentConstraint = null;
                else
                    CurrentConstraint = constraint.SubSequence(0, constraint.Length()); 

                // A null constraint returns results with no Values, so PublishResults leaves
                // FilteredItems unchanged.
                if (constraint == null)
                    return returnObj;
            }
            catch (ObjectDisposedException) //race condition early out
            {
                return returnObj;
            }

            // With null or no items, the results stay empty and FilteredItems becomes an empty
            // list.
            if (_adapter.Items != null && _adapter.Items.Any())
            {
                string searchText = constraint.ToString();
                // A blank or whitespace-only search lets every item through. Otherwise, items with
                // a null or empty SearchableText never match.
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    
                    results.AddRange(_adapter.Items.Where(x =>
                        {
                            if (!string.IsNullOrEmpty(x.SearchableText) && Common.Tools.Globalization.StringContains(x.SearchableText, searchText, System.Globalization.CompareOptions.IgnoreCase))
                                return true;
                            return false;
                        }));

                }
                else
                {
                    results.AddRange(_adapter.Items);
                }    
            }

            // Items are wrapped with ToJavaObject because FilterResults.Values holds a Java
            // object; PublishResults unwraps them with ToNetObject.
            returnObj.Values = FromArray(results.Select(r => r.ToJavaObject()).ToArray());
            returnObj.Count = results.Count;
            constraint.Dispose();

            return returnObj;
        }

        protected override void PublishResults(Java.Lang.ICharSequence constraint, Android.Widget.Filter.FilterResults results)
        {
            if (results != null && results.Values != null)
            {
                using (var values = results.Values)
                {
                    // Replaces FilteredItems with a new list in result order, then asks the
                    // adapter to redraw.
                    _adapter.FilteredItems = values.ToArray<Java.Lang.Object>().Select(r => r.ToNetObject<ISearchableItem>()).ToList();
                    _adapter.NotifyDataSetChanged();
                }
            }
            constraint?.Dispose();
            results?.Dispose();
        }
    }
}
