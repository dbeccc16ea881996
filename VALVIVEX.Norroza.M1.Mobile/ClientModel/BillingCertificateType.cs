/*
 * Enumerates billing certificate kinds with fixed numbers 0 to 9, each tagged with the API level
 * it appeared in. The numbering follows CommonDoc.REMARKS_BILLING_CERTIFICATE_TYPE_PARSER, which
 * lists the same values with their German terms. Unknown is 0, so it is the default value.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [Changelog(1, null)]
    public enum BillingCertificateType
    {

        [JsonProperty("ID", Required = Required.Always)]
        [Changelog(1, null)]
        [ElementDocumentation("Unknown type")]
        Unknown = 0,

        [Changelog(1, null)]
        [ElementDocumentation("Emergency")]
        Emergency = 1,

        [Changelog(1, null)]
        [ElementDocumentation("Liability Insurance Association")]
        LiabilityInsuranceAssociation = 2,

        [Changelog(1, null)]
        [ElementDocumentation("Original")]
        Original = 3,

        /// <summary>
        /// From here on, members have only a changelog entry and no ElementDocumentation.
        /// </summary>
        [Changelog(1, null)]
        AttendingDoctor = 4,

        [Changelog(1, null)]
        DirectBilling = 5,

        [Changelog(1, null)]
        Internal = 6,

        [Changelog(1, null)]
        Private = 7,

        [Changelog(1, null)]
        Referral = 8,

        [Changelog(1, null)]
        MissingCertificateLegitimation = 9

    }
}
