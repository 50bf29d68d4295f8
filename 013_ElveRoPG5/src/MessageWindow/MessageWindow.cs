/*
 * Shows messages in one ListView per client name, all docked to fill the control, with only the
 * current view visible. The constructor creates "Default_view". listview_MsgWnd always refers to
 * the current view, and only that view has the key, layout and double-click handlers attached;
 * every switch detaches them from the old view before attaching them to the new one.
 * SetClientMessageView switches to a view or creates it. SetMessages drops rows that an incoming
 * message replaces, then AddMessage appends every message whose level is not NoError. A
 * double-click or Enter on a row raises MWMessageSelected with the MessageData stored in that
 * row's Tag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.Messages;

namespace ElveRo.PG5.MessageWindow
{
	[ToolboxBitmapAttribute (typeof (Bitmap))]
	public class MessageWindow : UserControl, ILanguage
	{
		/// <summary>
		/// Signature of the user event that is fired when a message is double clicked
		/// </summary>
		public delegate void DelegateMessageSelected (object sender, MessageSelectionEventArgs e);
		/// <summary>
		/// Subscribe to this event to recieve notification of messages that ahve been 'raised'
		/// </summary>
		public event DelegateMessageSelected MWMessageSelected;

		private LanguageManager languageManager;
		private HelpManager helpManager;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView listview_MsgWnd;
       private ToolTip toolTip_MW;
		private ImageList imageList_MW;

		public HelpManager HelpManager
		{
			set { helpManager = value; }
		}

		/// <summary>
		/// Each view's Tag is its client name string, and every lookup compares against it.
		/// </summary>
		private ArrayList listViews = new ArrayList();

		public MessageWindow ()
		{
			InitializeComponent ();
			AddNewMessageList (MW_Global.sDEFAULTVIEW_NAME);
		}

		

		private void listview_MsgWnd_DoubleClick(object sender, EventArgs e)
		{
			if (listview_MsgWnd.SelectedItems.Count == 0)
				return;

			if (MWMessageSelected != null)
				MWMessageSelected(this, new MessageSelectionEventArgs ((MessageData) listview_MsgWnd.SelectedItems [0].Tag));
		}

		/// <summary>
		/// Character 13 is carriage return, so only the Enter key raises the event.
		/// </summary>
		private void listview_MsgWnd_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar != (char) 13)
				return;

			if (listview_MsgWnd.SelectedItems.Count == 0)
				return;

			if (MWMessageSelected != null)
				MWMessageSelected(this, new MessageSelectionEventArgs ((MessageData) listview_MsgWnd.SelectedItems [0].Tag));
		}

		private void MessageWindow_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			if( helpManager == null )
				return;

			this.helpManager.ShowTopic(this, MW_Global.sHELPTOPIC);

			hlpevent.Handled = true;
		}
		
		/// <summary>
		/// Every view that does not match is hidden, so when no view matches, the new view that
		/// AddNewMessageList creates is the only visible one. Removing the handlers before adding
		/// them keeps each one subscribed exactly once, even when the named view is already
		/// current.
		/// </summary>
		public void SetClientMessageView(string sClientName)
		{
			bool bFound = false;

			foreach (ListView lv in listViews)
				if ((string) lv.Tag == sClientName)
				{
					bFound = true;

					listview_MsgWnd.KeyPress -= new KeyPressEventHandler(listview_MsgWnd_KeyPress);
					listview_MsgWnd.Layout -= new LayoutEventHandler(listview_MsgWnd_Layout);
					listview_MsgWnd.DoubleClick -= new EventHandler(listview_MsgWnd_DoubleClick);

					listview_MsgWnd.Visible = false;
					listview_MsgWnd = lv;
					listview_MsgWnd.Visible = true;

					listview_MsgWnd.KeyPress += new System.Windows.Forms.KeyPressEventHandler(listview_MsgWnd_KeyPress);
					listview_MsgWnd.Layout += new LayoutEventHandler(listview_MsgWnd_Layout);
					listview_MsgWnd.DoubleClick += new EventHandler(listview_MsgWnd_DoubleClick);	
				}
				else
					lv.Visible = false;

			if (!bFound)
				AddNewMessageList(sClientName);
		}

		/// <summary>
		/// Renames only the first view with the old name; returns false and writes a trace line
		/// when there is none.
		/// </summary>
		public bool RenameClient(string sOldClientName, string sNewClientName)
		{

			foreach (ListView lv in listViews)
			{
				if ((string) lv.Tag == sOldClientName)
				{
					lv.Tag = sNewClientName;
					return true;
				}
			}

			System.Diagnostics.Trace.WriteLineIf
				(MW_Global.MessageWindowSwitch.TraceInfo,
				String.Format ("Info: Client name not found ('{0}').", sOldClientName));

			return false;
		}

		/// <summary>
		/// Returns right after the removal, so enumeration does not continue over the changed list.
		/// If the current view is removed, the default view is made current first so
		/// listview_MsgWnd never refers to a removed view.
		/// </summary>
		public bool RemoveClientMessageView(string sClientName)
		{
			foreach (ListView lv in listViews)
				if ((string) lv.Tag == sClientName)
				{
					// Switch back to the default view if the current one is being closed
					if (listview_MsgWnd == lv)
						SetClientMessageView(MW_Global.sDEFAULTVIEW_NAME);

					listViews.Remove(lv);
					return true;
				}

			System.Diagnostics.Trace.WriteLineIf
				(MW_Global.MessageWindowSwitch.TraceInfo,
				String.Format ("Info: Client name not found ('{0}').", sClientName));

			return false;
		}

		/// <summary>
		/// Clears only the current view; other clients' views keep their rows.
		/// </summary>
		public void ClearList()
		{
			if (listview_MsgWnd.Items.Count > 0)
				listview_MsgWnd.Items.Clear();
		}

		/// <summary>
		/// Example: an incoming IDContext message with ID 5 removes every IDContext row with ID 5,
		/// whatever its Item, while rows with another context never match it. Removal happens even
		/// for NoError messages, which AddMessage then skips, so such a message only clears the
		/// older row.
		/// </summary>
		public void SetMessages(MessageList messages)
		{
			/// Note! the item.Tag is a MessageData class. If this implementation changes the search mechanism below
			/// will stop working.
			/// the search method is the following:
			/// Go through all messages from the messages argument
			/// Go through all items in the current list controls
			/// (Their tag is the key value that should identify if they are references to the same message or not
			/// if the contect is equal in both message and the current item
			///	  if the context is no context then they are identified as equal message only if the item is the same
			///   if the context is a message id context then they are identified as being equal message only id the messageids are equal
			///   if the context is a message id + an item context then they are identified as being equal message only id the messageids and item are equal
			///     removes the 'old' message

			listview_MsgWnd.SuspendLayout();

			foreach (MessageData message in messages.Messages)
			{				
				foreach (ListViewItem item in listview_MsgWnd.Items)
				{
					MessageData mdoc = item.Tag as MessageData;

					if (mdoc != null)
					{
						if ( ((message.Context == MessageContext.ItemContext) && (mdoc.Context == MessageContext.ItemContext) && (message.Item == mdoc.Item) )
							||
							((message.Context == MessageContext.IDContext) && (mdoc.Context == MessageContext.IDContext) && (message.MessageID == mdoc.MessageID))
							||
							((message.Context == MessageContext.IDAndItemContext) && (mdoc.Context == MessageContext.IDAndItemContext) && (message.Item == mdoc.Item) && (message.MessageID == mdoc.MessageID))
							)
						{
							item.Remove();
						}
					}		
				}
			}

			AddMessage(messages);

			listview_MsgWnd.ResumeLayout(false);
		}

		/// <summary>
		/// Builds the view and makes it current, moving the handlers from the previous view; it
		/// does not hide the previous view, which SetClientMessageView has already done.
		/// </summary>
		private void AddNewMessageList(string sClientName)
		{
			ListView lv_New = new ListView();

			lv_New.Parent = this;
			lv_New.Visible = true;
			lv_New.BorderStyle = System.Windows.Forms.BorderStyle.None;
			lv_New.Dock = System.Windows.Forms.DockStyle.Fill;
			lv_New.FullRowSelect = true;
			lv_New.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			lv_New.LabelWrap = false;
			lv_New.Location = new System.Drawing.Point(0, 0);
			lv_New.MultiSelect = false;
            lv_New.HideSelection = false;
			lv_New.Name = "listview_MsgWnd";
			
			lv_New.SmallImageList = this.imageList_MW;

			lv_New.TabIndex = 0;
			lv_New.View = System.Windows.Forms.View.Details;

			lv_New.Tag = sClientName;

			lv_New.Columns.Add (MW_Global.sMSG_IMPORTANCE, MW_Global.iWIDTH_IMPORTANCE, HorizontalAlignment.Left);
            lv_New.Columns.Add(MW_Global.sMSG_ERRORID, MW_Global.iWIDTH_ERRORID, HorizontalAlignment.Left);
            lv_New.Columns.Add(MW_Global.sMSG_ITEM, MW_Global.iWIDTH_ITEM, HorizontalAlignment.Left);
			// The fixed columns take 20+80+150 = 250 pixels, so a control 600 wide starts the
			// message column at 350; the Layout handler later stretches it.
			int iMessageWidth = this.Width - 250;
			lv_New.Columns.Add (MW_Global.sMSG_MESSAGE, iMessageWidth, HorizontalAlignment.Left);
		
			if (listview_MsgWnd != null)
			{
				listview_MsgWnd.KeyPress -= new KeyPressEventHandler(listview_MsgWnd_KeyPress);
				listview_MsgWnd.Layout -= new LayoutEventHandler(listview_MsgWnd_Layout);
				listview_MsgWnd.DoubleClick -= new EventHandler(listview_MsgWnd_DoubleClick);
			}

			listview_MsgWnd = lv_New;

			listview_MsgWnd.KeyPress += new System.Windows.Forms.KeyPressEventHandler(listview_MsgWnd_KeyPress);
			listview_MsgWnd.Layout += new LayoutEventHandler(listview_MsgWnd_Layout);
			listview_MsgWnd.DoubleClick += new EventHandler(listview_MsgWnd_DoubleClick);

			listViews.Add(lv_New);
		}

		/// <summary>
		/// Width -2 makes the last column fill the remaining width. The handler uses
		/// listview_MsgWnd, which is correct because the handler is only ever attached to the
		/// current view.
		/// </summary>
		private void listview_MsgWnd_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			listview_MsgWnd.Columns [listview_MsgWnd.Columns.Count - 1].Width = -2;
		}

		private void AddMessage (MessageList messages)
		{		
			foreach (MessageData msg in messages.Messages)
			{
                if (msg.Level != MessageLevel.NoError)
                {
                    // The image index is the numeric value of msg.Level, so each level used must
                    // have an image at that index in imageList_MW.
                    ListViewItem item = new ListViewItem(string.Empty, (int) msg.Level);
                    item.SubItems.Add(msg.MessageIDString);
                    item.SubItems.Add(msg.Item);
                    item.SubItems.Add(msg.Description);

                    item.Tag = msg;

                    listview_MsgWnd.Items.Add(item);
					listview_MsgWnd.GridLines = true;
                }
			}
		}

		/// <summary>
		/// Implements ILanguage.SetLanguage
		/// </summary>
		public void SetLanguage ()
		{
			if (this.languageManager == null)
				this.languageManager = new LanguageManager (this);

			this.languageManager.SetControlLanguage (this);
			
			string sNewString;

			foreach (ListView lv in listViews)
			{
				// Code		--> Code
				sNewString = this.languageManager.GetMessage("@Code");
				lv.Columns [1].Text = sNewString;

				// Item		--> Item
				sNewString = this.languageManager.GetMessage("@Item");
				lv.Columns [2].Text = sNewString;

				// Message	--> Message
				sNewString = this.languageManager.GetMessage("@Message");
				lv.Columns [3].Text = sNewString;

				lv.Items.Clear ();
			}
		}

		#region Component Designer generated code
		protected override void Dispose( bool disposing )
		{
			// components owns the image list and tooltip created in InitializeComponent.
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MessageWindow));
			this.imageList_MW = new System.Windows.Forms.ImageList(this.components);
            this.toolTip_MW = new System.Windows.Forms.ToolTip(this.components);
			// 
			// imageList_MW
			// 
			this.imageList_MW.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList_MW.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_MW.ImageStream")));
			this.imageList_MW.TransparentColor = System.Drawing.Color.White;
			// 
			// MessageWindow
			// 
			this.Name = "MessageWindow";
			this.Size = new System.Drawing.Size(160, 120);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MessageWindow_HelpRequested);

		}
		#endregion
	}

	/// <summary>
	/// Carries the MessageData taken from the chosen row's Tag to MWMessageSelected subscribers.
	/// </summary>
	public class MessageSelectionEventArgs : System.EventArgs
	{
		private MessageData message;

		public MessageSelectionEventArgs (MessageData message)
		{
			this.message = message;
		}

		public MessageData Message
		{
			get { return message; }
		}
	}
}
