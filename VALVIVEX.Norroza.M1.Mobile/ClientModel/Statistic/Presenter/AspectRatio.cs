/*
 * Chart aspect ratios; Auto is 0 and the default, with named ratios and Curved after it.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Presenter
{
    public enum AspectRatio
    {
        Auto,
        AR_4_3,
        AR_16_9,
        AR_16_2,
        AR_1_1,
        Curved
    }
}
