using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter
{
    /// <summary>
    /// A filter that is displayed as two dropdowns with custom values for selecting a range
    /// </summary>
    [JsonObject]
    [ElementDocumentation("A filter that is displayed as two dropdowns with custom values for selecting a range", Remarks = null)]
    public class CustomRangeFilter : FilterBase
    {
        /// <summary>
        /// Initializes a new custom-range filter
        /// </summary>
        public CustomRangeFilter()
        {
            // Both lists start empty rather than null. LEFT_VALUES and RIGHT_VALUES are
            // Required.Always, and Json.NET will not write a null for such a property. Starting
            // empty means a filter built in code without values still serializes, as two empty
            // dropdowns.
            LeftValues = new DropdownValue[0];
            // Keep this paired with the left list, because a null here fails serialization in the
            // same way.
            RightValues = new DropdownValue[0];
        }
        /// <summary>
        /// The string that is displayed near the left dropdown
        /// </summary>
        [JsonProperty(PropertyName = "LEFT_LABEL", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The string that is displayed near the left dropdown", Remarks = null)]
        public string LeftLabel { get; set; }

        /// <summary>
        /// The values to show in the left or top dropdown list
        /// </summary>
        [JsonProperty(PropertyName = "LEFT_VALUES", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The values to show in the left or top dropdown list", Remarks = null)]
        public DropdownValue[] LeftValues { get; set; }

        /// <summary>
        /// The string that is displayed near the right or bottom dropdown
        /// </summary>
        [JsonProperty(PropertyName = "RIGHT_LABEL", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The string that is displayed near the right or bottom dropdown", Remarks = null)]
        public string RightLabel { get; set; }

        /// <summary>
        /// The values to show in the right or bottom dropdown list
        /// </summary>
        [JsonProperty(PropertyName = "RIGHT_VALUES", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The values to show in the right or bottom dropdown list", Remarks = null)]
        public DropdownValue[] RightValues { get; set; }

    }
}
