/*
 * Pairs the call result inherited from Response (ResponseInfo with error code, texts and DATA)
 * with a single EmployeeInfo.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class EmployeeInfoResponse : Response
    {
        public EmployeeInfo EmployeeInfo { get; set; }
    }//end EmployeeInfoResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
