/*
 * Serves fixed statistic data: every interface method ignores its connection and credentials and
 * returns canned answers. Statistic payloads are assembled as JSON with the static builders for
 * arrays, rows, tables, presenters and the response envelope. They are then passed to
 * StatisticConverter with the local time zone, so the response models come out of the converter
 * rather than being built directly. GetStatistics lists four statistic IDs, and GetStatisticData
 * picks one of four builders by the requested ID. Within each statistic, a table reaches its
 * presenter through a PRESENTERID string equal to that presenter's ID.
 */
namespace EServiceProxy
{
	using System;

	using Newtonsoft.Json.Linq;

	using VALVIVEX.Norroza.M1.Mobile.ClientModel;
	using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic;
	using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Presenter;
	using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
	using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json;

	/// <summary>
	/// There are no fields or instance state, so every call builds fresh objects and repeated calls
	/// give identical answers.
	/// </summary>
	public class StatisticMockup : MobileApiBase, IStatisticService
	{
		#region IMobileApi Members

		/// <summary>
		/// Reports one supported API entry, StatisticAPI with 1, and marks only the Statistic
		/// module as Activated; deviceId, deviceName and moduleIds are not read.
		/// </summary>
		public ActivateResponse Activate(IServiceConnection connection, String deviceId, String deviceName, params string[] moduleIds)
		{
			var response = new ActivateResponse();

			response.SupportedApis = new ApiInfo[] { new ApiInfo("StatisticAPI", 1) };
			response.Activations.Add(new Activation(ApplicationModule.Statistic, ActivationState.Activated));

			return response;
		}

		/// <summary>
		/// Returns a single practice with Id 1 whatever credentials are given.
		/// </summary>
		public PracticesResponse GetPractices(IServiceConnection connection, IServiceCredentials credentials)
		{
			var response = new PracticesResponse();
			response.Practices = new Practice[] { new Practice() { Id = 1, Name = "Praxis für Allgemeinmedizin Dr. Mustermann" } };

			return response;
		}

		/// <summary>
		/// Likewise returns a single configuration with Id 1.
		/// </summary>
		public UserConfigurationInfoResponse GetUserConfigurationInfos(IServiceConnection connection, IServiceCredentials credentials)
		{
			var response = new UserConfigurationInfoResponse();
			response.UserConfigurations = new UserConfigurationInfo[] { new UserConfigurationInfo() { Id = 1, Name = "Standardkonfiguration" } };

			return response;
		}

		/// <summary>
		/// Validation always succeeds, so any credentials pass.
		/// </summary>
		public ValidateResponse ValidateUser(IServiceConnection connection, IServiceCredentials credentials)
		{
			return new ValidateResponse { Valid = true };
		}

		/// <summary>
		/// The cast sends the call to the object[] overload. Without it, the call would bind to
		/// this same overload and recurse without end.
		/// </summary>
		public static JArray CreateArray(params JObject[] objects)
		{
			return CreateArray((object[])objects);
		}

		/// <summary>
		/// Appends the elements in order, and plain strings and numbers become JSON values. The
		/// array itself must not be null, because foreach would throw; every caller here passes a
		/// palette or row values.
		/// </summary>
		public static JArray CreateArray(params object[] objects)
		{
			var array = new JArray();
			foreach (var o in objects) array.Add(o);
			return array;
		}

		/// <summary>
		/// Builds the envelope from a JSON template with the numeric code spliced in. IsFaulted is
		/// false and DATA is JSON null for every code, E404_Not_Found included.
		/// </summary>
		public static JObject CreateResponse(ErrorCode error)
		{
			return JObject.Parse("{ \"IsFaulted\": false, \"ErrorCode\": " + (int)error + ", \"Error\": null, \"DATA\": null }");
		}

		/// <summary>
		/// The template yields DATA as a JSON-null value, not a missing key, so the first test does
		/// not fire. The second test does, and it replaces DATA with an object holding one empty
		/// property, which the last line then fills. For example, STATISTICS with a four-element
		/// array gives DATA {STATISTICS: [...]}.
		/// </summary>
		public static JObject CreateResponse(ErrorCode error, String dataPropertyName, JToken data)
		{
			var response = CreateResponse(error);
			if (response["DATA"] == null)
				response["DATA"] = new JObject();
			if ((response["DATA"] as JValue).Value == null)
				response["DATA"] = new JObject() { { dataPropertyName, null } };
			response["DATA"][dataPropertyName] = data;

			return response;
		}

