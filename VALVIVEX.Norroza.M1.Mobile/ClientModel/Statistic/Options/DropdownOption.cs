using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options
{
    /// <summary>
    /// An option that is displayed as a dropdown list
    /// </summary>
    [JsonObject]
    [ElementDocumentation("An option that is displayed as a dropdown list", Remarks = null)]
    public class DropdownOption : OptionBase
    {
        /// <summary>
        /// Initializes a new dropdown option
        /// </summary>
        public DropdownOption()
        {
            // This starts empty for the same reason as in the filter: VALUES is Required.Always,
            // so a null array would fail serialization.
            Values = new DropdownValue[0];
        }

        /// <summary>
        /// All values for the dropdown list
        /// </summary>
        [JsonProperty(PropertyName = "VALUES", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("All values for the dropdown list", Remarks = null)]
        public DropdownValue[] Values { get; set; }
    }
}
