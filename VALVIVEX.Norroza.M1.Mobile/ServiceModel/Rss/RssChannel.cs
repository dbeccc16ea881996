namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	/// <summary>
	/// The channel of an RSS 2.0 document with its items.
	/// </summary>
	public class RssChannel : RssElement
	{
		private readonly List<RssItem> _items = new List<RssItem>();

		public RssDocument Document { get; set; }

		public string Title { get { return GetElementValue("title"); } }

		public string Link { get { return GetElementValue("link"); } }

		public string Description { get { return GetElementValue("description"); } }

		public List<RssItem> Items { get { return _items; } }

		/// <summary>
		/// Items are wrapped once here. Items added to the XML afterwards appear in Items only when
		/// they come through MergeItems.
		/// </summary>
		public RssChannel(XElement channelElement)
			: base(channelElement)
		{
			if (channelElement == null)
			{
				throw new ArgumentNullException("channelElement");
			}
			foreach (var itemElement in channelElement.Elements("item"))
			{
				_items.Add(new RssItem(itemElement, this));
			}
		}

		/// <summary>
		/// Adds the items of the other channel which this channel doesn't hold yet (same GUID).
		/// Items already held keep their state (read, deleted).
		/// </summary>
		public void MergeItems(RssChannel channel)
		{
			if (channel == null)
			{
				return;
			}
			foreach (var item in channel.Items)
			{
				// Matches by Guid, which falls back to link or title, so two items without a guid
				// but with the same link count as one.
				if (_items.Any(x => x.Guid == item.Guid))
				{
					continue;
				}
				// Copies the element so the other document's tree stays untouched and the new item
				// is saved with this document.
				var itemElement = new XElement(item.XElement);
				this.XElement.Add(itemElement);
				_items.Add(new RssItem(itemElement, this));
			}
		}
	}
}
