/*
 * Holds application-name constants for MethodTriggerAttribute.TriggeringApplication, such as the
 * patient app.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations
{
    public class MethodTriggerString
    {
        public const string APP_PATIENTS = "Patient App";
    }
}
