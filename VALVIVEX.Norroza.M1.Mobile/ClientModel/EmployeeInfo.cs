/*
 * Holds one employee record exchanged as JSON through Newtonsoft.Json, with each property bound to
 * an upper-case wire name. The Required setting on each property decides what deserialization
 * accepts. Always makes Json.NET throw when the key is missing or null, while AllowNull only
 * demands that the key be present. Two static helpers translate between EmployeeRole and its
 * integer code, so callers can store or send the role as a number.
 */
using System;

using Newtonsoft.Json;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [ElementDocumentation("Contains information about an employee")]
    [Changelog(1)]
    [JsonObject]
    public class EmployeeInfo
    {
        /// <summary>
        /// Required.Always, so a JSON object without an ID, or with ID set to null, fails to
        /// deserialize rather than yielding 0.
        /// </summary>
        [ElementDocumentation("Id of employee")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        public long Id { get; set; }        

        [ElementDocumentation("The username that is used for authentication")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "USER", Required = Required.AllowNull)]
        public string User { get; set; }

        [ElementDocumentation("The first name of the employee")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "FORENAME", Required = Required.AllowNull)]
        public string Forename { get; set; }

        [ElementDocumentation("The last name of the employee")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "SURNAME", Required = Required.AllowNull)]
        public string Surname { get; set; }

        [ElementDocumentation("The gender of the gender",
            Remarks = @"Possible values are (case insensitive): ""U"": unknown/undefined
""F"": female
""M"": male

 If this value is null, or if non of the defined values, it will be interpreted as unknown.")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "SEX", Required = Required.AllowNull)]
        public Sex Sex { get; set; }

        [ElementDocumentation("The date of birth of the employee")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "DATEOFBIRTH", Required = Required.AllowNull)]
        public DateTime? DateOfBirth { get; set; }

        [ElementDocumentation("The time when the image of the person was last updated",
            Remarks = @"The client may cache images, so it needs to now if and when the image has changed to load the newer version.
If the system does not support patient/user images, it is recommended to set this value to null.")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "IMAGEUPDATE", Required = Required.AllowNull)]
        public DateTime? UserImageUpdate { get; set; }

        [ElementDocumentation("All medical specialities the employee is allowed to work in")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "MEDICALSPECIALITIES", Required = Required.AllowNull)]
        public MedicalSpeciality[] MedicalSpecialities { get; set; }

        [ElementDocumentation("The function of the employee within the practice",
            Remarks = @"Possible values are:

0: Other
1: Physician")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "ROLE", Required = Required.Always)]
        public EmployeeRole Role { get; set; }

        [ElementDocumentation("The academic title of the employee", Remarks="")]
        [Changelog(3)]
        [JsonProperty(PropertyName = "TITLE", Required = Required.AllowNull)]
        public String Title { get; set; }

        public EmployeeInfo()
        {
            // Gives objects built in code an empty array instead of null. Under default serializer
            // settings a JSON null for MEDICALSPECIALITIES still overwrites it, so readers cannot
            // rely on a non-null array after deserialization.
            this.MedicalSpecialities = new MedicalSpeciality[0];
        }


        public static EmployeeRole GetEmployeeTypeEnum(int value)
        {
            EmployeeRole type = EmployeeRole.Other;

            // TryParse on the number's text succeeds for any integer the enum's underlying type
            // can hold, even one no member declares, so IsDefined is the step that filters
            // undeclared codes. For example, 7 parses to (EmployeeRole)7, fails IsDefined unless a
            // member has value 7, and ends as Other. Any value TryParse rejects also ends as
            // Other.
            if (Enum.TryParse<EmployeeRole>(value.ToString(), out type) && Enum.IsDefined(typeof(EmployeeRole), type))
                return type;
            else
                return EmployeeRole.Other;
        }

        public static int GetEmployeeTypeNr(EmployeeRole type)
        {
            // A plain cast with no check, so it returns whatever number the enum value holds,
            // undeclared ones included; for declared members it reverses GetEmployeeTypeEnum.
            return (int)type;
        }
        
    }
}
