/*
 * Attribute that attaches a summary and optional remarks to a type, enum, field or property.
 * Remarks can come from the constructor or from a named argument, as in Sex.
 */
using System;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | 
        AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class ElementDocumentationAttribute : Attribute
    {
        public ElementDocumentationAttribute(string summary, string remarks = null)
        {
            this.Summary = summary; this.Remarks = remarks;
        }

        public string Summary { get; set; }
        public string Remarks { get; set; }
    }
}
