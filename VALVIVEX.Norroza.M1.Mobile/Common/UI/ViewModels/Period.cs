namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    /// <summary>
    /// A period used for locking of medical data.
    /// </summary>
    public enum Period: long
    {
        /// <summary>
        /// Only allows to change data younger than thirteen days.
        /// </summary>
        Day13       = 13L << 24,

        /// <summary>
        /// Only allows to change data younger than one month.
        /// </summary>
        OneMonth    = 1L << 32,

        /// <summary>
        /// Only allows to change data younger than three months.
        /// </summary>
        ThreeMonth  = 3L << 32,
        
        /// <summary>
        /// Only allows to change data younger than six months.
        /// </summary>
        SixMonth    = 6L << 32,
        
        /// <summary>
        /// Only allows to change data younger than nine months.
        /// </summary>
        NineMonth   = 9L << 32,
        
        /// <summary>
        /// Only allows to change data younger than twelve months.
        /// </summary>
        TwelveMonth = 12L << 32,
    }

    /// <summary>
    /// Masks for the bit fields a Period packs: year in bits 40-55, month 32-39, day 24-31, hour
    /// 16-23, minute 8-15, second 0-7. ThreeMonth (3L &lt;&lt; 32) holds 3 in the month field and 0
    /// elsewhere.
    /// </summary>
    internal enum PeriodFilter:long
    {
        /// <summary>
        /// Unlike the others this mask is 16 bits wide, so the year field can hold up to 65535.
        /// </summary>
        Year    = 0xFFFFL << 40, 
        /// <summary>
        /// Equal to 0xFFL &lt;&lt; 32; each following mask is 0xFF shifted by 8 fewer bits.
        /// </summary>
        Month   = (1L << 32) * 0xFF,                                          
        Day     = (1L << 24) * 0xFF,
        Hour    = (1L << 16) * 0xFF,
        Minute  = (1L << 8)  * 0xFF,
        Second  =          1L * 0xFF,
    }
}
