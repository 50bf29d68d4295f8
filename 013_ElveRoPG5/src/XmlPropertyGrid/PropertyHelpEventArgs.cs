/*
 * Event argument carriers for the property grid. One holds the ID of a property whose help was
 * asked for; the other holds the MessageList produced by a failed validation.
 */
using System;

using ElveRo.PG5.Messages;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>Class used for PropertegridEventHandler</summary>
	public class PropertyHelpEventArgs : EventArgs
	{
		/// <summary>property ID</summary>
		private string sPropertyID;

		/// <summary>Property help event arguments constructor</summary>
		/// <param name="sPropertyID">string</param>
		public PropertyHelpEventArgs(string sPropertyID)
		{
			this.sPropertyID = sPropertyID;
		}

		/// <summary>Property ID accessors</summary>
		public string PropertyID
		{
			get {return sPropertyID;}
			set {sPropertyID = value;}
		}
	}

	/// <summary>Class used for validation error triggering</summary>
	public class PropertyValidationErrorEventArgs : EventArgs
	{
		/// <summary>message list</summary>
		private MessageList messageList;

		/// <summary>Property validation event arguments constructor</summary>
		/// <param name="messageList">MessageList</param>
		public PropertyValidationErrorEventArgs(MessageList messageList)
		{
			// copy the messageList
			this.messageList = messageList;
		}

		/// <summary>message accessors</summary>
		public MessageList Messages
		{
			get 
			{
				// Returns the same list object handed to the constructor, so entries a handler
				// adds or clears are seen by the code that raised the event.
				return this.messageList;
			}
		}
	}
}
