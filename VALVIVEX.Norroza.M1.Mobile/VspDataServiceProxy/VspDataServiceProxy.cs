/*
 * Fetches a service-partner XML list over HTTP GET, filters it locally to the partners that serve
 * a given postal code, and returns them in random order. MakeRequestAsJson wraps the download
 * outcome in a JObject envelope with IsFaulted, Error, DATA and DataType fields instead of
 * throwing. GetVspData hands that envelope to Converter to fill a VspDataResponse, then parses
 * DATA as XML, maps each matching partner through GetVspDataFromPartnerElement and shuffles the
 * result with Randomize. Parse failures set a 500 error code on the response, but any entries
 * collected before the failure are still returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json;

namespace VspDataServiceProxy
{
    public static class WebRequestExtension
    {
        /// <summary>
        /// Adapts the Begin/End asynchronous pair into a Task, so request failures show up as a
        /// faulted task rather than being thrown here.
        /// </summary>
        public static Task<WebResponse> GetResponseAsTaskAsync(this WebRequest @this)
        {
            return Task.Factory.FromAsync<WebResponse>(@this.BeginGetResponse, @this.EndGetResponse, null);
        }
    }

    /// <summary>
    /// VSP data service proxy
    /// </summary>
    public class VspDataServiceProxy : IVspDataService
    {
        public string Server { get; set; }

        /// <summary>
        /// sitename of the service, for environment selection on the service
        /// </summary>
        public string Sitename { get; set; }

        public VspDataServiceProxy()
        {
        }

        /// <summary>
        /// The timeout is in milliseconds and urlFormat goes through string.Format with the given
        /// parameters; every outcome, including errors, comes back as the same four-field envelope.
        /// </summary>
        private static JObject MakeRequestAsJson(int timeout, string urlFormat, params object[] parameter)
        {
            var req = WebRequest.Create(string.Format(urlFormat, parameter));
            req.Method = "GET";

            JObject resultJson = null;

            var t = req.GetResponseAsTaskAsync();

            try
            {
                // WaitAll returns false when the timeout elapses, and it throws AggregateException
                // when the task faulted. The TimeoutException thrown below is caught by the
                // general catch, so a timeout also ends up as a faulted envelope carrying that
                // exception's message.
                if (!Task.WaitAll(new Task[] { t }, timeout))
                {
                    throw new VALVIVEX.Norroza.M1.Mobile.ServiceModel.TimeoutException();
                }
            }
            catch (AggregateException ex)
            {
                var exceptionResponse = new JObject();
                exceptionResponse.Add(new JProperty("IsFaulted", true));
                exceptionResponse.Add(new JProperty("Error", ex.InnerException.Message));
                exceptionResponse.Add(new JProperty("DATA", null));
                exceptionResponse.Add(new JProperty("DataType", null));
                return exceptionResponse;
            }
            catch (Exception ex)
            {
                var exceptionResponse = new JObject();
                exceptionResponse.Add(new JProperty("IsFaulted", true));
                exceptionResponse.Add(new JProperty("Error", ex.Message));
                exceptionResponse.Add(new JProperty("DATA", null));
                exceptionResponse.Add(new JProperty("DataType", null));
                return exceptionResponse;
            }

            // A faulted task gives the same envelope shape, using the aggregate exception's
            // message as the error text.
            if (t.IsFaulted)
            {
                var exceptionResponse = new JObject();
                exceptionResponse.Add(new JProperty("IsFaulted", true));
                exceptionResponse.Add(new JProperty("Error", t.Exception.Message.ToString()));
                exceptionResponse.Add(new JProperty("DATA", null));
                exceptionResponse.Add(new JProperty("DataType", null));
                return exceptionResponse;
            }

            // A status other than OK that arrives without an exception goes to the else branch,
            // with the status name as Error.
            var resp = t.Result as HttpWebResponse;

            if (resp.StatusCode == HttpStatusCode.OK)
            {
                using (var respStream = resp.GetResponseStream())
                {
                    // The body is always read as UTF-8, whatever the response headers declare.
                    var responseDataString = new StreamReader(respStream, Encoding.UTF8).ReadToEnd();

                    resultJson = new JObject();

                    resultJson.Add(new JProperty("IsFaulted", false));
                    resultJson.Add(new JProperty("Error", null));
                    resultJson.Add(new JProperty("DATA", responseDataString));
                    // DataType records the XDocument type name, which marks DATA as raw XML text.
                    resultJson.Add(new JProperty("DataType", typeof(XDocument).ToString()));
                }
            }
            else
            {
                resultJson = new JObject(new JProperty("IsFaulted", true), new JProperty("Error", resp.StatusCode.ToString()), new JProperty("DATA", null), new JProperty("DataType", null));
            }

            return resultJson;
        }

        public VspDataResponse GetVspData(string zipCode, string companySearchToken)
        {
            // The URL is fixed and has 10 seconds to respond; zipCode is not sent, so all matching
            // happens on the downloaded list.
            var requestResult = MakeRequestAsJson(10000, "http://servicepartners.example/de/_technical_4/servicepartner_xml_1.de.xml");
            Response response = new VspDataResponse();
            Converter.FillResponseFromJson(requestResult, ref response);
            var entryList = new List<VspData>();
            try
            {
                if (!string.IsNullOrWhiteSpace(response.ResponseInfo.Data))
                {
                    // The root element must be named servicepartner; partners are chosen by a
                    // child category element whose text equals the product name exactly, and
                    // Parent steps back from that category element to its partner before the
                    // postal code ranges are read.
                    foreach (var postalcodeElement in
                            XDocument.Parse(response.ResponseInfo.Data)
                                .Elements("servicepartner")
                                .Elements("partner")
                                .Elements()
                                .Where(x => x.Name.LocalName == "category" && x.Value == "VALVIVEX M1 PRO")
                                .Select(x => x.Parent)
                                .Elements("postalcodes")
                                .Elements("postalcode"))
                    {
                        var startAttribute = postalcodeElement.Attributes("start").FirstOrDefault();
                        var endAttribute = postalcodeElement.Attributes("end").FirstOrDefault();
                        var start = startAttribute != null ? startAttribute.Value : null;
                        var end = endAttribute != null ? endAttribute.Value : null;

                        // Postal code elements without start or end are skipped, and a missing
                        // bound leaves that side open. The comparison is ordinal on strings, not
                        // numeric: with start 40000, end 49999 and zip 45127, both checks pass,
                        // but start 5 excludes 45127 because the character 5 sorts after 4.
                        if (start != null || end != null)
                        {
                            if (start == null || (String.CompareOrdinal(start, zipCode) <= 0))
                            {
                                if (end == null || (String.CompareOrdinal(end, zipCode) >= 0))
                                {
                                    // Parent.Parent climbs from postalcode through postalcodes to
                                    // the partner element. A partner with several matching ranges
                                    // is added once per match.
                                    var entry = GetVspDataFromPartnerElement(postalcodeElement.Parent.Parent);
                                    if (entry != null)
                                    {
                                        entryList.Add(entry);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Entries gathered before the exception remain in entryList and are still returned
                // alongside the error.
                response.ResponseInfo.ErrorCode = ErrorCode.E500_Internal_Server_Error;
                response.ResponseInfo.Error.InternalMessage = ex.Message;
            }

            ((VspDataResponse)response).VspData = Randomize(entryList).ToArray();
            // The cast holds because response was created as a VspDataResponse and passed by
            // reference to the converter.
            return (VspDataResponse)response;
        }

        /// <summary>
        /// Returns null unless the element is named partner. A missing child leaves its field
        /// unset; email and phone also need a non-whitespace value, while address parts accept
        /// empty text.
        /// </summary>
        private VspData GetVspDataFromPartnerElement(XElement partnerElement)
        {
            if (partnerElement == null || partnerElement.Name != "partner")
            {
                return null;
            }
            var entry = new VspData();
            var companyElement = partnerElement.Element("companyname");
            var phoneElement = partnerElement.Element("phone");
            var emailElement = partnerElement.Element("email");
            var addressElement = partnerElement.Element("address");
            entry.Name = companyElement != null ? companyElement.Value : null;
            if (emailElement != null && !string.IsNullOrWhiteSpace(emailElement.Value))
            {
                entry.EMailAddress = new EMailAddress();
                entry.EMailAddress.Address = emailElement.Value;
            }
            if (phoneElement != null && !string.IsNullOrWhiteSpace(phoneElement.Value))
            {
                entry.PhoneNumber = new PhoneNumber();
                // The whole phone text goes into Code without being split.
                entry.PhoneNumber.Code = phoneElement.Value;
            }
            if (addressElement != null)
            {
                var postalCodeElement = addressElement.Element("postalcode");
                if (postalCodeElement != null)
                {
                    entry.PostalCode = postalCodeElement.Value;
                }
                var cityElement = addressElement.Element("city");
                if (cityElement != null)
                {
                    entry.City = cityElement.Value;
                }
                var streetElement = addressElement.Element("street");
                if (streetElement != null)
                {
                    entry.Street = streetElement.Value;
                }
                var houseNumberElement = addressElement.Element("housenumber");
                if (houseNumberElement != null)
                {
                    entry.HouseNr = houseNumberElement.Value;
                }
            }
            return entry;
        }

        /// <summary>
        /// Shuffles in place with Fisher–Yates and returns the same list instance. With three
        /// items, n becomes 2 and list[2] swaps with a random index from 0 to 2, then list[1] swaps
        /// with index 0 or 1, and the loop stops at n = 1. Lists of zero or one item come back
        /// unchanged. A new time-seeded Random is created on each call.
        /// </summary>
        private List<VspData> Randomize(List<VspData> list)
        {
            var rng = new Random();
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
            return list;
        }
    }
}
