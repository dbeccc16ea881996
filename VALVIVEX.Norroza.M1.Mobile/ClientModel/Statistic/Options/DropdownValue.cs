using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options
{
    /// <summary>
    /// Defines an option value that is shown in a dropdown list
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Defines an option value that is shown in a dropdown list", Remarks = null)]
    public class DropdownValue
    {
        public string _display;
        /// <summary>
        /// The string to display in the dropdown
        /// </summary>
        [JsonProperty(PropertyName = "DISPLAY", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The string to display in the dropdown", null, Remarks ="ID this value is null, the Value property is displayed")]
        public string Display
        {
            // When no display text was set, this falls back to Value, so DISPLAY is written with
            // the Value string in that case.
            get { return _display == null ? Value : _display; }
            set { _display = value; }
        }

        /// <summary>
        /// The value for this option that is used for processing
        /// </summary>
        [JsonProperty(PropertyName = "VALUE", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The value for this option that is used for processing", Remarks = null)]
        public string Value { get; set; }


        /// <summary>
        /// This lets a plain string stand in for a value. For example, "Week" becomes Value "Week",
        /// and its Display is also "Week".
        /// </summary>
        public static implicit operator DropdownValue(string value)
        {
            return new DropdownValue() { Value = value };
        }

        public override string ToString()
        {
            return Display;
        }
    }
}
