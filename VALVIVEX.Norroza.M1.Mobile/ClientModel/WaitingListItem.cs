using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    /// <summary>
    /// Represents an entry in a waiting-list
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Represents an entry in a waiting-list")]
    [Changelog(1)]
    public class WaitingListItem : ISearchableItem
    {
        /// <summary>
        /// Id of the waiting-list entry
        /// </summary>
        [JsonProperty(PropertyName="ID", Required=Required.Always)]
        [ElementDocumentation("Id of the waiting-list entry")]
        [Changelog(1)]
        public Int64 Id { get; set; }

        /// <summary>
        /// Id of the waiting-list this entry belongs to
        /// </summary>
        [JsonProperty(PropertyName = "WAITINGLISTID", Required = Required.Always)]
        [ElementDocumentation("Id of the waiting-list this entry belongs to")]
        [Changelog(1)]
        public Int64 WaitingListId { get; set; }

        /// <summary>
        /// Id of the patient this entry belongs to
        /// </summary>
        [JsonProperty(PropertyName="PATIENTID", Required=Required.AllowNull)]
        [ElementDocumentation("Id of the patient this entry belongs to", Remarks="An entry in this list is not necessarily associated with a patient in the system. Possibly, this is the first visit of the patient and he or she is not registered so far.")]
        [Changelog(1)]
        public Int64? PatientId { get; set; }

        /// <summary>
        /// The first name of the patient
        /// </summary>
        [JsonProperty(PropertyName="FORENAME", Required=Required.AllowNull)]
        [ElementDocumentation("The first name of the patient")]
        [Changelog(1)]
        public String Forename { get; set; }

        /// <summary>
        /// The last name of the patient
        /// </summary>
        [JsonProperty(PropertyName="SURNAME", Required=Required.AllowNull)]
        [ElementDocumentation("The last name of the patient")]
        [Changelog(1)]
        public String Surname { get; set; }

        /// <summary>
        /// The gender of the patient
        /// </summary>
        [JsonProperty(PropertyName = "SEX", Required = Required.AllowNull)]
        [ElementDocumentation("The gender of the patient", Remarks = "Possible values are (case insensitive): \"U\": unknown/undefined\n\"F\": female\n\"M\": male\n\n If this value is null, or if non of the defined values, it will be interpreted as unknown.")]
        [Changelog(1)]
        public Sex Sex { get; set; }

        /// <summary>
        /// The date of birth of the patient
        /// </summary>
        [JsonProperty(PropertyName="DATEOFBIRTH", Required=Required.AllowNull)]
        [ElementDocumentation("The date of birth of the patient")]
        [Changelog(1)]
        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// The date and time of arrival
        /// </summary>
        [JsonProperty(PropertyName="ARRIVAL", Required=Required.AllowNull)]
        [ElementDocumentation("The date and time of arrival")]
        [Changelog(1)]
        public DateTime? Arrival { get; set; }

        /// <summary>
        /// The date and time of the appointment
        /// </summary>
        [JsonProperty(PropertyName="APPOINTMENT", Required=Required.AllowNull)]
        [ElementDocumentation("The date and time of the appointment")]
        [Changelog(1)]
        public DateTime? Appointment { get; set; }

        /// <summary>
        /// The reason for the visit
        /// </summary>
        [JsonProperty(PropertyName="REASON", Required=Required.AllowNull)]
        [ElementDocumentation("The reason for the visit")]
        [Changelog(1)]
        public String Reason { get; set; }

        /// <summary>
        /// Defines whether this visit is an emergency or not
        /// </summary>
        [JsonProperty(PropertyName="EMERGENCY", Required=Required.AllowNull)]
        [ElementDocumentation("Defines whether this visit is an emergency or not", Remarks="The deserialization method only checks for \"true\". The property is set to true if the value is one of the following (case insensitive): \"true\", \"1\" or \"T\". Otherwise it is false.")]
        [Changelog(1)]
        public Boolean Emergency { get; set; }

        /// <summary>
        /// The time when the image of the person was last updated
        /// </summary>
        [JsonProperty(PropertyName="IMAGEUPDATE", Required=Required.AllowNull)]
        [ElementDocumentation("The time when the image of the person was last updated", Remarks="The client may cache images, so it needs to now if and when the image has changed to load the newer version.\nIf the system does not support patient/user images, it is recommended to set this value to null.")]
        [Changelog(1)]
        public DateTime? PatientImageUpdate { get; set; }

        /// <summary>
        /// Defines the maximum time in minutes a patient may wait.
        /// </summary>
        [JsonProperty(PropertyName = "MAXWAITTIME", Required = Required.AllowNull)]
        [ElementDocumentation("Defines the maximum time in minutes a patient may wait.", Remarks = "")]
        [Changelog(2)]
        public Int16? MaxWaitingTime { get; set; }

        /// <summary>
        /// True when the entry has a patient id or any non-whitespace name. For example, PatientId
        /// null, Forename "  " and Surname "Doe" gives true, while an entry with only a reason or
        /// an arrival time gives false. Being a public getter, it is written out under its member
        /// name when serialized and ignored when read back.
        /// </summary>
        public Boolean IsPatientItem { get { return (PatientId.HasValue || (!String.IsNullOrWhiteSpace(Forename)) || (!String.IsNullOrWhiteSpace(Surname))); } }

        /// <summary>
        /// Nothing is initialised here. Nullable and reference members start null, Emergency starts
        /// false, and Sex holds its enum default.
        /// </summary>
        public WaitingListItem()
        { }

        /// <summary>
        /// ISearchableItem text: forename, a space, then surname. string.Format renders null as
        /// empty, so Forename null and Surname "Doe" gives " Doe", and both null gives a single
        /// space. The result is never null or empty. Like IsPatientItem, it is serialized under its
        /// member name.
        /// </summary>
        public string SearchableText
        {
            get { return string.Format("{0} {1}", Forename, Surname); }
        }
    }
}
