using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options
{
    /// <summary>
    /// Data of a dropdown-option
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Data of a dropdown-option", Remarks = null)]
    public class DropdownData : OptionDataBase
    {
        /// <summary>
        /// The selected value
        /// </summary>
        [JsonProperty(PropertyName = "VALUE", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The selected value", null)]
        public string Value { get; set; }
    }
}
