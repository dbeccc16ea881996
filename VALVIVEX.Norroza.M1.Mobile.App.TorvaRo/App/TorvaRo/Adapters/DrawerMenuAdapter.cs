/*
 * Models a two-level drawer menu and binds it to an Android expandable list through
 * BaseExpandableListAdapter. Each DrawerMenuItem owns a DrawerMenu of child items. The adapter
 * keeps the DrawerMenu passed to its constructor by reference and indexes into it on every call
 * instead of copying it. GetGroupView and GetChildView work out a count from each item's
 * CounterBehavior and show a round badge only when that count is above zero. The typed accessors
 * GetItem and GetChildItem return the model items, while GetGroup and GetChild return null.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.Util;
using Android.Content;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;

using ListView = Android.Widget.ListView;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
    /// <summary>
    /// This class implements the model for an item of the drawer menu.
    /// An item may hold child items, which are shown below it when its group is expanded.
    /// </summary>
    public class DrawerMenuItem
    {
        /// <summary>
        /// Passed to the group icon's SetText when present; when null, the icon text is set to an
        /// empty string.
        /// </summary>
        public int? SymbolId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Raw count. Whether it is shown depends on CounterBehavior, and the badge appears only
        /// for results above zero.
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Created once per item by the parameterless constructor. The setter is private, so the
        /// list can be filled from outside but not replaced.
        /// </summary>
        public DrawerMenu Children { get; private set; }
        public object Tag { get; set; }

        public CounterBehavior CounterBehavior { get; set; }
        /// <summary>
        /// Only group rows read this: true makes the progress indicator Visible, false makes it
        /// Gone.
        /// </summary>
        public bool ShowProgress { get; set; }

        /// <summary>
        /// Every other constructor chains here, so Children is never null. The default counter mode
        /// is UseCountValue.
        /// </summary>
        public DrawerMenuItem()
        {
            Children = new DrawerMenu();
            CounterBehavior = CounterBehavior.UseCountValue;
            ShowProgress = false;
        }

        /// <summary>
        /// Replaces the default counter mode with DoNotShowCounter. That value matches none of the
        /// adapter's branches, so the count stays 0 and no badge is drawn.
        /// </summary>
        public DrawerMenuItem(int? symbolId, string name)
            : this()
        {
            SymbolId = symbolId;
            Name = name;
            Count = 0;
            CounterBehavior = CounterBehavior.DoNotShowCounter;
        }

        public DrawerMenuItem(int? symbolId, string name, int count, CounterBehavior behavior)
            : this()
        {
            SymbolId = symbolId;
            Name = name;
            Count = count;
            CounterBehavior = behavior;
        }

        /// <summary>
        /// Same as the four-argument constructor, plus a Tag that the adapter itself never reads.
        /// </summary>
        public DrawerMenuItem(int? symbolId, string name, int count, CounterBehavior behavior, object tag)
            : this(symbolId, name, count, behavior)
        {
            Tag = tag;
        }
    }

    /// <summary>
    /// This class implements the Adapter for the DrawerMenuView in TorvaRo.
    /// Each group shows its symbol, name, counter, expand indicator and an optional progress indicator;
    /// each child shows its name and counter.
    /// </summary>
    public class DrawerMenuAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Used to reach the layout inflater and to resolve the badge colour.
        /// </summary>
        private readonly Context _context;
        private DrawerMenu data;

        public DrawerMenuAdapter(Context context, DrawerMenu menu)
        {
            _context = context;
            this.data = menu;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        /// <summary>
        /// Ids are plain positions, which fits HasStableIds returning false.
        /// </summary>
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        /// <summary>
        /// No range check is done here, unlike in GetChildView.
        /// </summary>
        public DrawerMenuItem GetChildItem(int groupPosition, int childPosition)
        {
            return data[groupPosition].Children[childPosition];
        }

        public DrawerMenuItem GetItem(int groupPosition)
        {
            return data[groupPosition];
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return data[groupPosition].Children.Count;
        }

        /// <summary>
        /// Reuses convertView when one is given; otherwise it inflates drawer_listitem and zeroes
        /// its padding. Both positions are checked against the data before binding, and an
        /// out-of-range position returns the view without binding anything.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                var inflater = _context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
                view = inflater.Inflate(Resource.Layout.drawer_listitem, null);
                view.SetPadding(0, 0, 0, 0);
            }

            if (data != null && data.Count > groupPosition)
            {
                DrawerMenuItem group = data[groupPosition];
                if (group.Children.Count > childPosition)
                {
                    RelativeLayout layout = view.FindViewById<RelativeLayout>(Resource.Id.childLayout);

                    TextView childItem = layout.FindViewById<TextView>(Resource.Id.childName);
                    string itemName = group.Children[childPosition].Name;
                    DrawerMenuItem item = group.Children[childPosition];

                    // CounterBehavior decides the count. UseCountValue takes Count;
                    // SumChildrenCountValue adds the Count of direct children (children with 2 and
                    // 3 give 5); ReserveButShowNoCounter gives -1; any other value leaves 0. Only
                    // results above zero show the badge.
                    int itemCount = 0;
                    if (item.CounterBehavior == CounterBehavior.UseCountValue)
                        itemCount = item.Count;
                    else if (item.CounterBehavior == CounterBehavior.SumChildrenCountValue)
                        itemCount = item.Children.Select(x => x.Count).Sum();
                    else if (item.CounterBehavior == CounterBehavior.ReserveButShowNoCounter)
                        itemCount = -1;
                    
                    childItem.Text = (itemName);                
                    
                    TextView itemCountView = view.FindViewById<TextView>(Resource.Id.itemCount);

                    // Visibility is set in both branches so a recycled view never keeps an earlier
                    // badge. Invisible rather than Gone keeps the badge's space in the layout.
                    if (itemCountView != null && itemCount > 0)
                    {
                        itemCountView.Visibility = ViewStates.Visible;
                        // A new oval background in secondaryColor is built on every bind, with
                        // white text drawn on it.
                        var shape = new ShapeDrawable(new Android.Graphics.Drawables.Shapes.OvalShape());
                        shape.Paint.Color = _context.Resources.GetColor(Resource.Color.secondaryColor);

                        itemCountView.SetBackgroundDrawable(shape);
                        itemCountView.SetTextColor(Color.White);
                        itemCountView.Text = itemCount.ToString();
                    }
                    else
                    {
                        itemCountView.Visibility = ViewStates.Invisible;
                    }
                }
            }

            return view;
        }

        private LinearLayout CreateChildLayout(string name, int itemCount)
        {
            var layout = new LinearLayout(_context) { 
                LayoutParameters = new ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent),
                Orientation = Orientation.Horizontal
            };
            layout.SetGravity(GravityFlags.Top);

            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            var item = new TextView(_context);
            layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.LeftMargin = (int)_context.Resources.GetDimension(Resource.Dimension.DefaultMargin);
            item.LayoutParameters = layoutParams;
            item.SetTextAppearance(_context, Resource.Style.ListItemText);
            item.Text = string.Format("{0} ({1})", name, itemCount);
            layout.AddView(item);

            return layout;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        /// <summary>
        /// Follows the same reuse-or-inflate pattern as GetChildView, using the drawer_group
        /// layout, but leaves the padding as inflated.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                var inflater = _context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
                view = inflater.Inflate(Resource.Layout.drawer_group, null);
            }

            if (data != null && data.Count > groupPosition)
            {
                DrawerMenuItem group = data[groupPosition];

                SymbolView itemIcon = view.FindViewById<SymbolView>(Resource.Id.groupIcon);

                // The icon text is cleared when there is no symbol, so a recycled view does not
                // keep the previous group's symbol.
                if (itemIcon != null)
                {
                    if (group.SymbolId.HasValue)
                        itemIcon.SetText(group.SymbolId.Value);                
                    else
                        itemIcon.Text = string.Empty;                
                }

                // Same counter rules as for child rows. A group in SumChildrenCountValue mode adds
                // its direct children's Count values, whatever CounterBehavior those children
                // have.
                int itemCount = 0;
                if (group.CounterBehavior == CounterBehavior.UseCountValue)
                    itemCount = group.Count;
                else if (group.CounterBehavior == CounterBehavior.SumChildrenCountValue)
                    itemCount = group.Children.Select(x => x.Count).Sum();
                else if (group.CounterBehavior == CounterBehavior.ReserveButShowNoCounter)
                    itemCount = -1;

                TextView name = view.FindViewById<TextView>(Resource.Id.groupName);
                if (name != null)
                {
                    name.Text = string.Format("{0}", group.Name);                    
                }
                
                TextView itemCountView = view.FindViewById<TextView>(Resource.Id.itemCount);

                if (itemCountView != null && itemCount > 0)
                {
                    itemCountView.Visibility = ViewStates.Visible;
                    var shape = new ShapeDrawable(new Android.Graphics.Drawables.Shapes.OvalShape());
                    shape.Paint.Color = _context.Resources.GetColor(Resource.Color.secondaryColor);

                    itemCountView.SetBackgroundDrawable(shape);
                    itemCountView.SetTextColor(Color.White);
                    itemCountView.Text = itemCount.ToString();
                }
                else
                {
                    itemCountView.Visibility = ViewStates.Invisible;
                }

                ImageView expandableIndicatorView = view.FindViewById<ImageView>(Resource.Id.expandableIndication);
                // The indicator shows the collapse icon while the group is expanded and the expand
                // icon while it is collapsed. Childless groups hide it but keep its space.
                if (group.Children.Count > 0)
                {
                    expandableIndicatorView.Visibility = ViewStates.Visible;
                    expandableIndicatorView.SetImageResource(isExpanded ? Resource.Drawable.expandable_pane_collapse_icon : Resource.Drawable.expandable_pane_expand_icon);
                }
                else
                {
                    expandableIndicatorView.Visibility = ViewStates.Invisible;
                }

                ProgressBar indicatorView = view.FindViewById<ProgressBar>(Resource.Id.progressIndicator);
                
                // Gone, unlike the Invisible used for the counter and indicator, removes the
                // progress indicator from the layout entirely.
                if (indicatorView != null)                
                {
                    if (group.ShowProgress)
                    {
                        indicatorView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        indicatorView.Visibility = ViewStates.Gone;
                    }
                }
            }

            return view;
        }

        /// <summary>
        /// Whether or not a specific child is selectable,.. all are per default.
        /// </summary>
        /// <returns><c>true</c>, if the child is selectable, <c>false</c> otherwise.</returns>
        /// <param name="groupPosition">Group position.</param>
        /// <param name="childPosition">Child position.</param>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// The total number of groups that are contained within this adapter.
        /// </summary>
        /// <value>The group count.</value>
        public override int GroupCount
        {
            get
            {
                return data.Count;
            }
        }

        /// <summary>
        /// Whether the child and group IDs are stable across changes to the underlying data.
        /// </summary>
        /// <value><c>true</c> if this instance has stable identifiers; otherwise, <c>false</c>.</value>
        public override bool HasStableIds
        {
            get
            {
                // False fits ids that are only positions: after items are inserted or removed, the
                // same id can name a different item.
                return false;
            }
        }
    }
}
