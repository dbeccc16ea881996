using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options
{
    /// <summary>
    /// Data of a toggle
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Data of a toggle", Remarks = null)]
    public class ToggleData : OptionDataBase
    {
        /// <summary>
        /// The selected vaue
        /// </summary>
        [JsonProperty(PropertyName = "VALUE", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The value that was selected", null)]
        public bool Value { get; set; }
    }
}
