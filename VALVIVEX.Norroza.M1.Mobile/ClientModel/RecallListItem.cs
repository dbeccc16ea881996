/*
 * Models one entry of a recall list, tied to its list by RecallListId, with optional patient data,
 * a due date and a description. IsPatientItem separates entries that name a patient from ones that
 * do not. SearchableText supplies the name text used through ISearchableItem. Only ID and
 * RECALLLISTID must be non-null in the JSON; all other keys may carry null.
 */
using System;

using Newtonsoft.Json;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [ElementDocumentation("Represents an entry in a list of recalls")]
    [Changelog(1)]
    [JsonObject]
    public class RecallListItem : ISearchableItem
    {
        [ElementDocumentation("Id of the recall-list entry")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        public long Id { get; set; }

        [ElementDocumentation("Id of the recall-list this entry belongs to")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "RECALLLISTID", Required = Required.Always)]
        public long RecallListId { get; set; }

        /// <summary>
        /// Null when the entry is not linked to a stored patient; the name fields may then still
        /// hold a typed-in name.
        /// </summary>
        [ElementDocumentation("Id of the patient this entry belongs to",
            Remarks = @"An recall is not necessarily associated with a patient in the system. Possibly, for reasons of time, the user enters the name of the patient directly")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "PATIENTID", Required = Required.AllowNull)]
        public long? PatientId { get; set; }

        [ElementDocumentation("The first name of the patient")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "FORENAME", Required = Required.AllowNull)]
        public string Forename { get; set; }

        [ElementDocumentation("The last name of the patient")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "SURNAME", Required = Required.AllowNull)]
        public string Surname { get; set; }

        [ElementDocumentation("The gender of the patient", 
            Remarks = @"Possible values are (case insensitive): ""U"": unknown/undefined
""F"": female
""M"": male

 If this value is null, or if non of the defined values, it will be interpreted as unknown.")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "SEX", Required = Required.AllowNull)]
        public Sex Sex { get; set; }

        [ElementDocumentation("The date of birth of the patient")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "DATEOFBIRTH", Required = Required.AllowNull)]
        public DateTime? DateOfBirth { get; set; }

        [ElementDocumentation("The due date of the recall")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "RECALL", Required = Required.AllowNull)]
        public DateTime? Recall { get; set; }

        [ElementDocumentation("Additional information about the recall")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "DESCRIPTION", Required = Required.AllowNull)]
        public string Description { get; set; }

        [ElementDocumentation("The time when the image of the person was last updated",
            Remarks = @"The client may cache images, so it needs to now if and when the image has changed to load the newer version.
If the system does not support patient/user images, it is recommended to set this value to null.")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "IMAGEUPDATE", Required = Required.AllowNull)]
        public DateTime? PatientImageUpdate { get; set; }

        public bool IsPatientItem
        {
            get
            {
                // True as soon as any one patient marker is present: a patient id, or a forename
                // or surname that is not null, empty or whitespace. For example, PatientId null,
                // Forename "  " and Surname "Doe" give true. PatientId null with both names blank
                // gives false, which leaves an entry holding only a recall date or description.
                if (this.PatientId.HasValue || !String.IsNullOrWhiteSpace(this.Forename) || !String.IsNullOrWhiteSpace(this.Surname))
                    return true;
                else
                    return false;
            }
        }
        

        #region ISearchableItem Member

        public string SearchableText
        {
            // Null names concatenate as empty strings and the result is not trimmed. Forename null
            // and Surname "Doe" give " Doe", and an entry with no names yields a single space.
            get { return this.Forename + " " + this.Surname; }
        }
        
        #endregion
    }
}
