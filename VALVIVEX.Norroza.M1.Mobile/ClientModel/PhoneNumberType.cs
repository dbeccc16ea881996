/*
 * Phone number kinds; Unknown is 4, so default(PhoneNumberType) is Phone, not Unknown.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public enum PhoneNumberType
    {
        Phone = 0,
        Fax = 1,
        Cellphone = 2,
        Modem = 3,
        Unknown = 4
    }
}
