using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options
{
    /// <summary>
    /// An option that is displayed as a toggle
    /// </summary>
    [JsonObject]
    [ElementDocumentation("An option that is displayed as a toggle")]
    public class ToggleOption : OptionBase
    {
    }
}
