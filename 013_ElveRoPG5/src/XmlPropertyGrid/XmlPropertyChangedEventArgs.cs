/*
 * Wraps the XmlElement of a changed property for event handlers; the element is fixed at
 * construction and Properties returns that same element.
 */
using System;
using System.Xml;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>Class used for PropertegridEventHandler</summary>
	public class XmlPropertyChangedEventArgs : EventArgs
	{
		/// <summary>XML Property</summary>
		private XmlElement xProperty;

		/// <summary>Xml property changeds constructor</summary>
		public XmlPropertyChangedEventArgs(XmlElement xProperty)
		{
			this.xProperty = xProperty;
		}

		/// <summary>Xml property accessor</summary>
		public XmlElement Properties
		{
			get 
			{
				return this.xProperty;
			}
		}
	}
}
