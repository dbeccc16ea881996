/*
 * Summarises one recall list owned by a practice as a JSON object. All four keys are
 * Required.Always, so deserialization fails if any of them is missing or null.
 */
using Newtonsoft.Json;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [ElementDocumentation("Represents a list of recalls.")]
    [Changelog(1)]
    [JsonObject]
    public class RecallList
    {
        [ElementDocumentation("Id of the list")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        public long Id { get; set; }

        [ElementDocumentation("The Id of the practice which is the owner of the list")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "PRACTICEID", Required = Required.Always)]
        public long PracticeId { get; set; }

        [ElementDocumentation("The name or description of the list")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "NAME", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// The count arrives from the server with the list and is not recomputed from entries here,
        /// so it can differ from the number of RecallListItem objects a client has actually loaded.
        /// </summary>
        [ElementDocumentation("Number of items currently in the list",
            Remarks = @"This property was added for performance reasons. It is assumed, that the server-system can determine the number of entries faster than the client. Additionally, it is not always necessary to load the entries, e.g. if just an overview of all lists is needed.")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "ITEMCOUNT", Required = Required.Always)]
        public int ItemCount { get; set; }
    }
}
