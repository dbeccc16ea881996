using System;
using Newtonsoft.Json.Linq;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public partial class Response : IResponse
    {
        #region public data ..

        /// <summary>
        /// Result of the service call: error code, error texts and the JSON payload (DATA).
        /// </summary>
        public ResponseInfo ResponseInfo { get; set; }

        #endregion public data

        #region Static methods..

        /// <summary>
        /// Reads the JSON text (e.g. ResponseInfo.Data) as the requested JSON type (JObject, JArray, ...).
        /// Returns the default value if the text is empty, no valid JSON or of another type.
        /// </summary>
        internal static TType ReadObject<TType>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(TType);
            }
            try
            {
                JToken token = JToken.Parse(json);
                // The type test rejects mismatches: asking for a JObject with the text "[1,2]"
                // parses to a JArray and yields default.
                if (token is TType)
                {
                    return (TType)(object)token;
                }
                return default(TType);
            }
            catch (Exception)
            {
                // Parse errors are swallowed, so callers can't tell invalid JSON from a type
                // mismatch; both yield default.
                return default(TType);
            }
        }//end ReadObject

        #endregion Static methods
    }//end Response
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
