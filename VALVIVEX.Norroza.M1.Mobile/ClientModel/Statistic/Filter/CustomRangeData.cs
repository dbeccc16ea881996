using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter
{
    /// <summary>
    /// Data that was entered for a custom-range filter
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Data that was entered for a custom-range filter", Remarks = null)]
    public class CustomRangeData : FilterDataBase
    {
        /// <summary>
        /// The value that was selected for the left side
        /// </summary>
        [JsonProperty(PropertyName = "LEFT_VALUE", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The value that was selected for the left side", null)]
        public string LeftValue { get; set; }

        /// <summary>
        /// The value that was selected for the right side
        /// </summary>
        [JsonProperty(PropertyName = "RIGHT_VALUE", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The value that was selected for the right side", null)]
        public string RightValue { get; set; }

    }
}
