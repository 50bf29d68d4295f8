/*
 * Holds one message: a level, a number, the item it concerns, a description, a tag object and a
 * context. The constructor splits an ID string at its first underscore, maps the prefix to a
 * MessageLevel and parses the rest as the number. MessageIDString rebuilds the text with a
 * four-digit number, so "WR_7" is stored as Warning and 7 and comes back as "WR_0007".
 */
using System;

namespace ElveRo.PG5.Messages
{
	/// <summary>MessageData class used to store one message</summary>
	public class MessageData
	{
		/// <summary>Invalid message ID</summary>
		public static int iINVALID_MESSAGE_ID = -1;

		/// <summary>Message number</summary>
		private int iMessageID;

		/// <summary>Message level</summary>
		private MessageLevel messageLevel;

		/// <summary>Item</summary>
		private string sItem;

		/// <summary>Description</summary>
		private string sDescription;

		/// <summary>Tag</summary>
		private object tag;

		/// <summary>Message context</summary>
		private MessageContext context;

		/// <summary>Separator between level and number in the message ID</summary>
		private readonly char[] cSEPARATOR = new char[]{'_'};

		/// <summary>MessageData constructor</summary>
		/// <param name="sMessageID">string</param>
		/// <param name="sItem">string</param>
		/// <param name="tag">object</param>
		/// <param name="context">MessageContext</param>
		public MessageData(string sMessageID, string sItem, object tag, MessageContext context)
		{
			SetMessageIDAndLevel(sMessageID);
			this.sItem = sItem;
			this.tag = tag;
			this.context = context;
		}

		/// <summary>Item accessor</summary>
		public string Item
		{
			get {return sItem;}
			set {sItem = value;}
		}

		/// <summary>Tag accessor</summary>
		public object Tag
		{
			get {return tag;}
			set {tag = value;}
		}

		/// <summary>Message number accessor</summary>
		public int MessageID
		{
			get {return iMessageID;}
			set {iMessageID = value;}
		}

		/// <summary>Message ID string (level and number)</summary>
		public string MessageIDString
		{
			get {return GetLevelIdentifier(Level) + "_" + iMessageID.ToString("0000");}
		}

		/// <summary>Level accessor</summary>
		public MessageLevel Level
		{
			get {return messageLevel;}
			set {messageLevel = value;}
		}

		/// <summary>Description accessor</summary>
		public string Description
		{
			get {return sDescription;}
			set {sDescription = value;}
		}

		/// <summary>Context accessor</summary>
		public MessageContext Context
		{
			get {return context;}
			set {context = value;}
		}

		/// <summary>Split the message ID into level and number</summary>
		/// <param name="sMessageID">string</param>
		private void SetMessageIDAndLevel(string sMessageID)
		{
			// The split stops after the first underscore, so "ER_1_2" yields "ER" and "1_2"; the
			// second part then fails to parse and the number stays 0. A null ID throws here.
			string[] parts = sMessageID.Split(cSEPARATOR, 2);
			// An ID with no underscore leaves both level and number at their field defaults.
			if(parts.Length != 2) return;

			switch(parts[0])
			{
				case "ER": messageLevel = MessageLevel.Error; break;
				case "WR": messageLevel = MessageLevel.Warning; break;
				case "NT": messageLevel = MessageLevel.Note; break;
				case "OK": messageLevel = MessageLevel.NoError; break;
				// An unknown prefix sets NotDefined and returns before the number is parsed, so
				// the number stays 0.
				default: messageLevel = MessageLevel.NotDefined; return;
			}

			try
			{
				// A non-numeric number part is ignored; the number stays 0 while the level is
				// already set.
				iMessageID = int.Parse(parts[1]);
			} catch
			{
			}
		}

		/// <summary>Get the identifier of a message level</summary>
		/// <param name="level">MessageLevel</param>
		/// <returns>string</returns>
		private static string GetLevelIdentifier(MessageLevel level)
		{
			switch(level)
			{
				case MessageLevel.Error: return "ER";
				case MessageLevel.Warning: return "WR";
				case MessageLevel.Note: return "NT";
				case MessageLevel.NoError: return "OK";
				case MessageLevel.NotDefined: return "ZR";
				// NotDefined maps to "ZR" and any other value to "Z". SetMessageIDAndLevel
				// recognises neither prefix, so such IDs do not round-trip.
				default: return "Z";
			}
		}
	}
}
