/*
 * Germany-specific EmployeeInfo type that adds no members of its own and carries its own JSON and
 * documentation annotations.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.DE
{
    [JsonObject]
    [Changelog(1, null)]
    [ElementDocumentation("Contains information about an employee in Germany")]
    public class EmployeeInfoDE : EmployeeInfo
    {
    }
}
