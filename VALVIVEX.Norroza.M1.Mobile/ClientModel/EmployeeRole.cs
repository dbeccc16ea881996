/*
 * Employee roles; Other is 0 and therefore the default value.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public enum EmployeeRole
    {
        Other,
        Physician,
    }
}
