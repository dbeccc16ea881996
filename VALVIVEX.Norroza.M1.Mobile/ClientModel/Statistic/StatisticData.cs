using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Presenter;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic
{
    /// <summary>
    /// Provides data for a statistic
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Provides data for a statistic")]
    public class StatisticData
    {
        /// <summary>
        /// Id of the statistic
        /// </summary>
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        [ElementDocumentation("Id of the statistic")]
        [Changelog(1)]
        public String Id { get; set; }

        /// <summary>
        /// A collection of possible presenter for this statistic
        /// </summary>
        [JsonProperty(PropertyName="PRESENTER", Required=Required.Always)]
        [ElementDocumentation("A collection of possible presenter for this statistic")]
        [Changelog(1)]
        public PresenterCollection Presenter { get; set; }

        /// <summary>
        /// A collection of data tables for this statistic
        /// </summary>
        [JsonProperty(PropertyName="TABLES", Required=Required.Always)]
        [ElementDocumentation("A collection of data tables for this statistic")]
        [Changelog(1)]
        public Table[] Tables { get; set; }

        /// <summary>
        /// Both PRESENTER and TABLES are Required.Always, so a payload that lacks them or sends
        /// null fails deserialization. These defaults therefore only matter for instances built in
        /// code: they give a non-null Presenter and an empty Tables array.
        /// </summary>
        public StatisticData()
        {
            this.Presenter = new PresenterCollection();
            Tables = new Table[0];
        }
    }
}
