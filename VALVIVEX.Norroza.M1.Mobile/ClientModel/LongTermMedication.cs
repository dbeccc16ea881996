namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
   using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
   using Newtonsoft.Json;
   using System;
   
   /// <summary>
   /// Id, PatientId and MedicationStart must be present with values, and MedicationStart cannot be
   /// null. A null MedicationEnd means the drug is still being taken. PZN and the other text fields
   /// must appear in the JSON but may be null. PZN is kept as a string and passed through
   /// unchanged. Approval is marked Obsolete but still carries Required.AllowNull, so incoming JSON
   /// without its key fails to deserialize. Removing it changes the contract.
   /// </summary>
   [JsonObject]
   [ElementDocumentation("Represents a drug that a patient takes over a period of time.")]
   [Meaning("DE", "Dauermedikation")]
   [Changelog(1)]
   public class LongTermMedication
   {
       /// <summary>
       /// The Id of the long term medication.
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.ID, Required = Required.Always)]
       [ElementDocumentation("Id of the long term medication.")]
       [Changelog(1)]
       public long Id { get; set; }
       /// <summary>
       /// The Id of the patient this medication is assigned to.
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.PATIENT_ID, Required = Required.Always)]
       [ElementDocumentation("The Id of the patient this medication is assigned to.")]
       [Changelog(1)]
       public long PatientId { get; set; }
       /// <summary>
       /// The the drug code, that is used in germany and austria ("Pharmazentralnummer").
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.PZN, Required = Required.AllowNull)]
       [ElementDocumentation("The the drug code, that is used in germany and austria (\"Pharmazentralnummer\").")]
       [Changelog(1)]
       public string PZN { get; set; }
       /// <summary>
       /// The name of the drug.
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.DRUG, Required = Required.AllowNull)]
       [ElementDocumentation("The name of the drug.")]
       [Changelog(1)]
       public string Drug { get; set; }
       /// <summary>
       /// The date since the patient takes or has taken the drug.
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.MEDICATION_START, Required = Required.Always)]
       [ElementDocumentation("The date since the patient takes or has taken the drug.")]
       [Changelog(1)]
       public DateTime MedicationStart { get; set; }
       /// <summary>
       /// The date until since the patient has takes the drug. Is null if the patient still takes it.
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.MEDICATION_END, Required = Required.AllowNull)]
       [ElementDocumentation("The date until since the patient has takes the drug. Is null if the patient still takes it.")]
       [Changelog(1)]
       public DateTime? MedicationEnd { get; set; }
       /// <summary>
       /// The reason why the medication is discontinued.
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.REASON, Required = Required.AllowNull)]
       [ElementDocumentation("The reason why the medication is discontinued.")]
       [Changelog(1)]
       public string Reason { get; set; }
       /// <summary>
       /// No longer needed.
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.APPROVAL, Required = Required.AllowNull)]
       [ElementDocumentation("No longer needed.")]
       [Changelog(1)]
       [Obsolete]
       public bool? Approval { get; set; }
   }
}
