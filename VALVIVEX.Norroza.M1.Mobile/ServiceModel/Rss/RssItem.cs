namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss
{
	using System;
	using System.Globalization;
	using System.Text.RegularExpressions;
	using System.Xml.Linq;

	/// <summary>
	/// An item (message) of an RSS 2.0 channel.
	/// The client side state (read, deleted) is kept as attributes "read"/"deleted" of the item element
	/// in the local copy of the feed.
	/// </summary>
	public class RssItem : RssElement, VALVIVEX.Norroza.M1.Mobile.ClientModel.ISearchableItem
	{
		private const string ATTRIBUTE_READ = "read";
		private const string ATTRIBUTE_DELETED = "deleted";

		/// <summary>
		/// Tried in order after normalisation. "d" accepts one- or two-digit days, e.g. 2 or 02.
		/// </summary>
		private static readonly string[] DateFormats = new string[]
		{
			"ddd, d MMM yyyy HH:mm:ss zzz",
			"ddd, d MMM yyyy HH:mm zzz",
			"d MMM yyyy HH:mm:ss zzz",
			"d MMM yyyy HH:mm zzz",
		};

		public RssChannel Channel { get; private set; }

		public string Title { get { return GetElementValue("title"); } }

		public string Link { get { return GetElementValue("link"); } }

		public string Description { get { return GetElementValue("description"); } }

		public string SearchableText { get { return Title; } }

		/// <summary>
		/// The GUID of the item; if the item has none, its link or title.
		/// </summary>
		public string Guid
		{
			get
			{
				// Items without a guid fall back to link, then title. The result is null when all
				// three are missing.
				return GetElementValue("guid") ?? GetElementValue("link") ?? GetElementValue("title");
			}
		}

		/// <summary>
		/// The publishing date (local time), or null if the item has none or it can't be read.
		/// </summary>
		public DateTime? PubDate
		{
			get { return ParseDate(GetElementValue("pubDate")); }
		}

		public bool Read
		{
			get { return GetFlag(ATTRIBUTE_READ); }
			set { SetFlag(ATTRIBUTE_READ, value); }
		}

		public bool Deleted
		{
			get { return GetFlag(ATTRIBUTE_DELETED); }
			set { SetFlag(ATTRIBUTE_DELETED, value); }
		}

		/// <summary>
		/// Selection in the list (not stored).
		/// </summary>
		public bool Checked { get; set; }

		public RssItem(XElement itemElement, RssChannel channel)
			: base(itemElement)
		{
			Channel = channel;
		}

		/// <summary>
		/// Reads an RFC 822 date as used by RSS ("Mon, 02 Jan 2006 15:04:05 +0100" or "... GMT").
		/// </summary>
		private static DateTime? ParseDate(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return null;
			}
			string text = value.Trim();
			// Zone names become an offset, e.g. "Mon, 02 Jan 2006 15:04:05 GMT" ends in "+00:00".
			text = Regex.Replace(text, @"\s(GMT|UT|UTC|Z)$", " +00:00");
			// zzz needs a colon, so a trailing "+0100" becomes "+01:00".
			text = Regex.Replace(text, @"([+-]\d\d)(\d\d)$", "$1:$2");
			DateTimeOffset result;
			// The fallback parses the raw value, so formats outside the list still get a chance.
			if (DateTimeOffset.TryParseExact(text, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result) ||
				DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result))
			{
				// Converted to device-local time: 15:04 +01:00 reads as 14:04 on a UTC device.
				return result.LocalDateTime;
			}
			return null;
		}
	}
}
