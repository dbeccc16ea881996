/*
 * Holds one StatisticData beside the inherited ResponseInfo; the example prints its tables row by
 * row.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class StatisticDataResponse : Response
    {
        public StatisticData StatisticData { get; set; }
    }//end StatisticDataResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
