namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
   using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
   using Newtonsoft.Json;
   using System;
   
   /// <summary>
   /// Id, Code and BillingCertificateType must be present and non-null, or Json.NET fails the whole
   /// object. ValidFrom and ValidTo must be present in the JSON but may be null. The JSON names
   /// come from JsonPropertyName constants, so editing one of those constants changes the wire
   /// format of this class.
   /// </summary>
   [JsonObject]
   [ElementDocumentation("Represents a service that performs a doctor on a patient")]
   [Meaning("DE", "Abrechnungsschein")]
   [Changelog(1)]
   public class BillingCertificate
   {
       /// <summary>
       /// Id of the billing certificate
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.ID, Required= Required.Always)]
       [ElementDocumentation("Id of the billing certificate")]
       [Changelog(1)]
       public long Id { get; set; }
       /// <summary>
       /// Encoded name of billing certificate
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.CODE, Required = Required.Always)]
       [ElementDocumentation("Encoded name of billing certificate", Remarks="The code is used for a visual representation only.\nNormally it is an one letter abbreviation.")]
       [Changelog(1)]
       public string Code { get; set; }
       /// <summary>
       /// the date and time since the certificate is valid
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.VALID_FROM, Required = Required.AllowNull)]
       [ElementDocumentation("The date and time since the certificate is valid.")]
       [Changelog(1)]
       public DateTime? ValidFrom { get; set; }
       /// <summary>
       /// the date and time until the certificate is valid
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.VALID_TO, Required = Required.AllowNull)]
       [ElementDocumentation("The date and time until the certificate is valid.")]
       [Changelog(1)]
       public DateTime? ValidTo { get; set; }
       /// <summary>
       /// the type of the billing certificate
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.BILLING_CERTIFICATE_TYPE, Required = Required.Always)]
       [ElementDocumentation("The type of certificate", Remarks = CommonDoc.REMARKS_BILLING_CERTIFICATE_TYPE_PARSER)]
       [Changelog(1)]
       public BillingCertificateType BillingCertificateType { get; set; }
   }
}
