/*
 * Enumerates license activation results; Unknown is pinned to 255, so the other three take 0 to 2.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public enum ActivationState
    {
        Activated,
        NoLicense,
        LicenseExpired,
        Unknown = 255
    }
}
