using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    /// <summary>
    /// Represents a list of appointments.
    /// </summary>
    [Changelog(1)]
    [ElementDocumentation("Represents a list of appointments.")]
    [JsonObject]
    public class AppointmentList
    {
        /// <summary>
        /// Gets or sets the id of the list.
        /// </summary>
        /// <value>
        /// The id of the list
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Id of the list")]
        [JsonProperty("ID", Required = Required.Always)]
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets the practice id.
        /// </summary>
        /// <value>
        /// The practice id.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The Id of the practice which is the owner of the list")]
        [JsonProperty("PRACTICEID", Required = Required.Always)]
        public long PracticeId { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The name or description of the list")]
        [JsonProperty("NAME", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the appointment list item count.
        /// </summary>
        /// <value>
        /// The appointment list item count.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Number of items currently in the list", Remarks="This property was added for performance reasons. It is assumed, that the server-system can determine the number of entries faster than the client. Additionally, it is not always necessary to load the entries, e.g. if just an overview of all lists is needed.")]
        [JsonProperty("ITEMCOUNT", Required = Required.Always)]
        public int ItemCount { get; set; }


    }
}
