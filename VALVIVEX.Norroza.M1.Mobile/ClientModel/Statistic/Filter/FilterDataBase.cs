using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter
{
    /// <summary>
    /// Data that can be injected into a statistic via a filter
    /// </summary>
    public abstract class FilterDataBase
    {
        /// <summary>
        /// Id of the filter this data belongs to
        /// </summary>
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Id of the filter this data belongs to", Remarks = null)]
        public string Id { get; set; }
    }
}
