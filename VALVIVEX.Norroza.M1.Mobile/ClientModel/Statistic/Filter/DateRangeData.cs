using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter
{
    /// <summary>
    /// Data that was entered for selectiong date-range filter
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Data that was entered for selectiong date-range filter", Remarks = null)]
    public class DateRangeData : FilterDataBase
    {

        /// <summary>
        /// The start value that was selected
        /// </summary>
        [JsonProperty(PropertyName = "FROM", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The start value that was selected ", null)]
        public DateTime? From { get; set; }
        /// <summary>
        /// The end value that was selected
        /// </summary>
        [JsonProperty(PropertyName = "TO", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The end value that was selected ", null)]
        public DateTime? To { get; set; }
    }
}
