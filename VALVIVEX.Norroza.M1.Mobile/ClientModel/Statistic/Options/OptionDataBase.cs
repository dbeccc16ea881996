using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options
{
    /// <summary>
    /// Basic class for values of options
    /// </summary>
    public abstract class OptionDataBase
    {
        /// <summary>
        /// Id of the option
        /// </summary>
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Id of the option this data belongs to", Remarks = null)]
        public string Id { get; set; }
    }
}
