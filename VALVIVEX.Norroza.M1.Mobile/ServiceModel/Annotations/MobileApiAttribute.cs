using System;


namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations
{
    /// <summary>
    /// Names the API (e.g. ApiInfo.API_PATIENTS) a class implements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class MobileApiAttribute : Attribute
    {
        /// <summary>
        /// Only one instance is allowed per class. The name is stored as given, without any check.
        /// </summary>
        public MobileApiAttribute(string apiName)
        {
            ApiName = apiName;
        }

        public string ApiName { get; set; }
    }
}
