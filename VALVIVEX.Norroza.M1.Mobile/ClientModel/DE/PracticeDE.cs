/*
 * Germany-specific practice that adds the practice's billing number, tagged from API level 3 like
 * the class.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.DE
{
    [JsonObject]
    [Changelog(3, null)]
    [ElementDocumentation("Represents a medical practice in Germany")]
    public class PracticeDE : Practice
    {
        [Changelog(3, null)]
        [ElementDocumentation("Identification number of the practice for billing purposes")]
        [Meaning("DE", "Betriebsstättennummer")]
        [JsonProperty("BSNR", Required = Required.AllowNull)]
        public string Bsnr { get; set; }
    }
}
