/*
 * Holds shared texts for ElementDocumentation attributes, so types that expose the same kind of
 * member, such as sex codes or billing certificate types, carry identical summary and remarks. The
 * texts are const because attribute arguments must be compile-time constants. As constants, their
 * values are copied into the metadata of each assembly that uses them, so a changed text shows up
 * elsewhere only after those assemblies are rebuilt.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations
{
    public class CommonDoc
    {
        #region Texts if ElementDocumentation-Annotation to keep consistency for classes using the same member

        /// <summary>
        /// Placeholder texts for members that have no description or are not used.
        /// </summary>
        public const string UNDOCUMENTED = "Undocumented";
        public const string NOT_USED = "Not used";

        /// <summary>
        /// Summary and remarks for a person's image update time. The remarks ask systems without
        /// person images to leave it null.
        /// </summary>
        public const string SUMMARY_PERSON_IMAGE_UPDATE = "The time when the image of the person was last updated";
        public const string REMARKS_PERSON_IMAGE_UPDATE = "The client may cache images, so it needs to now if and when the image has changed to load the newer version.\nIf the system does not support patient/user images, it is recommended to set this value to null.";

        /// <summary>
        /// Used as the Remarks of the Sex enum. It lists the letter codes read into Sex, and treats
        /// null or any other code as unknown.
        /// </summary>
        public const string REMARKS_SEX_PARSER = "Possible values are (case insensitive): \"U\": unknown/undefined\n\"F\": female\n\"M\": male\n\n If this value is null, or if non of the defined values, it will be interpreted as unknown.";
        /// <summary>
        /// Describes how booleans are read: "true", "1" or "T", in any case, give true, and any
        /// other value gives false.
        /// </summary>
        public const string REMARKS_BOOL_PARSER = "The deserialization method only checks for \"true\". The property is set to true if the value is one of the following (case insensitive): \"true\", \"1\" or \"T\". Otherwise it is false.";
        /// <summary>
        /// The numbers listed here match the BillingCertificateType values, from 0 Unknown through
        /// 9 MissingCertificateLegitimation, so a change to one needs the same change in the other.
        /// </summary>
        public const string REMARKS_BILLING_CERTIFICATE_TYPE_PARSER = "Possible values are:\n\"0\" for Unknown\n\"1\" for Emergency (DE: Notfallschein)\n\"2\" for LiabilityInsuranceAssociation (DE: BG Schein)\n\"3\" for Original (DE: Originalschein)\n\"4\" for AttendingDoctor (DE: Belegärztliche Behandlung)\n\"5\" for DirectBilling (DE: Direktabrechnung)\n\"6\" for Internal (DE: interner Schein)\n\"7\" for Private (DE: Privatschein)\n\"8\" for Referral (DE: Überweisung)\n\"9\" for MissingCertificateLegitimation (DE: fehlende Scheinlegimitation)";
        
        public const string REMARKS_ONLY_FOR_DISPLAY = "This property is only for display purposes and has no effect when creating a new entry. So changes to this property will never be persisted.";
        public const string REMARKS_ENTITY_ID = "Some system are using overall identifiers for different object-types, so that a single instance in a collection of different types can be identified. If a system does not use such identifiers, it is recommended to set ENTITYID=ID";
        public const string REMARKS_ESTABLISHMENT = "From technical perspective, an establishment is always a practice. Establishments are used to distinguish between different locations for billing purposes.";
        public const string REMARKS_LIST_ITEMCOUNT = "This property was added for performance reasons. It is assumed, that the server-system can determine the number of entries faster than the client. Additionally, it is not always necessary to load the entries, e.g. if just an overview of all lists is needed.";
        public const string REMARKS_TEXT_MODULES = "A text-module is a text, identified by a code, that can be inserted into an patient-file entry by typing the code. It contains predefined text for common use and helps the user to easely enter long text.\n\nNot all systems support this feature. In this case, just return an empty array.";
        public const string REMARKS_USER_CONFIGURATIONS = "Different things (like data representation and text modules) depend on user configurations. Not all systems support user configurations. In this case, it is recommended to return a single record (with ID=0/NAME=Default for example) and always refer to this id in all other entities where it is needed.";

        #endregion Texts if ElementDocumentation-Annotation to keep consistency for classes using the same member
    }
}
