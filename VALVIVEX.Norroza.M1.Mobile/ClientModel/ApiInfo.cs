using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    /// <summary>
    /// Represents an API informaion about an exposed API
    /// </summary>
    [ElementDocumentation("Contains information about an API that is supported by the server")]
    [Changelog(2)]
    [JsonObject]
    public class ApiInfo
    {
        /// <summary>
        /// Name of the PatientAPI
        /// </summary>
        public const string API_PATIENTS = "PatientAPI";

        /// <summary>
        /// Name of the Statistic API
        /// </summary>
        public const string API_STATISTIC = "StatisticAPI";

        /// <summary>
        /// Gets or sets the name of the API.
        /// </summary>
        /// <value>
        /// The name of the API.
        /// </value>
        [Changelog(2)]
        [ElementDocumentation("A unique name for the API")]
        [JsonProperty("NAME", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the API-level.
        /// </summary>
        /// <value>
        /// The level of the API.
        /// </value>
        [Changelog(2)]
        [ElementDocumentation("The currently supported level for the API")]
        [JsonProperty("LEVEL", Required = Required.Always)]
        public int Level { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiInfo"/> class.
        /// </summary>
        public ApiInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiInfo"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="level">The level.</param>
        public ApiInfo(string name, int level)
        {
            // Name is not checked here. It is Required.Always, so Newtonsoft refuses to serialize
            // or deserialize an instance whose name is null. The API_PATIENTS and API_STATISTIC
            // constants are the names declared in this class.
            Name = name;
            // Any int is accepted. No range is enforced for the level.
            Level = level;
        }
    }
}
