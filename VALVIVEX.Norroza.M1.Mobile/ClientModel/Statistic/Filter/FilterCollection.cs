/*
 * Gathers the filters a statistic offers in three private lists: date-range, dropdown and
 * custom-range filters. Filters can be added one at a time from their parts, or in bulk from
 * ready-made objects. JSON reads and writes the lists through three array properties, which copy
 * data in and out, so callers never hold the live lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter
{
    [JsonObject]
    [ElementDocumentation("A collection of filter used for a statistic")]
    public class FilterCollection
    {
        [Changelog(1, null)]
        [ElementDocumentation("Collection of all date-range filter")]
        [JsonProperty("DATE_RANGES", Required = Required.AllowNull)]
        public DateRangeFilter[] DateRanges { get { return _dateRanges.ToArray(); } private set { _dateRanges = new List<DateRangeFilter>(value ?? new DateRangeFilter[0]); } }

        [Changelog(1, null)]
        [ElementDocumentation("Collection of all custom filter")]
        [JsonProperty("DROPDOWNS", Required = Required.AllowNull)]
        public DropdownFilter[] Dropdowns { get { return _dropdowns.ToArray(); } private set { _dropdowns = new List<DropdownFilter>(value ?? new DropdownFilter[0]); } }

        [Changelog(1, null)]
        [ElementDocumentation("Collection of all custom-range filter")]
        [JsonProperty("CUSTOM_RANGES", Required = Required.AllowNull)]
        public CustomRangeFilter[] CustomRanges { get { return _customRanges.ToArray(); } private set { _customRanges = new List<CustomRangeFilter>(value ?? new CustomRangeFilter[0]); } }

        /// <summary>
        /// The lists start empty, and the setters replace null with an empty array, so every getter
        /// returns an empty array rather than null.
        /// </summary>
        private List<DateRangeFilter> _dateRanges = new List<DateRangeFilter>();
        private List<DropdownFilter> _dropdowns = new List<DropdownFilter>();
        private List<CustomRangeFilter> _customRanges = new List<CustomRangeFilter>();

        /// <summary>
        /// Example: AddDateRangeFilter("visit", "Visit date") appends a filter with both bounds
        /// null. An id that is already present is appended again as a separate entry.
        /// </summary>
        public void AddDateRangeFilter(string id, string label, DateTime? minValue = null, DateTime? maxValue = null)
        {
            if (_dateRanges == null) _dateRanges = new List<DateRangeFilter>();

            _dateRanges.Add(new DateRangeFilter()
            {
                Id = id, 
                Label = label,
                MinValue = minValue,
                MaxValue = maxValue,
            }
            );

        }
        public void AddDateRangeFilter(IEnumerable<DateRangeFilter> filter)
        {

            // A null sequence makes List.AddRange throw ArgumentNullException. The elements are
            // appended as given, without copying or checks.
            _dateRanges.AddRange(filter);
        }

        public void AddDropdownFilter(string id, string label, IEnumerable<DropdownValue> values)
        {
            if (_dropdowns == null) _dropdowns = new List<DropdownFilter>();

            // values is copied with ToArray when the filter is built, so later changes to the
            // source are not seen. A null values throws before anything is added.
            _dropdowns.Add(new DropdownFilter()
            {
                Id = id,
                Label = label,
                Values = values.ToArray(),
            }
            );
        }

        public void AddDropdownFilter(IEnumerable<DropdownFilter> filter)
        {

            // Appends the given DropdownFilter objects unchanged; a null sequence throws
            // ArgumentNullException.
            _dropdowns.AddRange(filter);
        }

        public void AddCustomRangeFilter(string id, string label, string leftLabel, IEnumerable<DropdownValue> leftValues, string rightLabel, IEnumerable<DropdownValue> rightValues)
        {
            if (_customRanges == null) _customRanges = new List<CustomRangeFilter>();

            // Both value sequences are copied to arrays inside the initializer, so if either is
            // null, ToArray throws and no filter is added.
            _customRanges.Add(new CustomRangeFilter()
            {
                Id = id,
                Label = label,
                RightLabel = rightLabel,
                RightValues = rightValues.ToArray(),
                LeftLabel = leftLabel,
                LeftValues = leftValues.ToArray(),
            }
            );

        }
        public void AddCustomRangeFilter(IEnumerable<CustomRangeFilter> filter)
        {

            // Appends the given CustomRangeFilter objects unchanged; a null sequence throws
            // ArgumentNullException.
            _customRanges.AddRange(filter);
        }
    }
}
