/*
 * Describes a payload by its MIME type and its name, both optional strings; it also keeps a
 * private, shared map from file extension to MIME type that is built once and reused by every
 * instance.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
   using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
   using Newtonsoft.Json;
   using System;
   using System.Collections.Generic;
   
   [JsonObject]
   [ElementDocumentation("Contains information about data")]
   [Changelog(2)]
   public class DataHeader
   {
       /// <summary>
       /// Guards the lazy setup of the shared map so that two threads can never both build and fill
       /// it.
       /// </summary>
       private static object padLock = new object();
       private static Dictionary<string, string> _knownMimeTypes;
       private string _mimeType;
       private string _name;
   
       /// <summary>
       /// Builds the map on the first read and returns the same instance afterwards; the lock is
       /// taken on every read, not just the first.
       /// </summary>
       private static Dictionary<string, string> AllMimeTypes
       {
           get {
               lock (padLock)
               {
                   // Only the first caller fills the map, which keeps Dictionary.Add from throwing
                   // on the duplicate keys a second fill would add.
                   if (_knownMimeTypes == null)
                   {
                       // Keys are lowercase extensions with a leading dot, and the default
                       // comparer is case-sensitive, so ".jpg" finds "image/jpeg" but ".JPG" or
                       // "jpg" finds nothing.
                       _knownMimeTypes = new Dictionary<string, string>();
                       // taken from http://msdn.microsoft.com/en-us/library/eb79s890(v=vs.110).aspx
                       _knownMimeTypes.Add(".jpe", "image/jpeg");
                       _knownMimeTypes.Add(".jpeg", "image/jpeg");
                       _knownMimeTypes.Add(".jpg", "image/jpeg");
                       _knownMimeTypes.Add(".bmp", "image/bmp");
                       _knownMimeTypes.Add(".gif", "image/gif");
                       _knownMimeTypes.Add(".png", "image/png");
                       _knownMimeTypes.Add(".tif", "image/tiff");
                       _knownMimeTypes.Add(".tiff", "image/tiff");
                   }
                   return _knownMimeTypes;
               }
           }
       }
   
       /// <summary>
       /// Gets and Mime-Type, that specifies the type of the data
       /// </summary>
       [JsonProperty(PropertyName = JsonPropertyName.CONTENTTYPE, Required = Required.AllowNull)]
       [ElementDocumentation("The mime-type of the data in the Body of a Data", Remarks = "With the help of the mime-type consumers can interpret the binary data in the Body property")]
       [Changelog(2)]
       public string MimeType
       {
           get { return _mimeType; }
           set {_mimeType = value; }
       }
   
       [JsonProperty(PropertyName = JsonPropertyName.NAME, Required = Required.AllowNull)]
       [ElementDocumentation("The name of the data that was given by origination system", Remarks = "This property is normaly used to provide the original filename to consumers")]
       [Changelog(2)]
       public string Name
       {
           get { return _name;}
           set { _name = value;}
       }
   }
}
