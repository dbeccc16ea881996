/*
 * Carries the per-entry permission flags that PatientFileEntry exposes through its ATTRIBUTES key.
 * Newtonsoft.Json reads them from DELETABLE and EDITABLE. Both keys use Required.AllowNull, so
 * they must appear in the JSON object but may be null. The properties are plain bool and are false
 * on an instance built directly with new.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [JsonObject]
    [Changelog(2)]
    [ElementDocumentation("Represents the attributes of a patient-file entry")]
    public class PatientFileEntryAttributes
    {
        [JsonProperty(PropertyName = "DELETABLE", Required = Required.AllowNull)]
        [Changelog(2)]
        [ElementDocumentation("Indicates that the user can delete the entry.", Remarks = "The deserialization method only checks for \"true\". "
                                    + "The property is set to true if the value is one of the following (case insensitive): \"true\", \"1\" or \"T\". "
                                    + "Otherwise it is false.")]
        public bool Deletable { get; set; }

        [JsonProperty(PropertyName = "EDITABLE", Required = Required.AllowNull)]
        [Changelog(2)]
        [ElementDocumentation("Indicates that the user can modify the entry.", Remarks = "The deserialization method only checks for \"true\". "
                                    + "The property is set to true if the value is one of the following (case insensitive): \"true\", \"1\" or \"T\". "
                                    + "Otherwise it is false.")]
        public bool Editable { get; set; }
    }

}
