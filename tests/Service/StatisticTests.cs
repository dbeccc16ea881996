/*
 * Runs the same two statistic calls against two sources: the EService proxy over the fixture's
 * connection, and StatisticMockup, which accepts null connection and credentials. Each source is
 * first asked for its list of statistics, then for the data of one statistic by id. The filter
 * passes a date range under the id that the statistic's info declares. The tests check the
 * presenter types and tables returned, and that the mockup reports failure for an unknown id.
 */
using System;
using System.Linq;
using EServiceProxy;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Presenter;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Service
{
    [Collection("EService")]
    public class StatisticTests
    {
        private readonly EServiceFixture fixture;
        public StatisticTests(EServiceFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void StatisticWithItsDataThroughTheEService()
        {
            var connection = fixture.Connect();
            var credentials = fixture.CreateContext().GetServiceCredentials();
            var service = new EServiceStatisticProxy();

            var statistics = service.GetStatistics(connection, credentials);

            Assert.False(statistics.ResponseInfo.Failed);
            Assert.Equal(new[] { "termine", "verordnungen" }, statistics.StatisticInfos.Select(x => x.Id));
            var appointments = statistics.StatisticInfos[0];
            Assert.Equal("Termine je Liste", appointments.Name);
            Assert.Equal("zeitraum", appointments.Filter.DateRanges.Single().Id);

            var filter = new FilterDataCollection();
            // The key must match the date range id from the statistic's filter; today to today
            // limits the data to a single day.
            filter.AddDateRangeData("zeitraum", DateTime.Today, DateTime.Today);
            var data = service.GetStatisticData(connection, credentials, new StatisticSettings { Id = "termine", Filter = filter });

            Assert.False(data.ResponseInfo.Failed);
            var statistic = data.StatisticData;
            Assert.Equal("termine", statistic.Id);
            Assert.Equal(ChartPresenterType.Column, statistic.Presenter.ChartPresenter.Single().PresenterType);
            var chart = statistic.Tables.Single(x => x.PresenterId == "chart");
            // Both placeholders use index 0, so the title shows today as both the start and the
            // end of the range.
            Assert.Equal(string.Format("Termine {0:dd.MM.yyyy} - {0:dd.MM.yyyy}", DateTime.Today), chart.Title);
            Assert.Equal(2, chart.Columns.Length);
            var total = statistic.Tables.Single(x => x.PresenterId == "table");
            // The chart row's cells, parsed as integers and summed, must equal the total table's
            // single cell; int.Parse throws on any non-integer cell.
            Assert.Equal(chart.Rows.Single().Data.Sum(int.Parse), int.Parse(total.Rows.Single().Data.Single()));

            // Sent without a filter, and this response is not checked for failure before its first
            // row is read.
            data = service.GetStatisticData(connection, credentials, new StatisticSettings { Id = "verordnungen" });
            Assert.Equal(new[] { "Metformin 1000 mg", "14", "112.70" }, data.StatisticData.Tables[0].Rows[0].Data);
        }

        [Fact]
        public void StatisticWithItsDataFromTheMockup()
        {
            var service = new StatisticMockup();

            var statistics = service.GetStatistics(null, null);

            Assert.Equal(new[] { "Patienten", "Medikation", "Medikation (grafisch)", "Medikamente" }, statistics.StatisticInfos.Select(x => x.Name));
            Assert.Equal("dr1", statistics.StatisticInfos[0].Filter.DateRanges.Single().Id);

            // Settings are passed with only an id.
            var data = service.GetStatisticData(null, null, new StatisticSettings { Id = "3" });

            Assert.False(data.ResponseInfo.Failed);
            var charts = data.StatisticData.Presenter.ChartPresenter;
            Assert.Equal(new[] { ChartPresenterType.StackedColumn, ChartPresenterType.Column }, charts.Select(x => x.PresenterType));
            Assert.Contains(data.StatisticData.Tables, x => x.PresenterId == "columnChart" && x.Columns.Length == 10);

            // An id the mockup does not know yields a failed response rather than an exception.
            Assert.True(service.GetStatisticData(null, null, new StatisticSettings { Id = "9" }).ResponseInfo.Failed);
        }
    }
}
