/*
 * Declares a class with only a parameterless constructor and no members.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public class WaitingRoomItem
    {
        public WaitingRoomItem()
        {
        }
    }
}
