using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Presenter
{
    /// <summary>
    /// Provides information and configuration for a presenter of a statistic.
    /// </summary>
    public abstract class PresenterBase
    {
        /// <summary>
        /// Defines aspect ratio of the view.
        /// </summary>
        /// <remarks>Not used. The default is "Auto".</remarks>
        [JsonProperty(PropertyName = "ASPECT_RATIO", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Not used. Defines aspect ratio of the view.", "The default is \"Auto\".")]
        public AspectRatio AspectRatio { get; set; }

        /// <summary>
        /// Id of the presenter
        /// </summary>
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        [Changelog(1)]
        [ElementDocumentation("Id of the presenter")]
        public string Id { get; set; }

        /// <summary>
        /// The color-palette that is used by this presenter.
        /// </summary>
        [JsonProperty(PropertyName = "COLORS", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The color-palette that is used by this presenter")]
        public string[] ColorPalette { get; set; }

        /// <summary>
        /// The column in the layout grid were the item should be displayed in portrait mode
        /// </summary>
        [JsonProperty(PropertyName = "P_COLUMN", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The column in the layout grid were the item should be displayed in portrait mode")]
        public int? PortraitColumn { get; set; }

        /// <summary>
        /// The row in the layout grid were the item should be displayed in portrait mode
        /// </summary>
        [JsonProperty(PropertyName = "P_ROW", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The row in the layout grid were the item should be displayed in portrait mode")]
        public int? PortraitRow { get; set; }

        /// <summary>
        /// The column in the layout grid were the item should be displayed in landscape mode
        /// </summary>
        [JsonProperty(PropertyName = "L_COLUMN", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The column in the layout grid were the item should be displayed in landscape mode")]
        public int? LandscapeColumn { get; set; }

        /// <summary>
        /// The row in the layout grid were the item should be displayed in landscape mode
        /// </summary>
        [JsonProperty(PropertyName = "L_ROW", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("The row in the layout grid were the item should be displayed in landscape mode")]
        public int? LandscapeRow { get; set; }
    }
}
