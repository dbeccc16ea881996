/*
 * Card read modes; Unknown is 0 and the rest follow implicitly as 1 to 4.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public enum InsuranceCardReadMode
    {
        Unknown = 0,
        EGK,
        KVK,
        Alternative,
        Manual
    }
}
