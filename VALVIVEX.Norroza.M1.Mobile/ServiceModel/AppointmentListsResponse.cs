/*
 * Response that carries the appointment lists as an array, null until assigned.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class AppointmentListsResponse : Response
    {
        public AppointmentList[] AppointmentLists { get; set; }
    }//end AppointmentListsResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
