/*
 * Attribute tagging a method with its calling application, trigger kind and summary; it can
 * repeat, so one method can list several callers.
 */
using System;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class MethodTriggerAttribute : Attribute
    {
        public string TriggeringApplication { get; set; }
        public MethodTriggerObject TriggeredBy { get; set; }
        public string Summary { get; set; }
    }
}
