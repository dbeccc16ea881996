/*
 * Maps Json.NET JObject replies from the statistics service into client model objects. These are
 * statistic descriptions with their filters and options, and statistic data with presenters and
 * tables. Each public entry point first lets Converter.FillResponseFromJson fill the common
 * response info. Only when that reports no failure does it read the Data payload and walk down
 * through the private helpers, one per nested JSON section. The server time zone reaches
 * Converter.DeserializeDateTimeN when date-range filters are parsed. Missing nested sections give
 * empty collections, while a missing top-level statistic object gives null.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Options;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Presenter;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json
{
    public static class StatisticConverter
    {
        public static StatisticInfoResponse JsonToStatisticInfoResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            // Typed as the base Response for the ref call below. The casts afterwards reach the
            // StatisticInfoResponse members.
            Response response = new StatisticInfoResponse();
            Converter.FillResponseFromJson(jobject, ref response);

            // On failure StatisticInfos is not assigned. On success it always gets an array, which
            // is empty when Data holds no object or no STATISTICS array.
            if (!response.ResponseInfo.Failed)
            {
                var statisticInfos = new List<ClientModel.Statistic.StatisticInfo>();
                JObject responsedata = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                if (responsedata != null)
                {
                    JArray array = responsedata.Value<JArray>("STATISTICS");
                    if (array != null)
                    {
                        foreach (var token in array)
                        {
                            // A token that is not an object becomes null through the as cast, and
                            // JsonToStatisticInfo returns null for it, so the array can contain
                            // nulls. For example, [ {...}, 5 ] gives two entries, the second one
                            // null.
                            statisticInfos.Add(JsonToStatisticInfo(token as JObject, serverTimeZone));
                        }
                    }
                }
                ((StatisticInfoResponse)response).StatisticInfos = statisticInfos.ToArray();
            }

            return (StatisticInfoResponse)response;
        }

        private static ClientModel.Statistic.StatisticInfo JsonToStatisticInfo(JObject jObject, TimeZoneInfo serverTimeZone)
        {
            if (jObject == null) return null;
            var info = new ClientModel.Statistic.StatisticInfo();

            // When either lookup yields null, the helpers still return empty FilterCollection or
            // OptionCollection objects rather than null.
            var jFilter = Converter.GetJObjectSafe(jObject,"FILTER");
            info.Filter = JsonToFilterCollection(jFilter,serverTimeZone);
            info.Id = jObject.Value<string>("ID");
            info.Name = jObject.Value<string>("NAME");

            var jOptions = Converter.GetJObjectSafe(jObject, "OPTIONS");
            info.Options = JsonToOptionsCollection(jOptions);

            return info;
        }

        private static OptionCollection JsonToOptionsCollection(JObject jObject)
        {
            // Toggles are added before dropdowns. With no OPTIONS object the collection stays
            // empty.
            var optionCollection = new OptionCollection();
            if (jObject != null)
            {
                var toggles = Converter.GetJArraySafe(jObject, "TOGGLES");
                optionCollection.AddToggleOption(JsonToToggleOptionList(toggles));

                var dropdowns = Converter.GetJArraySafe(jObject, "DROPDOWNS");
                optionCollection.AddDropdownOption(JsonToDropdownOptionList(dropdowns));
            }

            return optionCollection;
        }

        /// <summary>
        /// Shared by dropdown options, dropdown filters and both sides of custom ranges. DISPLAY
        /// and VALUE are read as strings, and a missing key gives null.
        /// </summary>
        private static DropdownValue[] JsonToDropdownValueArray(JArray jArray)
        {
            List<DropdownValue> result = new List<DropdownValue>();

            if (jArray != null)
            {
                foreach (var token in jArray)
                {
                    var dropDownValue = new DropdownValue();
                    dropDownValue.Display = token.Value<string>("DISPLAY");
                    dropDownValue.Value = token.Value<string>("VALUE");
                    result.Add(dropDownValue);
                }
            }

            return result.ToArray();
        }

        private static List<DropdownOption> JsonToDropdownOptionList(JArray jArray)
        {
            List<DropdownOption> result = new List<DropdownOption>();

            if (jArray != null)
            {
                foreach (var token in jArray)
                {
                    var dropdown = new DropdownOption();
                    dropdown.Id = token.Value<string>("ID");
                    dropdown.Label = token.Value<string>("LABEL");

                    // When the VALUES lookup yields null, Values becomes an empty array rather
                    // than null.
                    var jValues = Converter.GetJArraySafe(token as JObject, "VALUES");
                    dropdown.Values = JsonToDropdownValueArray(jValues);

                    result.Add(dropdown);
                }
            }
            
            return result;
        }

        private static List<ToggleOption> JsonToToggleOptionList(JArray jArray)
        {
            // Toggles carry only an ID and a LABEL; no value list is read for them.
            List<ToggleOption> result = new List<ToggleOption>();
            
            if (jArray != null)
            {
                foreach (var token in jArray)
                {
                    var toggle = new ToggleOption();
                    toggle.Id = token.Value<string>("ID");
                    toggle.Label = token.Value<string>("LABEL");
                    
                    result.Add(toggle);
                }
            }
            
            return result;
        }
        
        private static FilterCollection JsonToFilterCollection(JObject jObject,TimeZoneInfo serverTimeZone)
        {
            // Custom ranges, dropdowns and date ranges are added in that order. The time zone is
            // needed only for the date ranges.
            var filterCollection = new FilterCollection();

            if (jObject != null)
            {
                var range = Converter.GetJArraySafe(jObject, "CUSTOM_RANGES");
                filterCollection.AddCustomRangeFilter(JsonToCustomRangeFilterList(range));

                var dropdowns = Converter.GetJArraySafe(jObject, "DROPDOWNS");
                filterCollection.AddDropdownFilter(JsonToDropdownFilterList(dropdowns));

                var dateranges = Converter.GetJArraySafe(jObject, "DATE_RANGES");
                filterCollection.AddDateRangeFilter(JsonToDateRangesList(dateranges,serverTimeZone));
            }

            return filterCollection;
        }

        private static List<DateRangeFilter> JsonToDateRangesList(JArray jArray, TimeZoneInfo serverTimeZone)
        {
            var result = new List<DateRangeFilter>();
            if (jArray != null)
            {
                foreach (var token in jArray)
                {

                    DateRangeFilter dateRange = new DateRangeFilter();
                    dateRange.Id = token.Value<string>("ID");
                    dateRange.Label = token.Value<string>("LABEL");
                    // Both bounds are nullable dates, read from MIN_VALUE and MAX_VALUE with the
                    // server's time zone, so a missing bound can stay empty.
                    dateRange.MinValue = Converter.DeserializeDateTimeN(token, "MIN_VALUE", serverTimeZone);
                    dateRange.MaxValue = Converter.DeserializeDateTimeN(token, "MAX_VALUE", serverTimeZone);
                    result.Add(dateRange);

                }
            }

            return result;
        }

        private static List<DropdownFilter> JsonToDropdownFilterList(JArray jArray)
        {
            var result = new List<DropdownFilter>();
            if (jArray != null)
            {
                foreach (var token in jArray)
                {
                    var dropdown = new DropdownFilter();
                    dropdown.Id = token.Value<string>("ID");
                    dropdown.Label = token.Value<string>("LABEL");

                    var jValues = Converter.GetJArraySafe(token as JObject, "VALUES");
                    dropdown.Values = JsonToDropdownValueArray(jValues);
                    
                    result.Add(dropdown);
                }
            }
            
            return result;
        }

        private static List<CustomRangeFilter> JsonToCustomRangeFilterList(JArray jArray)
        {
            var result = new List<CustomRangeFilter>();

            if (jArray != null)
            {
                foreach (var token in jArray)
                {
                    // Each custom range has a left and a right list of choices, each parsed like
                    // dropdown values. A missing side gives an empty array.
                    CustomRangeFilter range = new CustomRangeFilter();
                    range.Id = token.Value<string>("ID");
                    range.LeftLabel = token.Value<string>("LEFT_LABEL");

                    var jLeftValues = Converter.GetJArraySafe(token as JObject, "LEFT_VALUES");
                    range.LeftValues = JsonToDropdownValueArray(jLeftValues);
  
                    range.RightLabel = token.Value<string>("RIGHT_LABEL");
                    var jRightValues = Converter.GetJArraySafe(token as JObject, "RIGHT_VALUES");
                    range.RightValues = JsonToDropdownValueArray(jRightValues);

                    result.Add(range);
                }
            }

            return result;
        }

        public static StatisticDataResponse JsonToStatisticDataResponse(JObject jobject, TimeZoneInfo serverTimeZone)
        {
            Response response = new StatisticDataResponse();
            Converter.FillResponseFromJson(jobject, ref response);
        
            // Unlike the info response, StatisticData is assigned only when Data holds an object.
            // It becomes null when STATISTICDATA is missing.
            if (!response.ResponseInfo.Failed)
            {
                JObject responsedata = Response.ReadObject<JObject>(response.ResponseInfo.Data);
                if (responsedata != null)
                {
                    ((StatisticDataResponse)response).StatisticData = JsonToStatisticData(Converter.GetJObjectSafe(responsedata, "STATISTICDATA"), serverTimeZone);
                }
            }

            return (StatisticDataResponse)response;
        }

        private static StatisticData JsonToStatisticData(JObject jObject, TimeZoneInfo serverTimeZone)
        {
            // Null comes back only for a missing object. Otherwise Presenter and Tables are always
            // non-null collections.
            if (jObject == null) return null;
            var data = new StatisticData();
            data.Id = jObject.Value<string>("ID");

            var jPresenter = Converter.GetJObjectSafe(jObject, "PRESENTER");
            data.Presenter = JsonToPresenterCollection(jPresenter, serverTimeZone);

            var jTables = Converter.GetJArraySafe(jObject, "TABLES");
            data.Tables = JsonToTables(jTables, serverTimeZone);  
            return data;
        }

        private static Table[] JsonToTables(JArray tables, TimeZoneInfo serverTimeZone)
        {
            List<Table> result = new List<Table>();
            if (tables != null)
            {
                foreach (var token in tables)
                {
                    var jObject = token as JObject;
                    var columns = Converter.GetJArraySafe(jObject, "COLUMNS");
                    // A table without a COLUMNS array is dropped entirely, so the result can be
                    // shorter than TABLES.
                    if (columns == null) continue;
                    Table table = new Table();
                    table.Title = token.Value<string>("TITLE");
                    table.PresenterId = token.Value<string>("PRESENTERID");
                    var columnType = token.Value<string>("COLUMNTYPE");
                    TableColumnDataType parsedEnumValue;
                    // Enum.TryParse here is case-sensitive and also accepts numeric text. A
                    // missing, unknown or differently cased COLUMNTYPE falls back to Text.
                    if (Enum.TryParse(columnType, out parsedEnumValue))
                    {
                      table.ColumnDataType = parsedEnumValue; 
                    }
                    else
                      table.ColumnDataType = TableColumnDataType.Text; 

                    List<TableColumn> resultColumns = new List<TableColumn>(); 
                    // Only HEADER is read for each column; other column fields are ignored.
                    foreach (var column in columns)
                    {
                        TableColumn tableColumn = new TableColumn();
                        tableColumn.Header = column.Value<string>("HEADER");
                        resultColumns.Add(tableColumn);
                    }
                    table.Columns = resultColumns.ToArray();
                    JArray rows = Converter.GetJArraySafe(token as JObject, "ROWS");
                    List<TableRow> resultRows = new List<TableRow>();
                    if (rows != null)
                    {
                        foreach (var row in rows)
                        {
                            var dataArray = Converter.GetJArraySafe(row as JObject, "DATA");
                            TableRow tableRow = new TableRow();
                            tableRow.Header = row.Value<string>("HEADER");
                            // Each DATA entry is turned into its string form through
                            // Value<string>(), so [12, "a"] gives ["12", "a"]. A row without DATA
                            // gets an empty array rather than null.
                            tableRow.Data = dataArray != null ? dataArray.Select(x => x.Value<string>()).ToArray() : new string[0]; 
                            resultRows.Add(tableRow);
                        }
                    }
                    // Rows keep their JSON order. With no ROWS array the table gets an empty Rows
                    // array.
                    table.Rows = resultRows.ToArray();
                    result.Add(table);
                }
            }

            return result.ToArray();
        }

        private static PresenterCollection JsonToPresenterCollection(JObject presenterObject,TimeZoneInfo serverTimeZone)
        {
            PresenterCollection presenterCollection = new PresenterCollection();
            if (presenterObject != null)
            {
                #region Table Presenter
                // Table and chart presenters share ID, COLORS and the portrait and landscape grid
                // positions. A missing position key reads as null through Value<int?>.
                var tablePresenters = Converter.GetJArraySafe(presenterObject, "TABLE_PRESENTER");
                if (tablePresenters != null)
                {
                    foreach (var token in tablePresenters)
                    {
                        TablePresenter tablePresenter = new TablePresenter();
                        tablePresenter.Id = token.Value<string>("ID");
                        var colors = Converter.GetJArraySafe(token as JObject, "COLORS");
                        tablePresenter.ColorPalette = JarrayToStringArray(colors);
                        tablePresenter.PortraitColumn = token.Value<int?>("P_COLUMN");
                        tablePresenter.PortraitRow = token.Value<int?>("P_ROW");
                        tablePresenter.LandscapeColumn = token.Value<int?>("L_COLUMN");
                        tablePresenter.LandscapeRow = token.Value<int?>("L_ROW");
                        presenterCollection.AddTablePresenter(tablePresenter);
                    }
                }
                #endregion

                #region Chart Presenter
                var chartPresenter = Converter.GetJArraySafe(presenterObject, "CHART_PRESENTER");
                if (chartPresenter != null)
                {
                    foreach (var token in chartPresenter)
                    {
                        ChartPresenter presenter = new ChartPresenter();
                        presenter.Id = token.Value<string>("ID");
                        var colors = Converter.GetJArraySafe(token as JObject, "COLORS");
                        presenter.ColorPalette = JarrayToStringArray(colors);
                        presenter.PortraitColumn = token.Value<int?>("P_COLUMN");
                        presenter.PortraitRow = token.Value<int?>("P_ROW");
                        presenter.LandscapeColumn = token.Value<int?>("L_COLUMN");
                        presenter.LandscapeRow = token.Value<int?>("L_ROW");

                        // Each enum field below falls back to a fixed value when its text is
                        // missing or does not match: Line for TYPE, None for GRID_VISIBILITY and
                        // Auto for ASPECT_RATIO.
                        ChartPresenterType ppE = ChartPresenterType.Line;
                        if (Enum.TryParse(token.Value<string>("TYPE"), out ppE))
                            presenter.PresenterType = ppE; 
                        else
                            presenter.PresenterType = ChartPresenterType.Line;

                        presenter.ShowXAxis = Converter.ParseBool(token.Value<string>("SHOW_XAXIS"), true);
                        presenter.ShowYAxis = Converter.ParseBool(token.Value<string>("SHOW_YAXIS"), true);

                        GridVisibility gV = GridVisibility.None; 
                        if (Enum.TryParse(token.Value<string>("GRID_VISIBILITY"), out gV))
                            presenter.GridVisibility = gV;
                        else
                            presenter.GridVisibility = GridVisibility.None; 

                        AspectRatio aR = AspectRatio.Auto; 
                        if (Enum.TryParse(token.Value<string>("ASPECT_RATIO"), out aR))
                            presenter.AspectRatio = aR;
                        else
                            presenter.AspectRatio = AspectRatio.Auto; 

                        presenterCollection.AddChartPresenter(presenter);
                    }
                }
                #endregion
            }

            return presenterCollection;
        }

        private static string[] JarrayToStringArray(JArray array)
        {
            // Keeps only string tokens, so ["#FF0000", 3, null] gives ["#FF0000"].
            if (array != null)
                return array.Values().Where(x => x.Type == JTokenType.String).Select(x=>x.ToString()).ToArray();
            // A null array yields an empty palette rather than null.
            return new string[] { }; 
        }

    }
}
