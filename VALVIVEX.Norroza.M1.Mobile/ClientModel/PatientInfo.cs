/*
 * Defines the JSON shape of a patient record for the mobile client, mapping each property to an
 * upper-case key through Newtonsoft attributes. Id and EntityId are Required.Always, and most
 * other annotated keys are Required.AllowNull, so they must be present but may hold null. The
 * constructor seeds the four collection properties with empty arrays. Three pairs of static
 * helpers convert between the insurance-card enums and their wire codes: DMP flag to the digits 1
 * to 6, special person category to 4 and 6 to 9, and read mode to three-letter codes.
 * Enum-to-string helpers return null for a member without a code, and string-to-enum helpers
 * return Unknown for any unmatched input.
 */
using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    /// <summary>
    /// Represents a patient
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Represents a patient")]
    [Changelog(1)]
    public class PatientInfo
    {
        /// <summary>
        /// Id of the patient
        /// </summary>
        [JsonProperty(PropertyName="ID", Required=Required.Always)]
        [ElementDocumentation("Id of the patient")]
        [Changelog(1)]
        public Int64 Id { get; set; }

        /// <summary>
        /// Unique object Id
        /// </summary>
        [JsonProperty(PropertyName="ENTITYID", Required=Required.Always)]
        [ElementDocumentation("Unique object Id", Remarks="Some system are using overall identifiers for different object-types, so that a single instance in a collection of different types can be identified. If a system does not use such identifiers, it is recommended to set ENTITYID=ID")]
        [Changelog(1)]
        public Int64 EntityId { get; set; }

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
        [JsonProperty(PropertyName="SEX", Required=Required.AllowNull)]
        [ElementDocumentation("The gender of the patient", Remarks="Possible values are (case insensitive): \"U\": unknown/undefined\n\"F\": female\n\"M\": male\n\n If this value is null, or if non of the defined values, it will be interpreted as unknown.")]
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
        /// The name of the insurance company where the patient is insured
        /// </summary>
        [JsonProperty(PropertyName="INSURANCECOMPANY", Required=Required.AllowNull)]
        [ElementDocumentation("The name of the insurance company where the patient is insured")]
        [Changelog(1)]
        public String InsuranceCompany { get; set; }

        /// <summary>
        /// Patient's insurance number
        /// </summary>
        [JsonProperty(PropertyName="INSURANCENR", Required=Required.AllowNull)]
        [ElementDocumentation("Patient's insurance number")]
        [Changelog(1)]
        public String InsuranceNr { get; set; }

        /// <summary>
        /// A collection of postal address of the patient
        /// </summary>
        [JsonProperty(PropertyName="ADDRESSES", Required=Required.AllowNull)]
        [ElementDocumentation("A collection of postal address of the patient")]
        [Changelog(1)]
        public Address[] Addresses { get; set; }

        /// <summary>
        /// A collection of phone numbers of the patient
        /// </summary>
        [JsonProperty(PropertyName="PHONENUMBERS", Required=Required.AllowNull)]
        [ElementDocumentation("A collection of phone numbers of the patient")]
        [Changelog(1)]
        public PhoneNumber[] PhoneNumbers { get; set; }

        /// <summary>
        /// A collection of e-mail addresses of the patient
        /// </summary>
        [JsonProperty(PropertyName="EMAILADDRESSES", Required=Required.AllowNull)]
        [ElementDocumentation("A collection of e-mail addresses of the patient")]
        [Changelog(1)]
        public EMailAddress[] EMailAddresses { get; set; }

        /// <summary>
        /// The date and time when the patient's insurance card was last read in the current quarter of the year. 
        /// </summary>
        [JsonProperty(PropertyName="LASTREADDATEIC", Required=Required.AllowNull)]
        [ElementDocumentation("The date and time when the patient's insurance card was last read in the current quarter of the year.")]
        [Changelog(1)]
        public DateTime? LastReadDateInsuranceCard { get; set; }

        /// <summary>
        /// How insurance information was transfered
        /// </summary>
        [JsonProperty(PropertyName="READMODEIC", Required=Required.AllowNull)]
        [ElementDocumentation("How insurance information was transfered", Remarks="Possible values are:\n\nERS = alternative\nEGK = eGK\nKVK = KVK\nMAN = manual\n\nAll other values are treated as \"unknown\"")]
        [Changelog(1)]
        public InsuranceCardReadMode ReadModeInsuranceCard { get; set; }

        /// <summary>
        /// The DMP flag on the insurance card. 
        /// </summary>
        [JsonProperty(PropertyName="DMPFLAGIC", Required=Required.AllowNull)]
        [ElementDocumentation("The DMP flag on the insurance card.", Remarks="Possible values are:\n\n1 = Diabetes mellitus Typ2\n2 = Brustkrebs\n3 = Koronare Herzkrankheit\n4 = Diabetes mellitus Typ1\n5 = Asthma bronchiale\n6 = COPD (chronic obstructive pulmonal disease)\n\nAll other values are treated as \"unknown\"")]
        [Changelog(1)]
        public InsuranceCardDmpFlag? DmpFlagInsuranceCard { get; set; }

        /// <summary>
        /// This property has no summary, and its ElementDocumentation description is blank, so the
        /// Remarks and Meaning attributes carry its description. Like the DMP flag it is nullable,
        /// so a JSON null leaves it null. GetBesonderePersonenGruppeNumber and
        /// GetBesonderePersonenGruppeEnum convert the digit codes listed in Remarks, and take the
        /// non-nullable enum, so callers must unwrap it first.
        /// </summary>
        [JsonProperty(PropertyName="SPECIALPERSONCATEGORYFLAGIC", Required=Required.AllowNull)]
        [ElementDocumentation("  ", Remarks="Possible values are:\n\n4 = Sozialhilfeempfänger, § 264 SGB V\n6 = BVG (Betreute Ausländer im Inland)\n7 = SVA (nach Aufwand, Grenzgänger)\n8 = SVA (pauschal)\n9 = ASylbLG\n\nAll other values are treated as \"unknown\"")]
        [Meaning("DE", "Spezielle Personengruppe")]
        [Changelog(1)]
        public InsuranceCardSpecialPersonCategoryFlag? SpecialPersonCategoryFlagInsuranceCard { get; set; }

        /// <summary>
        /// No JsonProperty attribute is present, but JsonObject opts public members in by default,
        /// so this is still serialized, under its own name with the default contract resolver. It
        /// is not required, so JSON that lacks the key keeps the empty array set in the
        /// constructor.
        /// </summary>
        public BillingCertificate[] BillingCertificates { get; set; }

        /// <summary>
        /// The time when the image of the person was last updated
        /// </summary>
        [JsonProperty(PropertyName="IMAGEUPDATE", Required=Required.AllowNull)]
        [ElementDocumentation("The time when the image of the person was last updated", Remarks="The client may cache images, so it needs to now if and when the image has changed to load the newer version.\nIf the system does not support patient/user images, it is recommended to set this value to null.")]
        [Changelog(1)]
        public DateTime? PatientImageUpdate { get; set; }

        /// <summary>
        /// The academic title of the patient
        /// </summary>
        [JsonProperty(PropertyName="TITLE", Required=Required.AllowNull)]
        [ElementDocumentation("The academic title of the patient")]
        [Changelog(1)]
        public String Title { get; set; }

        /// <summary>
        /// The name affix of the patient
        /// </summary>
        [JsonProperty(PropertyName="AFFIX", Required=Required.AllowNull)]
        [ElementDocumentation("The name affix of the patient")]
        [Changelog(1)]
        public String Affix { get; set; }

        /// <summary>
        /// The global identifier for the patient
        /// </summary>
        [JsonProperty(PropertyName = "GLOBAL_ID", Required = Required.AllowNull)]
        [ElementDocumentation("The global identifier for the patient", "This identifier is used to reference the same patient in multiple data-systems (e.g. Applications, Databases, etc).")]
        [Changelog(3)]
        public String GlobalIdentifier { get; set; }

		/// <summary>
		/// Deserialization creates the object through this parameterless constructor and then fills
		/// it, so these defaults are the starting values for every instance.
		/// </summary>
		public PatientInfo()
		{
			// Empty arrays instead of null let callers enumerate the collections of a new instance
			// without null checks. Because Required.AllowNull makes ADDRESSES, PHONENUMBERS and
			// EMAILADDRESSES mandatory keys, these defaults matter mostly for instances built in
			// code.
			Addresses = new Address[0];
			PhoneNumbers = new PhoneNumber[0];
			EMailAddresses = new EMailAddress[0];
            // BillingCertificates is seeded the same way and is the one collection whose key may
            // be absent, so it most often keeps this empty array after deserialization.
            BillingCertificates = new BillingCertificate[0];
		}


        /// <summary>
        /// Returns the digit code for a DMP flag, as listed in the Remarks of DmpFlagInsuranceCard,
        /// for example DiabetesMellitusTyp2 gives "1" and COPD gives "6". The case order here is
        /// alphabetical, not numeric, so a new member needs its own case in both this method and
        /// GetDmpKennzeichenEnum.
        /// </summary>
        public static String GetDmpKennzeichenNumber(InsuranceCardDmpFlag kennzeichen)
        {
            switch(kennzeichen)
            {
                case InsuranceCardDmpFlag.AsthmaBronchiale:
                    return "5";
                case InsuranceCardDmpFlag.Brustkrebs:
                    return "2";
                case InsuranceCardDmpFlag.COPD:
                    return "6";
                case InsuranceCardDmpFlag.DiabetesMellitusTyp1:
                    return "4";
                case InsuranceCardDmpFlag.DiabetesMellitusTyp2:
                    return "1";
                case InsuranceCardDmpFlag.KoronareHerzkrankheit:
                    return "3";
                // Unknown and any other uncovered member end here, so the result is null rather
                // than a digit, and callers that concatenate or compare it must allow for that.
                default: return null;
            }
        }

        /// <summary>
        /// Inverse of GetDmpKennzeichenNumber. For each of the six codes the round trip holds, for
        /// example "3" gives KoronareHerzkrankheit, which gives back "3". Any other input,
        /// including "0" or "7", becomes Unknown, which in turn maps to null.
        /// </summary>
        public static InsuranceCardDmpFlag GetDmpKennzeichenEnum(String nr)
        {
            // String switch matching is exact and ordinal, so " 3", "03" or "3 " fall to default.
            // A null string also reaches default instead of throwing.
            switch (nr)
            {
                case "1":
                    return InsuranceCardDmpFlag.DiabetesMellitusTyp2;
                case "2":
                    return InsuranceCardDmpFlag.Brustkrebs;
                case "3":
                    return InsuranceCardDmpFlag.KoronareHerzkrankheit;
                case "4":
                    return InsuranceCardDmpFlag.DiabetesMellitusTyp1;
                case "5":
                    return InsuranceCardDmpFlag.AsthmaBronchiale;
                case "6":
                    return InsuranceCardDmpFlag.COPD;
                default: return InsuranceCardDmpFlag.Unknown;
            }
        }

        /// <summary>
        /// Returns the card digit for a special person category. The codes are not contiguous: 4,
        /// then 6 to 9, with no 5. For example, SVA gives "8" and
        /// SVAZwischenstaatlichesKrankenversicherungsrecht gives "7".
        /// </summary>
        public static String GetBesonderePersonenGruppeNumber(InsuranceCardSpecialPersonCategoryFlag gruppe)
        {
            switch(gruppe)
            {
                case InsuranceCardSpecialPersonCategoryFlag.BVG:
                    return "6";
                case InsuranceCardSpecialPersonCategoryFlag.Sozialhilfeempfänger:
                    return "4";
                case InsuranceCardSpecialPersonCategoryFlag.SVA:
                    return "8";
                case InsuranceCardSpecialPersonCategoryFlag.SVAZwischenstaatlichesKrankenversicherungsrecht:
                    return "7";
                case InsuranceCardSpecialPersonCategoryFlag.AsylbLG:
                    return "9";
                // Unknown and any uncovered member give null, matching the behaviour of the DMP
                // helper.
                default: return null;
            }
        }

        /// <summary>
        /// Inverse of GetBesonderePersonenGruppeNumber, for example "9" gives AsylbLG. The gap at 5
        /// means "5", like "1" to "3", yields Unknown.
        /// </summary>
        public static InsuranceCardSpecialPersonCategoryFlag GetBesonderePersonenGruppeEnum(String gruppe)
        {
            switch (gruppe)
            {
                case "4":
                    return InsuranceCardSpecialPersonCategoryFlag.Sozialhilfeempfänger;
                case "6":
                    return InsuranceCardSpecialPersonCategoryFlag.BVG;
                case "7":
                    return InsuranceCardSpecialPersonCategoryFlag.SVAZwischenstaatlichesKrankenversicherungsrecht;
                case "8":
                    return InsuranceCardSpecialPersonCategoryFlag.SVA;
                case "9":
                    return InsuranceCardSpecialPersonCategoryFlag.AsylbLG;
                // This default is also reached by null or whitespace-padded input, because the
                // switch compares whole strings exactly.
                default:
                    return InsuranceCardSpecialPersonCategoryFlag.Unknown;
            }
        }

        /// <summary>
        /// Maps a read mode to its three-letter wire code. The code does not always follow the
        /// member name: Alternative gives "ERS", while EGK, KVK and Manual give "EGK", "KVK" and
        /// "MAN".
        /// </summary>
        public static String GetReadModeInsuranceCardString(InsuranceCardReadMode mode)
        {
            switch(mode)
            {
                case InsuranceCardReadMode.Alternative:
                    return "ERS";
                case InsuranceCardReadMode.EGK:
                    return "EGK";
                case InsuranceCardReadMode.KVK:
                    return "KVK";
                case InsuranceCardReadMode.Manual:
                    return "MAN";
                // Unknown and any uncovered member return null, so a record read as Unknown is
                // written back as null, not as its original string.
                default: return null;
            }
        }

        /// <summary>
        /// Inverse of GetReadModeInsuranceCardString. Matching is case-sensitive and exact, so
        /// "egk", "Man" or "EGK " all return Unknown, as does null.
        /// </summary>
        public static InsuranceCardReadMode GetReadModeInsuranceCardEnum(String mode)
        {
            switch (mode)
            {
                case "ERS":
                    return InsuranceCardReadMode.Alternative;
                case "EGK":
                    return InsuranceCardReadMode.EGK;
                case "KVK":
                    return InsuranceCardReadMode.KVK;
                case "MAN":
                    return InsuranceCardReadMode.Manual;
                default:
                    // Every unmatched value collapses to Unknown here, so the original string is
                    // lost and cannot be recovered from the enum.
                    return InsuranceCardReadMode.Unknown;
            }
        }
    }
}
