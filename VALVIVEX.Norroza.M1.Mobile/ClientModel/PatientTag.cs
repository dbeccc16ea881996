/*
 * Holds the small set of patient fields used for lists and search results, bound by
 * Newtonsoft.Json to upper-case keys. Only ID is Required.Always and must carry a non-null value.
 * Every other key uses Required.AllowNull, so it must appear in the JSON but may be null, which is
 * why the dates are nullable.
 */
using Newtonsoft.Json;
using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [JsonObject]
    [Changelog(1)]
    [ElementDocumentation("Contains the most important (personal) information about patient", Remarks = "This object is used if there is no need to transfer the whole information about a patient. E.g. a search result, where only the name and maybe the date of birth is needed.")]
    public class PatientTag
    {
        /// <summary>
        /// A missing or null ID makes deserialization throw rather than leaving 0.
        /// </summary>
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Id of the patient")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "FORENAME", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The first name of the patient")]
        public string Forename { get; set; }
        
        [JsonProperty(PropertyName = "SURNAME", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The last name of the patient")]
        public string Surname { get; set; }

        /// <summary>
        /// Sex is not a nullable type, so a JSON null here relies on whatever conversion the Sex
        /// type supports.
        /// </summary>
        [JsonProperty(PropertyName = "SEX", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The gender of the patient",
                Remarks = "Possible values are (case insensitive): "
                            + "\"U\": unknown/undefined\n\"F\": female\n\"M\": male\n\n "
                            + "If this value is null, or if non of the defined values, it will be interpreted as unknown.")]
        public Sex Sex { get; set; }

        /// <summary>
        /// Null means the birth date is not known. Code that formats or compares it must handle the
        /// empty case.
        /// </summary>
        [JsonProperty(PropertyName = "DATEOFBIRTH", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The date of birth of the patient")]
        public System.DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// The JSON key is IMAGEUPDATE even though the property is named PatientImageUpdate. A
        /// client can compare this timestamp with the time it cached the image to decide whether to
        /// fetch the image again.
        /// </summary>
        [JsonProperty(PropertyName = "IMAGEUPDATE", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The time when the image of the person was last updated", Remarks = "The client may cache images, so it needs to now if and when the image has changed to load the newer version.\n"
                                                                                                + "If the system does not support patient/user images, it is recommended to set this value to null.")]
        public System.DateTime? PatientImageUpdate { get; set; }
    }
}