		/// <summary>
		/// Shapes one entry as {ID, NAME, FILTER: {DATE_RANGES}}. DATE_RANGES is written even when
		/// no array is passed, as for statistics 2 to 4.
		/// </summary>
		public static JObject CreateStatisticInfo(String id, String name, JArray dateRangeFilter = null)
		{
			var info = new JObject();
			var filter = new JObject();
			info.Add("ID", id);
			info.Add("NAME", name);
			info.Add("FILTER", filter);
			filter.Add("DATE_RANGES", dateRangeFilter);
			return info;
		}

		/// <summary>
		/// The bounds are optional, and their keys are left out entirely when absent. So the filter
		/// built in GetStatistics carries only ID and LABEL.
		/// </summary>
		public static JObject CreateDateRangeFilter(String id, String label, DateTime? minValue = null, DateTime? maxValue = null)
		{
			var filter = new JObject();
			filter.Add("ID", id);
			filter.Add("LABEL", label);

			if (minValue.HasValue)
				filter.Add("MIN_VALUE", minValue.Value);
			if (maxValue.HasValue)
				filter.Add("MAX_VALUE", maxValue.Value);

			return filter;
		}

		public static JObject CreateTableColumn(String header)
		{
			var column = new JObject();
			column.Add("HEADER", header);

			return column;
		}

		/// <summary>
		/// Creates one column object per header, in the given order. An empty string still yields a
		/// column, which is how the totals tables get unlabelled columns.
		/// </summary>
		public static JArray CreateTableColumns(params String[] headers)
		{
			var columns = new JArray();
			foreach (var header in headers)
				columns.Add(CreateTableColumn(header));

			return columns;
		}

		/// <summary>
		/// Builds a row without a header. For example, CreateTableRow("Gesamt", "424.75") becomes
		/// {DATA: ["Gesamt", "424.75"]}.
		/// </summary>
		public static JObject CreateTableRow(params object[] dataArray)
		{
			return CreateTableRowWithHeader(null, dataArray);
		}

		/// <summary>
		/// HEADER is added only for non-blank text, so a null or whitespace header gives the same
		/// shape as CreateTableRow. CreateTableRowWithHeader("BTM", "53") gives {HEADER: "BTM",
		/// DATA: ["53"]}.
		/// </summary>
		public static JObject CreateTableRowWithHeader(String header, params object[] dataArray)
		{
			var row = new JObject();

			if (!String.IsNullOrWhiteSpace(header))
				row.Add("HEADER", header);
			row.Add("DATA", CreateArray(dataArray));

			return row;
		}

		/// <summary>
		/// PRESENTERID links the table to the presenter whose ID is the same string. COLUMNTYPE
		/// holds the enum name, not its number, and a blank title omits TITLE.
		/// </summary>
		public static JObject CreateTable(String title, String presenterId, TableColumnDataType type, JArray columns, JArray rows)
		{
			var table = new JObject();

			if (!String.IsNullOrWhiteSpace(title))
				table.Add("TITLE", title);

			table.Add("PRESENTERID", presenterId);
			table.Add("COLUMNTYPE", type.ToString());
			table.Add("COLUMNS", columns);
			table.Add("ROWS", rows);

			return table;
		}

		public static JObject CreateTable(String presenterId, TableColumnDataType type, JArray columns, JArray rows)
		{
			return CreateTable(null, presenterId, type, columns, rows);
		}

		/// <summary>
		/// TABLES and PRESENTER start as null placeholders that callers replace through the
		/// indexer. Replacing an existing key keeps the order ID, TABLES, PRESENTER, whichever is
		/// assigned first.
		/// </summary>
		public static JObject CreateStatisticDataObject(String id)
		{
			var data = new JObject();

			data.Add("ID", id);
			data.Add("TABLES", null);
			data.Add("PRESENTER", null);

			return data;
		}

		/// <summary>
		/// Parameters come column before row, but the keys are written row before column, so check
		/// the argument order when placing a presenter. Any position not given is written as null.
		/// </summary>
		private static JObject CreateTablePresenter(String presenterId, String[] colorPalette = null, int? portraitColumn = null, int? portraitRow = null, int? landscapeColumn = null, int? landscapeRow = null)
		{
			var presenter = new JObject();

			presenter.Add("ID", presenterId);
			presenter.Add("COLORS", CreateArray(colorPalette));
			presenter.Add("P_ROW", portraitRow);
			presenter.Add("P_COLUMN", portraitColumn);
			presenter.Add("L_ROW", landscapeRow);
			presenter.Add("L_COLUMN", landscapeColumn);

			return presenter;
		}

