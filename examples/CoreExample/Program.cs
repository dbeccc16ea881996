// Example of the core library's calls that no screen of the app makes: the statistics through the eService and from
// the mock-up, the service partners of a postal code, the geocoded position of an address and the phonetic comparison
// of two names. It reads the eService stand-in's printed lines (CERT, PROXY, LISTENING) from standard input:
//   dotnet run --project stubs/EService -- 0 stubs/EService/sample-practice.json | dotnet run --project examples/CoreExample -- 9412345 dr.hartmann praxis2024
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using EServiceProxy;
using GoogleService;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.Filter;
using VALVIVEX.Norroza.M1.Mobile.Common.Tools.Phonetic;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;

namespace CoreExample
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 3)
			{
				Console.Error.WriteLine("usage: CoreExample <Life ID> <user> <password>   (the eService stand-in's printed lines on standard input)");
				return 2;
			}

			string certificate = null, proxy = null, server = null, line;
			while (server == null && (line = Console.ReadLine()) != null)
			{
				var parts = line.Split(' ');
				switch (parts[0])
				{
					case "CERT": certificate = parts[1]; break;
					case "PROXY": proxy = parts[1]; break;
					case "LISTENING": server = parts[1].Replace("https://", string.Empty); break;
				}
			}

			// The device's trust store and proxy setting: the stand-in's certificate, its http side for the outside services.
			ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) =>
				errors == SslPolicyErrors.None || string.Equals(cert.GetCertHashString(), certificate, StringComparison.OrdinalIgnoreCase);
			WebRequest.DefaultWebProxy = new WebProxy(proxy) { BypassProxyOnLocal = true };

			var connection = new EServiceConnection() { ConnectionString = "server=" + server + ";lifeid=" + args[0] };
			var credentials = new ServiceCredentials() { User = args[1], Password = args[2], DeviceId = "core-example" };
			var from = DateTime.Today.AddDays(-7);

			var eService = new EServiceStatisticProxy();
			var response = eService.GetStatistics(connection, credentials);
			if (response.ResponseInfo.Failed)
			{
				Console.Error.WriteLine("Statistics (eService) failed: {0} {1}", response.ResponseInfo.ErrorCode, response.ResponseInfo.Error?.UserMessage ?? response.ResponseInfo.Error?.InternalMessage);
				return 1;
			}

			var statistics = response.StatisticInfos;
			Console.WriteLine("Statistics (eService): " + string.Join(", ", statistics.Select(x => x.Id + " \"" + x.Name + "\"")));
			var filter = new FilterDataCollection();
			foreach (var range in statistics[0].Filter.DateRanges)
			{
				filter.AddDateRangeData(range.Id, from, DateTime.Today);
			}

			Print(eService.GetStatisticData(connection, credentials, new StatisticSettings() { Id = statistics[0].Id, Filter = filter }).StatisticData);

			var mockup = new StatisticMockup();
			var mockupStatistics = mockup.GetStatistics(null, null).StatisticInfos;
			Console.WriteLine("Statistics (mock-up): " + string.Join(", ", mockupStatistics.Select(x => x.Id + " \"" + x.Name + "\"")));
			Print(mockup.GetStatisticData(null, null, new StatisticSettings() { Id = mockupStatistics[0].Id }).StatisticData);

			foreach (var partner in new VspDataServiceProxy.VspDataServiceProxy().GetVspData("10115", null).VspData)
			{
				Console.WriteLine("Service partner for 10115: {0}, {1} {2}, {3} {4}, {5}", partner.Name, partner.Street, partner.HouseNr, partner.PostalCode, partner.City, partner.EMailAddress.Address);
			}

			var position = new GoogleGeocodingService().Encode("Lindenstraße 40, 10115 Berlin");
			Console.WriteLine(position.Faulted ? "Geocoding failed: " + position.Exception.Message
				: string.Format("Position of {0}: {1}, {2}", position.Location.FormattedAddress, position.Location.Latitude, position.Location.Longitude));

			foreach (var names in new[] { new[] { "Meier", "Mayer" }, new[] { "Meier", "Müller" } })
			{
				Console.WriteLine("{0} and {1} sound alike: {2}", names[0], names[1], PhoneticCompare.AreSimilar(names[0], names[1], PhoneticAlgorithm.KoelnerPhonetik));
			}

			return 0;
		}

		/// <summary>A statistic's tables: title, column headers, then a line a row.</summary>
		private static void Print(StatisticData data)
		{
			foreach (var table in data.Tables)
			{
				Console.WriteLine("  {0} [{1}]: {2}", table.Title, data.Id, string.Join(" | ", table.Columns.Select(x => x.Header)));
				foreach (var row in table.Rows)
				{
					Console.WriteLine("    {0}: {1}", row.Header, string.Join(" | ", row.Data));
				}
			}
		}
	}
}
