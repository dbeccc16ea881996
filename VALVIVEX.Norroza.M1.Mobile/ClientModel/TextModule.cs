/*
 * Represents a text module: a code that expands to predefined text for patient-file entries,
 * scoped by patient-file type, practice and user configuration. Every key except COMMENT is
 * Required.Always, so after deserialization Code and Text are never null, while Comment may be.
 * SearchableText joins code, comment and text for ISearchableItem.
 */
using System;
using System.Linq;

using Newtonsoft.Json;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [ElementDocumentation("Represents text that can be used to document in a patient-file.",
        Remarks = @"A text-module is a text, identified by a code, that can be inserted into an patient-file entry by typing the code. It contains predefined text for common use and helps the user to easely enter long text.

Not all systems support this feature. In this case, just return an empty array.")]
    [Changelog(2)]
    [JsonObject]
    public class TextModule : ISearchableItem
    {
        [ElementDocumentation("Id of the module")]
        [Changelog(2)]
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        public long Id { get; set; }

        [ElementDocumentation("The code that represents the text")]
        [Changelog(2)]
        [JsonProperty(PropertyName = "CODE", Required = Required.Always)]
        public string Code { get; set; }

        [ElementDocumentation("The patient-file type this module belongs to",
            Remarks = @"Text-modules are assigned to certain patient-file types. This means, that a text-module can only be used in a patient-file entry with the same type.")]
        [Changelog(2)]
        [JsonProperty(PropertyName = "TYPEINTERNAL", Required = Required.Always)]
        public string TypeInternal { get; set; }

        [ElementDocumentation("The id of the practice to which the module is assigned")]
        [Changelog(2)]
        [JsonProperty(PropertyName = "PRACTICEID", Required = Required.Always)]
        public long PracticeId { get; set; }

        [ElementDocumentation("The id of user configuration to which the module is assigned")]
        [Changelog(2)]
        [JsonProperty(PropertyName = "CONFIGURATIONID", Required = Required.Always)]
        public long ConfigurationId { get; set; }

        [ElementDocumentation("A short description of the content of the text")]
        [Changelog(2)]
        [JsonProperty(PropertyName = "COMMENT", Required = Required.AllowNull)]
        public string Comment { get; set; }

        [ElementDocumentation("The text that will be inserted in the patient-file")]
        [Changelog(2)]
        [JsonProperty(PropertyName = "TEXT", Required = Required.Always)]
        public string Text { get; set; }
       
        #region ISearchableItem Member

        public string SearchableText
        {
            // String.Join treats a null element as empty, and Trim strips only the ends. Code
            // "ab", Comment null and Text "xyz" give "ab  xyz" with two inner spaces, while Code
            // "ab", Comment "c" and Text "" give "ab c" after the trailing space is trimmed.
            get { return String.Join(" ", new string[] { this.Code, this.Comment, this.Text }).Trim(); }
        }
        
        #endregion
    }
}
