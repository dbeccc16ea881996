/*
 * Holds a binary payload and the byte count it is expected to have; Json.NET writes the array as a
 * base64 string, and nothing here compares Length with the array's real size.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
   using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
   using Newtonsoft.Json;
   
   [JsonObject]
   [ElementDocumentation("Contains data")]
   [Changelog(2)]
   public class DataBody
   {
       /// <summary>
       /// Zero matches the empty array the body starts with.
       /// </summary>
       private long _length = 0;
   
       [JsonProperty(PropertyName = JsonPropertyName.DATA, Required = Required.AllowNull)]
       [ElementDocumentation("The base64 encoded binary data")]
       [Changelog(2)]
       public byte[] BinaryData
       {
           get { return _binaryData; }
           set { _binaryData = value; }
       }
   
       [JsonProperty(PropertyName = JsonPropertyName.LENGTH, Required = Required.Always)]
       [ElementDocumentation("The length in bytes of the data", Remarks = "This value contains the expected length of the data. If LENGTH and the length of data is different, something went wrong")]
       [Changelog(2)]
       public long Length
       {
           get { return _length; }
           set { _length = value; }
       }
   
       /// <summary>
       /// Starts as an empty array rather than null, so a new body holds zero bytes; a JSON null
       /// can still overwrite it because the key allows null.
       /// </summary>
       private byte[] _binaryData = new byte[] { };
   }
}
