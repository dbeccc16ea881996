using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter
{
    /// <summary>
    /// A filter that is displayed as a dropdown list
    /// </summary>
    [JsonObject]
    [ElementDocumentation("A filter that is displayed as a dropdown list", Remarks = null)]
    public class DropdownFilter : FilterBase
    {
        /// <summary>
        /// Initializes a new dropdown filter
        /// </summary>
        public DropdownFilter()
        {
            // This starts as an empty array, not null, because VALUES is Required.Always and a
            // null would fail serialization. A new filter serializes as an empty list.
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
