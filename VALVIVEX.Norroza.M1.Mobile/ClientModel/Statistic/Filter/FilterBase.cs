/*
 * Abstract base giving each statistic filter an id and a display label. Both are Required.Always,
 * so Json.NET rejects a filter whose ID or LABEL key is missing or null.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter
{
    public abstract class FilterBase
    {
        [Changelog(1, null)]
        [ElementDocumentation("Id of the filter")]
        [JsonProperty("ID", Required = Required.Always)]
        public string Id { get; set; }

        [Changelog(1, null)]
        [ElementDocumentation("The string to display near the filter")]
        [JsonProperty("LABEL", Required = Required.Always)]
        public string Label { get; set; }
    }
}
