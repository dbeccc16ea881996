/*
 * Response that carries an array of benefits, null until assigned.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class BenefitsResponse : Response
    {
        public Benefit[] Benefits { get; set; }
    }//end BenefitsResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
