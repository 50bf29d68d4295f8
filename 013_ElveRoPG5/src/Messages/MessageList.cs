/*
 * Collects MessageData entries in a public ArrayList, in the order they are added and with
 * duplicates kept. The AddMessage overloads differ only in whether a description and a context are
 * given. Each one builds an entry from a level-coded ID string such as "ER_12" and appends it.
 * Count and Clear work directly on the list.
 */
using System.Resources;
using System.Collections;
using System.Windows.Forms;

namespace ElveRo.PG5.Messages
{
	/// <summary>MessageList class used to store message informations into</summary>
	public class MessageList
	{
		/// <summary>Messages</summary>
		public ArrayList Messages;

		/// <summary>Default constructor</summary>
		public MessageList()
		{
			// The list is created here and never reassigned in this class, so Messages stays
			// non-null unless a caller replaces it.
			this.Messages = new ArrayList();
		}

		/// <summary>Add a message to the buffer list</summary>
		/// <param name="sMessageID">string</param>
		/// <param name="sItem">string</param>
		/// <param name="tag">object</param>
		/// <param name="sDescription">string</param>
		/// <param name="context">MessageContext</param>
		public void AddMessage(string sMessageID, string sItem, object tag, string sDescription, MessageContext context)
		{
			MessageData md = new MessageData(sMessageID, sItem, tag, context);
			// The description is set after construction because the MessageData constructor takes
			// no parameter for it.
			md.Description = sDescription;
			this.Messages.Add(md);
		}

		/// <summary>Add a message to the buffer list</summary>
		/// <param name="sMessageID">string</param>
		/// <param name="sItem">string</param>
		/// <param name="tag">object</param>
		/// <param name="context">MessageContext</param>
		public void AddMessage(string sMessageID, string sItem, object tag, MessageContext context)
		{
			MessageData md = new MessageData(sMessageID, sItem, tag, context);
			this.Messages.Add(md);
		}

		/// <summary>Add a message to the buffer list</summary>
		/// <param name="sMessageID">string</param>
		/// <param name="sItem">string</param>
		/// <param name="tag">object</param>
		public void AddMessage(string sMessageID, string sItem, object tag)
		{
			// Without a context argument the entry gets MessageContext.ItemContext.
			MessageData md = new MessageData(sMessageID, sItem, tag, MessageContext.ItemContext);
			this.Messages.Add(md);
		}

		/// <summary>Clear the buffer list</summary>
		public void Clear()
		{
			this.Messages.Clear();
		}

		/// <summary>Message count accessor</summary>
		public int Count
		{
			get {return this.Messages.Count;}
		}
	}
}
