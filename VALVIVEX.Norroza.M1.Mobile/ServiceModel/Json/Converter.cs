/*
 * Converts between the service's JSON replies and the client model objects, with a small reverse
 * path that writes patient file entries and their attachments back to JSON. Every JsonToXResponse
 * method creates its typed Response and lets FillResponseFromJson set the error code, messages and
 * the raw Data text. Only when ResponseInfo.Failed is false does it parse Data again, either as a
 * bare array or as an object holding a named array, and map each element with the small Parse
 * helpers. Date fields go through DeserializeDateTimeN or DeserializeDateTime with the caller's
 * server time zone, so each converter that reads dates takes that zone as a parameter. The public
 * static ServerTimeZone is shared by every caller of this class.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Linq;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json
{
    /// <summary>
    /// Diese Klasse beinhaltet Methoden zum konvertieren von Json-Objekten.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Serialisiert das übergebene Objekt in eine Json Zeichenfolge.
        /// </summary>
        /// <param name="obj">Das zu serialisierende Objekt</param>
        public static string Serialize(object obj)
        {
            // Json.NET is called with its default settings and no custom converters; the
            // hand-written JsonToX methods below read JObjects key by key and do not go through
            // this method.
            return JsonConvert.SerializeObject(obj);
        }
        /// <summary>
        /// Deserialisiert eine Json-Zeichenfolge als übergebenen Objekttyp.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            // Whatever Json.NET throws on malformed text or a type mismatch passes straight to the
            // caller; TryDeserialize wraps this call for callers that want a false result instead.
            return JsonConvert.DeserializeObject<T>(json);
        }
        /// <summary>
        /// Versucht den übergebenen Json-Objekttext als übergebenen Objekttyp zu deserialisieren.
        /// </summary>
        public static bool TryDeserialize<T>(string json, out T obj)
        {
            // An out parameter must be assigned on every path, the catch included, so it is set to
            // default(T) before the attempt.
            obj = default(T);
            try
            {
                // Valid JSON that is literally null, such as the text "null", gives default(T)
                // here and still reports true.
                obj = Deserialize<T>(json);
                return true;
            }
            catch
            {
                // Every exception type is swallowed, so a caller cannot tell malformed text from a
                // type mismatch; obj keeps default(T).
                return false;
            }
        }
        /// <summary>
        /// Passes the raw insurance-card text to the PatientInfo lookup and returns its nullable
        /// result unchanged; ParseDmpFlag below does the same for the DMP flag.
        /// </summary>
        static InsuranceCardSpecialPersonCategoryFlag? ParseSpecialPersonCategoryFlag(string value)
        {
            return PatientInfo.GetBesonderePersonenGruppeEnum(value);
        }//end ParseSpecialPersonCategoryFlag
        static InsuranceCardDmpFlag? ParseDmpFlag(string value)
        {
            return PatientInfo.GetDmpKennzeichenEnum(value);
        }//end ParseDmpFlag
        /// <summary>
        /// Accepts "true" and "T" in any case and the exact text "1" as true, and hands anything
        /// else to Boolean.TryParse, so "False" gives false and unknown text such as "yes" or "0"
        /// also gives false. defaultValue is used only for null, empty or whitespace input:
        /// ParseBool(" ", true) returns true, but ParseBool("yes", true) returns false.
        /// </summary>
        public static bool ParseBool(string value, bool defaultValue)
        {

            bool result = defaultValue;

            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }

            // value.Equals("1") is an exact ordinal match, so " 1" with a space is not caught
            // here; it falls through to Boolean.TryParse, which rejects it and yields false.
            if (string.Compare(value, "true", StringComparison.OrdinalIgnoreCase) == 0 ||
              value.Equals("1") ||
              string.Compare(value, "T", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = true;
            }
            else
            {
                // Boolean.TryParse accepts "True" or "False" in any case with surrounding
                // whitespace; when it fails, result is false, which the branch below keeps.
                if (!Boolean.TryParse(value, out result))
                {
                    result = false;
                }
            }

            return result;
        }//end ParseBool

        /// <summary>
        /// Differs from ParseBool in two ways. Null, empty or whitespace input returns null without
        /// looking at defaultValue. Text that is neither a true form nor accepted by bool.TryParse
        /// returns defaultValue. Examples: ("yes", true) gives true, ("", true) gives null,
        /// ("false", true) gives false, ("t", null) gives true.
        /// </summary>
        public static bool? ParseBoolN(string value, bool? defaultValue)
        {
            bool? result = false;
            bool boolResult = false;
            if(string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            if (string.Compare(value, "true", StringComparison.OrdinalIgnoreCase) == 0 ||
                value.Equals("1") || 
                string.Compare(value, "T", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = true;
            }
            else
            {
                if (!bool.TryParse(value, out boolResult))
                {
                    // Only text that bool.TryParse rejects reaches this branch, so defaultValue
                    // stands in for unknown words and never for blank input.
                    result = defaultValue;
                }
                else
                {
                    result = boolResult;
                }
            }
            return result;
        }//end ParseBoolN

        /// <summary>
        /// Shorthand used by nearly every field mapper below; null or blank input counts as false.
        /// </summary>
        public static bool ParseBool(string value)
        {
            return ParseBool(value, false);
        }//end ParseBool

        /// <summary>
        /// Enum.TryParse runs first and ignores case, so member names such as "female" match
        /// directly. Numeric text such as "7" is also accepted by Enum.TryParse even when no member
        /// has that value. Only when that parse fails are the single letters M, F, X and D tried,
        /// again ignoring case.
        /// </summary>
        private static Sex ParseSex(string value)
        {
            Sex result = Sex.Male;
            // When Enum.TryParse fails it overwrites result with default(Sex), the value 0 of the
            // enum. Input that matches none of the letters, including null, therefore returns that
            // value and not the Male assigned above.
            if (!Enum.TryParse<Sex>(value, true, out result))
            {
                
                if (string.Compare(value, "M", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    result = Sex.Male;
                }
                else if (string.Compare(value, "F", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    result = Sex.Female;
                }
                else if (string.Compare(value, "X", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    result = Sex.Undetermined;
                }
                else if (string.Compare(value, "D", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    result = Sex.Divers;
                }
            }
            return result;
        }//end ParseSex

        /// <summary>
        /// Blank text becomes null. Anything else goes through Convert.ChangeType under the current
        /// culture, so "42" read as long gives 42. Text that does not fit T, such as "abc" or a
        /// number beyond short's range for MAXWAITTIME, makes ChangeType throw, and nothing in this
        /// class catches that, so the whole response conversion fails.
        /// </summary>
        private static T? ParseNullable<T>(string value) where T : struct, IComparable
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Gibt das Ergebnis einer JObject auf der übergebenen Eigenschaft zurück.
        /// </summary>
        /// <param name="jobject">Gibt das zu untersuchende JObject an.</param>
        /// <param name="propertyName">Gibt die Eigenschaft als Schlüssel im JObject an.</param>
        internal static JArray GetJArraySafe(JObject jobject, string propertyName)
        {
            // Returns null both when the property is missing and when it holds something other
            // than an array. jobject itself must not be null.
            return jobject.GetValue(propertyName) as JArray;
        }
        /// <summary>
        /// Gibt das Ergebnis einer JObject auf der übergebenen Eigenschaft zurück.
        /// </summary>
        /// <param name="jobject">Gibt das zu untersuchende JObject an.</param>
        /// <param name="propertyName">Gibt die Eigenschaft als Schlüssel im JObject an.</param>
        internal static JObject GetJObjectSafe(JObject jobject, string propertyName)
        {
            // The object counterpart of GetJArraySafe, used for the HEADER, BODY and ATTRIBUTES
            // parts of file entries and for SUPPORTEDAPIS-style lookups.
            return jobject.GetValue(propertyName) as JObject;
        }

        /// <summary>
        /// Reads an optional date. A missing key, a token that is not a plain value, a JSON null
        /// and blank text all give null instead of an exception. Otherwise Json.NET converts the
        /// value to DateTime, and the result goes through Time.ConvertTime with the server zone and
        /// DateTimeHandling.Local. Every optional date in this class, such as DATEOFBIRTH or
        /// IMAGEUPDATE, is read this way.
        /// </summary>
        internal static DateTime? DeserializeDateTimeN(JToken token, string key, TimeZoneInfo serverTimeZone)
        {
            // An object or array stored under the key fails the JValue cast and is treated like a
            // missing value, giving null.
            JValue tempJValue = token[key] as JValue;
            if (tempJValue == null ||
                tempJValue.Value == null ||
                string.IsNullOrWhiteSpace(tempJValue.Value.ToString()))
            {
                return null;
            }
            DateTime? result = token.Value<DateTime?>(key);
            if (result.HasValue)
            {
                // Every optional date reaches this one call, so a change to the time handling here
                // changes all of them at once; DeserializeDateTime makes the matching call for
                // required dates.
                return Time.ConvertTime(result.Value, serverTimeZone, DateTimeHandling.Local);
            }
            return result;
        }

        /// <summary>
        /// Strict counterpart for dates an entry must carry: CREATED, EFFECTIVEDATE and
        /// MEDICATIONSTART. A missing key or blank text throws InvalidCastException. None of the
        /// callers catch it, so one bad entry aborts the whole response conversion.
        /// </summary>
        private static DateTime DeserializeDateTime(JToken token, string key, TimeZoneInfo serverTimeZone)
        {
            JValue tempJValue = token[key] as JValue;
            if (tempJValue == null)
            {
                throw new InvalidCastException();
            }
            if (string.IsNullOrWhiteSpace(tempJValue.Value.ToString()))
            {
                throw new InvalidCastException();
            }
            // Uses the same Time.ConvertTime call and DateTimeHandling.Local as the nullable
            // variant, so required and optional dates end up in the same form.
            return Time.ConvertTime(token.Value<DateTime>(key), serverTimeZone, DateTimeHandling.Local);
        }

        /// <summary>
        /// Writes the ISO 8601 round-trip pattern "O", which keeps fractional seconds and writes an
        /// offset part that depends on the value's Kind. Null maps to null, not to an empty string.
        /// </summary>
        private static string SerializeDateTime(DateTime? dateTime)
        {
            if (dateTime == null)
            {
                return null;
            }
            return dateTime.Value.ToString("O");
        }
        #region Response

        /// <summary>
        /// Füllt das Response-Objekt mit den aus Json enthaltenen Werten.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        /// <param name="response">Die zu befüllende Response</param>
        public static void FillResponseFromJson(JObject jobject, ref Response response)
        {
            // ErrorCode may arrive as a string or a number; Value<string> turns a number into its
            // digits, so both shapes go through the same integer parse.
            string tempStr = jobject.Value<string>("ErrorCode");
            if (!string.IsNullOrWhiteSpace(tempStr))
            {
                int tempInt = 0;
                if (int.TryParse(tempStr, out tempInt))
                {
                    // A code that exists as an ErrorCode member is used as it is; parsing its
                    // decimal string gives the same member as a direct cast would.
                    if (Enum.IsDefined(typeof(ErrorCode), tempInt))
                    {
                        response.ResponseInfo.ErrorCode = (ErrorCode)Enum.Parse(typeof(ErrorCode), "" + tempInt);
                    }
                    else
                    {
                        // Codes that are not members are sorted by range: above 500 gives E500,
                        // 401 to 500 gives E400, 0 or 201 to 400 gives E200_OK, and 1 to 200 or a
                        // negative code gives E400. Examples, if these are not members: 503
                        // becomes E500_Internal_Server_Error, 302 becomes E200_OK, 150 becomes
                        // E400_Bad_Request.
                        if (tempInt > 500)
                        {
                            response.ResponseInfo.ErrorCode = ErrorCode.E500_Internal_Server_Error;
                        }
                        else if (tempInt > 400)
                        {
                            response.ResponseInfo.ErrorCode = ErrorCode.E400_Bad_Request;
                        }
                        else if (tempInt == 0 || tempInt > 200)
                        {
                            response.ResponseInfo.ErrorCode = ErrorCode.E200_OK;
                        }
                        else
                        {
                            response.ResponseInfo.ErrorCode = ErrorCode.E400_Bad_Request;
                        }
                    }
                }
                else
                {
                    // A non-numeric ErrorCode such as "abc" is taken as a bad request.
                    response.ResponseInfo.ErrorCode = ErrorCode.E400_Bad_Request;
                }
            }
            else
            {
                // Without an ErrorCode the outcome rests on IsFaulted alone; a missing IsFaulted
                // reads as false and gives E200_OK.
                if (jobject.Value<bool>("IsFaulted"))
                {
                    response.ResponseInfo.ErrorCode = ErrorCode.E400_Bad_Request;
                }
                else
                {
                    response.ResponseInfo.ErrorCode = ErrorCode.E200_OK;
                }
            }
            // Error comes in two shapes: an object with InternalMessage and UserMessage, or a
            // plain value that is stored whole as InternalMessage.
            JObject errorObject = jobject.GetValue("Error") as JObject;
            if (errorObject != null)
            {
                var tempVal = errorObject.GetValue("InternalMessage") as JValue;
                // A missing key and an explicit JSON null both set the message to null rather than
                // keeping earlier text.
                if (tempVal == null || tempVal.Value == null)
                {
                    response.ResponseInfo.Error.InternalMessage = null;
                }
                else
                {
                    // JValue.ToString gives the raw text of a string without JSON quotes, and the
                    // formatted value of a number or boolean.
                    response.ResponseInfo.Error.InternalMessage = tempVal.ToString();
                }
                tempVal = errorObject.GetValue("UserMessage") as JValue;
                if (tempVal == null || tempVal.Value == null)
                {
                    response.ResponseInfo.Error.UserMessage = null;
                }
                else
                {
                    response.ResponseInfo.Error.UserMessage = errorObject.Value<string>("UserMessage");
                }
            }
            else
            {
                // If Error is absent altogether this stores null; UserMessage keeps whatever the
                // Response constructor left in it.
                response.ResponseInfo.Error.InternalMessage = jobject.Value<string>("Error");
            }

            // Data and DataType are cleared first, so a failure inside either try block below
            // leaves null rather than the constructor's values.
            response.ResponseInfo.Data = null;
            response.ResponseInfo.DataType = null;
            //Setzen der Daten
            try
            {
                JToken result = null;
                JObject data = null;
                // The payload key is upper-case DATA while the type key below is DataType, and
                // JObject.TryGetValue matches names case-sensitively.
                if (jobject.TryGetValue("DATA", out result))
                {
                    data = result as JObject;
                }
                if (result == null || result.Type == JTokenType.Null)
                {
                    response.ResponseInfo.Data = null;
                }
                else
                {
                    // Data keeps the payload as text: a string payload as its raw content, an
                    // object or array as JSON text. The typed converters below parse this text
                    // again with Response.ReadObject or JObject.Parse.
                    response.ResponseInfo.Data = result.ToString();
                }
            }
            catch (Exception)
            {
            }
            // Each block has its own try, so a problem with DATA does not stop DataType from being
            // read; exceptions in both are swallowed.
            try
            {
                JToken result = null;
                if (jobject.TryGetValue("DataType", out result))
                {
                    // Stored as text even when the service sends a number; a JSON null under
                    // DataType becomes an empty string through JValue.ToString.
                    response.ResponseInfo.DataType = result.ToString();
                }
                else
                {
                    response.ResponseInfo.DataType = null;
                }
            }
            catch (Exception)
            {
            }
        }//end FillResponseFromJson
        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static Response JsonToResponse(JObject jobject)
        {
            // Base case with no payload mapping: Data and DataType stay on ResponseInfo as text
            // for the caller to read.
            Response response = new Response();
            // FillResponseFromJson only fills the object it receives and does not replace it, so
            // the instance created above is the one returned.
            FillResponseFromJson(jobject, ref response);
            return response;
        }//end JsonToResponse
        #endregion

        #region PatientImageResponse
        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static PatientImageResponse JsonToPatientImageResponse(JObject jobject)
        {
            // Declared as the base type because FillResponseFromJson takes ref Response and a ref
            // argument must match exactly; the casts below recover the derived type. Every JsonToX
            // response method in this class follows this pattern.
            Response response = new PatientImageResponse();
            FillResponseFromJson(jobject, ref response);
            // Payload mapping runs only for successful responses; a failed response comes back
            // with its error info and Image left unset.
            if (!response.ResponseInfo.Failed)
            {
                if (response.ResponseInfo.Data != null)
                {
                    string base64ImgString = string.Empty;
                    try
                    {
                        // Data is first tried as an object holding PATIENTIMAGE. A plain base64
                        // payload is not a JSON object, so JObject.Parse throws and the catch
                        // below decodes Data itself.
                        var tempJObject = JObject.Parse(response.ResponseInfo.Data);
                        if (tempJObject != null)
                        {
                            // A missing PATIENTIMAGE gives null, which leaves Image null instead
                            // of decoding anything.
                            base64ImgString = tempJObject.Value<string>("PATIENTIMAGE");
                        }
                        else
                        {
                            base64ImgString = response.ResponseInfo.Data;
                        }
                    }
                    catch
                    {
                        // The decode after this block uses Convert.FromBase64String, which throws
                        // on text that is not valid base64; that exception is not caught in this
                        // method.
                        base64ImgString = response.ResponseInfo.Data;
                    }
                    ((PatientImageResponse)response).Image = base64ImgString == null ? null : Convert.FromBase64String(base64ImgString);
                }
            }
            return (PatientImageResponse)response;
        }//end JsonToPatientImageResponse
        #endregion

        #region ValidateResponse

        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static ValidateResponse JsonToValidateResponse(JObject jobject)
        {
            Response response = new ValidateResponse();
            FillResponseFromJson(jobject, ref response);
            // Valid is only assigned for successful responses; a failed one keeps whatever
            // ValidateResponse starts with.
            if (!response.ResponseInfo.Failed)
            {
                bool validateResult = false;
                try
                {
                    // A bare payload such as "1" or "true" is not a JSON object, so JObject.Parse
                    // throws and the catch reads Data directly, giving true. When Data is null the
                    // parse also throws, the catch calls ParseBool(null), and Valid ends as false.
                    var tempJObject = JObject.Parse(response.ResponseInfo.Data);
                    if (tempJObject != null)
                    {
                        // VALIDATEUSER goes through ParseBool, so a missing key, "0" or "no" all
                        // count as not valid.
                        validateResult = ParseBool(tempJObject.Value<string>("VALIDATEUSER"));
                    }
                    else
                    {
                        validateResult = ParseBool(response.ResponseInfo.Data);
                    }
                }
                catch
                {
                    validateResult = ParseBool(response.ResponseInfo.Data);
                }
                ((ValidateResponse)response).Valid = validateResult;
            }
            return (ValidateResponse)response;
        }//end JsonToValidateResponse
        #endregion

        #region AppointmentLists
        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static AppointmentListsResponse JsonToAppointmentListsResponse(JObject jobject)
        {
            Response response = new AppointmentListsResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<AppointmentList> appointmentLists = new List<AppointmentList>();
                // Data may be a bare array or an object that wraps the array under
                // APPOINTMENTLISTS. ReadObject returns null instead of throwing when Data cannot
                // be read as the requested type, and that null is what moves control to the
                // wrapped form.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("APPOINTMENTLISTS");
                    }
                }
                // With neither form present the result is an empty array, never null, for a
                // successful response.
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        AppointmentList appointmentList = new AppointmentList();
                        appointmentList.Name = token.Value<string>("NAME");
                        // Missing numeric keys read as 0 through Value<long> and Value<int>, so an
                        // entry without ID is kept with Id 0.
                        appointmentList.Id = token.Value<long>("ID");
                        appointmentList.PracticeId = token.Value<long>("PRACTICEID");
                        appointmentList.ItemCount = token.Value<int>("ITEMCOUNT");
                        appointmentLists.Add(appointmentList);
                    }
                }
                ((AppointmentListsResponse)response).AppointmentLists = appointmentLists.ToArray();
            }
            return (AppointmentListsResponse)response;
        }//end JsonToAppointmentListsResponse
        #endregion

        #region AppointmentItems
        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static AppointmentListItemsResponse JsonToAppointmentListItemsResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            Response response = new AppointmentListItemsResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<AppointmentListItem> appointmentListItems = new List<AppointmentListItem>();
                // Same two payload forms as the appointment lists, here with the wrapper key
                // APPOINTMENTLISTITEMS.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("APPOINTMENTLISTITEMS");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        AppointmentListItem appointmentListItem = new AppointmentListItem();
                        appointmentListItem.Id = token.Value<long>("ID");
                        // Appointment and the other dates of an item are optional and come back
                        // null when missing or blank.
                        appointmentListItem.Appointment = DeserializeDateTimeN(token, "APPOINTMENT", serverTimeZone);
                        // PATIENTID is read as text and converted, so a missing or blank id stays
                        // null instead of becoming 0.
                        appointmentListItem.PatientId = ParseNullable<long>(token.Value<string>("PATIENTID"));
                        // SEX goes through ParseSex, so unknown or missing text gives the 0 value
                        // of Sex.
                        appointmentListItem.Sex = ParseSex(token.Value<string>("SEX"));
                        appointmentListItem.Surname = token.Value<string>("SURNAME");
                        appointmentListItem.Forename = token.Value<string>("FORENAME");
                        appointmentListItem.Comment = token.Value<string>("COMMENT");
                        appointmentListItem.DateOfBirth = DeserializeDateTimeN(token, "DATEOFBIRTH", serverTimeZone);
                        appointmentListItem.PatientImageUpdate = DeserializeDateTimeN(token, "IMAGEUPDATE", serverTimeZone);
                        appointmentListItems.Add(appointmentListItem);
                    }
                }
                ((AppointmentListItemsResponse)response).AppointmentListItems = appointmentListItems.ToArray();
            }
            return (AppointmentListItemsResponse)response;
        }//end JsonToAppointmentListItemsResponse
        #endregion

        #region WaitingLists
        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static WaitingListsResponse JsonToWaitingListsResponse(JObject jobject)
        {
            Response response = new WaitingListsResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<WaitingList> waitingLists = new List<WaitingList>();
                // Wrapper key WAITINGLISTS when Data is an object rather than a bare array.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("WAITINGLISTS");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        WaitingList waitingList = new WaitingList();
                        waitingList.Name = token.Value<string>("NAME");
                        waitingList.Id = token.Value<long>("ID");
                        waitingList.PracticeId = token.Value<long>("PRACTICEID");
                        waitingList.ItemCount = token.Value<int>("ITEMCOUNT");
                        // DEFAULTLIST is true only for the ParseBool true forms ("true", "T",
                        // "1"); blank or missing values give false through the else branch.
                        string defaultList = token.Value<string>("DEFAULTLIST");
                        if (!string.IsNullOrWhiteSpace(defaultList))
                        {
                            waitingList.DefaultList = Converter.ParseBool(defaultList);
                        }
                        else
                        {
                            waitingList.DefaultList = false;
                        }
                        waitingLists.Add(waitingList);
                    }
                }
                ((WaitingListsResponse)response).WaitingLists = waitingLists.ToArray();
            }
            return (WaitingListsResponse)response;
        }//end JsonToWaitingListsResponse
        #endregion

        #region WaitingListItems
        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static WaitingListItemsResponse JsonToWaitingListItemsResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            Response response = new WaitingListItemsResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<WaitingListItem> waitingListItems = new List<WaitingListItem>();
                // Wrapper key WAITINGLISTITEMS when Data is an object rather than a bare array.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("WAITINGLISTITEMS");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        WaitingListItem waitingListItem = new WaitingListItem();

                        waitingListItem.Id = token.Value<long>("ID");
                        waitingListItem.Appointment = DeserializeDateTimeN(token, "APPOINTMENT", serverTimeZone);
                        // ARRIVAL is optional like the other dates of a waiting-list item.
                        waitingListItem.Arrival = DeserializeDateTimeN(token, "ARRIVAL", serverTimeZone);
                        waitingListItem.DateOfBirth = DeserializeDateTimeN(token, "DATEOFBIRTH", serverTimeZone);
                        waitingListItem.Forename = token.Value<string>("FORENAME");
                        waitingListItem.PatientId = ParseNullable<long>(token.Value<string>("PATIENTID"));
                        waitingListItem.Reason = token.Value<string>("REASON");
                        waitingListItem.Sex = ParseSex(token.Value<string>("SEX"));
                        waitingListItem.Surname = token.Value<string>("SURNAME");
                        // WAITINGLISTID is a plain long, so a missing value reads as 0, unlike the
                        // nullable PATIENTID above.
                        waitingListItem.WaitingListId = token.Value<long>("WAITINGLISTID");
                        // EMERGENCY counts as true only for the ParseBool true forms; missing
                        // means not an emergency.
                        waitingListItem.Emergency = ParseBool(token.Value<string>("EMERGENCY"));
                        waitingListItem.PatientImageUpdate = DeserializeDateTimeN(token, "IMAGEUPDATE", serverTimeZone);
                        // MAXWAITTIME is parsed as a 16-bit short; blank gives null, and "30"
                        // gives 30.
                        waitingListItem.MaxWaitingTime = ParseNullable<short>(token.Value<string>("MAXWAITTIME"));
                        
                        waitingListItems.Add(waitingListItem);
                    }
                }
                ((WaitingListItemsResponse)response).WaitingListItems = waitingListItems.ToArray();
            }
            return (WaitingListItemsResponse)response;
        }//end JsonToWaitingListItemsResponse
        #endregion

        #region RecallLists
        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static RecallListsResponse JsonToRecallListsResponse(JObject jobject)
        {
            Response response = new RecallListsResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<RecallList> recallLists = new List<RecallList>();
                // Wrapper key RECALLLISTS when Data is an object rather than a bare array.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("RECALLLISTS");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        RecallList recallList = new RecallList();
                        recallList.Name = token.Value<string>("NAME");
                        recallList.Id = token.Value<long>("ID");
                        recallList.PracticeId = token.Value<long>("PRACTICEID");
                        recallList.ItemCount = token.Value<int>("ITEMCOUNT");
                        recallLists.Add(recallList);
                    }
                }
                ((RecallListsResponse)response).RecallLists = recallLists.ToArray();
            }
            return (RecallListsResponse)response;
        }//end JsonToRecallListsResponse
        #endregion

        #region RecallListItems
        /// <summary>
        /// Builds one recall entry with the same field rules as the other list items: ids from text
        /// through ParseNullable, dates optional, sex through ParseSex.
        /// </summary>
        private static RecallListItem JsonToRecallListItem(JObject jobject, TimeZoneInfo serverTimeZone)
        {

            return new RecallListItem()
            {
                Id = jobject.Value<long>("ID"),
                Recall = DeserializeDateTimeN(jobject, "RECALL", serverTimeZone),//Serverzeit
                DateOfBirth = DeserializeDateTimeN(jobject, "DATEOFBIRTH", serverTimeZone),//Serverzeit
                Forename = jobject.Value<string>("FORENAME"),
                PatientId = ParseNullable<long>(jobject.Value<string>("PATIENTID")),
                Description = jobject.Value<string>("DESCRIPTION"),
                Sex = ParseSex(jobject.Value<string>("SEX")),
                Surname = jobject.Value<string>("SURNAME"),
                RecallListId = jobject.Value<long>("RECALLLISTID"),
                PatientImageUpdate = DeserializeDateTimeN(jobject, "IMAGEUPDATE", serverTimeZone),//Serverzeit
            };
        }
        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static RecallListItemsResponse JsonToRecallListItemsResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            Response response = new RecallListItemsResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<RecallListItem> recallListItems = new List<RecallListItem>();
                // Wrapper key RECALLLISTITEMS when Data is an object rather than a bare array;
                // entries are added in array order.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("RECALLLISTITEMS");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        var item = JsonToRecallListItem(token as JObject, serverTimeZone);
                        if (item != null)
                        {
                            recallListItems.Add(item);
                        }
                    }
                }
                ((RecallListItemsResponse)response).RecallListItems = recallListItems.ToArray();
            }
            return (RecallListItemsResponse)response;
        }//end JsonToRecallListItemsResponse
        #endregion RecallListItems

        #region PatientInfoResponse
        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static PatientInfoResponse JsonToPatientInfoResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            Response response = new PatientInfoResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                // Only the object form is accepted; Data that cannot be read as an object returns
                // the response with Patient unset.
                JObject tempJObject = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                if (tempJObject == null)
                {
                    return (PatientInfoResponse)response;
                }
                JObject jobjectData = null;
                JToken tempToken = null;
                // The patient may be wrapped under PATIENT or be the object itself. A PATIENT
                // value that is not an object leaves jobjectData null and ends the mapping with
                // Patient unset.
                if (tempJObject.TryGetValue("PATIENT", out tempToken))
                {
                    jobjectData = tempToken as JObject;
                }
                else
                {
                    jobjectData = tempJObject;
                }
                if (jobjectData == null)
                {
                    return (PatientInfoResponse)response;
                }
                PatientInfo patientInfo = new PatientInfo();
                patientInfo.Id = jobjectData.Value<long>("ID");
                // ENTITYID is a plain long separate from ID; both read as 0 when missing.
                patientInfo.EntityId = jobjectData.Value<long>("ENTITYID");
                patientInfo.DateOfBirth = DeserializeDateTimeN(jobjectData, "DATEOFBIRTH", serverTimeZone);
                patientInfo.Forename = jobjectData.Value<string>("FORENAME");
                patientInfo.InsuranceCompany = jobjectData.Value<string>("INSURANCECOMPANY");
                patientInfo.InsuranceNr = jobjectData.Value<string>("INSURANCENR");
                patientInfo.Sex = ParseSex(jobjectData.Value<string>("SEX"));
                patientInfo.Surname = jobjectData.Value<string>("SURNAME");
                patientInfo.PatientImageUpdate = DeserializeDateTimeN(jobjectData, "IMAGEUPDATE", serverTimeZone);
                patientInfo.Title = jobjectData.Value<string>("TITLE");
                patientInfo.Affix = jobjectData.Value<string>("AFFIX");
                // GLOBAL_ID is the only key here written with an underscore.
                patientInfo.GlobalIdentifier = jobjectData.Value<string>("GLOBAL_ID");
                ((PatientInfoResponse)response).Patient = patientInfo;
                // Patient is attached to the response before the contact lists are built, and the
                // arrays below are filled on that same object.
                var addressesJArray = jobjectData.Value<JArray>("ADDRESSES");
                List<Address> addresses = new List<Address>();
                if (addressesJArray != null &&
                    addressesJArray.Count > 0)
                {
                    foreach (var addressToken in addressesJArray)
                    {
                        // Entries that are not objects become null elements, because JsonToAddress
                        // returns null for them, so the array length always matches the JSON
                        // array. The phone and e-mail loops below behave the same way.
                        addresses.Add(JsonToAddress(addressToken as JObject));
                    }
                }
                patientInfo.Addresses = addresses.ToArray();

                var phoneNumbersJArray = jobjectData.Value<JArray>("PHONENUMBERS");
                List<PhoneNumber> phoneNumbers = new List<PhoneNumber>();
                if (phoneNumbersJArray != null &&
                    phoneNumbersJArray.Count > 0)
                {
                    foreach (var phoneToken in phoneNumbersJArray)
                    {
                        // Each phone entry is mapped by JsonToPhoneNumber, which also turns the
                        // one-letter TYPE into a PhoneNumberType.
                        phoneNumbers.Add(JsonToPhoneNumber(phoneToken as JObject));
                    }
                }
                patientInfo.PhoneNumbers = phoneNumbers.ToArray();

                var emailJArray = jobjectData.Value<JArray>("EMAILADDRESSES");
                List<EMailAddress> emails = new List<EMailAddress>();
                if (emailJArray != null &&
                    emailJArray.Count > 0)
                {
                    foreach (var emailToken in emailJArray)
                    {
                        emails.Add(JsonToEMailAddress(emailToken as JObject));
                    }
                }
                patientInfo.EMailAddresses = emails.ToArray();
                // READMODEIC, DMPFLAGIC and SPECIALPERSONCATEGORYFLAGIC are passed as raw text to
                // the PatientInfo lookups. LASTREADDATEIC is an optional date like the others.
                patientInfo.ReadModeInsuranceCard = PatientInfo.GetReadModeInsuranceCardEnum(jobjectData.Value<string>("READMODEIC"));
                patientInfo.LastReadDateInsuranceCard = DeserializeDateTimeN(jobjectData, "LASTREADDATEIC", serverTimeZone);
                patientInfo.DmpFlagInsuranceCard = ParseDmpFlag(jobjectData.Value<string>("DMPFLAGIC"));
                patientInfo.SpecialPersonCategoryFlagInsuranceCard = ParseSpecialPersonCategoryFlag(jobjectData.Value<string>("SPECIALPERSONCATEGORYFLAGIC"));
            }
            return (PatientInfoResponse)response;
        }//end JsonToPatientInfoResponse
        #endregion

        #region Json fragments..
        /// <summary>
        /// Erstellt ein Address-Objekt anhand des übergebenen JObject.
        /// </summary>
        /// <param name="jobject">Das JObject ist im FailSave gehalten der Dienst darf kundeine falschen Daten liefern.</param>
        public static Address JsonToAddress(JObject jobject)
        {
            // Null in gives null out, so callers can pass array entries through an as-cast without
            // checking them first.
            if (jobject == null)
            {
                return null;
            }
            // ORDERNR is read as long?, so a missing or null value stays null, while a missing ID
            // becomes 0.
            return new Address
            {
                Id = jobject.Value<long>("ID"),
                Affix = jobject.Value<string>("AFFIX"),
                City = jobject.Value<string>("CITY"),
                Country = jobject.Value<string>("COUNTRY"),
                District = jobject.Value<string>("DISTRICT"),
                Number = jobject.Value<string>("NUMBER"),
                OrderNr = jobject.Value<long?>("ORDERNR"),
                POBox = jobject.Value<string>("POBOX"),
                Street = jobject.Value<string>("STREET"),
                ZipCode = jobject.Value<string>("ZIPCODE")
            };
        }//end JsonToAddress
        /// <summary>
        /// Erstellt ein PhoneNumber-Objekt anhand des übergebenen JObject.
        /// </summary>
        /// <param name="jobject">Das JObject ist im FailSave gehalten der Dienst darf kundeine falschen Daten liefern.</param>
        public static PhoneNumber JsonToPhoneNumber(JObject jobject)
        {
            // Null in gives null out, matching JsonToAddress.
            if (jobject == null)
            {
                return null;
            }
            // Type starts as Unknown and is replaced from TYPE below.
            var result = new PhoneNumber
            {
                Id = jobject.Value<long>("ID"),
                AreaCode = jobject.Value<string>("AREACODE"),
                Code = jobject.Value<string>("CODE"),
                CountryCode = jobject.Value<string>("COUNTRYCODE"),
                Type = PhoneNumberType.Unknown,
                Description = jobject.Value<string>("DESCRIPTION"),
                OrderNr = jobject.Value<long?>("ORDERNR")
            };
            string tempStr = jobject.Value<string>("TYPE");
            // TYPE is a single letter compared without case: p is Phone, f is Fax, c is Cellphone,
            // m is Modem. Null or any other text, such as "x" or "phone", gives Unknown.
            if (string.Compare(tempStr, "p", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result.Type = PhoneNumberType.Phone;
            }
            else if (string.Compare(tempStr, "f", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result.Type = PhoneNumberType.Fax;
            }
            else if (string.Compare(tempStr, "c", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result.Type = PhoneNumberType.Cellphone;
            }
            else if (string.Compare(tempStr, "m", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result.Type = PhoneNumberType.Modem;
            }
            else
            {
                result.Type = PhoneNumberType.Unknown;
            }
            return result;
        }//end JsonToPhoneNumber
        /// <summary>
        /// Erstellt ein EMailAddress-Objekt anhand des übergebenen JObject.
        /// </summary>
        /// <param name="jobject">Das JObject ist im FailSave gehalten der Dienst darf kundeine falschen Daten liefern.</param>
        public static EMailAddress JsonToEMailAddress(JObject jobject)
        {
            // Null in gives null out, matching the other contact mappers.
            if (jobject == null)
            {
                return null;
            }
            return new EMailAddress
            {
                Id = jobject.Value<long>("ID"),
                Address = jobject.Value<string>("ADDRESS"),
                OrderNr = jobject.Value<long?>("ORDERNR")
            };
        }//end JsonToEMailAddress

        /// <summary>
        /// Konvertiert ein JObject in ein API-Info.
        /// </summary>
        private static ApiInfo JsonToApiInfo(JObject item)
        {
            // A missing LEVEL reads as 0 through Value<int>.
            return new ApiInfo()
            {
                Name = item.Value<string>("NAME"),
                Level = item.Value<int>("LEVEL")
            };
        }//end JsonToApiInfo

        #endregion

        #region PracticeItems
        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Practice-Objekt.
        /// </summary>
        /// <param name="item">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Practice-Objektes.</param>
        public static Practice JsonToPractice(JObject item)
        {
            // Nested ESTABLISHMENTS are practices of the same shape and go through this method
            // recursively, so the depth of the result follows the nesting in the JSON.
            Practice result = new Practice();
            result.Id = item.Value<long>("ID");
            result.Name = item.Value<string>("NAME");
            var addressJArray = item.Value<JArray>("ADDRESSES");
            List<Address> addresses = new List<Address>();
            if (addressJArray != null &&
                addressJArray.Count > 0)
            {
                foreach (var addressToken in addressJArray)
                {
                    // Address entries that are not objects become null elements through
                    // JsonToAddress.
                    addresses.Add(JsonToAddress(addressToken as JObject));
                }
            }
            result.Addresses = addresses.ToArray();
            var estabJArray = item.Value<JArray>("ESTABLISHMENTS");
            List<Practice> establishments = new List<Practice>();
            if (estabJArray != null &&
                estabJArray.Count > 0)
            {
                foreach (var estabToken in estabJArray)
                {
                    establishments.Add(JsonToPractice(estabToken as JObject));
                }
            }
            // Establishments is always an array, empty when ESTABLISHMENTS is missing or empty.
            result.Establishments = establishments.ToArray();
            return result;
        }//end JsonToPractice
        /// <summary>
        /// Erstellt aus dem JArray eine Liste von spezifizierten Practice-Objekten.
        /// </summary>
        /// <param name="array">Das von dem Webdienst im FailSave format erstellte JArray beinhaltet die Werte der Practice-Objekte.</param>
        public static IEnumerable<Practice> JsonToPractice(JArray array)
        {
            // Keeps the order of the array; each element goes through the single-object overload.
            List<Practice> result = new List<Practice>();
            foreach (var item in array)
            {
                result.Add(JsonToPractice(item as JObject));
            }
            return result;
        }//end JsonToPractice
        #endregion PracticeItems

        #region PracticesResponse
        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static PracticesResponse JsonToPracticesResponse(JObject jobject)
        {
            Response response = new PracticesResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                // Wrapper key PRACTICES when Data is an object rather than a bare array.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("PRACTICES");
                    }
                }
                // Practices is always set on success, and is an empty array when no array was
                // found.
                if (jarray != null)
                {
                    ((PracticesResponse)response).Practices = JsonToPractice(jarray).ToArray();
                }
                else
                {
                    ((PracticesResponse)response).Practices = new Practice[0];
                }
            }
            return (PracticesResponse)response;
        }//end JsonToPracticesResponse
        #endregion PracticesResponse

        #region UserConfigurationInfo

        /// <summary>
        /// Erstellt aus dem JObject ein spezifiziertes Response-Objekt.
        /// </summary>
        /// <param name="jobject">Das von dem Webdienst im FailSave format erstellte JObject beinhaltet die Werte des Response-Objektes.</param>
        public static UserConfigurationInfoResponse JsonToUserConfigurationInfoResponse(JObject jobject)
        {
            Response response = new UserConfigurationInfoResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<UserConfigurationInfo> userConfigurationInfos = new List<UserConfigurationInfo>();
                // Wrapper key EMPLOYEECONFIGURATION when Data is an object; each entry gives only
                // ID and NAME.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("EMPLOYEECONFIGURATION");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        UserConfigurationInfo userConfigInfo = new UserConfigurationInfo();
                        userConfigInfo.Id = token.Value<long>("ID");
                        userConfigInfo.Name = token.Value<string>("NAME");
                        userConfigurationInfos.Add(userConfigInfo);
                    }
                }
                ((UserConfigurationInfoResponse)response).UserConfigurations = userConfigurationInfos.ToArray();
            }
            return (UserConfigurationInfoResponse)response;
        }//end JsonToUserConfigurationInfoResponse
        #endregion

        #region PatientFileResponse

        /// <summary>
        /// Reads one attachment: HEADER gives the MIME type and name, BODY gives LENGTH and the
        /// base64 DATA. A missing HEADER or BODY leaves those parts as the Data constructor made
        /// them, and blank DATA leaves BinaryData unassigned.
        /// </summary>
        public static Data JsonToData(JObject jobject)
        {
            Data result = new Data();
            //Header
            JObject tmpObject = GetJObjectSafe(jobject, "HEADER");
            if (tmpObject != null)
            {
                result.Header.MimeType = tmpObject.Value<string>("CONTENTTYPE");
                result.Header.Name = tmpObject.Value<string>("NAME");
            }

            tmpObject = GetJObjectSafe(jobject, "BODY");
            if (tmpObject != null)
            {
                // LENGTH is stored as sent and is not compared with the decoded byte count.
                result.Body.Length = tmpObject.Value<long>("LENGTH");
                string tmpData = tmpObject.Value<string>("DATA");
                if (!string.IsNullOrWhiteSpace(tmpData))
                {
                    // Text that is not valid base64 makes FromBase64String throw; nothing in this
                    // method catches it.
                    result.Body.BinaryData = Convert.FromBase64String(tmpData);
                }
            }


            return result;
        }

        /// <summary>
        /// Maps one patient file entry. Null input gives null, so array entries that are not
        /// objects become null elements in the callers' lists.
        /// </summary>
        public static PatientFileEntry JsonToPatientFile(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            if (jobject == null)
            {
                return null;
            }
            PatientFileEntry result = new PatientFileEntry();
            result.Id = jobject.Value<long>("ID");
            result.PatientId = jobject.Value<long>("PATIENTID");
            result.PracticeId = jobject.Value<long>("PRACTICEID");
            // PHYSICIANID comes as text and may be blank; PractitionerId is given the same value
            // on the next line, so the two ids always agree after reading.
            result.PhysicianId = ParseNullable<long>(jobject.Value<string>("PHYSICIANID"));
            result.PractitionerId = result.PhysicianId;
            result.Physician = jobject.Value<string>("PHYSICIAN");
            result.AuthorId = ParseNullable<long>(jobject.Value<string>("AUTHORID"));
            result.Author = jobject.Value<string>("AUTHOR");
            // CREATED and EFFECTIVEDATE are required: DeserializeDateTime throws when either is
            // missing or blank.
            result.Created = DeserializeDateTime(jobject, "CREATED", serverTimeZone);
            result.EffectiveDate = DeserializeDateTime(jobject, "EFFECTIVEDATE", serverTimeZone); //wichtiger Wert
            // CONFIDENTIAL counts as true only for the ParseBool true forms, so a missing value
            // means not confidential.
            result.Confidential = ParseBool(jobject.Value<string>("CONFIDENTIAL"));
            result.Type = jobject.Value<string>("TYPE");
            result.TypeInternal = jobject.Value<string>("TYPEINTERNAL");
            result.Text = jobject.Value<string>("TEXT");
            result.BillingCertificateId = ParseNullable<long>(jobject.Value<string>("BILLINGCERTIFICATEID"));
            result.BillingCertificate = jobject.Value<string>("BILLINGCERTIFICATE");
            // ORDERNR is a plain long here, so a missing value reads as 0, unlike the nullable
            // ORDERNR of addresses.
            result.OrderNr = jobject.Value<long>("ORDERNR");
            result.TypeName = jobject.Value<string>("TYPENAME");
            result.MedicalSpecialityId = ParseNullable<long>(jobject.Value<string>("MEDICALSPECIALITYID"));
            // The code from MEDICALSPECIALITYCODE is what fills the MedicalSpeciality property;
            // the id comes separately from MEDICALSPECIALITYID.
            result.MedicalSpeciality = jobject.Value<string>("MEDICALSPECIALITYCODE");
            result.EstablishmentId = ParseNullable<long>(jobject.Value<string>("ESTABLISHMENTID"));
            List<Data> attachments = new List<Data>();
            JArray jarray = GetJArraySafe(jobject, "ATTACHMENTS");

            if (jarray != null)
            {
                foreach (var attachmentToken in jarray)
                {
                    JObject jObjectData = attachmentToken as JObject;
                    // Attachment entries that are not objects are skipped rather than stored as
                    // null.
                    if (jObjectData != null)
                    {
                        attachments.Add(JsonToData(jObjectData));
                    }
                }
            }

            result.Attachments = attachments.ToArray();
            PatientFileEntryAttributes fileEntryAttributes = new PatientFileEntryAttributes();
            JObject jobjectAttributes = GetJObjectSafe(jobject, "ATTRIBUTES");
            // Without ATTRIBUTES the entry has Attributes null. When the object is present, a
            // missing DELETABLE or EDITABLE reads as false through ParseBool.
            if (jobjectAttributes != null)
            {
                fileEntryAttributes.Deletable = ParseBool(jobjectAttributes.Value<string>("DELETABLE"));
                fileEntryAttributes.Editable = ParseBool(jobjectAttributes.Value<string>("EDITABLE"));
                result.Attributes = fileEntryAttributes;

            }
            else
            {
                result.Attributes = null;
            }


            return result;
        }//end JsonToPatientFile

        /// <summary>
        /// Converts each entry with the single-entry overload and appends it in input order; the
        /// time zone and target handling are passed through unchanged.
        /// </summary>
        public static JArray PatientFileToJson(IEnumerable<PatientFileEntry> items, TimeZoneInfo serverTimeZone, DateTimeHandling targetDateTimeFormat)
        {
            JArray result = new JArray();
            foreach (var entry in items)
            {
                JObject jObject = PatientFileToJson(entry, serverTimeZone, targetDateTimeFormat);
                lock (result)
                {
                    result.Add(jObject);
                }
            }
            return result;
        }//end PatientFileToJson
        /// <summary>
        /// Writes the same keys JsonToPatientFile reads, except ATTRIBUTES, which this method does
        /// not write. Dates go through Time.ConvertTime with the caller's target handling instead
        /// of the Local handling used when reading.
        /// </summary>
        public static JObject PatientFileToJson(PatientFileEntry item, TimeZoneInfo serverTimeZone, DateTimeHandling targetTimeFormat)
        {
            JObject result = new JObject();
            result.Add("ID", item.Id);
            result.Add("PATIENTID", item.PatientId);
            result.Add("PRACTICEID", item.PracticeId);
            // Nullable ids with no value are written as JSON null through Json.NET's implicit
            // conversion from long?.
            result.Add("PHYSICIANID", item.PhysicianId);
            result.Add("PHYSICIAN", item.Physician);
            result.Add("AUTHORID", item.AuthorId);
            result.Add("AUTHOR", item.Author);
            result.Add("CREATED", Time.ConvertTime(item.Created, serverTimeZone, targetTimeFormat));
            // EFFECTIVEDATE is cut to its date part after conversion, so the time of day is
            // dropped; CREATED keeps the full timestamp.
            result.Add("EFFECTIVEDATE", Time.ConvertTime(item.EffectiveDate, serverTimeZone, targetTimeFormat).Date);//wichtige Information
            result.Add("CONFIDENTIAL", item.Confidential);
            result.Add("TYPE", item.Type);
            result.Add("TYPEINTERNAL", item.TypeInternal);
            result.Add("TEXT", item.Text);
            result.Add("BILLINGCERTIFICATEID", item.BillingCertificateId);
            result.Add("BILLINGCERTIFICATE", item.BillingCertificate);
            result.Add("ORDERNR", item.OrderNr);
            result.Add("TYPENAME", item.TypeName);
            result.Add("MEDICALSPECIALITYID", item.MedicalSpecialityId);
            result.Add("MEDICALSPECIALITYCODE", item.MedicalSpeciality);
            result.Add("ESTABLISHMENTID", item.EstablishmentId);
            JArray jarray = new JArray();

            // A null Attachments array still writes an empty ATTACHMENTS array.
            if (item.Attachments != null)
            {
                foreach (Data data in item.Attachments)
                {
                    jarray.Add(DataToJson(data, targetTimeFormat));
                }
            }
            result.Add("ATTACHMENTS", jarray);

            return result;
        }//end PatientFileToJson

        /// <summary>
        /// The reverse of JsonToData: it writes HEADER and BODY, with DATA in base64 and LENGTH
        /// taken from the byte array, so the two always agree. Body.BinaryData must be non-null,
        /// because it is both encoded and measured here.
        /// </summary>
        public static JObject DataToJson(Data item, DateTimeHandling targetTimeFormat)
        {
            JObject result = new JObject();
            JObject header = new JObject();
            header.Add("CONTENTTYPE", item.Header.MimeType);
            header.Add("NAME", item.Header.Name);
            result.Add("HEADER", header);
            JObject body = new JObject();
            body.Add("DATA", Convert.ToBase64String(item.Body.BinaryData));
            body.Add("LENGTH", item.Body.BinaryData.Length);
            result.Add("BODY", body);
            return result;

        }

        public static PatientFileResponse JsonToPatientFileResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            // Combines three lists from one payload: the file entries, the important entries and
            // the long-term medications.
            Response response = new PatientFileResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<PatientFileEntry> patientFileEntries = new List<PatientFileEntry>();
                List<LongTermMedication> longTermMedications = new List<LongTermMedication>();
                List<PatientFileEntry> importantData = new List<PatientFileEntry>();
                JObject importantRoot = null;
                // A bare-array Data gives only the file entries. The object form keeps
                // importantRoot, which is the only way IMPORTANTDATA and LONGTERMMEDICATION are
                // read below.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    importantRoot = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (importantRoot != null)
                    {
                        jarray = importantRoot.Value<JArray>("PATIENTFILE");
                    }
                }

                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        // Non-object entries add null through the null check at the top of
                        // JsonToPatientFile.
                        patientFileEntries.Add(JsonToPatientFile(token as JObject, serverTimeZone));
                    }
                }

                //import important data (PatientFileEntries, Medications, ...)
                if (importantRoot != null)
                {
                    //Important data
                    jarray = importantRoot.Value<JArray>("IMPORTANTDATA");
                    if (jarray != null)
                    {
                        foreach (var token in jarray)
                        {
                            // Important entries use the same mapping as ordinary file entries,
                            // including the required CREATED and EFFECTIVEDATE.
                            importantData.Add(JsonToPatientFile(token as JObject, serverTimeZone));
                        }
                    }

                    //long term medications
                    jarray = importantRoot.Value<JArray>("LONGTERMMEDICATION");
                    if (jarray != null)
                    {
                        foreach (var token in jarray)
                        {
                            LongTermMedication medication = new LongTermMedication();
                            medication.Id = token.Value<long>("ID");
                            medication.PatientId = token.Value<long>("PATIENTID");
                            medication.PZN = token.Value<string>("PZN");
                            medication.Drug = token.Value<string>("DRUG"); ;
                            // MEDICATIONSTART is required and throws when missing or blank;
                            // MEDICATIONEND is optional and may be null.
                            medication.MedicationStart = DeserializeDateTime(token, "MEDICATIONSTART", serverTimeZone);
                            medication.MedicationEnd = DeserializeDateTimeN(token, "MEDICATIONEND", serverTimeZone);
                            medication.Reason = token.Value<string>("REASON");
                            longTermMedications.Add(medication);
                        }
                    }
                }

                ((PatientFileResponse)response).PatientFileEntries = patientFileEntries.ToArray();
                ((PatientFileResponse)response).LongTermMedications = longTermMedications.ToArray();
                ((PatientFileResponse)response).ImportantData = importantData.ToArray();
            }
            return (PatientFileResponse)response;
        }//end JsonToPatientFileResponse
        #endregion

        #region Certificate

        /// <summary>
        /// Null in gives null out, so MEDICALSPECIALITIES entries that are not objects become null
        /// elements.
        /// </summary>
        public static MedicalSpeciality JsonToMedicalSpeciality(JObject jobject)
        {
            if (jobject == null)
            {
                return null;
            }

            return new MedicalSpeciality
            {
                Code = jobject.Value<string>("CODE"),
                Id = jobject.Value<long>("ID"),
                Name = jobject.Value<string>("NAME"),
                Number = jobject.Value<string>("NUMBER"),
            };


        }
        #endregion // Certificate

        #region EmployeeInfoResponse

        public static EmployeeInfoResponse JsonToEmployeeInfoResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            Response response = new EmployeeInfoResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                // Only the object form is read; JsonToEmployeeInfo then accepts the data either
                // wrapped under EMPLOYEEINFO or flat.
                JObject tempJObject = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                if (tempJObject == null)
                {
                    return (EmployeeInfoResponse)response;
                }
                ((EmployeeInfoResponse)response).EmployeeInfo = JsonToEmployeeInfo(tempJObject, serverTimeZone);
            }
            return (EmployeeInfoResponse)response;
        }//end JsonToEmployeeInfoResponse

        /// <summary>
        /// Shared by the single employee response and the relations list, so both read the same
        /// keys with the same rules.
        /// </summary>
        private static EmployeeInfo JsonToEmployeeInfo(JObject data, TimeZoneInfo serverTimeZone)
        {
            if (data == null)
            {
                return null;
            }

            EmployeeInfo employeeInfo = new EmployeeInfo();
            JObject tempJObject;
            JToken tempToken;
            // The data may be wrapped under EMPLOYEEINFO or be the employee object itself, the
            // same choice as PATIENT in JsonToPatientInfoResponse.
            if (data.TryGetValue("EMPLOYEEINFO", out tempToken))
            {
                tempJObject = tempToken as JObject;
            }
            else
            {
                tempJObject = data;
            }
            employeeInfo.Id = tempJObject.Value<long>("ID");
            employeeInfo.DateOfBirth = DeserializeDateTimeN(tempJObject, "DATEOFBIRTH", serverTimeZone);//Serverzeit
            employeeInfo.Forename = tempJObject.Value<string>("FORENAME");
            employeeInfo.Sex = ParseSex(tempJObject.Value<string>("SEX"));
            employeeInfo.Surname = tempJObject.Value<string>("SURNAME");
            employeeInfo.User = tempJObject.Value<string>("USER");
            employeeInfo.UserImageUpdate = DeserializeDateTimeN(tempJObject, "IMAGEUPDATE", serverTimeZone);//Serverzeit
            // ROLE is read as an int and mapped by EmployeeInfo.GetEmployeeTypeEnum; a missing
            // ROLE passes 0.
            employeeInfo.Role = EmployeeInfo.GetEmployeeTypeEnum(tempJObject.Value<int>("ROLE"));
            var medicalSpecialityjArray = tempJObject.Value<JArray>("MEDICALSPECIALITIES");
            List<MedicalSpeciality> medicalSpecialities = new List<MedicalSpeciality>();
            if (medicalSpecialityjArray != null)
            {
                foreach (var medicalToken in medicalSpecialityjArray)
                {
                    // Entries that are not objects add null through JsonToMedicalSpeciality.
                    medicalSpecialities.Add(JsonToMedicalSpeciality(medicalToken as JObject));
                }
            }
            employeeInfo.MedicalSpecialities = medicalSpecialities.ToArray();
            return employeeInfo;

        }//end JsonToEmployeeInfo
        #endregion

        #region UserImageResponse
        /// <summary>
        /// Same two payload forms as JsonToPatientImageResponse, with EMPLOYEEIMAGE as the property
        /// name.
        /// </summary>
        public static UserImageResponse JsonToUserImageResponse(JObject jobject)
        {
            Response response = new UserImageResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                if (response.ResponseInfo.Data != null)
                {
                    string base64ImgString = string.Empty;
                    try
                    {
                        // A plain base64 payload is not a JSON object, so the parse throws and the
                        // catch decodes Data itself; invalid base64 then throws from the decode
                        // step and is not caught.
                        var tempJObject = JObject.Parse(response.ResponseInfo.Data);
                        if (tempJObject != null)
                        {
                            base64ImgString = tempJObject.Value<string>("EMPLOYEEIMAGE");
                        }
                        else
                        {
                            base64ImgString = response.ResponseInfo.Data;
                        }
                    }
                    catch
                    {
                        base64ImgString = response.ResponseInfo.Data;
                    }
                    ((UserImageResponse)response).Image = base64ImgString == null ? null : Convert.FromBase64String(base64ImgString);
                }
            }
            return (UserImageResponse)response;
        }//end JsonToUserImageResponse
        #endregion

        #region PatientSearch
        public static PatientSearchResponse JsonToPatientSearchResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            Response response = new PatientSearchResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<PatientTag> patientTags = new List<PatientTag>();
                // Wrapper key PATIENTSEARCH when Data is an object rather than a bare array.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("PATIENTSEARCH");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        PatientTag patientTag = new PatientTag();

                        // Entries whose ID is missing or blank are skipped entirely. ID is read as
                        // text for this check and read again as long when stored.
                        if (!string.IsNullOrWhiteSpace(token.Value<string>("ID")))
                        {
                            patientTag.Id = token.Value<long>("ID");
                            patientTag.DateOfBirth = DeserializeDateTimeN(token, "DATEOFBIRTH", serverTimeZone);
                            patientTag.Sex = ParseSex(token.Value<string>("SEX"));
                            patientTag.Forename = token.Value<string>("FORENAME");
                            patientTag.Surname = token.Value<string>("SURNAME");
                            patientTag.PatientImageUpdate = DeserializeDateTimeN(token, "IMAGEUPDATE", serverTimeZone);

                            patientTags.Add(patientTag);
                        }
                    }
                }
                ((PatientSearchResponse)response).PatientTags = patientTags.ToArray();
            }
            return (PatientSearchResponse)response;
        }//end JsonToPatientSearchResponse
        #endregion

        #region BenefitsResponse
        public static BenefitsResponse JsonToBenefitsResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            Response response = new BenefitsResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<Benefit> benefits = new List<Benefit>();
                // Wrapper key BENEFITS when Data is an object rather than a bare array.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("BENEFITS");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        Benefit benef = new Benefit();

                        benef.Id = token.Value<long>("ID");
                        // BILLINGCERTIFICATEID is a plain long here and reads as 0 when missing,
                        // unlike the nullable id on patient file entries.
                        benef.BillingCertificateId = token.Value<long>("BILLINGCERTIFICATEID");
                        // CREATED fills Date. F5000 is the only F field read as a date; the rest
                        // are kept as raw strings under matching names.
                        benef.Date = DeserializeDateTimeN(token, "CREATED", serverTimeZone);
                        benef.F5000 = DeserializeDateTimeN(token, "F5000", serverTimeZone);
                        benef.F5001 = token.Value<string>("F5001");
                        benef.F5002 = token.Value<string>("F5002");
                        benef.F5003 = token.Value<string>("F5003");
                        benef.F5004 = token.Value<string>("F5004");
                        benef.F5005 = token.Value<string>("F5005");
                        benef.F5006 = token.Value<string>("F5006");
                        benef.F5007 = token.Value<string>("F5007");
                        benef.F5008 = token.Value<string>("F5008");
                        benef.F5009 = token.Value<string>("F5009");
                        benef.F5011 = token.Value<string>("F5011");
                        benef.F5012 = token.Value<string>("F5012");
                        benef.F5013 = token.Value<string>("F5013");
                        benef.F5015 = token.Value<string>("F5015");
                        benef.F5017 = token.Value<string>("F5017");
                        benef.F5018 = token.Value<string>("F5018");
                        // INVALID counts as true only for the ParseBool true forms; a missing
                        // value means valid.
                        benef.Invalid = ParseBool(token.Value<string>("INVALID"));
                        // PATIENTFILEENTRYID reads as 0 when missing through Value<long>.
                        benef.PatientFileEntryId = token.Value<long>("PATIENTFILEENTRYID");

                        benefits.Add(benef);
                    }
                }
                ((BenefitsResponse)response).Benefits = benefits.ToArray();
            }
            return (BenefitsResponse)response;
        }//end JsonToBenefitsResponse
        #endregion BenefitsResponse

        #region BillingCertificate
        public static BillingCertificatesResponse JsonToBillingCertificatesResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            Response response = new BillingCertificatesResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<BillingCertificate> billCerts = new List<BillingCertificate>();
                // Wrapper key BILLINGCERTIFICATES when Data is an object rather than a bare array.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("BILLINGCERTIFICATES");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        BillingCertificate certificate = new BillingCertificate();
                        certificate.Id = token.Value<long>("ID");
                        certificate.Code = token.Value<string>("CODE");
                        certificate.ValidFrom = DeserializeDateTimeN(token, "VALIDFROM", serverTimeZone);
                        certificate.ValidTo = DeserializeDateTimeN(token, "VALIDTO", serverTimeZone);

                        // Enum.Parse ignores case but throws for a missing or unknown
                        // BILLINGCERTIFICATETYPE, and nothing catches that exception, so it ends
                        // the whole conversion.
                        certificate.BillingCertificateType = (BillingCertificateType)Enum.Parse(typeof(BillingCertificateType), token.Value<string>("BILLINGCERTIFICATETYPE"), true);
                        billCerts.Add(certificate);
                    }
                }
                ((BillingCertificatesResponse)response).BillingCertificates = billCerts.ToArray();
            }
            return (BillingCertificatesResponse)response;
        }//end JsonToBillingCertificatesResponse
        #endregion

        #region ActivateResponse

        /// <summary>
        /// 0, 1 and 2 map to NoLicense, Activated and LicenseExpired; any other value, such as 7 or
        /// -1, gives Unknown.
        /// </summary>
        private static ActivationState GetActivationStateFromInt(int state)
        {
            switch (state)
            {
                case 0:
                    return ActivationState.NoLicense;
                case 1:
                    return ActivationState.Activated;
                case 2:
                    return ActivationState.LicenseExpired;
                default:
                    return ActivationState.Unknown;

            }
        }//end GetActivationStateFromInt

        private static ApplicationModule GetApplicationModuleFromString(string module)
        {
            ApplicationModule tempModule = ApplicationModule.Unknown; ;
            // Enum.TryParse is case-sensitive here and sets its out value to 0 on failure, so the
            // result is reset to Unknown explicitly. Numeric text is also accepted by TryParse.
            if (!ApplicationModule.TryParse(module, out tempModule))
            {
                tempModule = ApplicationModule.Unknown;
            }
            return tempModule;
        }//end GetApplicationModuleFromString

        /// <summary>
        /// Data may be an object whose ACTIVATION is an array of per-module entries, an object with
        /// a single ACTIVATION number, or bare text such as "1". The single-number and bare-text
        /// forms each produce one Activation for ApplicationModule.Unknown.
        /// </summary>
        public static ActivateResponse JsonToActivateResponse(JObject jobject)
        {
            Response response = new ActivateResponse();
            FillResponseFromJson(jobject, ref response);
            // module is never reassigned, so every activation not taken from an array is tied to
            // ApplicationModule.Unknown.
            ApplicationModule module = ApplicationModule.Unknown;
            if (!response.ResponseInfo.Failed)
            {
                var tempResponse = response as ActivateResponse;
                int tempActivation = (int)ActivationState.Unknown;
                try
                {
                    var tempJObject = JObject.Parse(response.ResponseInfo.Data);
                    if (tempJObject != null)
                    {
                        var activationResult = tempJObject.Value<JToken>("ACTIVATION");
                        // Each array element gives one Activation from its MODULEID text and its
                        // ACTIVATION number.
                        if (activationResult is JArray)
                        {
                            foreach (JToken item in (activationResult as JArray))
                            {
                                Activation activation = new Activation(GetApplicationModuleFromString(item.Value<string>("MODULEID")), GetActivationStateFromInt(item.Value<int>("ACTIVATION")));
                                tempResponse.Activations.Add(activation);
                            }
                        }
                        else
                        {
                            // A missing ACTIVATION reads as 0 and so gives NoLicense.
                            tempActivation = tempJObject.Value<int>("ACTIVATION");
                            tempResponse.Activations.Add(new Activation(module, GetActivationStateFromInt(tempActivation)));
                        }
                        List<ApiInfo> supportedApis = new List<ApiInfo>();
                        // Without SUPPORTEDAPIS the response lists a single API, PatientAPI at
                        // level L1. SupportedApis is only assigned in this object branch.
                        JArray apiArray = GetJArraySafe(tempJObject, "SUPPORTEDAPIS");
                        if (apiArray != null)
                        {
                            foreach (var item in apiArray)
                            {
                                supportedApis.Add(JsonToApiInfo(item as JObject));
                            }
                        }
                        else
                        {
                            supportedApis.Add(new ApiInfo()
                            {
                                Name = "PatientAPI",
                                Level = (int)ApiLevel.L1
                            });
                        }
                        tempResponse.SupportedApis = supportedApis.ToArray();
                    }
                    else
                    {
                        Int32.TryParse(response.ResponseInfo.Data, out tempActivation);
                        tempResponse.Activations.Add(new Activation(module, GetActivationStateFromInt(tempActivation)));
                    }
                }
                catch
                {
                    // Bare text is read as an integer, and Int32.TryParse leaves 0 on failure. So
                    // "1" gives Activated, while text such as "abc" ends as NoLicense.
                    Int32.TryParse(response.ResponseInfo.Data, out tempActivation);
                    tempResponse.Activations.Add(new Activation(module, GetActivationStateFromInt(tempActivation)));
                }
            }
            return (ActivateResponse)response;
        }//end JsonToActivateResponse

        #endregion //ActivateResponse

        #region PatientFileTypesResponse

        public static PatientFileTypesResponse JsonToPatientFileTypesResponse(JObject jobject)
        {
            Response response = new PatientFileTypesResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<PatientFileType> patientFileTypes = new List<PatientFileType>();
                // Wrapper key PATIENTFILETYPES when Data is an object rather than a bare array.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("PATIENTFILETYPES");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        PatientFileType pft = new PatientFileType();
                        pft.ConfigurationId = token.Value<long>("CONFIGURATIONID");
                        pft.OrderNr = token.Value<long>("ORDERNR");
                        pft.Type = token.Value<string>("TYPE");
                        pft.TypeInternal = token.Value<string>("TYPEINTERNAL");
                        pft.TypeName = token.Value<string>("TYPENAME");
                        // VISIBLE and DOCUMENTATION count as true only for the ParseBool true
                        // forms; missing values give false.
                        pft.Visible = ParseBool(token.Value<string>("VISIBLE"));
                        pft.Documentation = ParseBool(token.Value<string>("DOCUMENTATION"));
                        patientFileTypes.Add(pft);
                    }
                }
                ((PatientFileTypesResponse)response).PatientFileTypes = patientFileTypes.ToArray();
            }
            return (PatientFileTypesResponse)response;
        }//end JsonToPatientFileTypesResponse
        #endregion

        #region EmployeeRelationsResponse
        public static EmployeeRelationsResponse JsonToEmployeeRelationsResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            Response response = new EmployeeRelationsResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<EmployeeInfo> employeeRelations = new List<EmployeeInfo>();
                // Wrapper key EMPLOYEERELATIONS when Data is an object rather than a bare array.
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("EMPLOYEERELATIONS");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        // Each relation goes through JsonToEmployeeInfo; entries that are not
                        // objects pass null and come back as null elements.
                        employeeRelations.Add(JsonToEmployeeInfo(token as JObject, serverTimeZone));
                    }
                }
                ((EmployeeRelationsResponse)response).EmployeeRelations = employeeRelations.ToArray();
            }
            return (EmployeeRelationsResponse)response;
        }//end JsonToEmployeeRelationsResponse
        #endregion

        #region Statics
        /// <summary>
        /// Gibt die Systemzeit der von .Net verwendete Zeitzone an.
        /// </summary>
        public static TimeZoneInfo ServerTimeZone = TimeZoneInfo.Local;
        #endregion Statics
        #region TextModules
        public static TextModule JsonToTextModule(JObject jobject)
        {
            if (jobject == null)
            {
                return null;
            }
            // CONFIGURATIONID, ID and PRACTICEID read as 0 when missing through Value<long>.
            TextModule textModule = new TextModule();
            textModule.Code = jobject.Value<string>("CODE");
            textModule.Comment = jobject.Value<string>("COMMENT");
            textModule.ConfigurationId = jobject.Value<long>("CONFIGURATIONID");
            textModule.Id = jobject.Value<long>("ID");
            textModule.PracticeId = jobject.Value<long>("PRACTICEID");
            textModule.Text = jobject.Value<string>("TEXT");
            // TYPEINTERNAL wins whenever it is present as a plain value, even a JSON null, which
            // then gives a null TypeInternal. TYPE_INTERNAL is read only when the key is absent or
            // holds an object or array.
            JValue tmpValue = jobject["TYPEINTERNAL"] as JValue;
            if (tmpValue != null)
            {
                // The cast needs a string or null; a number stored under TYPEINTERNAL would make
                // it throw.
                textModule.TypeInternal = (string)tmpValue.Value;
            }
            else
            {
                textModule.TypeInternal = jobject.Value<string>("TYPE_INTERNAL");
            }
            return textModule;
        }//end JsonToTextModule

        public static TextModulesResponse JsonToTextModulesResponse(JObject jobject)
        {
            Response response = new TextModulesResponse();
            FillResponseFromJson(jobject, ref response);
            if (!response.ResponseInfo.Failed)
            {
                List<TextModule> textModules = new List<TextModule>();
                JArray jarray = Response.ReadObject<JArray>(response.ResponseInfo.Data);
                if (jarray == null)
                {
                    JObject jo = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                    if (jo != null)
                    {
                        jarray = jo.Value<JArray>("TEXTMODULES");
                    }
                }
                if (jarray != null)
                {
                    foreach (var token in jarray)
                    {
                        // Entries that are not objects add null, because JsonToTextModule returns
                        // null for them.
                        textModules.Add(JsonToTextModule(token as JObject));
                    }
                }
                ((TextModulesResponse)response).TextModules = textModules.ToArray();
            }
            return (TextModulesResponse)response;
        }//end JsonToTextModulesResponse
        #endregion

    }//end Converter
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json
