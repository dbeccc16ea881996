/*
 * Response that carries the billing certificates as an array, null until assigned.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class BillingCertificatesResponse : Response
    {
        public BillingCertificate[] BillingCertificates { get; set; }
    }//end BillingCertificatesResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
