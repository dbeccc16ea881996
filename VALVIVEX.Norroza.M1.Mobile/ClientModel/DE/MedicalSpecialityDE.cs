/*
 * Germany-specific medical speciality that adds the physician's billing number to the inherited
 * members. The property appeared at API level 3, while the class is tagged level 1.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.DE;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.DE
{
    [JsonObject]
    [Changelog(1, null)]
    [ElementDocumentation("Represents a field of activity a physician is allowed to work in")]
    [Meaning("DE", "Fachgebiet, für das/in dem ein Arzt arbeiten darf (z.B. Orthopädie, Dermatologie)")]
    public class MedicalSpecialityDE : MedicalSpeciality
    {
        [Changelog(3, null)]
        [ElementDocumentation("Identification number of the physician for billing purposes")]
        [Meaning("DE", "Lebenslange Arztnummer")]
        [JsonProperty("LANR", Required = Required.AllowNull)]
        public string Lanr { get; set; }
    }
}
