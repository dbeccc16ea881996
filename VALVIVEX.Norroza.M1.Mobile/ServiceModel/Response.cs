/*
 * Base class of every typed reply. Its constructor sets success defaults that
 * Converter.FillResponseFromJson later overwrites, and ReadObject lets the converters read the
 * Data payload without exceptions.
 */
using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public partial class Response
    {
        #region Creation ...
        /// <summary>
        /// Error mirrors the starting E200_OK code as a number and a short name; Data starts null
        /// and DataType empty.
        /// </summary>
        public Response()
        {
            this.ResponseInfo = new ResponseInfo();
            this.ResponseInfo.ErrorCode = ErrorCode.E200_OK;
            this.ResponseInfo.Error = new ErrorInfo()
            {
                ErrorCode = (int)this.ResponseInfo.ErrorCode,
                ErrorName = this.ResponseInfo.ErrorCode.ToShortString()
            };
            this.ResponseInfo.Data = null;
            this.ResponseInfo.DataType = string.Empty;
        }//end .ctor
        #endregion public methods

        #region protected data ..

        /// <summary>
        /// Throws ArgumentNullException named after the parameter when jobject is null.
        /// </summary>
        protected static void CheckJsonParameters(Newtonsoft.Json.Linq.JObject jobject)
        {
            if (jobject == null)
            {
                throw new ArgumentNullException("jobject");
            }
        }//end CheckJsonParameters

        #endregion protected methods

        #region Static methods..

        /// <summary>
        /// Returns the token itself when it already has the requested type and converts it
        /// otherwise; null input or any conversion failure yields default.
        /// </summary>
        internal static TType ReadObject<TType>(Newtonsoft.Json.Linq.JToken obj)
        {
            if (obj == null)
            {
                return default(TType);
            }
            try
            {
                return obj is TType ? (TType)(object)obj : obj.ToObject<TType>();
            }
            catch (Exception ex)
            {
                return default(TType);
            }
        }//end ReadObject

        #endregion Static methods
    }//end Response
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
