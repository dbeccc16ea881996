/*
 * Wraps a parsed RSS XDocument and exposes its first "channel" child as an RssChannel that links
 * back to this document. The Load overloads fetch a URI through WebRequest, wait on the async
 * response, read the body as UTF-8 and parse it. The TryLoad overloads return null instead of
 * throwing. Static helpers split a feed into one document per item, or count items and read an
 * item's Guid straight from a raw XDocument, and Save writes the XML to a stream.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Text;
	using System.Xml;
	using System.Xml.Linq;

	public class RssDocument : RssElement
	{
		private string _documentUri = string.Empty;

		private XDocument _xDocument;

		private RssChannel _channel;

		public XDocument XmlData { get { return _xDocument; } }

		public string DocumentUri { get { return _documentUri; } set { _documentUri = value; } }

		public RssChannel Channel
		{
			get
			{
				return _channel;
			}
			private set
			{
				_channel = value;
			}
		}

		private RssDocument(XDocument document)
		{
			_xDocument = document;
			var channel = new RssChannel(document.Root.Element("channel"));
			// The channel gets its back-reference to this document before it is exposed through
			// Channel.
			channel.Document = this;
			Channel = channel;
		}

		/// <summary>
		/// For each item, builds a copy of the root with all children removed, adds a copy of the
		/// channel without its item elements, and then adds a copy of only that item. A feed with
		/// three items gives three documents of one item each; an empty channel gives an empty
		/// array.
		/// </summary>
		public static XDocument[] SplitIntoXDocuments(RssDocument document)
		{
			var result = new List<XDocument>();
			foreach (var item in document.Channel.Items)
			{
				var channelDoc = new XDocument();
				var rootElement = new XElement(document.XmlData.Root);
				rootElement.Elements().Remove();
				channelDoc.Add(rootElement);

				var channelElement = new XElement(document.Channel.XElement);
				channelElement.Elements("item").Remove();
				rootElement.Add(channelElement);



				channelElement.Add(new XElement(item.XElement));
				result.Add(channelDoc);
			}
			return result.ToArray();
		}

		public static int GetItemCount(XDocument document)
		{
			var rssDoc = new RssDocument(document);
			return rssDoc.Channel.Items.Count;
		}

		public static string GetItemGUID(XDocument document, int itemIndex)
		{
			var rssDoc = new RssDocument(document);
			// ElementAt throws ArgumentOutOfRangeException when itemIndex is negative or not below
			// the item count.
			return rssDoc.Channel.Items.ElementAt(itemIndex).Guid;
		}

		public static RssDocument Load(string uriString)
		{
			return Load(uriString, null);
		}

		public static RssDocument Load(string uriString, ICredentials proxyCredentials)
		{
			return Load(new Uri(uriString), proxyCredentials);
		}

		public static RssDocument Load(Uri uri)
		{
			return Load(uri, null);
		}

		public static RssDocument Load(Uri uri, ICredentials proxyCredentials)
		{
			if (uri == null)
			{
				throw new ArgumentNullException("uri");
			}

			var request = WebRequest.Create(uri);
			// Credentials are applied only when the request has a proxy and credentials were
			// supplied.
			if (request.Proxy != null && proxyCredentials != null)
			{
				request.Proxy.Credentials = proxyCredentials;
			}

			var responseTask = request.GetResponseAsync();
			// Blocks the calling thread until the response task completes; a failed request
			// surfaces as an AggregateException.
			System.Threading.Tasks.Task.WaitAll(responseTask);
			if (!responseTask.IsFaulted)
			{
				string xml = string.Empty;
				// The body is always decoded as UTF-8, whatever encoding the response declares.
				using (StreamReader streamReader = new StreamReader(responseTask.Result.GetResponseStream(), Encoding.UTF8))
				{
					xml = streamReader.ReadToEnd();
				}

				return new RssDocument(XDocument.Parse(xml)) { DocumentUri = uri.ToString() };
			}
			else
			{
				throw responseTask.Exception;
			}
		}

		public static RssDocument TryLoad(string uriString)
		{
			return TryLoad(uriString,null);
		}

		public static RssDocument TryLoad(string uriString, ICredentials proxyCredentials)
		{
			Uri uri;
			// Only absolute URIs are accepted; relative or malformed strings return null without
			// sending a request.
			return Uri.TryCreate(uriString, UriKind.Absolute, out uri) ? TryLoad(uri, proxyCredentials) : null;
		}

		public static RssDocument TryLoad(Uri uri)
		{
			return TryLoad(uri, null);
		}

		public static RssDocument TryLoad(Uri uri, ICredentials credentials)
		{
			try
			{
				return Load(uri, credentials);
			}
			catch
			{
				return null;
			}
		}

		public void Save(Stream stream)
		{
			// With default settings, disposing this writer flushes it but leaves the caller's
			// stream open.
			using (XmlWriter writer = XmlWriter.Create(stream))
			{
				this._xDocument.WriteTo(writer);
				writer.Flush();
			}
		}

		/// <summary>
		/// Merges the RSS Items from another Rss Document
		/// </summary>
		public RssDocument MergeItems(RssDocument document)
		{
			// Changes this document's channel in place and returns this instance so calls can be
			// chained.
			this.Channel.MergeItems(document.Channel);
			return this;
		}
	}
}
