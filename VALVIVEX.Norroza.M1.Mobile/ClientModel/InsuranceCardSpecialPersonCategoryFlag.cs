/*
 * Special person category codes; values run 0 to 5 in sequence and are not bit masks.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public enum InsuranceCardSpecialPersonCategoryFlag
    {
        Unknown = 0,
        Sozialhilfeempfänger = 0x01,
        BVG = 0x02,
        SVAZwischenstaatlichesKrankenversicherungsrecht = 3,
        SVA = 4,
        AsylbLG = 5,
    }
}
