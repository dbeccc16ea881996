namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
   using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
   using Newtonsoft.Json;
   
   /// <summary>
   /// Id must hold a value in the JSON. Address and OrderNr must appear but may be null. With a
   /// null OrderNr there is no display position, so code that sorts by it has to place such
   /// addresses itself.
   /// </summary>
   [JsonObject]
   [ElementDocumentation("Represents an e-mail address")]
   [Changelog(1)]
   public class EMailAddress
   {
       /// <summary>
       /// Id of the address
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.ID, Required = Required.Always)]
       [ElementDocumentation("Id of the address")]
       [Changelog(1)]
       public long Id { get; set; }
   
       /// <summary>
       /// A smtp address
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.ADDRESS, Required = Required.AllowNull)]
       [ElementDocumentation("A smtp address")]
       [Changelog(1)]
       public string Address { get; set; }
   
       /// <summary>
       /// The order in which the address is meant to be displayed.
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.ORDERNR, Required = Required.AllowNull)]
       [ElementDocumentation("The order in which the address is meant to be displayed")]
       [Changelog(1)]
       public long? OrderNr { get; set; }
   }
}
