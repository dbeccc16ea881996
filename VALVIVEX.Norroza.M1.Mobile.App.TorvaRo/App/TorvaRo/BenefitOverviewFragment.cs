/*
 * Shows a line chart and three monthly totals of benefits for the current quarter of the selected
 * practice, and holds the small reflection-based chart control that draws them. On resume the
 * fragment fetches the quarter's benefits on a background task, then a continuation (off the UI
 * thread) filters, groups and sums them and pushes results to the views through RunOnUiThread. The
 * chart is fed by setting ChartSeries.Data to a list of objects whose properties are read by name
 * through the axis BindingProperty strings. ChartView.Update invalidates the view, and OnDraw
 * scales every series into an inset rectangle, draws axes, tick labels, connecting lines and point
 * markers.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using System.Threading.Tasks;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Tools;
using PopupMenu = Android.Widget.PopupMenu;
using Android.Graphics;
using Android.Text;
using System.Globalization;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    public class BenefitOverviewFragment : FragmentBase
    {
        /// <summary>
        /// Looked up in OnCreateView and may be null when the layout lacks the id; every later use
        /// checks for null before touching it, except the value text views inside the UI callback.
        /// </summary>
        private ChartView chartView;
        private TextView firstMonth;
        private TextView secondMonth;
        private TextView thirdMonth;
        private TextView firstValue;
        private TextView secondValue;
        private TextView thirdValue;
        /// <summary>
        /// Created once in OnCreate and reused across view recreations, so OnCreateView only adds
        /// it to a new ChartView if that view does not already hold it.
        /// </summary>
        ChartSeries series = null;
        Android.Widget.ProgressBar imageProgressBar = null;
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The binding names must match the BenefitSum property names exactly, because
            // ChartSeries resolves them with reflection; a mismatch makes the series yield null
            // values, which OnDraw turns into 0.
            series = new ChartSeries();
            series.LineColor = Resources.GetColor(Resource.Color.accent);
            series.XAxis.AxisSteps = AxisSteps.Auto;
            series.YAxis.AxisSteps = AxisSteps.Auto;
            series.XAxis.ValueFormat = "dd.MM.yy";
            series.XAxis.BindingProperty = "Date";
            series.YAxis.BindingProperty = "Count";
        }

        /// <summary>
        /// One chart point: a calendar day and the summed count for it, read by the series through
        /// the "Date" and "Count" bindings set in OnCreate.
        /// </summary>
        private class BenefitSum
        {
            public DateTime Date { get; set; }
            public int Count { get; set; }
        }

        /// <summary>
        /// Carries the quarter bounds together with the response so the continuation labels the
        /// same months the request used, even if the current time moves into another quarter
        /// meanwhile.
        /// </summary>
        private class TaskData
        {
            public DateTime start;
            public DateTime end;
            public ServiceModel.BenefitsResponse response;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            SetActionBarTitle(Resource.String.AufLohnPlus);

            var view = inflater.Inflate(Resource.Layout.BenefitOverview, container, false);
            imageProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            if (imageProgressBar != null)
            {
                imageProgressBar.Visibility = ViewStates.Invisible;
            }

            chartView = view.FindViewById<ChartView>(Resource.Id.chartView);
            if (chartView != null) {
                // The Contains check keeps the same series from being added twice when the view is
                // recreated while the fragment instance survives.
                if (!chartView.Series.Contains(series)) {
                    chartView.Series.Add(series);
                }
            }

            firstMonth = view.FindViewById<TextView>(Resource.Id.firstmonth);
            secondMonth = view.FindViewById<TextView>(Resource.Id.secondmonth);
            thirdMonth = view.FindViewById<TextView>(Resource.Id.thirdmonth);
            firstValue = view.FindViewById<TextView>(Resource.Id.firstvalue);
            secondValue = view.FindViewById<TextView>(Resource.Id.secondvalue);
            thirdValue = view.FindViewById<TextView>(Resource.Id.thirdvalue);
            return view;
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Reloads on every resume, so returning to the screen always refetches the current
            // quarter.
            LoadAndShowData();
        }

        private void ClearView()
        {
            
        }

        /// <summary>
        /// Runs the service call on a thread pool task and handles the result in a continuation;
        /// because ContinueWith uses the default scheduler here, every view change is wrapped in
        /// RunOnUiThread.
        /// </summary>
        private void LoadAndShowData()
        {
            ClearView();
            // Without a selected practice there is no id to request, so nothing is loaded and the
            // progress bar stays hidden.
            if (GlobalContext.CurrentContext.SelectedPractice == null) {
                return;
            }
            if (imageProgressBar != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    imageProgressBar.Visibility = ViewStates.Visible;
                });
            }
            Task<TaskData>.Factory.StartNew(() => {
                TaskData data = new TaskData();
                DateTime start;
                DateTime end;
                // Derives the first and last day of the quarter containing the context's current
                // time; for a time in May this is the April to June quarter.
                Common.Tools.Globalization.GetBeginAndEndOfQuarterOfYear(Common.Tools.Globalization.GetQuarterOfYear(GlobalContext.CurrentContext.Now), GlobalContext.CurrentContext.Now.Year,out start,out end);
                data.response = ServiceFactory.GetInstance().GetBenefits(ServiceFactory.GetDataServiceConnection(), GlobalContext.CurrentContext.GetServiceCredentials(), GlobalContext.CurrentContext.SelectedPractice.Id, start, end);
                data.start = start;
                data.end = end;
                return data;
            }).ContinueWith((task) => {
                // The fragment may have been detached while the request ran; Activity is then null
                // and RunOnUiThread cannot be called.
                if (Activity == null) {
                    return;
                }
                if (imageProgressBar != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        imageProgressBar.Visibility = ViewStates.Invisible;
                    });
                }
                // Task failures are checked before task.Result is read, since reading Result on a
                // faulted task would throw.
                if (HandleTaskError(task)) {
                    return;
                }
                // A missing result or response ends processing silently, while a response carrying
                // an error is passed to HandleResponseError, which decides whether to stop.
                if (task.Result != null && task.Result.response != null)
                {
                    if (HandleResponseError(task.Result.response))
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
                var benefitsResponse = task.Result.response;
                var start = task.Result.start;
                var end = task.Result.end;
                var group = new List<BenefitSum>();
                var listviewitems = new List<PlainListViewItem>();
                // Only entries whose F5000 has a value can be placed on the date axis, so the rest
                // are dropped before grouping.
                var benefits = benefitsResponse.Benefits.Where((x) => {
                    if (x.F5000.HasValue) {
                        return true;
                    } else {
                        return false;
                    }
                });
                // Groups by the date part of F5000, so several entries on one day collapse into a
                // single chart point, ordered by ascending day.
                var ordered = benefits.GroupBy((x) => {
                    return x.F5000.Value.Date;
                }).OrderBy((y) => {
                    return y.Key;
                });
                // Grouped by month number only, without the year; the requested range is one
                // quarter of one year, so the month alone identifies it. These queries are
                // deferred and are enumerated again each time they are used.
                var groupedByMonth = benefits.GroupBy((x) => {
                    return x.F5000.Value.Month;
                }).OrderBy((y) => {
                    return y.Key;
                });
                foreach (var date in ordered) {
                    // Each entry counts as the integer in F5005, or as 1 when that text does not
                    // parse; for F5005 values "3", "x" and null the day sums to 3 + 1 + 1 = 5.
                    var sum = date.Select((x) => {
                        int i = 1;
                        // TryParse sets i to 0 on failure, so the reset to 1 is what makes
                        // unparsable entries count once instead of not at all.
                        if (!int.TryParse(x.F5005,out i)) i = 1;
                        return i;
                    }).Sum();
                    group.Add(new BenefitSum() {
                        Count = sum,
                        Date = date.Key
                    });
                }
                if (chartView != null) {
                    Activity.RunOnUiThread(() => {
                        // Assigning Data also clears the series' cached property lookups, and
                        // Update schedules a redraw with the new points.
                        series.Data = group;
                        chartView.Update();
                    });
                }
                Activity.RunOnUiThread(() => {
                    // Values start at "0" so a month with no entries still shows zero rather than
                    // a value from a previous load.
                    firstValue.Text = "0";
                    secondValue.Text = "0";
                    thirdValue.Text = "0";
                    // Walks the three months of the quarter; for April to June this is months 4, 5
                    // and 6.
                    for (int month = start.Month; month <= end.Month; month++) {
                        int sum = 0;
                        // Re-runs the deferred month grouping for each month and picks the group
                        // for this month, or null when the month has no entries.
                        var monthGroup = groupedByMonth.Where((x) => {
                            return x.Key == month;
                        }).FirstOrDefault();
                        if (monthGroup != null) {
                            sum = monthGroup.Select((x) => {
                                int i = 1;
                                if (!int.TryParse(x.F5005,out i)) i = 1;
                                return i;
                            }).Sum();
                        }
                        // The slot is chosen by month modulo 3: remainder 1 stays on the first
                        // views, 2 goes to the second and 0 to the third, so for April to June, 4
                        // maps first, 5 second and 6 third.
                        var monthView = firstMonth;
                        var valueView = firstValue;
                        if (month % 3 == 2) {
                            monthView = secondMonth;
                            valueView = secondValue;
                        }
                        if (month % 3 == 0) {
                            monthView = thirdMonth;
                            valueView = thirdValue;
                        }
                        if (monthView != null) {
                            // Uses the current culture's month names, so the label language
                            // follows the device settings.
                            monthView.Text = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
                        }
                        if (valueView != null) {
                            valueView.Text = string.Format("{0}",sum);
                        }
                    }
                });
            });
        }
    }
    /// <summary>
    /// Describes one chart axis: how its labels are formatted, which data property feeds it, and
    /// how its ticks are placed.
    /// </summary>
    public interface IChartAxis {
        string ValueFormat { get; set; }
        string BindingProperty { get; set; }
        AxisSteps AxisSteps { get; set; }
    }

    /// <summary>
    /// Plain storage for axis settings; a new axis has Auto steps and no binding or format until
    /// the caller sets them.
    /// </summary>
    public class ChartAxis : IChartAxis
    {
        private AxisSteps _axisSteps = AxisSteps.Auto;
        private string _bindingProperty = null;
        private string _valueFormat = null;

        public string ValueFormat {
            get {
                return _valueFormat;
            }
            set {
                _valueFormat = value;
            }
        }
        public string BindingProperty {
            get {
                return _bindingProperty;
            }
            set {
                _bindingProperty = value;
            }
        }
        public AxisSteps AxisSteps {
            get {
                return _axisSteps;
            } set {
                _axisSteps = value;
            }
        }
    }

    /// <summary>
    /// A data series for ChartView: a color, two axes and an arbitrary Data object that the view
    /// enumerates, reading each item's X and Y through GetXValue and GetYValue.
    /// </summary>
    public interface IChartSeries {
        ChartAxis XAxis { get; set; }
        ChartAxis YAxis { get; set; }
        Android.Graphics.Color LineColor { get; set; }
        object Data { get; set; }

        object GetXValue(object dataObject);
        object GetYValue(object dataObject);
    }

    /// <summary>
    /// Reads point values from arbitrary objects by reflection, using the axis BindingProperty
    /// names, and caches the resolved properties.
    /// </summary>
    public class ChartSeries : IChartSeries
    {
        private object _data;
        private Android.Graphics.Color _lineColor;
        private ChartAxis _xAxis = null;
        private ChartAxis _yAxis = null;

        /// <summary>
        /// Cached lookups for the bound properties; they are reset when Data changes and
        /// re-resolved when the binding name no longer matches.
        /// </summary>
        System.Reflection.PropertyInfo XProperty { get; set; }
        System.Reflection.PropertyInfo YProperty { get; set; }

        public ChartAxis XAxis {
            get {
                return _xAxis;
            } set {
                _xAxis = value;
            }
        }

        public ChartAxis YAxis {
            get {
                return _yAxis;
            }
            set {
                _yAxis = value;
            }
        }

        public Android.Graphics.Color LineColor {
            get {
                return _lineColor;
            } set {
                _lineColor = value;
            }
        }

        public object Data {
            get {
                return _data;
            } set {
                // Clearing the cached properties here matters because the new items may be of a
                // different type, and a PropertyInfo from the old type would fail on them.
                _data = value;
                XProperty = null;
                YProperty = null;
            }
        }

        /// <summary>
        /// Both axes are created here so callers can set axis options directly after construction
        /// without null checks.
        /// </summary>
        public ChartSeries() {
            XAxis = new ChartAxis();
            YAxis = new ChartAxis();
        }

        /// <summary>
        /// Resolves the X binding against the item's runtime type on first use or after the binding
        /// name changed, then reads it; if the type has no such public property it returns null,
        /// and OnDraw's GetFloat turns that into 0.
        /// </summary>
        public object GetXValue(object dataObject) {
            if (XProperty == null || !XProperty.Name.Equals(XAxis.BindingProperty)) {
                XProperty = dataObject.GetType().GetProperty(XAxis.BindingProperty);
                if (XProperty == null) {
                    return null;
                }
            }
            if (XProperty == null) {
                return 0;
            } else {
                return XProperty.GetValue(dataObject);
            }
        }

        /// <summary>
        /// Same lookup and caching as GetXValue, but for the Y binding; the cache assumes all items
        /// in Data share one type.
        /// </summary>
        public object GetYValue(object dataObject) {
            if (YProperty == null || !YProperty.Name.Equals(YAxis.BindingProperty)) {
                YProperty = dataObject.GetType().GetProperty(YAxis.BindingProperty);
                if (YProperty == null) {
                    return null;
                }
            }
            if (YProperty == null) {
                return 0;
            } else {
                return YProperty.GetValue(dataObject);
            }
        }
    }

    /// <summary>
    /// A custom view that draws every series in Series as connected points inside a box inset from
    /// its clip bounds; Series may be filled before or after layout and is drawn on the next
    /// invalidate.
    /// </summary>
    public class ChartView : View {
        public List<IChartSeries> Series { get; set; }
        Color _chartBackgroundColor = Color.Transparent;
        /// <summary>
        /// Each constructor creates an empty Series list, since OnDraw reads Series.Count without a
        /// null check.
        /// </summary>
        public ChartView(Android.Content.Context ctx) : base(ctx) {
            Series = new List<IChartSeries>();
        }
        public ChartView(Android.Content.Context ctx, Android.Util.IAttributeSet attrs) : base(ctx, attrs) {
            Series = new List<IChartSeries>();
        }

        /// <summary>
        /// The handle constructor is the one the Xamarin runtime uses when wrapping an existing
        /// Java instance, so it needs the same initialization as the others.
        /// </summary>
        public ChartView(IntPtr javaReference, JniHandleOwnership transfer):base(javaReference,transfer) {
            Series = new List<IChartSeries>();
        }

        public ChartView(Android.Content.Context ctx, Android.Util.IAttributeSet attrs, int defStyle):base(ctx,attrs,defStyle) {
            Series = new List<IChartSeries>();
        }

        public Color ChartBackgroundColor {
            get {
                return _chartBackgroundColor;
            }
            set {
                _chartBackgroundColor = value;
            }
        }

        /// <summary>
        /// Invalidate only schedules a redraw; the points are read from the series again in the
        /// next OnDraw.
        /// </summary>
        public void Update() {
            Invalidate();
        }

        /// <summary>
        /// Standard .NET short date pattern, used for DateTime labels when the axis has no
        /// ValueFormat.
        /// </summary>
        const string DATETIME_DEFAULT_FORMAT = "d";

        /// <summary>
        /// Per series extremes kept as objects so DateTime and numeric values can both be compared;
        /// null means no value has been seen yet.
        /// </summary>
        private class MinMaxValues {
            public object XMin = null;
            public object XMax = null;
            public object YMin = null;
            public object YMax = null;
        }

        private class ChartValue {
            public object X = null;
            public object Y = null;
        }

        /// <summary>
        /// Makes one pass over each series: series whose Data is not enumerable are left out of
        /// both dictionaries, and for the rest every item's X and Y is stored and compared with
        /// Comparer.Default to track minimum and maximum.
        /// </summary>
        private static void GetMinMaxValue(System.Collections.Generic.IEnumerable<IChartSeries> series, out System.Collections.Generic.Dictionary<IChartSeries,System.Collections.Generic.List<ChartValue>> values, out System.Collections.Generic.Dictionary<IChartSeries,MinMaxValues> minMaxValues) {
            minMaxValues = new System.Collections.Generic.Dictionary<IChartSeries,MinMaxValues>();
            values = new System.Collections.Generic.Dictionary<IChartSeries, System.Collections.Generic.List<ChartValue>>();
            foreach (var s in series) {
                var data = s.Data as System.Collections.IEnumerable;
                if (data != null) {
                    minMaxValues.Add(s, new MinMaxValues());
                    values.Add(s, new System.Collections.Generic.List<ChartValue>());
                    foreach (var d in data) {
                        var x = s.GetXValue(d);
                        var y = s.GetYValue(d);
                        values[s].Add(new ChartValue() {
                            X = x,
                            Y = y
                        });
                        
                        // The first item seeds all four extremes, so the comparisons below always
                        // have a non-null left side once an item has been seen.
                        if (minMaxValues[s].XMax == null) {
                            minMaxValues[s].XMax = x;
                        }
                        if (minMaxValues[s].YMax == null) {
                            minMaxValues[s].YMax = y;
                        }
                        if (minMaxValues[s].XMin == null) {
                            minMaxValues[s].XMin = x;
                        }
                        if (minMaxValues[s].YMin == null) {
                            minMaxValues[s].YMin = y;
                        }
                        if (System.Collections.Comparer.Default.Compare(minMaxValues[s].XMax, x) < 0) {
                            minMaxValues[s].XMax = x;
                        }
                        if (System.Collections.Comparer.Default.Compare(minMaxValues[s].YMax, y) < 0) {
                            minMaxValues[s].YMax = y;
                        }
                        if (System.Collections.Comparer.Default.Compare(minMaxValues[s].XMin, x) > 0) {
                            minMaxValues[s].XMin = x;
                        }
                        if (System.Collections.Comparer.Default.Compare(minMaxValues[s].YMin, y) > 0) {
                            minMaxValues[s].YMin = y;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps data to pixels by subtracting the padded minimum and multiplying by pixels per
        /// unit; Y is measured from bounds.Top and then flipped with canvas.Height, which puts low
        /// values at the bottom when the clip covers the whole canvas.
        /// </summary>
        protected override void OnDraw(Android.Graphics.Canvas canvas) {
            base.OnDraw(canvas);
            if (Series.Count == 0) {
                return;
            }
            Dictionary<IChartSeries, MinMaxValues> minMaxValues = null;
            Dictionary<IChartSeries, List<ChartValue>> values = null;
            var localPaint = new Paint();
            localPaint.SetStyle(Paint.Style.Stroke);
            localPaint.StrokeWidth = 2;
            localPaint.AntiAlias = true;
            var localCirclePaint = new Paint(localPaint);
            localCirclePaint.SetStyle(Paint.Style.Fill);
            var graphLinesPaint = new Paint(localPaint);
            graphLinesPaint.SetStyle(Paint.Style.Stroke);
            graphLinesPaint.Color = new Color(40, 40, 40);
            // Extremes are taken over all series together, so every series shares one scale.
            GetMinMaxValue(Series, out values, out minMaxValues);
            float maxX = GetFloat(minMaxValues.Max((x) => {
                return x.Value.XMax;
            }));
            float maxY = GetFloat(minMaxValues.Max((x) => {
                return x.Value.YMax;
            }));
            float minX = GetFloat(minMaxValues.Min((x) => {
                return x.Value.XMin;
            }));
            float minY = GetFloat(minMaxValues.Min((x) => {
                return x.Value.YMin;
            }));

            var bounds = canvas.ClipBounds;
            var zoom = 1f;
            var valueIndicatorLength = zoom * 10;
            // Shrinks the drawing box by 15% of each dimension, half on each side, to leave room
            // for tick labels; on a 1000 pixel wide canvas, 75 pixels per side.
            bounds.Inset((int)(((double)bounds.Width()) * .15) / 2, (int)(((double)bounds.Height()) * .15) / 2);
            var d = 1 - zoom;
            // With zoom at 1 the factor d is 0 and this second inset changes nothing.
            bounds.Inset((int)(((double)bounds.Width()) * d) / 2, (int)(((double)bounds.Height()) * d) / 2);

            if (ChartBackgroundColor != Color.Transparent) {
                var bgPaint = new Paint() { Color = ChartBackgroundColor };
                bgPaint.SetStyle(Paint.Style.Fill);
                canvas.DrawRect(bounds, bgPaint);
            }
            var maxXDeltaPercent = .1f;
            var maxYDeltaPercent = .1f;
            // Pads the range by 10% on each side; for counts from 2 to 12 the padding is 1, so the
            // axis spans 1 to 13 and each unit gets one twelfth of the height.
            var xdelta = (maxX - minX) * maxXDeltaPercent;
            var ydelta = (maxY - minY) * maxYDeltaPercent;
            // When all values are equal the range is zero, so 10% of the minimum is used instead;
            // this keeps the divisor below non-zero unless that minimum is also 0.
            xdelta = xdelta == 0 ? minX * maxXDeltaPercent : xdelta;
            ydelta = ydelta == 0 ? minY * maxYDeltaPercent : ydelta;
            var xGap = (float)bounds.Width() / (maxX + xdelta - (minX - xdelta));
            var yGap = (float)bounds.Height() / (maxY + ydelta - (minY - ydelta));
            var lastX = 0f;
            var lastY = 0f;
            var cx = minX - xdelta;
            var cy = minY - ydelta;
            DrawGraphLines(canvas, bounds, graphLinesPaint);
            foreach (var series in values.Keys) {
                localPaint.Color = series.LineColor;
                localCirclePaint.Color = localPaint.Color;
                var valueIndicatorSteps = 1f;
                var sampleValue = values[series].FirstOrDefault();
                // The first point decides whether the axis is labelled as dates, so all items of a
                // series are expected to have the same value types.
                var isXDateTime = (sampleValue != null && sampleValue.X != null && sampleValue.X.GetType() == typeof(DateTime));
                var isYDateTime = (sampleValue != null && sampleValue.Y != null && sampleValue.Y.GetType() == typeof(DateTime));
                if (series.YAxis.AxisSteps == AxisSteps.Auto) {
                    // Auto ticks are spaced by a power of ten derived from the padded axis range
                    // and are drawn once per series, so several series overlay their ticks on the
                    // shared axes.
                    valueIndicatorSteps = GetValueSteps(cy, maxY);
                    DrawValueIndicators(AxisOrientation.Y, canvas, bounds, yGap, cy, valueIndicatorSteps, maxY, valueIndicatorLength, isYDateTime, series.YAxis.ValueFormat, zoom, graphLinesPaint);
                }

                if (series.XAxis.AxisSteps == AxisSteps.Auto) {
                    valueIndicatorSteps = GetValueSteps(cx, maxX);
                    DrawValueIndicators(AxisOrientation.X, canvas, bounds, xGap, cx, valueIndicatorSteps, maxX, valueIndicatorLength, isXDateTime, series.XAxis.ValueFormat, zoom, graphLinesPaint);
                }
                // Points are joined in ascending X order, not in the order Data yielded them.
                var orderedList = values[series].OrderBy((x) => x.X);
                int valueCount = 0;
                foreach (var o in orderedList) {
                    var currentX = GetFloat(o.X);
                    var currentY = GetFloat(o.Y);

                    var lastXOffset = (lastX - cx) * xGap + bounds.Left;
                    var lastYOffset = (lastY - cy) * yGap + bounds.Top;

                    var currentXOffset = (currentX - cx) * xGap + bounds.Left;
                    var currentYOffset = (currentY - cy) * yGap + bounds.Top;
                    if (series.XAxis.AxisSteps == AxisSteps.Value) {
                        DrawValueIndicator(AxisOrientation.X, canvas, bounds, o.X, currentXOffset, valueIndicatorLength, series.XAxis.ValueFormat, zoom, graphLinesPaint);
                    }
                    if (series.YAxis.AxisSteps == AxisSteps.Value) {
                        DrawValueIndicator(AxisOrientation.Y, canvas, bounds, o.Y, currentYOffset, valueIndicatorLength, series.YAxis.ValueFormat, zoom, graphLinesPaint);
                    }
                    // valueCount is per series, so the first point of each series gets a marker
                    // but no line from the previous series' last point.
                    if (valueCount > 0) {
                        canvas.DrawLine(lastXOffset, canvas.Height - lastYOffset, currentXOffset, canvas.Height - currentYOffset, localPaint);
                    }
                    canvas.DrawCircle(currentXOffset, canvas.Height - currentYOffset, localPaint.StrokeWidth * 2, localCirclePaint);
                    lastX = currentX;
                    lastY = currentY;
                    valueCount++;
                }
            }
        }

        /// <summary>
        /// Picks a tick spacing as a power of ten matching the magnitude of the range; for a range
        /// of 250.7 the floor is 250, three digits give exponent 2 and a step of 100.
        /// </summary>
        private float GetValueSteps(float startValue, float maxValue) {
            var maxSteps = 0;
            var delta = maxValue - startValue;
            if (delta > 0 && delta < 1) {
                // For a range below 1 the exponent comes from the decimal scale, which
                // Decimal.GetBits stores in bits 16 to 23 of its fourth element; 0.25 has scale 2,
                // giving a step of 0.01.
                maxSteps = BitConverter.GetBytes(Decimal.GetBits((Decimal)delta)[3])[2];
                maxSteps *= -1;
            } else {
                maxSteps = (System.Math.Floor(delta)).ToString().Length - 1;
            }
            return (float)System.Math.Pow(10, maxSteps);
        }

        /// <summary>
        /// Turns any chart value into a float axis coordinate; dates become whole and fractional
        /// days since DateTime.MinValue, and null becomes 0.
        /// </summary>
        private float GetFloat(object chartValue) {
            if (chartValue == null) {
                return 0;
            }
            if (chartValue.GetType() == typeof(DateTime)) {
                return (float)(((DateTime)chartValue) - DateTime.MinValue).TotalDays;
            }
            return Convert.ToSingle(chartValue);
        }

        /// <summary>
        /// Draws only the left and bottom edges of the box, as the Y and X axes.
        /// </summary>
        private void DrawGraphLines(Android.Graphics.Canvas canvas, Rect bounds, Paint paint) {
            canvas.DrawLine((float)bounds.Left, (float)bounds.Bottom,
                (float)bounds.Left, (float)bounds.Top,
                paint);
            canvas.DrawLine((float)bounds.Left, (float)bounds.Bottom,
                (float)bounds.Right, (float)bounds.Bottom,
                paint);
        }

        private void DrawValueIndicators(AxisOrientation orientation, Android.Graphics.Canvas canvas, Rect bounds, float gap, float axisStart, float valueIndicatorSteps, float max, float valueIndicatorLength, bool isDateTime, string labelFormat, float zoom, Paint paint) {
            var ownPaint = new Paint(paint);
            // Date axes start at the padded minimum and round each tick up to a whole day, while
            // numeric axes start at the first step; the loop runs one step past max so the last
            // value still gets a tick.
            for (var i = isDateTime ? axisStart : valueIndicatorSteps; i <= max + valueIndicatorSteps; i += valueIndicatorSteps) {
                object value = i;
                if (isDateTime) {
                    // The rounding changes the loop variable itself, so following ticks stay on
                    // whole days: a start of 737000.4 with step 10 gives ticks at 737001, 737011
                    // and so on.
                    i = (float)System.Math.Ceiling(i);
                    value = DateTime.MinValue + TimeSpan.FromDays((double)i);
                }
                // Y positions are measured from bounds.Top like the data points, so they get the
                // same flip in DrawValueIndicator.
                var pos = orientation == AxisOrientation.X ? 
                    (i - axisStart) * gap + bounds.Left :
                    (i - axisStart) * gap + bounds.Top;
                DrawValueIndicator(orientation, canvas, bounds, value, pos, valueIndicatorLength, labelFormat, zoom, paint);
            }
        }

        /// <summary>
        /// Draws a short tick outside the box at the given position, optionally a grid line across
        /// it, then its label; X ticks go below the bottom edge, Y ticks left of the left edge.
        /// </summary>
        private void DrawValueIndicator(AxisOrientation orientation, Android.Graphics.Canvas canvas, Rect bounds, object value, float valuePos, float valueIndicatorLength, string labelFormat, float zoom, Paint paint, bool drawGridLine = false) {
            Paint gridLinePaint = null;
            if (drawGridLine) {
                gridLinePaint = new Paint(paint);
                gridLinePaint.StrokeWidth = paint.StrokeWidth / 2;
            }
            // X ticks right of the box are not drawn, so padding past the last data value does not
            // spill outside the chart.
            if (orientation == AxisOrientation.X && valuePos <= bounds.Right) {
                canvas.DrawLine(valuePos, bounds.Bottom + valueIndicatorLength,
                    valuePos, bounds.Bottom,
                    paint);
                if (drawGridLine) {
                    canvas.DrawLine(valuePos, (float)bounds.Bottom,
                        valuePos, (float)bounds.Top,
                        gridLinePaint);
                }
            } else if (canvas.Height - valuePos >= bounds.Top) {
                canvas.DrawLine(bounds.Left - valueIndicatorLength, canvas.Height - valuePos,
                    bounds.Left, canvas.Height - valuePos,
                    paint);
                if (drawGridLine) {
                    canvas.DrawLine((float)bounds.Left, canvas.Height - valuePos,
                        (float)bounds.Right, canvas.Height - valuePos,
                        gridLinePaint);
                }
            }
            DrawText(orientation, canvas, bounds, value, labelFormat, valuePos, valueIndicatorLength, zoom, paint);
        }

        /// <summary>
        /// Formats the value with the axis format as a composite format item, falls back to the
        /// short date pattern for dates, and centers X labels under their tick or right-aligns Y
        /// labels beside it.
        /// </summary>
        private bool DrawText(AxisOrientation orientation, Android.Graphics.Canvas canvas, Rect bounds, object value, string format, float pos, float valueIndicatorLength, float zoom, Paint paint) {
            var textPaint = new TextPaint(paint);
            textPaint.StrokeWidth = 1;
            textPaint.SetTypeface(Typeface.Default);
            textPaint.AntiAlias = true;
            var delta = 4f;
            var o = value == null ? string.Empty : value.ToString();
            if (!string.IsNullOrWhiteSpace(format)) {
                o = string.Format("{0:" + format + "}", value);
            } else {
                if (value.GetType() == typeof(DateTime)) {
                    o = string.Format("{0:" + DATETIME_DEFAULT_FORMAT + "}", value);
                }
            }
            var width = textPaint.MeasureText(o);
            if (orientation == AxisOrientation.X) {
                var posX = pos - width / 2;
                // Returns false without drawing when the label would cross the box's right edge or
                // rise above its top, which drops labels that do not fit.
                if (posX + width > bounds.Right) {
                    return false;
                }
                canvas.DrawText(o, posX, (bounds.Bottom + valueIndicatorLength) + delta + textPaint.TextSize, textPaint);
            } else {
                var posY = (canvas.Height - pos) + (textPaint.TextSize / 2);
                if (posY - textPaint.TextSize < bounds.Top) {
                    return false;
                }
                canvas.DrawText(o, bounds.Left - valueIndicatorLength - width - delta, posY, textPaint);
            }
            return true;
        }
    }
    public enum AxisOrientation {
        X, Y
    }
    /// <summary>
    /// Auto spaces ticks evenly with GetValueSteps; Value puts one tick and label at each data
    /// point.
    /// </summary>
    public enum AxisSteps {
        Auto, Value
    }
}
