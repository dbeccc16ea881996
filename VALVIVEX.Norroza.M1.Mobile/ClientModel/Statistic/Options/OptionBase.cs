using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options
{
    /// <summary>
    /// Basic class for options
    /// </summary>
    public abstract class OptionBase
    {
        /// <summary>
        /// Id of the option
        /// </summary>
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Id of the option", null)]
        public string Id { get; set; }

        /// <summary>
        /// The string to display near the option
        /// </summary>
        [JsonProperty(PropertyName = "LABEL", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The string to display near the option", null)]
        public string Label { get; set; }


    }
}
