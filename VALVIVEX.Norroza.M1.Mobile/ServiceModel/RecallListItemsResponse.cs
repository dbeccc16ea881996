/*
 * Carries an array of RecallListItem next to the inherited ResponseInfo with its error code.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class RecallListItemsResponse : Response
    {
        public RecallListItem[] RecallListItems { get; set; }
    }//end RecallListItemsResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
