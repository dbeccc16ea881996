using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Presenter
{
    /// <summary>
    /// Shows data as a chart
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Shows data as a chart", Remarks = null)]
    public class ChartPresenter : PresenterBase
    {
        /// <summary>
        /// Initializes a new chart-presenter
        /// </summary>
        public ChartPresenter()
        {
            // These four assignments are the defaults stated in the remarks below (Line, Full,
            // True, True). Change the remarks and the ElementDocumentation text together with
            // them. They cover presenters built in code, and deserialization overwrites each
            // property that the JSON supplies.
            PresenterType = ChartPresenterType.Line;
            this.GridVisibility = GridVisibility.Full;
            ShowXAxis = true;
            ShowYAxis = true;
        }
        /// <summary>
        /// Defines if and how the grid is visible.
        /// </summary>
        /// <remarks>The default is "Full".</remarks>
        [JsonProperty(PropertyName = "GRID_VISIBILITY", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Defines if and how the grid is visible.", "The default is \"Full\".")]
        public GridVisibility GridVisibility { get; set; }

        /// <summary>
        /// Defines if the primary axis is visible.
        /// </summary>
        /// <remarks>The default is "True".</remarks>
        [JsonProperty(PropertyName = "SHOW_XAXIS", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Defines if the primary axis is visible.", "The default is \"True\".")]
        public bool ShowXAxis { get; set; }

        /// <summary>
        /// Defines if the secondary axis is visible.
        /// </summary>
        /// <remarks>The default is "True".</remarks>
        [JsonProperty(PropertyName = "SHOW_YAXIS", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Defines if the secondary axis is visible.", "The default is \"True\".")]
        public bool ShowYAxis { get; set; }
        /// <summary>
        /// The kind of the chart. E.g. a Line-Chart or a Pie-Chart.
        /// </summary>
        /// <remarks>The default is "Line".</remarks>
        [JsonProperty(PropertyName = "TYPE", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The kind of the chart. E.g. a Line-Chart or a Pie-Chart.", "The default is \"Line\".")]
        public ChartPresenterType PresenterType { get; set; }
    }
}
