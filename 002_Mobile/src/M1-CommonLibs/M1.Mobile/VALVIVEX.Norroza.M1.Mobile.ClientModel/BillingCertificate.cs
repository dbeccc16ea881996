namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
   using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
   using Newtonsoft.Json;
   using System;
   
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
       [ElementDocumentation("The type of certificate", Remarks = "Possible values are:\n\"0\" for " + nameof(BillingCertificateType.Unknown) + "\n\"1\" for " + nameof(BillingCertificateType.Emergency) + " (" + BillingCertificateType.Emergency_DE + ")\n\"2\" for " + nameof(BillingCertificateType.LiabilityInsuranceAssociation) + " (" + BillingCertificateType.LiabilityInsuranceAssociation_DE + ")\n\"3\" for " + nameof(BillingCertificateType.Original) + " (" + BillingCertificateType.Original_DE + ")\n\"4\" for " + nameof(BillingCertificateType.AttendingDoctor) + " (" + BillingCertificateType.AttendingDoctor_DE + ")\n\"5\" for " + nameof(BillingCertificateType.DirectBilling) + " (" + BillingCertificateType.DirectBilling_DE + ")\n\"6\" for " + nameof(BillingCertificateType.Internal) + " (" + BillingCertificateType.Internal_DE + ")\n\"7\" for " + nameof(BillingCertificateType.Private) + " (" + BillingCertificateType.Private_DE + ")\n\"8\" for " + nameof(BillingCertificateType.Referral) + " (" + BillingCertificateType.Referral_DE+ ")\n\"9\" for " + nameof(BillingCertificateType.MissingCertificateLegitimation) + " (" + BillingCertificateType.MissingCertificateLegitimation_DE + ")")]
       [Changelog(1)]
       public BillingCertificateType BillingCertificateType { get; set; }
   }
}
