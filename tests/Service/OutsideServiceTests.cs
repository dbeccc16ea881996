/*
 * Checks the news feed, the service-partner lookup and the geocoder, which the code reaches by
 * fixed URLs. The fixture's default web proxy sends those requests to its server. The news test
 * repeats NewsFragment's merge in MergeChannel and runs it twice on a temporary file, to see read,
 * deleted and missing items survive. Tests that need another answer from the server change its
 * data under Data.Gate and restore it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GoogleService;
using Newtonsoft.Json.Linq;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Service
{
    /// <summary>The news feed, the service-partner lookup and the geocoder, reached by their fixed URLs through the proxy.</summary>
    [Collection("EService")]
    public class OutsideServiceTests
    {
        private readonly EServiceFixture fixture;
        public OutsideServiceTests(EServiceFixture fixture) { this.fixture = fixture; }

        /// <summary>A string of the app's resources (Resources/values/strings.xml).</summary>
        private static string AppString(string name)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output until it reaches the folder holding the solution file;
            // Parent turns null at the root, so without that file the loop ends in an exception.
            while (!File.Exists(Path.Combine(dir.FullName, "TorvaRo.sln")))
                dir = dir.Parent;
            var strings = XDocument.Load(Path.Combine(dir.FullName, "VALVIVEX.Norroza.M1.Mobile.App.TorvaRo", "Resources", "values", "strings.xml"));
            // Single throws when the name is missing or appears twice.
            return strings.Root.Elements("string").Single(x => (string)x.Attribute("name") == name).Value;
        }

        /// <summary>NewsFragment.MergeList: the channel from the web merged into the local copy, which is saved.</summary>
        private static RssDocument MergeChannel(string url, string path)
        {
            RssDocument webDoc = RssDocument.TryLoad(url);
            RssDocument fileDoc = RssDocument.TryLoad(path, null);
            // With no local copy yet, as on the first run, the web document is used as it is.
            if (fileDoc == null)
                fileDoc = webDoc;
            else
                fileDoc.MergeItems(webDoc);
            using (var fs = File.Create(path))
                fileDoc.Save(fs);
            // DocumentUri is set to the file, so a later save writes the local copy and not the
            // feed URL.
            fileDoc.DocumentUri = path;
            return fileDoc;
        }

        [Fact]
        public void NewsChannelIsLoadedMergedSavedAndReloaded()
        {
            var index = ChannelIndex.TryLoad(AppString("RssChannelIndex"));
            Assert.Equal(new[] { "Praxis", "M1" }, index.Select(x => x.Name));
            // A new file name on each run, so the first MergeChannel finds no local copy.
            string path = Path.Combine(Path.GetTempPath(), "torvaro-news-" + Guid.NewGuid().ToString("N"));
            try
            {
                var channel = index.First();
                var doc = MergeChannel(channel.Url, path);
                Assert.Equal(3, doc.Channel.Items.Count);
                Assert.Single(doc.Channel.Items, x => x.PubDate > DateTime.Now);

                // read one, delete one, and keep a copy written before the newest message came
                doc.Channel.Items.Single(x => x.Guid == "praxis-grippe").Read = true;
                doc.Channel.Items.Single(x => x.Guid == "praxis-urlaub").Deleted = true;
                // Removing the item's XML element makes the saved copy look as if it had been
                // written before that message came.
                doc.Channel.Items.Single(x => x.Guid == "praxis-fortbildung").XElement.Remove();
                using (var fs = File.Create(doc.DocumentUri))
                    doc.Save(fs);

                var reloaded = MergeChannel(channel.Url, path);
                // The merge puts the removed item back from the web as the third item and keeps
                // the local Read and Deleted flags.
                Assert.Equal(new[] { "praxis-urlaub", "praxis-grippe", "praxis-fortbildung" }, reloaded.Channel.Items.Select(x => x.Guid));
                Assert.True(reloaded.Channel.Items[1].Read);
                Assert.True(reloaded.Channel.Items[0].Deleted);
                // Deleted items and items dated in the future are left out, which leaves one
                // title.
                Assert.Equal(new[] { "Grippeimpfung" }, reloaded.Channel.Items.Where(x => !x.Deleted && x.PubDate <= DateTime.Now).Select(x => x.Title));
                // The saved file itself holds all three items.
                Assert.Equal(3, RssDocument.TryLoad(path, null).Channel.Items.Count);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void NewsChannelWithoutAValidAddressIsNotLoaded()
        {
            Assert.Null(RssDocument.TryLoad("Praxis-Nachrichten"));
            // A text that is no URL and null both give null rather than an exception.
            Assert.Null(RssDocument.TryLoad((string)null));
        }

        [Fact]
        public void ServicePartnersForPostalCodes()
        {
            var proxy = new VspDataServiceProxy.VspDataServiceProxy();

            var inside = proxy.GetVspData("10115", null);
            // A postal code inside a partner's range gives that partner; one outside every range
            // gives an empty list, not a failure.
            Assert.False(inside.ResponseInfo.Failed);
            var partner = Assert.Single(inside.VspData);
            Assert.Equal("MedIT Berlin GmbH", partner.Name);
            Assert.Equal("service@medit-berlin.example", partner.EMailAddress.Address);
            Assert.Equal("Friedrichstraße", partner.Street);

            var outside = proxy.GetVspData("05000", null);
            Assert.False(outside.ResponseInfo.Failed);
            Assert.Empty(outside.VspData);
        }

        [Fact]
        public void ServicePartnerRangeWithoutEndIsOpen()
        {
            // 99999 is matched only by a range that has no upper end.
            var partners = new VspDataServiceProxy.VspDataServiceProxy().GetVspData("99999", null).VspData;
            Assert.Equal("Süd-IT Praxisservice", Assert.Single(partners).Name);
        }

        [Fact]
        public void ServicePartnerRequestThatFailsIsReportedAsFailed()
        {
            var partners = (JObject)fixture.Server.Data.Root["servicePartners"];
            string url;
            lock (fixture.Server.Data.Gate)
            {
                url = partners.Value<string>("url");
                // The server is pointed at a URL it cannot serve; the response must then be
                // Failed, with an empty VspData rather than null.
                partners["url"] = "http://servicepartners.example/moved.xml";
            }
            try
            {
                var response = new VspDataServiceProxy.VspDataServiceProxy().GetVspData("10115", null);
                Assert.True(response.ResponseInfo.Failed);
                Assert.Empty(response.VspData);
            }
            finally
            {
                lock (fixture.Server.Data.Gate)
                    partners["url"] = url;
            }
        }

        [Fact]
        public void GeocodesAKnownAddressAndReportsAnUnknownOne()
        {
            var geocoder = new GoogleGeocodingService();

            var known = geocoder.Encode("Lindenstraße 40, 10115 Berlin");
            Assert.False(known.Faulted, known.Exception?.ToString());
            // The coordinates are compared to four decimal places.
            Assert.Equal(52.5316, known.Location.Latitude, 4);
            Assert.Equal(13.3849, known.Location.Longitude, 4);
            Assert.Equal("Lindenstraße 40, 10115 Berlin, Deutschland", known.Location.FormattedAddress);

            var unknown = geocoder.Encode("Nirgendwo 1, 99999 Irgendwo");
            Assert.True(unknown.Faulted);
            // An address without results is reported as Faulted, with the geocoder's status text
            // in the exception and no Location.
            Assert.Equal("ZERO_RESULTS", Assert.IsType<GoogleServiceException>(unknown.Exception).Status);
            Assert.Null(unknown.Location);
        }
    }
}
