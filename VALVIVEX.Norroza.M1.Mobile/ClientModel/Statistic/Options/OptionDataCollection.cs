using System.Collections.Generic;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options
{
    /// <summary>
    /// A collection of options data used for a statistic
    /// </summary>
    [JsonObject]
    [ElementDocumentation("A collection of options data used for a statistic")]
    public class OptionDataCollection
    {
        /// <summary>
        /// As with the other collections, getters copy and the private setters replace a JSON null
        /// with an empty list, so Toggles and Dropdowns are never null.
        /// </summary>
        private List<ToggleData> _toggles = new List<ToggleData>();
        private List<DropdownData> _dropdowns = new List<DropdownData>();

        /// <summary>
        /// Data of all toggle options
        /// </summary>
        [JsonProperty(PropertyName = "TOGGLES", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Data of all toggle options", Remarks = null)]
        public ToggleData[] Toggles
        {
            get { return _toggles.ToArray(); }
            private set { _toggles = new List<ToggleData>(value ?? new ToggleData[0]); }
        }

        /// <summary>
        /// Data of all dropdown options
        /// </summary>
        [JsonProperty(PropertyName = "DROPDOWNS", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Data of all dropdown options", Remarks = null)]
        public DropdownData[] Dropdowns
        {
            get { return _dropdowns.ToArray(); }
            private set { _dropdowns = new List<DropdownData>(value ?? new DropdownData[0]); }
        }

        /// <summary>
        /// Adds toggle options data
        /// </summary>
        /// <param name="data">Data to add</param>
        public void AddToggleData(IEnumerable<ToggleData> data)
        {
            // Throws ArgumentNullException when data is null. Null elements are stored as given.
            _toggles.AddRange(data);
        }

        /// <summary>
        /// Adds toggle option data
        /// </summary>
        /// <param name="id">Id if the filter to add the data for</param>
        /// <param name="value">The value to add</param>
        public void AddToggleData(string id, bool value)
        {
            if (_toggles == null)
                _toggles = new List<ToggleData>();
            // Adding the same id twice keeps both entries. Nothing here decides which value wins.
            _toggles.Add(new ToggleData() { Id = id, Value = value });
        }

        /// <summary>
        /// Adds dropdown option data
        /// </summary>
        /// <param name="id">Id if the filter to add the data for</param>
        /// <param name="value">The value to add</param>
        public void AddDropdownData(string id, string value)
        {
            if (_dropdowns == null)
                _dropdowns = new List<DropdownData>();
            // Nothing checks id against the dropdown options that were offered.
            _dropdowns.Add(new DropdownData() { Id = id, Value = value });
        }

        /// <summary>
        /// Adds dropdown options data
        /// </summary>
        /// <param name="data">Data to add</param>
        public void AddDropdownData(IEnumerable<DropdownData> data)
        {
            _dropdowns.AddRange(data);
        }
    }
}
