/*
 * Turns a street address into coordinates through the Google geocoding web service. Encode builds
 * the request URL, MakeRequestAsJson performs a blocking GET and parses the body into a JObject,
 * GetStatus reduces the response's status field to one of the known codes, and GetLocation reads
 * the first result's position and formatted address. Any exception along the way, including a
 * non-OK status raised as GoogleServiceException, is caught in Encode and returned inside a
 * faulted EncodingResult rather than thrown to the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System.Net;
using Newtonsoft.Json.Linq;
using System.IO;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Web;

namespace GoogleService {
  /// <summary>
  /// Carries the service status string alongside the message, so callers can tell a quota refusal
  /// from an empty match.
  /// </summary>
  public class GoogleServiceException : Exception {
    /// <summary>
    /// Выдает статус ошибки. Описание статуса ошибки можно посмотреть по адресу:
    /// https://developers.google.com/maps/documentation/javascript/geocoding#GeocodingStatusCodes
    /// </summary>
    public string Status { get; private set; }

    internal GoogleServiceException(string status, string message)
      : base(message) {
      this.Status = status;
    }
  }

  /// <summary>
  /// Holds one geocoded point; the setters are internal, so only code in this assembly fills it.
  /// </summary>
  public class Location : ILocation {
    
    public string FormattedAddress { get; internal set; }

    public double Latitude { get; internal set; }

    public double Longitude { get; internal set; }
  }

  /// <summary>
  /// Предоставляет результат операции.
  /// </summary>
  public class EncodingResult : IEncodingResult {
    /// <summary>
    /// As Encode builds it, Faulted is true exactly when Exception is set and Location is null.
    /// </summary>
    public bool Faulted { get; set; }

    public Exception Exception { get; set; }

    public ILocation Location { get; set; }
  }

  public class GoogleGeocodingService : IGeocodingService {
    /// <summary>
    /// Значение показывает, был ли запрос в сервис отправлен с устройства с датчиком определения местоположения.
    /// </summary>
    private string sensor = "false";
    private const string SERVICE_ROOT = "http://maps.googleapis.com/maps/api/geocode";

    private const string SERVICE_STATUS_UNDEFINED = "UNDEFINED";
    private const string SERVICE_STATUS_OK = "OK";
    private const string SERVICE_STATUS_ZERO_RESULTS = "ZERO_RESULTS";
    private const string SERVICE_STATUS_OVER_QUERY_LIMIT = "OVER_QUERY_LIMIT";
    private const string SERVICE_STATUS_REQUEST_DENIED = "REQUEST_DENIED";
    private const string SERVICE_STATUS_INVALID_REQUEST = "INVALID_REQUEST";

    /// <summary>
    /// This is the list GetStatus checks against; UNDEFINED is not in it, so it arises only as the
    /// fallback.
    /// </summary>
    private static String[] SERVICE_STATUS_VALUES = { SERVICE_STATUS_OK, SERVICE_STATUS_ZERO_RESULTS,
                                                 SERVICE_STATUS_OVER_QUERY_LIMIT, SERVICE_STATUS_REQUEST_DENIED,
                                                 SERVICE_STATUS_INVALID_REQUEST};

    private static JObject MakeRequestAsJson(string urlFormat, params object[] parameter) {
      // The format arguments are substituted as given, so callers must encode them beforehand, as
      // Encode does for the address.
      WebRequest webRequest = System.Net.WebRequest.Create(string.Format(urlFormat, parameter));
      webRequest.Method = "GET";
      
      JObject json = null;
      
      Task<WebResponse> responseTask = webRequest.GetResponseAsync();
      // Блокирует поток пока выполняется операция
      Task.WaitAll(responseTask);
      // Если получен Exception, генерирует его
      if(responseTask.IsFaulted) {
        throw responseTask.Exception;
      }
      HttpWebResponse webResponse = responseTask.Result as HttpWebResponse;
      // О том, по каким параметрам можно обнаружить ошибку
      // https://developers.google.com/maps/documentation/geocoding/?hl=ru-RU#geocoding
      if (webResponse.StatusCode == HttpStatusCode.OK) {
        using (Stream stream = webResponse.GetResponseStream()) {
          json = Response.ReadObject<JObject>(new StreamReader(stream, Encoding.UTF8).ReadToEnd());
        }
      }
      return json;
    }

    private string GetStatus(JObject json) {
      try {
        // A missing status, a null json or a value outside the list all end as UNDEFINED; a null
        // json, for example, throws here and falls through to the empty catch.
        string status = json.Value<string>("status");
        foreach(string st in SERVICE_STATUS_VALUES) {
          if(string.Compare(status, st) == 0) {
            return status;
          }
        }
      }
      // Игнорируем любые ошибки при определении статуса ответа
      // Ответ будет неопределенным
      catch {
      }
      return SERVICE_STATUS_UNDEFINED;
    }

    private Location GetLocation(JObject json) {
      try {
        // Only the first result is used; with an empty array this is null, the next line throws,
        // and the catch below rewraps the error.
        JToken result = json.Value<JArray>("results").FirstOrDefault();
        JToken location = result.Value<JToken>("geometry").Value<JToken>("location");
        return new Location {
          Latitude = location.Value<double>("lat"),
          Longitude = location.Value<double>("lng"),
          FormattedAddress = result.Value<string>("formatted_address")
        };
      }
      catch(Exception e){
        // Any parsing failure, such as a missing geometry key or a non-numeric lat, surfaces as
        // InvalidDataException with the original error as its inner exception.
        throw new InvalidDataException("Unable to read location!", e);
      }
    }

    #region Implementation of IGeocodingService

    /// <summary>
    /// Конвертирует физ. адрес в координаты. Для этого делает запрос в сервис Google и
    /// парсит json ответ.
    /// </summary>
    /// <param name="address">
    /// Физ. адрес.
    /// </param>
    /// <returns>
    /// Возвращает результат операции с объектом Location. Объект содержат: Latitude, Longitude и FormatedAddress строку.
    /// </returns>
    public IEncodingResult Encode(string address) {
      try {
        JObject json = GoogleGeocodingService.MakeRequestAsJson("http://maps.googleapis.com/maps/api/geocode/" +
                                                                "json" +
                                                                "?address={0}" +
                                                                "&sensor={1}", UriEncoder.UriEncode(address), sensor);
        EncodingResult result = new EncodingResult { Exception = null, Faulted = false};        
        string status = GetStatus(json);
        // Anything other than OK counts as failure, so an address with no match yields a faulted
        // result whose exception has Status ZERO_RESULTS.
        if(status != SERVICE_STATUS_OK) {
          throw new GoogleServiceException(status, "The service failed with the following status: \"" + status + "\"");
        }
        result.Location = GetLocation(json);
        return result;
      } catch(Exception e) {
        // Encode does not throw, so callers must check Faulted before reading Location.
        return new EncodingResult { Exception = e, Faulted = true, Location = null };
      }
    }

    #endregion
  }
}
