/*
 * Attribute naming one property of a request's return value, with its type and the API level from
 * which it applies. It can repeat, once per returned property.
 */
using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;


namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RequestReturnValue : Attribute
    {
        public RequestReturnValue(int effectiveApiLevel, string property, Type type)
        {
            Property = property;
            Type = type;
            EffectiveApiLevel = (ApiLevel) effectiveApiLevel;
        }

        public string Property { get; set; }
        public Type Type { get; set; }

        public ApiLevel EffectiveApiLevel { get; set; }
    }
}
