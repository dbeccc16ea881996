using System.Collections.Generic;
using System.Linq;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options
{
    /// <summary>
    /// A collection of options used for a statistic
    /// </summary>
    [JsonObject]
    [ElementDocumentation("A collection of options used for a statistic")]
    public class OptionCollection
    {
        /// <summary>
        /// Getters return array copies, so edits to a returned array are lost. The private setters
        /// used by deserialization turn a JSON null into an empty list.
        /// </summary>
        private List<ToggleOption> _toggles = new List<ToggleOption>();
        private List<DropdownOption> _dropdowns = new List<DropdownOption>();

        /// <summary>
        /// Collection of all toggle options
        /// </summary>
        [JsonProperty(PropertyName = "TOGGLES", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Collection of all toggle options", Remarks = null)]
        public ToggleOption[] Toggles
        {
            get { return _toggles.ToArray(); }
            private set { _toggles = new List<ToggleOption>(value ?? new ToggleOption[0]); }
        }

        /// <summary>
        /// Collection of all dropdown options

        /// </summary>
        [JsonProperty(PropertyName = "DROPDOWNS", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Collection of all dropdown options", Remarks = null)]
        public DropdownOption[] Dropdowns
        {
            get { return _dropdowns.ToArray(); }
            private set { _dropdowns = new List<DropdownOption>(value ?? new DropdownOption[0]); }
        }

        /// <summary>
        /// Adds toggle option
        /// </summary>
        /// <param name="toggles">Toggle option to add</param>
        public void AddToggleOption(IEnumerable<ToggleOption> toggles)
        {
            // Throws ArgumentNullException when toggles is null. Null elements and repeated ids
            // are accepted.
            _toggles.AddRange(toggles);
        }

        /// <summary>
        /// Adds toggle option
        /// </summary>
        /// <param name="id">Id of the toggle to add</param>
        /// <param name="label">Button title of the toggle to add</param>
        public void AddToggleOption(string id, string label)
        {
            if (_toggles == null)
                _toggles = new List<ToggleOption>();
            _toggles.Add(new ToggleOption() { Id = id, Label = label });
        }

        /// <summary>
        /// Adds dropdown option
        /// </summary>
        /// <param name="id">Id of the dropdown to add</param>
        /// <param name="label">Title of the dropdown to add</param>
        /// <param name="values">Possible values to select from</param>
        public void AddDropdownOption(string id, string label, IEnumerable<DropdownValue> values)
        {
            if (_dropdowns == null)
                _dropdowns = new List<DropdownOption>();
            // ToArray copies values at the time of the call. A null values argument throws
            // ArgumentNullException.
            _dropdowns.Add(new DropdownOption() { Id = id, Label = label, Values = values.ToArray() });
        }

        /// <summary>
        /// Adds dropdown option
        /// </summary>
        /// <param name="dropdowns">Dropdowns to add</param>
        public void AddDropdownOption(IEnumerable<DropdownOption> dropdowns)
        {
            _dropdowns.AddRange(dropdowns);
        }
    }
}
