// Stand-in for the plain-http services the app calls by fixed URL, reached through the platform's proxy setting:
// the news feed (the channel index, an OPML list of channels, and the channels, RSS 2.0), the service-partner XML and the geocoder.
// Requests are matched by the host and path they were sent to (absolute-form, as a proxy receives them, or a Host
// header); the URLs and the content come from the practice data file.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using Newtonsoft.Json.Linq;

namespace EService
{
    public sealed class OutsideServices
    {
        private readonly PracticeData data;

        public OutsideServices(PracticeData data)
        {
            this.data = data;
        }

        /// <summary>The answer (content type and text) for a GET of host and path, or null when nothing is there.</summary>
        public Tuple<string, string> Answer(string hostAndPath, Func<string, string> query)
        {
            lock (data.Gate)
            {
                var news = data.Root["news"] as JObject;
                if (news != null)
                {
                    if (Matches(news.Value<string>("index"), hostAndPath))
                        return Tuple.Create("text/x-opml; charset=utf-8", Text(ChannelIndex(news)));
                    var channel = PracticeData.Array(news, "channels").FirstOrDefault(c => Matches(c.Value<string>("url"), hostAndPath));
                    if (channel != null)
                        return Rss(Channel(channel));
                }
                var partners = data.Root["servicePartners"] as JObject;
                if (partners != null && Matches(partners.Value<string>("url"), hostAndPath))
                    return Tuple.Create("application/xml; charset=utf-8", Text(ServicePartners(partners)));
                var geocoder = data.Root["geocoder"] as JObject;
                if (geocoder != null && Matches(geocoder.Value<string>("url"), hostAndPath))
                    return Tuple.Create("application/json; charset=utf-8", Geocode(geocoder, query("address")).ToString());
                return null;
            }
        }

        private static bool Matches(string url, string hostAndPath)
        {
            Uri uri;
            if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri))
                return false;
            return string.Equals(uri.Authority + uri.AbsolutePath, hostAndPath, StringComparison.OrdinalIgnoreCase);
        }

        #region News

        private static Tuple<string, string> Rss(XDocument document)
        {
            return Tuple.Create("application/rss+xml; charset=utf-8", Text(document));
        }

        private static string Text(XDocument document)
        {
            return document.Declaration + Environment.NewLine + document;
        }

        private static XDocument RssDocument(string title, string link, string description, params object[] items)
        {
            return new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement("rss", new XAttribute("version", "2.0"),
                    new XElement("channel",
                        new XElement("title", title),
                        new XElement("link", link),
                        new XElement("description", description ?? string.Empty),
                        items)));
        }

        /// <summary>The channel index as ChannelIndex reads it: an OPML document with one outline per channel
        /// (text = name, xmlUrl = URL of its RSS 2.0 feed).</summary>
        private static XDocument ChannelIndex(JObject news)
        {
            return new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement("opml", new XAttribute("version", "2.0"),
                    new XElement("head", new XElement("title", news.Value<string>("title") ?? "Channels")),
                    new XElement("body", PracticeData.Array(news, "channels").Select(c => new XElement("outline",
                        new XAttribute("type", "rss"),
                        new XAttribute("text", c.Value<string>("name")),
                        new XAttribute("title", c.Value<string>("title") ?? c.Value<string>("name")),
                        new XAttribute("xmlUrl", c.Value<string>("url")))))));
        }

        private XDocument Channel(JObject channel)
        {
            var items = PracticeData.Array(channel, "items").Select(i =>
            {
                var item = new XElement("item",
                    new XElement("title", i.Value<string>("title")),
                    new XElement("description", i.Value<string>("description") ?? string.Empty),
                    new XElement("guid", new XAttribute("isPermaLink", "false"), i.Value<string>("guid")));
                DateTime? published = data.ParseDate(i.Value<string>("pubDate"));
                if (published != null)
                    item.Add(new XElement("pubDate", DateTime.SpecifyKind(published.Value, DateTimeKind.Local).ToUniversalTime()
                        .ToString("r", CultureInfo.InvariantCulture)));
                if (i.Value<string>("link") != null)
                    item.Add(new XElement("link", i.Value<string>("link")));
                return item;
            });
            return RssDocument(channel.Value<string>("title") ?? channel.Value<string>("name"), channel.Value<string>("url"),
                channel.Value<string>("description"), items.ToArray());
        }

        #endregion

        #region Service partners

        private static XDocument ServicePartners(JObject partners)
        {
            var root = new XElement("servicepartner");
            foreach (var partner in PracticeData.Array(partners, "partners"))
            {
                var address = partner["address"] as JObject ?? new JObject();
                root.Add(new XElement("partner",
                    new XElement("category", partner.Value<string>("category")),
                    new XElement("companyname", partner.Value<string>("companyname")),
                    new XElement("phone", partner.Value<string>("phone")),
                    new XElement("email", partner.Value<string>("email")),
                    new XElement("address",
                        new XElement("postalcode", address.Value<string>("postalcode")),
                        new XElement("city", address.Value<string>("city")),
                        new XElement("street", address.Value<string>("street")),
                        new XElement("housenumber", address.Value<string>("housenumber"))),
                    new XElement("postalcodes", PracticeData.Array(partner, "postalcodes").Select(r =>
                        new XElement("postalcode",
                            r.Value<string>("start") == null ? null : new XAttribute("start", r.Value<string>("start")),
                            r.Value<string>("end") == null ? null : new XAttribute("end", r.Value<string>("end")))))));
            }
            return new XDocument(new XDeclaration("1.0", "utf-8", null), root);
        }

        #endregion

        #region Geocoder

        private static string Normalize(string address)
        {
            return Regex.Replace(address ?? string.Empty, @"[\s,;.]+", " ").Trim().ToLowerInvariant();
        }

        private static JObject Geocode(JObject geocoder, string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return new JObject { ["results"] = new JArray(), ["status"] = "INVALID_REQUEST" };
            // Only addresses listed in the data file are found, compared after case is folded and
            // runs of blanks, commas, semicolons and dots become one space, so "Main St. 1" equals
            // "main st 1". A real geocoder resolves any address; here any other address gives
            // ZERO_RESULTS, and a hit is always reported as ROOFTOP with only these fields.
            var known = PracticeData.Array(geocoder, "addresses").FirstOrDefault(a => Normalize(a.Value<string>("address")) == Normalize(address));
            if (known == null)
                return new JObject { ["results"] = new JArray(), ["status"] = "ZERO_RESULTS" };
            var result = new JObject
            {
                ["formatted_address"] = known.Value<string>("formatted_address") ?? known.Value<string>("address"),
                ["geometry"] = new JObject
                {
                    ["location"] = new JObject { ["lat"] = known.Value<double>("lat"), ["lng"] = known.Value<double>("lng") },
                    ["location_type"] = "ROOFTOP",
                },
            };
            return new JObject { ["results"] = new JArray(result), ["status"] = "OK" };
        }

        #endregion
    }
}
