/*
 * Describes one patient-file entry as a Newtonsoft.Json contract that maps each property to an
 * upper-case JSON key. Keys marked Required.Always must be present with a non-null value. Keys
 * marked Required.AllowNull must still be present but may carry null, so a payload missing any
 * listed key fails to deserialize. PatientMedicalData groups entries by TypeInternal and takes
 * each type's name and order from the first entry it sees. SearchableText exposes the entry's Text
 * for ISearchableItem searches.
 */
using Newtonsoft.Json;
using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [JsonObject]
    [Changelog(1)]
    [ElementDocumentation("Represents an entry in a patient-file")]
    public class PatientFileEntry : ISearchableItem
    {
        /// <summary>
        /// Because this long key is Required.Always, an absent ID or an explicit null makes
        /// deserialization throw instead of leaving the default 0.
        /// </summary>
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Id of entry")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "PATIENTID", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Id of the patient this entry is related to")]
        public long PatientId { get; set; }

        /// <summary>
        /// PracticeId is required here, while EstablishmentId below is nullable. Code that reads
        /// the establishment must handle null even though the practice is always set.
        /// </summary>
        [JsonProperty(PropertyName = "PRACTICEID", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Id of the practice this entry is related to")]
        public long PracticeId { get; set; }

        /// <summary>
        /// Still bound to PRACTITIONERID, so payloads that carry it keep deserializing. Any code
        /// that reads or writes it gets a compiler obsolete warning and should use PhysicianId.
        /// </summary>
        [JsonProperty(PropertyName = "PRACTITIONERID", Required = Required.AllowNull)]
        [Changelog(1)]
        [Obsolete("This property is obsolete! Use PHYSICIANID instead.")]
        public long? PractitionerId { get; set; }

        [JsonProperty(PropertyName = "CREATED", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Date and time on which the entry was generated")]
        public DateTime Created { get; set; }

        [JsonProperty(PropertyName = "EFFECTIVEDATE", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Date and time the entry was intended for", Remarks = "Sometimes a entry needs to be recorded subsequently. In this case, e.g., the entry is created today but it is intended for yesterday")]
        public DateTime EffectiveDate { get; set; }

        /// <summary>
        /// The key must appear in the JSON because of AllowNull, yet the property is a plain bool
        /// with no null state.
        /// </summary>
        [JsonProperty(PropertyName = "CONFIDENTIAL", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Defines if an entry is confidential", Remarks = "Confidential entrys are shown as asterisks")]
        [ElementDocumentation(null, "The deserialization method only checks for \"true\". "
                                    + "The property is set to true if the value is one of the following (case insensitive): \"true\", \"1\" or \"T\". "
                                    + "Otherwise it is false.")]
        public bool Confidential { get; set; }

        [JsonProperty(PropertyName = "TYPE", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Short form of the TYPENAME", Remarks = "See PatientFileType for more information")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "TYPENAME", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The full name of the type", Remarks = "See PatientFileType for more information")]
        public string TypeName { get; set; }

        /// <summary>
        /// PatientMedicalData uses this value as the dictionary key for grouping. Required.Always
        /// ensures that deserialized entries never hand it a null key.
        /// </summary>
        [JsonProperty(PropertyName = "TYPEINTERNAL", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Unique code for the type", Remarks = "See PatientFileType for more information")]
        public string TypeInternal { get; set; }

        [JsonProperty(PropertyName = "TEXT", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The information the user wants to document")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "BILLINGCERTIFICATEID", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The id of the billing certificate this entry is related to")]
        public long? BillingCertificateId { get; set; }

        [JsonProperty(PropertyName = "BILLINGCERTIFICATE", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Encoded name (CODE) of billing certificate", Remarks = "This property is only for display purposes and has no effect when creating a new entry. So changes to this property will never be persisted.")]
        public string BillingCertificate { get; set; }

        /// <summary>
        /// PatientMedicalData copies this number into its type list only for the first entry of
        /// each TypeInternal. Its parameterless Reorder then sorts the types by that number.
        /// </summary>
        [JsonProperty(PropertyName = "ORDERNR", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The order in which the entry is meant to be displayed")]
        public long OrderNr { get; set; }

        [JsonProperty(PropertyName = "PHYSICIANID", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The id of the employee who is responsible for this entry")]
        public long? PhysicianId { get; set; }

        [JsonProperty(PropertyName = "PHYSICIAN", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The username (property: USER ) of the employee who is responsible for this entry", Remarks = "This property is only for display purposes and has no effect when creating a new entry. So changes to this property will never be persisted.")]
        public string Physician { get; set; }

        [JsonProperty(PropertyName = "AUTHORID", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The id of the employee who generated this entry")]
        public long? AuthorId { get; set; }

        [JsonProperty(PropertyName = "AUTHOR", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The username (property: USER ) of the employee who generated this entry", Remarks = "This property is only for display purposes and has no effect when creating a new entry. So changes to this property will never be persisted.")]
        public string Author { get; set; }

        [JsonProperty(PropertyName = "MEDICALSPECIALITYID", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The id of the medical speciality this entry is related to")]
        public long? MedicalSpecialityId { get; set; }

        /// <summary>
        /// The JSON key is MEDICALSPECIALITY_CODE, not MEDICALSPECIALITY, so renaming the property
        /// leaves the wire name unchanged but changing PropertyName breaks the mapping.
        /// </summary>
        [JsonProperty(PropertyName = "MEDICALSPECIALITY_CODE", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The code of the medical speciality this entry is related to", Remarks = "This property is only for display purposes and has no effect when creating a new entry. So changes to this property will never be persisted.")]
        public string MedicalSpeciality { get; set; }

        [JsonProperty(PropertyName = "ESTABLISHMENTID", Required = Required.AllowNull)]
        [Changelog(1)]
        [Changelog(2, "This property is now nullable")]
        [ElementDocumentation("The id of the establishment (practice) this entry is related to")]
        public long? EstablishmentId { get; set; }

        /// <summary>
        /// AllowNull lets a payload set this to null explicitly, which overrides the empty array
        /// assigned in the constructor.
        /// </summary>
        [JsonProperty(PropertyName = "ATTACHMENTS", Required = Required.AllowNull)]
        [Changelog(2)]
        [ElementDocumentation("Contains data (normally files) that is related to this entry")]
        public Data[] Attachments { get; set; }

        /// <summary>
        /// May be null after deserialization, so callers must check it before reading Deletable or
        /// Editable.
        /// </summary>
        [JsonProperty(PropertyName = "ATTRIBUTES", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Contains attributes for this entry")]
        public PatientFileEntryAttributes Attributes { get; set; }

        #region  Implementation of  ISearchableItem
        /// <summary>
        /// Search covers only the free text, not the type or author names. A null Text yields a
        /// null searchable string.
        /// </summary>
        public string SearchableText { get { return Text; } }
        #endregion

        public PatientFileEntry()
        {
            // A newly constructed entry starts with an empty array rather than null, so code that
            // builds entries locally can enumerate Attachments without a null check.
            Attachments = new Data[]
            {
            };
        }
    }
}