		/// <summary>
		/// Writes the same layout keys as the table presenter, plus TYPE stored as the enum name.
		/// </summary>
		private static JObject CreateChartPresenter(String presenterId, ChartPresenterType type, String[] colorPalette = null, int? portraitColumn = null, int? portraitRow = null, int? landscapeColumn = null, int? landscapeRow = null)
		{
			var presenter = new JObject();

			presenter.Add("ID", presenterId);
			presenter.Add("TYPE", type.ToString());
			presenter.Add("COLORS", CreateArray(colorPalette));
			presenter.Add("P_ROW", portraitRow);
			presenter.Add("P_COLUMN", portraitColumn);
			presenter.Add("L_ROW", landscapeRow);
			presenter.Add("L_COLUMN", landscapeColumn);

			return presenter;
		}

		/// <summary>
		/// Adds axis, grid and aspect-ratio settings on top of the basic chart presenter. Only
		/// portrait positions are forwarded, so L_ROW and L_COLUMN are always null here.
		/// </summary>
		private static JObject CreateChartPresenter(String presenterId, ChartPresenterType type, String[] colorPalette, bool xVisible, bool yVisible, GridVisibility gridVisibility, AspectRatio ratio = AspectRatio.Auto, int? portraitColumn = null, int? portraitRow = null)
		{
			var presenter = CreateChartPresenter(presenterId, type, colorPalette, portraitColumn, portraitRow);

			presenter.Add("SHOW_XAXIS", xVisible);
			presenter.Add("SHOW_YAXIS", yVisible);
			presenter.Add("GRID_VISIBILITY", gridVisibility.ToString());
			presenter.Add("ASPECT_RATIO", ratio.ToString());

			return presenter;
		}

		#endregion

		#region IStatisticService Members

		/// <summary>
		/// Lists four statistics with IDs "1" to "4", and only the first offers a date-range
		/// filter. These IDs must stay in step with the cases in GetStatisticData.
		/// </summary>
		public StatisticInfoResponse GetStatistics(IServiceConnection connection, IServiceCredentials credentials)
		{
			var statisticInfos = CreateArray(
				CreateStatisticInfo("1", "Patienten", CreateArray(
					CreateDateRangeFilter("dr1", "Zeitraum")
				)),
				CreateStatisticInfo("2", "Medikation"),
				CreateStatisticInfo("3", "Medikation (grafisch)"),
				CreateStatisticInfo("4", "Medikamente")
			);

			var json = CreateResponse(ErrorCode.E200_OK, "STATISTICS", statisticInfos);

			return StatisticConverter.JsonToStatisticInfoResponse(json, TimeZoneInfo.Local);
		}

		/// <summary>
		/// Chooses the builder by settings.Id. An unknown or null ID falls to default and yields an
		/// E404_Not_Found envelope with DATA null. settings itself must not be null, and nothing
		/// else in it is read, so the data never varies.
		/// </summary>
		public StatisticDataResponse GetStatisticData(IServiceConnection connection, IServiceCredentials credentials, StatisticSettings settings)
		{
			JObject json = null;

			switch (settings.Id)
			{
				case "1":
					json = CreateResponse(ErrorCode.E200_OK, "STATISTICDATA", CreatePatientStatistic(settings.Id));
					break;
				case "2":
					json = CreateResponse(ErrorCode.E200_OK, "STATISTICDATA", CreateMedikationStatistic(settings.Id));
					break;
				case "3":
					json = CreateResponse(ErrorCode.E200_OK, "STATISTICDATA", CreateMedikationGraphicStatistic(settings.Id));
					break;
				case "4":
					json = CreateResponse(ErrorCode.E200_OK, "STATISTICDATA", CreatePrescriptionStatistic(settings.Id));
					break;
				default:
					json = CreateResponse(ErrorCode.E404_Not_Found);
					break;
			}

			return StatisticConverter.JsonToStatisticDataResponse(json, TimeZoneInfo.Local);
		}

