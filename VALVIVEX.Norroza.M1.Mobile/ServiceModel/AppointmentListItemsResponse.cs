/*
 * Response that carries the items of an appointment list; the array is null until assigned.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class AppointmentListItemsResponse : Response
    {
        public AppointmentListItem[] AppointmentListItems { get; set; }
    }//end AppointmentListItemsResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
