using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;
using System;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    /// <summary>
    /// Represents an entry in an appointment list.
    /// </summary>
    [Changelog(1)]
    [ElementDocumentation("Represents an entry in a list of appointments")]
    [JsonObject]
    public class AppointmentListItem : ISearchableItem
    {
        /// <summary>
        /// Gets or sets the appointment list entry id
        /// </summary>
        /// <value>
        /// The appointment list entry id.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Id of the appointment-list entry")]
        [JsonProperty("ID", Required = Required.Always)]
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets the appointment list id.
        /// </summary>
        /// <value>
        /// The appointment list id.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Id of the appointment-list this entry belongs to")]
        [JsonProperty("APPOINTMENTLISTID", Required = Required.Always)]
        public long AppointmentListId { get; set; }

        /// <summary>
        /// Gets or sets the patient id.
        /// </summary>
        /// <value>
        /// The patient id.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Id of the patient this entry belongs to", Remarks = "An appointment is not necessarily associated with a patient in the system. Possibly, this is the first visit of the patient and he or she is not registered so far.")]
        [JsonProperty("PATIENTID", Required = Required.AllowNull)]
        public long? PatientId { get; set; }

        /// <summary>
        /// Gets or sets the forename.
        /// </summary>
        /// <value>
        /// The forename.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The first name of the patient")]
        [JsonProperty("FORENAME", Required = Required.AllowNull)]
        public string Forename { get; set; }

        /// <summary>
        /// Gets or sets the surname.
        /// </summary>
        /// <value>
        /// The surname.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The last name of the patient")]
        [JsonProperty("SURNAME", Required = Required.AllowNull)]
        public string Surname { get; set; }

        /// <summary>
        /// Gets or sets the gender of the patient
        /// </summary>
        /// <value>
        /// The patients gender
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The gender of the patient", Remarks = "Possible values are (case insensitive): \"U\": unknown/undefined\n\"F\": female\n\"M\": male\n\n If this value is null, or if non of the defined values, it will be interpreted as unknown.")]
        [JsonProperty("SEX", Required = Required.AllowNull)]
        public Sex Sex { get; set; }

        /// <summary>
        /// Gets or sets the date of birth.
        /// </summary>
        /// <value>
        /// The date of birth.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The date of birth of the patient")]
        [JsonProperty("DATEOFBIRTH", Required = Required.AllowNull)]
        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// Gets or sets the appointment time
        /// </summary>
        /// <value>
        /// The appointment time
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The appointment time")]
        [JsonProperty("APPOINTMENT", Required = Required.AllowNull)]
        public DateTime? Appointment { get; set; }

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>
        /// The comment.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Additional information about the appointment")]
        [JsonProperty("COMMENT", Required = Required.AllowNull)]
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the patient image update.
        /// </summary>
        /// <value>
        /// The patient image update.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The time when the image of the person was last updated", Remarks = "The client may cache images, so it needs to now if and when the image has changed to load the newer version.\nIf the system does not support patient/user images, it is recommended to set this value to null.")]
        [JsonProperty("IMAGEUPDATE", Required = Required.AllowNull)]
        public DateTime? PatientImageUpdate { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is patient item.
        /// </summary>
        /// <value>
        /// true if this instance is patient item; otherwise, false.
        /// </value>
        public bool IsPatientItem
        {
            // The class uses opt-out JSON serialization and this property has no setter, so
            // Newtonsoft writes it out under the name IsPatientItem but ignores it when reading.
            get
            {
                // A patient id alone is enough. The remarks on PatientId say an appointment may
                // belong to a patient who is not registered yet, so a non-blank forename or
                // surname also counts. Names made only of whitespace do not count. For example,
                // PatientId null, Forename "  " and Surname null gives false.
                if ((PatientId != null)
                    || (!string.IsNullOrWhiteSpace(Forename))
                    || (!string.IsNullOrWhiteSpace(Surname)))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Kept for deserialization. Until set, Id and AppointmentListId are 0, the nullable fields
        /// are null and Sex holds its enum default.
        /// </summary>
        public AppointmentListItem()
        {
        }

        /// <summary>
        /// Gets the searchable text.
        /// </summary>
        /// <value>
        /// The searchable text.
        /// </value>
        public string SearchableText
        {
            // string.Format renders null as an empty string, so this never throws. The single
            // space is always present: both names null gives " ", and Forename null with Surname
            // "B" gives " B". Searches over this text see those stray spaces. Like IsPatientItem,
            // it is written out to JSON but never read back.
            get { return string.Format("{0} {1}", Forename, Surname); }
        }
    }
}
