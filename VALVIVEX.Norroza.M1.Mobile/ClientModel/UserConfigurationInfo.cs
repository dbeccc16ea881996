/*
 * Identifies one user configuration in JSON by id and an optional name. Other entities point to it
 * through a configuration id, as TextModule.ConfigurationId does.
 */
using Newtonsoft.Json;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [ElementDocumentation("Contains basic information about a user configruation.",
        Remarks = @"Different things (like data representation and text modules) depend on user configurations. Not all systems support user configurations. In this case, it is recommended to return a single record (with ID=0/NAME=Default for example) and always refer to this id in all other entities where it is needed.")]
    [Changelog(1)]
    [JsonObject]
    public class UserConfigurationInfo
    {        
        /// <summary>
        /// Required.Always, so a missing or null ID fails deserialization, while an explicit 0 is
        /// accepted.
        /// </summary>
        [ElementDocumentation("Id of the user configuration")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        public long Id { get; set; }

        [ElementDocumentation("The name or description of the configuration")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "NAME", Required = Required.AllowNull)]
        public string Name { get; set; }
    }
}
