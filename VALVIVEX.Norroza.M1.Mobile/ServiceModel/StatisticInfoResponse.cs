/*
 * Carries an array of StatisticInfo; the example checks ResponseInfo.Failed before reading it.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class StatisticInfoResponse : Response
    {
        public StatisticInfo[] StatisticInfos { get; set; }
    }//end StatisticInfoResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