		/// <summary>
		/// Builds a four-column price list and then single-row tables "table2" and "table3" with
		/// empty headers; only "table" gets a presenter entry. All figures are literal strings,
		/// e.g. 30.90 is 2 × 15.45 and 424.75 is 30.90 + 23.80 + 24.02 + 346.03, so editing a row
		/// means editing the total by hand.
		/// </summary>
		private static JObject CreatePrescriptionStatistic(String id)
		{
			var statistic = CreateStatisticDataObject(id);

			var tables = new JArray();

			var columns = CreateTableColumns("Medikamente", "Anzahl", "Einzelpreis", "Gesamtbetrag");

			var rows = new JArray();
			rows.Add(CreateTableRow("Adalat 10 kohlpharma GmbH KAP N2 50 St", "2", "15.45", "30.90"));
			rows.Add(CreateTableRow("Ibu 400 1A Pharma FTA N1 20 St", "2", "11.90", "23.80"));
			rows.Add(CreateTableRow("Omep 10mg KMR 15 St", "2", "12.01", "24.02"));
			rows.Add(CreateTableRow("Voriconazol 1A Pharma 50mg FTA N1 30 St", "1", "346.03", "346.03"));

			tables.Add(CreateTable("table", TableColumnDataType.Text, columns, rows));

			columns = CreateTableColumns("", "");

			rows = new JArray();
			rows.Add(CreateTableRow("Gesamt", "424.75"));

			tables.Add(CreateTable("table2", TableColumnDataType.Text, columns, rows));

			columns = CreateTableColumns("", "");

			rows = new JArray();
			rows.Add(CreateTableRow("Aufwand pro Patient", "141.58"));

			tables.Add(CreateTable("table3", TableColumnDataType.Text, columns, rows));


			statistic["TABLES"] = tables;

			var presenters = new JArray();
			presenters.Add(CreateTablePresenter("table"
				, new String[] { "#42a5f5", "#f44336", "#8bc34a" }));

			var presenter = new JObject();
			presenter.Add("TABLE_PRESENTER", presenters);

			statistic["PRESENTER"] = presenter;

			return statistic;
		}


		/// <summary>
		/// The table presenter sits at column 0, row 0 in both orientations. The chart presenter
		/// gets portrait column 0, row 1 and landscape column 1, row 0. The chart table has three
		/// columns and a three-color palette, and 125 + 53 + 22 = 200 matches the first table's
		/// header.
		/// </summary>
		private static JObject CreatePatientStatistic(String id)
		{
			var statistic = CreateStatisticDataObject(id);

			var tablePresenters = new JArray();
			var chartPresenters = new JArray();
			tablePresenters.Add(CreateTablePresenter("table", new String[] { "#42a5f5" }, 0, 0, 0, 0));
			chartPresenters.Add(CreateChartPresenter("chart", ChartPresenterType.Column
				, new String[] { "#42a5f5", "#8bc34a", "#f44336" }
				, 0, 1, 1, 0));

			var presenter = new JObject();
			presenter.Add("TABLE_PRESENTER", tablePresenters);
			presenter.Add("CHART_PRESENTER", chartPresenters);

			statistic["PRESENTER"] = presenter;

			var tables = new JArray();

			var columns = CreateTableColumns("200 Patienten gesamt");

			var rows = new JArray();
			rows.Add(CreateTableRow("125 Kassenpatienten"));
			rows.Add(CreateTableRow("53 BG Patienten"));
			rows.Add(CreateTableRow("22 HzV Patienten"));

			// This is the only table given a title; every other table uses the four-argument
			// overload and has no TITLE.
			tables.Add(CreateTable("Patienten", "table", TableColumnDataType.Text, columns, rows));

			columns = CreateTableColumns("Kasse", "BG", "HzV");

			rows = new JArray();
			rows.Add(CreateTableRow("125", "53", "22"));

			tables.Add(CreateTable("chart", TableColumnDataType.Text, columns, rows));

			statistic["TABLES"] = tables;

			return statistic;
		}

