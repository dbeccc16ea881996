namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
   using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
   using Newtonsoft.Json;
   
   /// <summary>
   /// Only Id must hold a value. Name, Number and Code must appear in the JSON but may be null.
   /// Number is a string rather than a numeric type, so its text is kept exactly as sent. Code is a
   /// separate short form and is not derived from Name or Number.
   /// </summary>
   [JsonObject]
   [ElementDocumentation("Represents a field of activity a physician is allowed to work in")]
   [Meaning("DE", "Fachgebiet, für das/in dem ein Arzt arbeiten darf (z.B. Orthopädie, Dermatologie)")]
   [Changelog(1)]
   public class MedicalSpeciality
   {
       /// <summary>
       /// Id of the medical speciality
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.ID, Required = Required.Always)]
       [ElementDocumentation("Id of the medical speciality")]
       [Changelog(1)]
       public long Id { get; set; }
       /// <summary>
       /// The name of the medical speciality
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.NAME, Required = Required.AllowNull)]
       [ElementDocumentation("The name the medical speciality")]
       [Changelog(1)]
       public string Name { get; set; }
       /// <summary>
       /// The identification number of the medical speciality
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.NUMBER, Required = Required.AllowNull)]
       [ElementDocumentation("The identification number of the medical speciality")]
       [Changelog(1)]
       public string Number { get; set; }
       /// <summary>
       /// The short form of the medical speciality.
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.CODE, Required = Required.AllowNull)]
       [ElementDocumentation("Short form of the medical speciality")]
       [Changelog(1)]
       public string Code { get; set; }
   }
}
