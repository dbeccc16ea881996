namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Text;
	using System.Xml.Linq;

	/// <summary>
	/// The index of the news channels: a list of RSS channels with name and URL.
	/// The index is an OPML document (as served by any plain http server):
	/// <code>
	/// &lt;opml version="2.0"&gt;
	///   &lt;head&gt;&lt;title&gt;News&lt;/title&gt;&lt;/head&gt;
	///   &lt;body&gt;
	///     &lt;outline type="rss" text="Praxis" xmlUrl="http://host/feeds/praxis.xml"/&gt;
	///   &lt;/body&gt;
	/// &lt;/opml&gt;
	/// </code>
	/// Each outline with an xmlUrl is a channel; its name is the attribute text (or title).
	/// Nested outlines (groups) are read as well.
	/// </summary>
	public class ChannelIndex : IEnumerable<ChannelIndex.Entry>
	{
		/// <summary>
		/// A channel of the index.
		/// </summary>
		public class Entry
		{
			public string Name { get; set; }

			public string Url { get; set; }
		}

		private readonly List<Entry> _entries = new List<Entry>();

		public string Title { get; private set; }

		/// <summary>
		/// Private: instances come only from Load, which fetches and parses the text first.
		/// </summary>
		private ChannelIndex(XDocument document)
		{
			// A root other than opml throws, which TryLoad turns into null.
			if (document.Root == null || document.Root.Name.LocalName != "opml")
			{
				throw new InvalidDataException("The document is no channel index (OPML).");
			}
			var head = document.Root.Element("head");
			Title = head != null && head.Element("title") != null ? head.Element("title").Value : null;
			var body = document.Root.Element("body");
			if (body == null)
			{
				// An index without a body is valid and simply has no entries.
				return;
			}
			// Descendants rather than Elements, so outlines nested in groups are found too. Group
			// outlines without xmlUrl are skipped below.
			foreach (var outline in body.Descendants("outline"))
			{
				var url = (string)outline.Attribute("xmlUrl");
				if (string.IsNullOrWhiteSpace(url))
				{
					continue;
				}
				// The name falls back from text to title to the URL itself, so it is never null.
				var name = (string)outline.Attribute("text") ?? (string)outline.Attribute("title") ?? url;
				_entries.Add(new Entry() { Name = name, Url = url });
			}
		}

		public static ChannelIndex Load(string uriString)
		{
			if (uriString == null)
			{
				throw new ArgumentNullException("uriString");
			}

			var request = WebRequest.Create(new Uri(uriString));
			var responseTask = request.GetResponseAsync();
			// Blocks the calling thread until the response arrives; a failed request surfaces as
			// AggregateException.
			System.Threading.Tasks.Task.WaitAll(responseTask);
			string xml = string.Empty;
			using (StreamReader streamReader = new StreamReader(responseTask.Result.GetResponseStream(), Encoding.UTF8))
			{
				xml = streamReader.ReadToEnd();
			}
			return new ChannelIndex(XDocument.Parse(xml));
		}

		/// <summary>
		/// Loads the index; null if it can't be loaded or the document is no channel index.
		/// </summary>
		public static ChannelIndex TryLoad(string uriString)
		{
			try
			{
				return Load(uriString);
			}
			catch
			{
				return null;
			}
		}

		public IEnumerator<Entry> GetEnumerator()
		{
			return _entries.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
