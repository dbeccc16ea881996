/*
 * Models a patient-file type, the category a PatientFileEntry refers to through TYPE, TYPENAME and
 * TYPEINTERNAL, and merges lists of such types. ConfigurationId together with TypeInternal serves
 * as the key. UpdateOrderAndVisibility copies only OrderNr and Visible from a source onto a
 * destination that has the same key. Update walks a secondary list and applies those two values
 * from the first primary item with a matching key. It mutates and returns the secondary list's own
 * objects, so anyone holding them sees the new order and visibility.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [JsonObject]
    [Changelog(1)]
    [ElementDocumentation("Represents the kind of data in a patient-file entry")]
    [ElementDocumentation(null, Remarks = "Some systems offer the possiblity that users can rename or define their own patient-file types.")]
    [ElementDocumentation(null, Remarks = "New or renamed types are always copies of fixed types. For the reason that the system can identify the \"real\" type, the \"TYPEINTERNAL\" property is always the one from the origin.")]
    [ElementDocumentation(null, Remarks = "Example:\n\nThe system provides a type \"Diagnosis\". TYPEINTERNAL=DIAG, TYPE=DIAG, TYPENAME=DIAGNOSIS")]
    [ElementDocumentation(null, Remarks = "The user wants to see \"D\" and not \"DIAG\" in her/his patient-file. So she/he can create a new type with TYPEINTERNAL=DIAG, TYPE=D, TYPENAME=DIAGNOSIS")]
    public class PatientFileType : ISearchableItem
    {
        [JsonProperty(PropertyName = "CONFIGURATIONID", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The id of the UserConfiguration to which this file type belongs to")]
        public long ConfigurationId { get; set; }

        [JsonProperty(PropertyName = "TYPE", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Short form of the TYPENAME")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "TYPENAME", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("The full name of the type")]
        public string TypeName { get; set; }

        [JsonProperty(PropertyName = "TYPEINTERNAL", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Unique code for the type")]
        public string TypeInternal { get; set; }

        [JsonProperty(PropertyName = "ORDERNR", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The order in which all entries with this type should be displayed")]
        public long OrderNr { get; set; }

        /// <summary>
        /// The key must be present because of AllowNull, although the property has no null state.
        /// UpdateOrderAndVisibility overwrites this value from the primary side.
        /// </summary>
        [JsonProperty(PropertyName = "VISIBLE", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Defines whether all entries of this type should be displayed or not",
            Remarks = "The deserialization method only checks for \"true\". The property is set to true if the value is one of the following (case insensitive): \"true\", \"1\" or \"T\". Otherwise it is false.")]
        public bool Visible { get; set; }

        [JsonProperty(PropertyName = "DOCUMENTATION", Required = Required.AllowNull)]
        [Changelog(2)]
        [ElementDocumentation("Defines whether this PatientFileType is available for documenation or not.",
            Remarks = "The deserialization method only checks for \"true\". The property is set to true if the value is one of the following (case insensitive): \"true\", \"1\" or \"T\". Otherwise it is false.")]
        public bool Documentation { get; set; }

        #region  Implementation of  ISearchableItem
        /// <summary>
        /// Joins the short and full names with a pipe so a search can match either one. For
        /// example, Type "D" and TypeName "DIAGNOSIS" give "D|DIAGNOSIS". A null part formats as an
        /// empty string.
        /// </summary>
        public string SearchableText { get { return string.Format("{0}|{1}", Type, TypeName); } }
        #endregion


        /// <summary>
        /// Copies OrderNr and Visible from source onto destination and returns destination itself,
        /// not a copy. Null arguments throw ArgumentNullException, and a key mismatch throws
        /// InvalidOperationException before anything is changed.
        /// </summary>
        public static PatientFileType UpdateOrderAndVisibility(PatientFileType destination, PatientFileType source)
        {
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // string.Equals is ordinal and case-sensitive here, so "DIAG" and "diag" count as
            // different keys and the merge is refused. The ConfigurationId values must also be
            // equal.
            if (destination.ConfigurationId != source.ConfigurationId || !string.Equals(destination.TypeInternal, source.TypeInternal))
            {
                throw new InvalidOperationException("PatientFileTypes cannot be merged because their primary-keys are different");
            }

            // Type, TypeName and Documentation stay as they were on destination. Only the display
            // order and visibility come from source.
            destination.OrderNr = source.OrderNr;
            destination.Visible = source.Visible;
            return destination;
        }

        /// <summary>
        /// Builds the result in secondary's order. Each secondary item that has a counterpart in
        /// primary, matched on ConfigurationId and TypeInternal, gets that counterpart's OrderNr
        /// and Visible. Other items are added unchanged. Both arguments must be non-null.
        /// </summary>
        public static IEnumerable<PatientFileType> Update(IEnumerable<PatientFileType> secondary, IEnumerable<PatientFileType> primary)
        {
            if (secondary == null)
            {
                throw new ArgumentNullException("secondary");
            }
            if (primary == null)
            {
                throw new ArgumentNullException("primary");
            }

            List<PatientFileType> merged = new List<PatientFileType>();
            foreach (var file in secondary)
            {
                // With duplicate keys in primary, the first match wins. Primary is enumerated
                // again for every secondary item, so a lazily computed sequence runs once per
                // item.
                var matchingForPrimary = primary.FirstOrDefault(x => x.ConfigurationId == file.ConfigurationId && x.TypeInternal == file.TypeInternal);
                if (matchingForPrimary != null)
                {
                    merged.Add(UpdateOrderAndVisibility(file, matchingForPrimary));
                }
                else
                {
                    // A secondary type that has no match in primary keeps its own order and
                    // visibility.
                    merged.Add(file);
                }
            }

            foreach (var file in primary)
            {
                var matchingInSecondary = secondary.FirstOrDefault(x => x.ConfigurationId == file.ConfigurationId && x.TypeInternal == file.TypeInternal);
                if (matchingInSecondary == null)
                {
                    merged.Remove(file);
                }
            }
            return merged;
        }
    }
}
