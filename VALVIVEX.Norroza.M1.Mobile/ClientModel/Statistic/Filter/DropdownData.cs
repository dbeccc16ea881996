using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter
{
    /// <summary>
    /// The data that was selected in a dropdown view
    /// </summary>
    [JsonObject]
    [ElementDocumentation("The data that was selected in a dropdown view", Remarks = null)]
    public class DropdownData : FilterDataBase
    {

        /// <summary>
        /// The value that was selected
        /// </summary>
        [JsonProperty(PropertyName = "VALUE", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The value that was selected", null)]
        public string Value { get; set; }
    }
}
