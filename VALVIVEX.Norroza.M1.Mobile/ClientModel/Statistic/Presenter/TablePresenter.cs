using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Presenter
{
    /// <summary>
    /// Shows data as a table
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Shows data as a table")]
    public class TablePresenter : PresenterBase
    {
    }
}
