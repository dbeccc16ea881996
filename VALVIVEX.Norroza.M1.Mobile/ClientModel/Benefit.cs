using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;
using System;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    /// <summary>
    /// Represents a benefit.
    /// </summary>
    [Changelog(1)]
    [ElementDocumentation("Represents a service that performs a doctor on a patient")]
    [JsonObject]
    public class Benefit
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Id of the benefit")]
        [JsonProperty("ID", Required = Required.Always)]
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The date and time when the benefit was recorded")]
        [JsonProperty("CREATED", Required = Required.AllowNull)]
        public DateTime? Date { get; set; }

        /// <summary>
        /// Gets or sets the patient file entry id.
        /// </summary>
        /// <value>
        /// The patient file entry id.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The reference to the patient-file entry this benefit is related to", Remarks="A benefit normally is or belongs to an entry in the patient-file.")]
        [JsonProperty("PATIENTFILEENTRYID", Required = Required.Always)]
        public long PatientFileEntryId { get; set; }

        /// <summary>
        /// Gets or sets the billing certificate id.
        /// </summary>
        /// <value>
        /// The billing certificate id.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The reference to the billing certificate this benefit is related to")]
        [JsonProperty("BILLINGCERTIFICATEID", Required = Required.Always)]
        public long BillingCertificateId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Benefit"/> is invalid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if invalid; otherwise, <c>false</c>.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("INVALID", Required = Required.AllowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Boolean Invalid { get; set; }

        /// <summary>
        /// Gets or sets the F5000.
        /// </summary>
        /// <value>
        /// The F5000.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Date and time of performance")]
        [JsonProperty("F5000", Required = Required.AllowNull)]
        public DateTime? F5000 { get; set; }

        /// <summary>
        /// Gets or sets the F5001.
        /// </summary>
        /// <value>
        /// The F5001.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Not used. Toll number")]
        [JsonProperty("F5001", Required = Required.AllowNull)]
        public string F5001 { get; set; }

        /// <summary>
        /// Gets or sets the F5002.
        /// </summary>
        /// <value>
        /// The F5002.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Not used. Kind of benefit")]
        [JsonProperty("F5002", Required = Required.AllowNull)]
        public string F5002 { get; set; }

        /// <summary>
        /// Gets or sets the F5003.
        /// </summary>
        /// <value>
        /// The F5003.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5003", Required = Required.AllowNull)]
        public string F5003 { get; set; }

        /// <summary>
        /// Gets or sets the F5004.
        /// </summary>
        /// <value>
        /// The F5004.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5004", Required = Required.AllowNull)]
        public string F5004 { get; set; }

        /// <summary>
        /// Gets or sets the F5005.
        /// </summary>
        /// <value>
        /// The F5005.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Multiplier")]
        [JsonProperty("F5005", Required = Required.AllowNull)]
        public string F5005 { get; set; }

        /// <summary>
        /// Gets or sets the F5006.
        /// </summary>
        /// <value>
        /// The F5006.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5006", Required = Required.AllowNull)]
        public string F5006 { get; set; }

        /// <summary>
        /// Gets or sets the F5007.
        /// </summary>
        /// <value>
        /// The F5007.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5007", Required = Required.AllowNull)]
        public string F5007 { get; set; }

        /// <summary>
        /// Gets or sets the F5008.
        /// </summary>
        /// <value>
        /// The F5008.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5008", Required = Required.AllowNull)]
        public string F5008 { get; set; }

        /// <summary>
        /// Gets or sets the F5009.
        /// </summary>
        /// <value>
        /// The F5009.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5009", Required = Required.AllowNull)]
        public string F5009 { get; set; }

        /// <summary>
        /// Gets or sets the F5011.
        /// </summary>
        /// <value>
        /// The F5011.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5011", Required = Required.AllowNull)]
        public string F5011 { get; set; }

        /// <summary>
        /// Gets or sets the F5012.
        /// </summary>
        /// <value>
        /// The F5012.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5012", Required = Required.AllowNull)]
        public string F5012 { get; set; }

        /// <summary>
        /// Gets or sets the F5013.
        /// </summary>
        /// <value>
        /// The F5013.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5013", Required = Required.AllowNull)]
        public string F5013 { get; set; }

        /// <summary>
        /// Gets or sets the F5015.
        /// </summary>
        /// <value>
        /// The F5015.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5015", Required = Required.AllowNull)]
        public string F5015 { get; set; }

        /// <summary>
        /// Gets or sets the F5017.
        /// </summary>
        /// <value>
        /// The F5017.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5017", Required = Required.AllowNull)]
        public string F5017 { get; set; }

        /// <summary>
        /// Gets or sets the F5018.
        /// </summary>
        /// <value>
        /// The F5018.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Undocumented. Not used")]
        [JsonProperty("F5018", Required = Required.AllowNull)]
        public string F5018 { get; set; }
    }
}