		/// <summary>
		/// All three tables use presenter ID "table", so they share the one table presenter defined
		/// here. The counts exist only inside the label text.
		/// </summary>
		private static JObject CreateMedikationStatistic(String id)
		{
			var statistic = CreateStatisticDataObject(id);

			var presenters = new JArray();
			presenters.Add(CreateTablePresenter("table"
				, new String[] { "#42a5f5", "#f44336", "#8bc34a" }));

			var presenter = new JObject();
			presenter.Add("TABLE_PRESENTER", presenters);

			statistic["PRESENTER"] = presenter;

			var tables = new JArray();

			var columns = CreateTableColumns("Verordnungen (203)");

			var rows = new JArray();
			rows.Add(CreateTableRow("BTM Verordnungen (53)"));
			rows.Add(CreateTableRow("Sprechstundenbedarfsverordnungen (15)"));

			tables.Add(CreateTable("table", TableColumnDataType.Text, columns, rows));

			columns = CreateTableColumns("Teuerstes Medikament");

			rows = new JArray();
			rows.Add(CreateTableRow("Parkemed 500"));

			tables.Add(CreateTable("table", TableColumnDataType.Text, columns, rows));

			columns = CreateTableColumns("Top 10 Verordnungen");

			rows = new JArray();
			rows.Add(CreateTableRow("1. Aspirin C (63)"));
			rows.Add(CreateTableRow("2. Parkemed 500 (42)"));
			rows.Add(CreateTableRow("3. Levothyroxin-Natrium (30)"));
			rows.Add(CreateTableRow("4. Metoprolol (16)"));
			rows.Add(CreateTableRow("5. Diclofenac (12)"));
			rows.Add(CreateTableRow("6. Metamizol (9)"));
			rows.Add(CreateTableRow("7. Omeprazol (8)"));
			rows.Add(CreateTableRow("8. Pantoprazol (8)"));
			rows.Add(CreateTableRow("9. Simvastatin (7)"));
			rows.Add(CreateTableRow("10. Voltaren 25 (3)"));

			tables.Add(CreateTable("table", TableColumnDataType.Text, columns, rows));

			statistic["TABLES"] = tables;

			return statistic;
		}

		/// <summary>
		/// All three presenters share one palette. The stacked chart sits at portrait column 0, row
		/// 0, while the column chart and the table both get portrait column 1, row 0.
		/// </summary>
		private static JObject CreateMedikationGraphicStatistic(String id)
		{
			var statistic = CreateStatisticDataObject(id);

			var presenters = new JArray();
			var chartPresenters = new JArray();

			var chartColors = new String[] { "#42a5f5", "#8bc34a", "#f44336" };

			chartPresenters.Add(CreateChartPresenter("stackedChart", ChartPresenterType.StackedColumn
				, chartColors, false, false, GridVisibility.Full, AspectRatio.AR_1_1, 0, 0));
			chartPresenters.Add(CreateChartPresenter("columnChart", ChartPresenterType.Column
				, chartColors, true, true, GridVisibility.Horizontal, AspectRatio.Curved, 1, 0));
			presenters.Add(CreateTablePresenter("table"
				, chartColors, 1, 0));

			var presenter = new JObject();
			presenter.Add("CHART_PRESENTER", chartPresenters);
			presenter.Add("TABLE_PRESENTER", presenters);

			statistic["PRESENTER"] = presenter;

			var tables = new JArray();

			var columns = CreateTableColumns("Verordnungen");

			var rows = new JArray();
			// These rows use the header form, so each label travels in HEADER and only its count
			// goes in DATA.
			rows.Add(CreateTableRowWithHeader("BTM", "53"));
			rows.Add(CreateTableRowWithHeader("SBV", "15"));

			tables.Add(CreateTable("stackedChart", TableColumnDataType.Text, columns, rows));

			columns = CreateTableColumns("Teuerstes Medikament");

			rows = new JArray();
			rows.Add(CreateTableRow("Parkemed 500"));

			tables.Add(CreateTable("table", TableColumnDataType.Text, columns, rows));

			// The ten headers pair by position with the ten values in the single row below, so
			// adding an entry means extending both lists.
			columns = CreateTableColumns("Aspirin C", "Parkemed", "Levothyroxin-Natrium",
				"Metoprolol", "Diclofenac", "Metamizol", "Omeprazol", "Pantoprazol", "Simvastatin", "Voltaren 25");

			rows = new JArray();
			rows.Add(CreateTableRow("63", "42", "30",
				"16", "12", "9", "8", "8", "7", "3"));

			tables.Add(CreateTable("columnChart", TableColumnDataType.Text, columns, rows));

			statistic["TABLES"] = tables;

			return statistic;
		}

		#endregion
	}
}
