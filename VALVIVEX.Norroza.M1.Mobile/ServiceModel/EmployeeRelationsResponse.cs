/*
 * Carries the inherited ResponseInfo together with an array of EmployeeInfo, exposed as
 * EmployeeRelations.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class EmployeeRelationsResponse : Response
    {
        public EmployeeInfo[] EmployeeRelations { get; set; }
    }//end EmployeeRelationsResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
