using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic
{
    /// <summary>
    /// Provides information about a statistic
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Provides information about a statistic")]
    public class StatisticInfo
    {
        /// <summary>
        /// Id of the statistic
        /// </summary>
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Id of the statistic")]
        public string Id { get; set; }

        /// <summary>
        /// Name of the statistc
        /// </summary>
        [JsonProperty(PropertyName = "NAME", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Name of the statistc")]
        public string Name { get; set; }

        /// <summary>
        /// A collection of possible filters for this statistic
        /// </summary>
        [JsonProperty(PropertyName = "FILTER", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("A collection of possible filters for this statistic")]
        public FilterCollection Filter { get; set; }

        /// <summary>
        /// A collection of possible options for this statistic
        /// </summary>
        [JsonProperty(PropertyName = "OPTIONS", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("A collection of possible options for this statistic")]
        public OptionCollection Options { get; set; }

    }
}
