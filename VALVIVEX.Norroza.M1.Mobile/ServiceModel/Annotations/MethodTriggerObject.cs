/*
 * Kinds of event that start a call to a tagged method.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations
{
    public enum MethodTriggerObject
    {
        UserAction,
        ViewLoad,
        ViewVisible,
        Timer,
    }
}
