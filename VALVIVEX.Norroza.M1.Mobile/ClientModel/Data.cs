/*
 * Wraps a payload as a header and body pair that Json.NET serializes under required keys, with
 * private setters so callers reach the two parts only through their own members.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
   using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
   using Newtonsoft.Json;
   
   [JsonObject]
   [ElementDocumentation("Represents different kinds of data")]
   [Changelog(2)]
   public class Data
   {
       private DataHeader _header;
       private DataBody _body;
   
       [JsonProperty(PropertyName = JsonPropertyName.HEADER, Required = Required.Always)]
       [ElementDocumentation("Contains meta-information about the data.")]
       [Changelog(2)]
       public DataHeader Header
       {
           get { return _header; }
           private set { _header = value; }
       }
   
       [JsonProperty(PropertyName = JsonPropertyName.BODY, Required = Required.Always)]
       [ElementDocumentation("Contains the data.")]
       [Changelog(2)]
       public DataBody Body
       {
           get { return _body; }
           private set { _body = value; }
       }
   
       /// <summary>
       /// Creates both parts up front, so a newly built instance never exposes a null Header or
       /// Body; deserialized JSON can still replace them.
       /// </summary>
       public Data()
       {
           Header = new DataHeader();
           Body = new DataBody();
       }
   }
}
