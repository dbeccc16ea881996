/*
 * Attribute describing a request method: method name and execmode set by the constructor, summary
 * and remarks as named properties.
 */
using System;


namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class RequestMethodAttribute : Attribute
    {
        /// <summary>
        /// Arguments come as execmode first, then method. Swapping them at a call site still
        /// compiles but stores each value in the other property.
        /// </summary>
        public RequestMethodAttribute(string execmode, string method)
        {
            Method = method;
            Execmode = execmode;
        }

        public string Method { get; set; }
        public string Execmode { get; set; }
        public string Summary { get; set; }
        public string Remarks { get; set; }
    }
}
