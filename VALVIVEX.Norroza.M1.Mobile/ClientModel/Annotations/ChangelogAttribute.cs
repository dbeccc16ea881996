/*
 * Attribute that records the API level at which a class, member or enum appeared, with optional
 * text. AllowMultiple lets one element carry several entries.
 */
using System;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | 
        AttributeTargets.Method |  AttributeTargets.Property | AttributeTargets.Enum, AllowMultiple = true)]
    public class ChangelogAttribute : Attribute
    {
        public ApiLevel Level { get; set; }

        public string Text { get; set; }

        public ChangelogAttribute(int apiLevel, string text = null)
        {
            // The int is cast straight to ApiLevel with no range check, so Changelog(3, null)
            // yields the ApiLevel whose value is 3.
            this.Level = (ApiLevel)apiLevel;
            this.Text = text;
        }
    }
}
