/*
 * Attribute that pairs a region code such as "DE" with the local term for an element. It has no
 * AttributeUsage, so the default targets and single-use rule apply.
 */
using System;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations
{
    public class MeaningAttribute : Attribute
    {
        public string RegionCode { get; set; }

        public string Text { get; set; }

        public MeaningAttribute(string regionCode, string text)
        {
            this.RegionCode = regionCode;
            this.Text = text;
        }
    }
}
