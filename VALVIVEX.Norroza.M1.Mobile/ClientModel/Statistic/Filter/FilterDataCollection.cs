using System;
using System.Collections.Generic;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter
{
    /// <summary>
    /// A collection of filter data for a statistic
    /// </summary>
    [JsonObject]
    [ElementDocumentation("A collection of filter data for a statistic")]
    public class FilterDataCollection
    {
        /// <summary>
        /// The getters below return copies of these lists. The private setters used by
        /// deserialization replace a JSON null with an empty list, so none of the arrays is ever
        /// null.
        /// </summary>
        private List<DateRangeData> _dateRanges = new List<DateRangeData>();
        private List<DropdownData> _dropdowns = new List<DropdownData>();
        private List<CustomRangeData> _customRanges = new List<CustomRangeData>();

        /// <summary>
        /// Data of all date-range filter
        /// </summary>
        [JsonProperty(PropertyName = "DATE_RANGES", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Data of all date-range filter", Remarks = null)]
        public DateRangeData[] DateRanges
        {
            get { return _dateRanges.ToArray(); }
            private set { _dateRanges = new List<DateRangeData>(value ?? new DateRangeData[0]); }
        }
        /// <summary>
        /// Data of all custom filter
        /// </summary>
        [JsonProperty(PropertyName = "DROPDOWNS", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Data of all custom filter", Remarks = null)]
        public DropdownData[] Dropdowns
        {
            get { return _dropdowns.ToArray(); }
            private set { _dropdowns = new List<DropdownData>(value ?? new DropdownData[0]); }
        }

        /// <summary>
        /// Data of all custom-range filter
        /// </summary>
        [JsonProperty(PropertyName = "CUSTOM_RANGES", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Data of all custom-range filter", Remarks = null)]
        public CustomRangeData[] CustomRanges
        {
            get { return _customRanges.ToArray(); }
            private set { _customRanges = new List<CustomRangeData>(value ?? new CustomRangeData[0]); }
        }

        /// <summary>
        /// Adds date range filter data
        /// </summary>
        /// <param name="id">Id of the filter to add the data for</param>
        /// <param name="from">Start date to add</param>
        /// <param name="to">End date to add</param>
        public void AddDateRangeData(string id, DateTime? from = default(DateTime?), DateTime? to = default(DateTime?))
        {
            if (_dateRanges == null)
                _dateRanges = new List<DateRangeData>();
            // Both bounds may be null, and From is not checked against To. Adding the same id
            // twice stores two entries.
            _dateRanges.Add(new DateRangeData() { Id = id, From = from, To = to });
        }

        /// <summary>
        /// Adds date-range filter data
        /// </summary>
        /// <param name="filter">Data to add</param>
        public void AddDateRangeData(IEnumerable<DateRangeData> filter)
        {
            // Throws ArgumentNullException when filter is null. Null elements are stored as given.
            _dateRanges.AddRange(filter);
        }

               /// <summary>
        /// Adds date range filter data
        /// </summary>
               /// <param name="filter">Daterange data to add</param>
        public void AddDateRangeData(DateRangeData filter)
        {
            // The instance itself is stored, so later changes to it show up in DateRanges. Null is
            // accepted.
            _dateRanges.Add(filter);
        }
        /// <summary>
        /// Adds dropdown filter data
        /// </summary>
        /// <param name="id">Id of the filter to add the data for</param>
        /// <param name="value">Value to add</param>
        public void AddDropdownData(string id, string value)
        {
            if (_dropdowns == null)
                _dropdowns = new List<DropdownData>();
            // A null value is stored as given. Nothing checks that id names an existing filter.
            _dropdowns.Add(new DropdownData() { Id = id, Value = value });
        }
        /// <summary>
        /// Adds dropdown filter data
        /// </summary>
        /// <param name="data">Data to add</param>
        public void AddDropdownData(IEnumerable<DropdownData> data)
        {
            _dropdowns.AddRange(data);
        }
        /// <summary>
        /// Adds dropdown filter data
        /// </summary>
        /// <param name="data">Dropdown data to add</param>
        public void AddDropdownData(DropdownData data)
        {
            _dropdowns.Add(data);
        }
        /// <summary>
        /// Adds custom range filter data
        /// </summary>
        /// <param name="id">Id of the filter to add the data for</param>
        /// <param name="leftValue">Value for left dropdown to add</param>
        /// <param name="rightValue">Value for right dropdown to add</param>
        public void AddCustomRangeData(string id, string leftValue, string rightValue)
        {
            if (_customRanges == null)
                _customRanges = new List<CustomRangeData>();
            // Left and right values are stored independently. Nothing checks that they come from
            // the same filter's value lists.
            _customRanges.Add(new CustomRangeData() { Id = id, RightValue = rightValue, LeftValue = leftValue });
        }
        /// <summary>
        /// Adds custom ranges filter data
        /// </summary>
        /// <param name="data">Data to add</param>
        public void AddCustomRangeData(IEnumerable<CustomRangeData> data)
        {
            _customRanges.AddRange(data);
        }
    }
}
