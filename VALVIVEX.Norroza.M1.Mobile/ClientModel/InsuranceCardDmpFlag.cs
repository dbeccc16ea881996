/*
 * Disease programme codes. Values run 0 to 6 in sequence, so they act as single codes, not
 * combinable bits.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public enum InsuranceCardDmpFlag
    {
        Unknown = 0,
        DiabetesMellitusTyp2 = 0x01,
        Brustkrebs = 0x02,
        KoronareHerzkrankheit = 3,
        DiabetesMellitusTyp1 = 4,
        AsthmaBronchiale = 5,
        COPD = 6,
    }
}
