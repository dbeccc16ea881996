/*
 * Module codes with explicit values; Statistic is 0, so default(ApplicationModule) is Statistic.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public enum ApplicationModule
    {
        Patients = 0x5c,
        Documentation = 0x61,
        Statistic = 0x00,
        Unknown = 0xff
    }
}
