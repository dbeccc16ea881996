/*
 * Attribute describing one parameter of a request method: its name, type, Required value, optional
 * description and the API level from which it takes effect. It can repeat, so each parameter of a
 * method gets its own instance.
 */
using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using Newtonsoft.Json;


namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RequestParameterAttribute : Attribute
    {
        public RequestParameterAttribute(int effectiveApiLevel, string name, Type type, Required required, string description = null)
        {
            Name = name;
            Type = type;
            Required = required;
            Description = description;
            // The int is cast without a range check, so a number that is not a defined ApiLevel
            // member is stored as it is.
            EffectiveApiLevel = (ApiLevel) effectiveApiLevel;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public Type Type { get; set; }
        public string Summary { get; set; }
        public string Remarks { get; set; }
        public Required Required { get; set; }

        public ApiLevel EffectiveApiLevel { get; set; }
    }
}
