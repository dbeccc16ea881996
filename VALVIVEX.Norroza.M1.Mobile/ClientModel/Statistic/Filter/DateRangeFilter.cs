using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter
{
    /// <summary>
    /// A filter for selectiong a period of time
    /// </summary>
    [JsonObject]
    [ElementDocumentation("A filter for selectiong a period of time", Remarks = null)]
    public class DateRangeFilter : FilterBase
    {
        /// <summary>
        /// The the lessest value that can be selected
        /// </summary>
        [JsonProperty(PropertyName = "MIN_VALUE", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The the lessest value that can be selected", null)]
        public DateTime? MinValue { get; set; }

        /// <summary>
        /// The the greatest value that can be selected
        /// </summary>
        [JsonProperty(PropertyName = "MAX_VALUE", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The the greatest value that can be selected", null)]
        public DateTime? MaxValue { get; set; }
    }
}
