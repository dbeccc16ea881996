using System.Collections.Generic;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Presenter
{
    /// <summary>
    /// A collection of presenters used for a statistic
    /// </summary>
    [JsonObject]
    [ElementDocumentation("A collection of presenters used for a statistic", Remarks = null)]
    public class PresenterCollection
    {
        /// <summary>
        /// Getters return array copies. The private setters used by deserialization replace a JSON
        /// null with an empty list.
        /// </summary>
        List<TablePresenter> _tablePresenter = new List<TablePresenter>();
        List<ChartPresenter> _chartPresenter = new List<ChartPresenter>();

        /// <summary>
        /// Collection of all table-presenter
        /// </summary>
        [JsonProperty(PropertyName = "TABLE_PRESENTER", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Collection of all table-presenter", Remarks = null)]
        public TablePresenter[] TablePresenter
        {
            get { return _tablePresenter.ToArray(); }
            private set { _tablePresenter = new List<TablePresenter>(value ?? new TablePresenter[0]); }
        }

        /// <summary>
        /// Collection of all chart-presenter
        /// </summary>
        [JsonProperty(PropertyName = "CHART_PRESENTER", Required = Required.AllowNull)]
        [Changelog(1)]
        [ElementDocumentation("Collection of all chart-presenter", Remarks = null)]
        public ChartPresenter[] ChartPresenter
        {
            get { return _chartPresenter.ToArray(); }
            private set { _chartPresenter = new List<ChartPresenter>(value ?? new ChartPresenter[0]); }
        }

        /// <summary>
        /// Adds a new table presenter
        /// </summary>
        /// <param name="id">Id of the new table presenter</param>
        public void AddTablePresenter(string id)
        {
            // Only Id is set on the new presenter, and every other property keeps its default. Ids
            // are not checked for duplicates, even though Table.PresenterId refers to presenters
            // by id.
            _tablePresenter.Add(new TablePresenter() { Id = id });
        }

        /// <summary>
        /// Adds the given table-presenter to the collection
        /// </summary>
        /// <param name="presenter">Presenter to add</param>
        public void AddTablePresenter(TablePresenter presenter)
        {
            // The instance is stored by reference, and null is accepted.
            _tablePresenter.Add(presenter);
        }

        /// <summary>
        /// Adds a new chart presenter
        /// </summary>
        /// <param name="id">Id of the new chart presenter</param>
        public void AddChartPresenter(string id)
        {
            _chartPresenter.Add(new ChartPresenter() { Id = id });
        }

        /// <summary>
        /// Adds the given chart-presenter to the collection
        /// </summary>
        /// <param name="presenter">Presenter to add</param>
        public void AddChartPresenter(ChartPresenter presenter)
        {
            _chartPresenter.Add(presenter);
        }
    }
}
