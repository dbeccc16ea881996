using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic
{
    /// <summary>
    /// Provides user-defined settings about the amount and range of data for a statistic
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Provides user-defined settings about the amount and range of data for a statistic ")]
    public class StatisticSettings
    {
        /// <summary>
        /// Id of the statistic
        /// </summary>
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        [ElementDocumentation("Id of the statistic")]
        [Changelog(1)]
        public String Id { get; set; }

        /// <summary>
        /// A collection of filter data for this statistic
        /// </summary>
        [JsonProperty(PropertyName = "FILTER", Required = Required.AllowNull)]
        [ElementDocumentation("A collection of filter data for this statistic")]
        [Changelog(1)]
        public FilterDataCollection Filter { get; set; }

        /// <summary>
        /// A collection of option data for this statistic
        /// </summary>
        [JsonProperty(PropertyName="OPTIONS", Required=Required.AllowNull)]
        [ElementDocumentation("A collection of option data for this statistic")]
        [Changelog(1)]
        public OptionDataCollection Options { get; set; }
    }
}
