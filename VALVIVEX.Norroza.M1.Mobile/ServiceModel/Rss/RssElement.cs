namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss
{
	using System.Xml.Linq;

	/// <summary>
	/// Base of the RSS elements (document, channel, item): wraps the XML element and reads/writes its child values.
	/// </summary>
	public abstract class RssElement
	{
		private XElement _xElement;

		/// <summary>
		/// Null for elements built with the parameterless constructor. In that case the readers
		/// below return null or false, and SetFlag does nothing.
		/// </summary>
		public XElement XElement { get { return _xElement; } protected set { _xElement = value; } }

		protected RssElement()
		{
		}

		protected RssElement(XElement element)
		{
			_xElement = element;
		}

		/// <summary>
		/// Gets the text of the child element with the given name, or null.
		/// </summary>
		protected string GetElementValue(string name)
		{
			if (_xElement == null)
			{
				return null;
			}
			var element = _xElement.Element(name);
			return element != null ? element.Value : null;
		}

		/// <summary>
		/// Gets a flag stored as attribute of the element (client side state like read/deleted).
		/// </summary>
		protected bool GetFlag(string name)
		{
			if (_xElement == null)
			{
				return false;
			}
			var attribute = _xElement.Attribute(name);
			// Only the text "true" in any casing counts. A missing attribute or any other value
			// reads as false.
			return attribute != null && string.Compare(attribute.Value, "true", System.StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// Sets a flag stored as attribute of the element; false removes the attribute.
		/// </summary>
		protected void SetFlag(string name, bool value)
		{
			if (_xElement == null)
			{
				return;
			}
			// Null removes the attribute, so cleared flags leave no trace in the saved XML.
			_xElement.SetAttributeValue(name, value ? "true" : null);
		}
	}
}
