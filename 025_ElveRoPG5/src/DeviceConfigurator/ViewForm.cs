using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;
using System.Text.RegularExpressions;


using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.Messages;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.MessageWindow;

namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// Document interface window
	/// </summary>
	public class ViewForm : System.Windows.Forms.Form, ILanguage
	{
		/// <summary>
		/// Anchor style for the title and list views
		/// </summary>
		private const AnchorStyles anchorStyle = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		/// <summary>
		/// Space on top of the first title
		/// </summary>
		protected const int topOffset = 10;
		/// <summary>
		/// Space between the title and list view
		/// </summary>
		protected const int gapSize = 15;
		/// <summary>
		/// Left margin for the controls
		/// </summary>
		protected const int leftMargin = 8;
		/// <summary>
		/// Margin for the vertical scroll bar
		/// </summary>
		protected const int rightMargin = 22;
		/// <summary>
		/// Slot category name for the device
		/// </summary>
		private const string thisDevice = "this";
		/// <summary>
		/// Slot name for the device
		/// </summary>
		private const string deviceSlotName = "this.this";
		/// <summary>
		/// Slot category name for on board slots
		/// </summary>
		private const string sSLOTCAT_ONBOARDSLOTS = "onboardslots";
		/// <summary>
		/// Slot category name for expanssion slots
		/// </summary>
		private const string sSLOTCAT_SLOTS = "slots";
		/// <summary>
		/// Slot name for expansion
		/// </summary>
		private const string sSLOT_EXPANSION = "expansion";
		/// <summary>
		/// Object name for a reserved slot
		/// </summary>
		private const string sOBJECT_RESERVED = "reserved";
		/// <summary>
		/// Topic id for the help
		/// </summary>
		private const string sHELPTOPIC = "TPC_ViewForm";
		/// <summary>
		/// Padding for columns of the list view
		/// </summary>
		protected const int COLUMNPADDING = 10;

		/// <summary>
		/// Maximum number of undo/redo
		/// </summary>
		protected const int MAXUNDOLEVEL = 10;


		#region C#designer generated variables

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private ContextMenu contextMenu1;
		private MenuItem menuChangeDeviceType;
		private MenuItem menuSeparator1;
		private MenuItem menuCut;
		private MenuItem menuCopy;
		private MenuItem menuPaste;
		private MenuItem menuDelete;
		private MenuItem menuSeparator3;
		private MenuItem menuProperties;
		private Timer timer1;
		private MenuItem menuSeparator2;
		private MenuItem menuMoveDown;
		private BackgroundWorker backgroundWorkerCanMoveDown;
		private MenuItem menuMoveUp;
		private BackgroundWorker backgroundWorkerCanMoveUp;
		private MenuItem menuInsert;
		private MenuItem menuItem1;

		#endregion

		#region variables

		protected ArrayList undoArray = new ArrayList(10);
		protected ArrayList redoArray = new ArrayList(10);
		protected DevDocument document;
		private Font titleFont;
		private Font listViewFont;
		protected int titleHeight;
		protected int nextY;
		private LanverexObjectManager objectManager;
		private bool bCanInsert;
		private LanguageManager languageManager;
		private HelpManager helpManager;
		private bool bAlreadyDeleted;
		private bool bNotAskToSaveWhenModified;
		protected bool inDrag;
		private DragDropState dragDropState;
		protected ViewData curSlotData;
		protected LanverexObjectData curObjectData;
		protected XmlNode curFullPropNode;
		public bool PropertiesModified;
		protected bool hasNewProperties;
		protected ViewData newSlotData;
		private bool bActive;

		private static TraceSwitch ViewFormTraceSwitch =
			new TraceSwitch("ViewFormTraceSwitch", "ViewFormTraceSwitch");

		#endregion

		#region construction/destruction

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// remove event handlers
				contextMenu1.Popup -= new System.EventHandler(this.contextMenu1_Popup);
				menuChangeDeviceType.Click -= new System.EventHandler(this.menuChangeDeviceType_Click);
				menuCut.Click -= new System.EventHandler(this.EditCutCopy_Click);
				menuCopy.Click -= new System.EventHandler(this.EditCutCopy_Click);
				menuPaste.Click -= new System.EventHandler(this.EditPaste_Click);
				menuInsert.Click -= new System.EventHandler(this.menuInsert_Click);
				menuDelete.Click -= new System.EventHandler(this.EditDelete_Click);
				menuMoveUp.Click -= new System.EventHandler(this.menuMoveUp_Click);
				menuMoveDown.Click -= new System.EventHandler(this.menuMoveDown_Click);
				menuProperties.Click -= new System.EventHandler(this.menuProperties_Click);
				backgroundWorkerCanMoveDown.DoWork -= new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerCanMoveDown_DoWork);
				backgroundWorkerCanMoveDown.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerCanMoveDown_RunWorkerCompleted);
				backgroundWorkerCanMoveUp.DoWork -= new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerCanMoveUp_DoWork);
				backgroundWorkerCanMoveUp.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerCanMoveUp_RunWorkerCompleted);
				this.Deactivate -= new System.EventHandler(this.ViewForm_Deactivate);
				this.Load -= new System.EventHandler(this.ViewForm_Load);
				this.Closed -= new System.EventHandler(this.viewForm_Closed);
				this.Activated -= new System.EventHandler(this.viewForm_Activated);
				Application.Idle -= new System.EventHandler(this.ViewForm_Idle);
				this.Closing -= new System.ComponentModel.CancelEventHandler(this.viewForm_Closing);
				this.HelpRequested -= new System.Windows.Forms.HelpEventHandler(this.ViewForm_HelpRequested);
				this.DragOver -= new System.Windows.Forms.DragEventHandler(this.OnViewForm_DragOver);

				foreach(Control control in this.Controls)
				{
					RemoveEventFromControl(control);
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region C#designer generated code

		/// <summary>
		/// Required method for designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewForm));

			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuChangeDeviceType = new System.Windows.Forms.MenuItem();
			this.menuSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuCut = new System.Windows.Forms.MenuItem();
			this.menuCopy = new System.Windows.Forms.MenuItem();
			this.menuPaste = new System.Windows.Forms.MenuItem();
			this.menuSeparator2 = new System.Windows.Forms.MenuItem();
			this.menuInsert = new System.Windows.Forms.MenuItem();
			this.menuDelete = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuMoveUp = new System.Windows.Forms.MenuItem();
			this.menuMoveDown = new System.Windows.Forms.MenuItem();
			this.menuSeparator3 = new System.Windows.Forms.MenuItem();
			this.menuProperties = new System.Windows.Forms.MenuItem();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.backgroundWorkerCanMoveDown = new System.ComponentModel.BackgroundWorker();
			this.backgroundWorkerCanMoveUp = new System.ComponentModel.BackgroundWorker();
			this.SuspendLayout();
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuChangeDeviceType,
            this.menuSeparator1,
            this.menuCut,
            this.menuCopy,
            this.menuPaste,
            this.menuSeparator2,
            this.menuInsert,
            this.menuDelete,
            this.menuItem1,
            this.menuMoveUp,
            this.menuMoveDown,
            this.menuSeparator3,
            this.menuProperties});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// menuChangeDeviceType
			// 
			this.menuChangeDeviceType.Index = 0;
			this.menuChangeDeviceType.Text = "C&hange Device Type...";
			this.menuChangeDeviceType.Visible = false;
			this.menuChangeDeviceType.Click += new System.EventHandler(this.menuChangeDeviceType_Click);
			// 
			// menuSeparator1
			// 
			this.menuSeparator1.Index = 1;
			this.menuSeparator1.Text = "-";
			this.menuSeparator1.Visible = false;
			// 
			// menuCut
			// 
			this.menuCut.Index = 2;
			this.menuCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.menuCut.Text = "Cu&t";
			this.menuCut.Click += new System.EventHandler(this.EditCutCopy_Click);
			// 
			// menuCopy
			// 
			this.menuCopy.Index = 3;
			this.menuCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuCopy.Text = "&Copy";
			this.menuCopy.Click += new System.EventHandler(this.EditCutCopy_Click);
			// 
			// menuPaste
			// 
			this.menuPaste.Index = 4;
			this.menuPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.menuPaste.Text = "&Paste";
			this.menuPaste.Click += new System.EventHandler(this.EditPaste_Click);
			// 
			// menuSeparator2
			// 
			this.menuSeparator2.Index = 5;
			this.menuSeparator2.Text = "-";
			// 
			// menuInsert
			// 
			this.menuInsert.Index = 6;
			this.menuInsert.Shortcut = System.Windows.Forms.Shortcut.CtrlI;
			this.menuInsert.Text = "Insert";
			this.menuInsert.Click += new System.EventHandler(this.menuInsert_Click);
			// 
			// menuDelete
			// 
			this.menuDelete.Index = 7;
			this.menuDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.menuDelete.Text = "&Delete";
			this.menuDelete.Click += new System.EventHandler(this.EditDelete_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 8;
			this.menuItem1.Text = "-";
			// 
			// menuMoveUp
			// 
			this.menuMoveUp.Index = 9;
			this.menuMoveUp.Shortcut = System.Windows.Forms.Shortcut.CtrlU;
			this.menuMoveUp.Text = "Move &up";
			this.menuMoveUp.Click += new System.EventHandler(this.menuMoveUp_Click);
			// 
			// menuMoveDown
			// 
			this.menuMoveDown.Index = 10;
			this.menuMoveDown.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.menuMoveDown.Text = "Move d&own";
			this.menuMoveDown.Click += new System.EventHandler(this.menuMoveDown_Click);
			// 
			// menuSeparator3
			// 
			this.menuSeparator3.Index = 11;
			this.menuSeparator3.Text = "-";
			// 
			// menuProperties
			// 
			this.menuProperties.Index = 12;
			this.menuProperties.Text = "P&roperties ...";
			this.menuProperties.Click += new System.EventHandler(this.menuProperties_Click);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// backgroundWorkerCanMoveDown
			// 
			this.backgroundWorkerCanMoveDown.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerCanMoveDown_DoWork);
			this.backgroundWorkerCanMoveDown.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerCanMoveDown_RunWorkerCompleted);
			// 
			// backgroundWorkerCanMoveUp
			// 
			this.backgroundWorkerCanMoveUp.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerCanMoveUp_DoWork);
			this.backgroundWorkerCanMoveUp.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerCanMoveUp_RunWorkerCompleted);
			// 
			// ViewForm
			// 
			this.AllowDrop = true;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoScroll = true;
			this.AutoSize = true;
			this.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.ClientSize = new System.Drawing.Size(796, 556);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ViewForm";
			this.Deactivate += new System.EventHandler(this.ViewForm_Deactivate);
			this.Load += new System.EventHandler(this.ViewForm_Load);
			this.Closed += new System.EventHandler(this.viewForm_Closed);
			this.Activated += new System.EventHandler(this.viewForm_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.viewForm_Closing);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ViewForm_HelpRequested);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Contructor of the form
		/// </summary>
		/// <param name="parentForm">Parent window or null.</param>
		/// <param name="document">Document of the device.</param>
		public ViewForm(MainForm parentForm, DevDocument document, string titleText)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			languageManager = new LanguageManager(this);
			if(languageManager != null)
			{
				languageManager.SetControlLanguage(this, contextMenu1);
			}

			titleFont = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
			listViewFont = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));

			//
			// Create the window
			//
			this.MdiParent = parentForm;

			this.document = document;
			this.objectManager = document.ObjectManager;
			document.View = this;
			helpManager = parentForm.helpManager;

			//
			// Title
			//
			this.Text = titleText;
			UpdateTitle();

			titleHeight = titleFont.Height + 5;

			CreateView();

			//
			// Maximize the view
			//
			if(!parentForm.TabbedMDIOn)
			{
				Form activeForm = parentForm.ActiveMdiChild;
				if(activeForm == null || activeForm.WindowState == FormWindowState.Maximized)
				{
					WindowState = FormWindowState.Maximized;
				}
			}

			//
			// Do as if a drag was requested from outside the form to see the drop possibilities in the slots
			//
			this.AllowDrop = true;
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.OnViewForm_DragOver);
			base.Show();

			Application.Idle += new System.EventHandler(this.ViewForm_Idle);
			this.timer1.Interval = 1;
			// Mono raises Leave of the focused list view while it shows an MDI child: SaveProperties stopped the timer
			this.timer1.Start();
		}

		/// <summary>
		/// Gets the actual document displayed in this view form.
		/// </summary>
		public DevDocument Document
		{
			get { return document; }
		}

		/// <summary>
		/// Sets the help object to use
		/// </summary>
		public HelpManager HelpManager
		{
			set
			{
				helpManager = value;
			}
		}

		/// <summary>
		/// Gets/sets a value indicating if the modifications should be saved without asking confirmation.
		/// </summary>
		public bool NotAskToSaveWhenModified
		{
			get { return bNotAskToSaveWhenModified; }
			set { bNotAskToSaveWhenModified = value; }
		}

		#region view methods

		/// <summary>
		/// Creates/fills the controls from the form's document
		/// </summary>
		public void CreateView()
		{
			//
			// Create the list views for all the module categories
			//
			nextY = topOffset;
			XmlNode objectNode = document.XmlDoc.DocumentElement.SelectSingleNode("Object");

			createSlotCategories(document.ObjectData.Name, objectNode, string.Empty, true); // root category is the device
		}

		/// <summary>
		/// Create the list views of all the module categories  from a given node
		/// </summary>
		/// <param name="sOwnerSlotFullPath">Full path of the slot owning the categories.</param>
		/// <returns>The last created list view.</returns>
		protected CstmListView createSlotCategories(string objectName, XmlNode objectNode, string sOwnerSlotFullPath, bool bSelectFirstItem)
		{
			//
			// Create the list view of the root slot
			//
			CstmListView selectedListView = null; // the expansion list view must be selected otherwise its not possible to plug expansion

			// add each slot category
			LanverexObjectData rootObjectData = objectManager.GetObjectData(objectName);
			for(int iSlotCategory = 0; true; iSlotCategory++)
			{
				LanverexObjectData slotCategoryData = objectManager.GetSlotData(objectName, iSlotCategory, -1);
				if(slotCategoryData == null)
				{
					break;
				}

				SlotColumnData slotColumnData = objectManager.GetSlotColumnData(objectName, slotCategoryData.Name);
				if(slotColumnData != null)
				{
					// create the category list view
					int numberOfColumns = slotColumnData.Contents.Count;
					int numberOfRows = objectManager.GetSlotCount(objectName, iSlotCategory, true);
					if(numberOfRows == 0) // skip slot categories with only slots of 0 module
					{
						continue;
					}

					CstmListView listView =
						createListView(slotCategoryData.Name, slotCategoryData.Desc, slotColumnData, numberOfRows);
					selectedListView = listView;

					XmlNode slotCategoryNode = DevDocument.GetSlotCategoryNode(objectNode, slotCategoryData.Name);
					if(slotCategoryNode == null)
					{
						continue;
					}
					string sSlotFullPath = string.IsNullOrEmpty(sOwnerSlotFullPath) ? slotCategoryData.Name :
						sOwnerSlotFullPath + "." + slotCategoryData.Name;

					listView.Tag = new ViewData(rootObjectData, slotCategoryNode, sSlotFullPath);

					// loop on all the slot of the category
					int iSlot = 0;
					for(int iSlotData = 0; true; iSlotData++)
					{
						LanverexObjectData slotData = objectManager.GetSlotData(objectName, iSlotCategory, iSlotData);
						if(slotData == null)
						{
							break;
						}

						XmlNode slotNode = DevDocument.GetSlotNode(slotCategoryNode, slotData.Name);
						if(slotNode == null)
						{
							continue;
						}

						////// verify visible. Patch sp9
						if (slotNode is XmlElement)
						{
							if (((XmlElement)slotNode).HasAttribute("visible"))
							{
								if (slotNode.Attributes["visible"].InnerText == "false")
									continue;
							}
						}
						////// verify visible end
						// add a list view item for the list view
						ListViewItem listViewItem = listView.Items[iSlot];

						string slotFullPath = string.IsNullOrEmpty(sOwnerSlotFullPath) ? slotData.Name :
							sOwnerSlotFullPath + "." + slotData.Name;

						listViewItem.Tag = new ViewData(slotData, slotNode, slotFullPath);

						listViewItem.Text = document.GetSlotColumnText(objectName, slotNode, slotData,
							slotColumnData.Contents[0], languageManager.CurrentLanguage);
						if(slotColumnData.Contents[0].StartsWith("Slot.") && slotNode.Attributes["baseaddress"] != null)
						{
							MatchCollection mc = Regex.Matches(listViewItem.Text, @"\D*(\d+)\D*$");
							if(mc.Count > 0)
							{
								int ibaseaddress = 0;
								int.TryParse(slotNode.Attributes["baseaddress"].Value, out ibaseaddress);
								listViewItem.Text = string.Format("{0}{1}{2}",
									listViewItem.Text.Substring(0, mc[0].Groups[1].Index),
									(ibaseaddress / 16).ToString(),
									listViewItem.Text.Substring(mc[0].Groups[1].Index + mc[0].Groups[1].Length));
							}
						}
						for(int iSlotColumn = 1; iSlotColumn < numberOfColumns; iSlotColumn++)
						{
							listViewItem.SubItems[iSlotColumn].Text = document.GetSlotColumnText(objectName,
								slotNode, slotData, slotColumnData.Contents[iSlotColumn], languageManager.CurrentLanguage);
						}
						iSlot++;
					}

					// set the columns width
					setColumnWidths(listView);

					// select the first item
					if(bSelectFirstItem && iSlotCategory == 0)
					{
						listView.Items[0].Selected = true;
						listView.Focus();
						listView.TabStop = true; // to avoid pressing tab which change the focus
					}
				}
			}

			//
			// Process on the slot list views
			//
			for(int iSlotCategory = 0; true; iSlotCategory++)
			{
				LanverexObjectData slotCategoryData = objectManager.GetSlotData(objectName, iSlotCategory, -1);
				if(slotCategoryData == null)
				{
					break;
				}
				if(slotCategoryData.Name == thisDevice) // skip the device category
				{
					continue;
				}

				XmlNode slotCategoryNode = DevDocument.GetSlotCategoryNode(objectNode, slotCategoryData.Name);
				if(slotCategoryNode == null)
				{
					continue;
				}

				// loop on all the slot of the category
				for(int iSlot = 0; true; iSlot++)
				{
					LanverexObjectData slotData = objectManager.GetSlotData(objectName, iSlotCategory, iSlot);
					if(slotData == null)
					{
						break;
					}

					XmlNode slotNode = DevDocument.GetSlotNode(slotCategoryNode, slotData.Name);
					if(slotNode == null)
					{
						continue;
					}

					////// verify visible. Patch sp9
					if (slotNode is XmlElement)
					{
						if (((XmlElement)slotNode).HasAttribute("visible"))
						{
							if (slotNode.Attributes["visible"].InnerText == "false")
								continue;
						}
					}
					////// verify visible end

					// create the slot list view
					XmlNode objectDataNode;
					string sObjectName;
					XmlNode propNode;
					XmlNode labelNodeValue;
					bool bOccupied = document.GetSlotContents(slotNode, out sObjectName, out objectDataNode, out propNode, out labelNodeValue);
					if(!bOccupied)
					{
						continue;
					}

					Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, string.Format("Verbose: create slot '{0}'.", sObjectName));

					if(!objectManager.HasSlots(sObjectName))
					{
						continue;
					}

					// recursively create its slots
					XmlNode objectNode2 = slotNode.SelectSingleNode("Object");
					string sOwnerSlotFullPath2 = string.IsNullOrEmpty(sOwnerSlotFullPath) ? slotData.Name :
						sOwnerSlotFullPath + "." + slotData.Name;
					createSlotCategories(sObjectName, objectNode2, sOwnerSlotFullPath2, false);
				}
			}
			return selectedListView;
		}

		/// <summary>
		/// Set the optimal width for each column of a given list view
		/// </summary>
		/// <param name="listView"></param>
		protected void setColumnWidths(CstmListView listView)
		{
			int iMaxWidth = 0;
			string sText;

			Graphics graphics = listView.CreateGraphics();
			for(int iColumn = 0; iColumn < listView.Columns.Count - 1; iColumn++)
			{
				if(iColumn == 0)
				{
					sText = listView.Columns[0].Text;
				}
				else
				{
					sText = "Modem Interface";
				}
				iMaxWidth = (int)graphics.MeasureString(sText, titleFont).Width;
				for(int item = 0; item < listView.Items.Count; item++)
				{
					ListViewItem listViewItem = listView.Items[item];
					sText = listViewItem.SubItems[iColumn].Text;
					SizeF sizef = graphics.MeasureString(sText, listViewFont);
					if(iMaxWidth < sizef.Width)
					{
						iMaxWidth = (int)sizef.Width;
					}
				}
				listView.Columns[iColumn].Width = iMaxWidth + COLUMNPADDING;
			}
		}

		/// <summary>
		/// Create a slot list view, title and column headers
		/// </summary>
		/// <param name="listViewData"></param>
		/// <param name="title"></param>
		/// <param name="numberOfRows"></param>
		/// <returns></returns>
		protected CstmListView createListView(string name, string title, SlotColumnData slotColumnData,
			int numberOfRows)
		{
			int numberOfColumns = slotColumnData.HeaderTexts.Count;

			// create a list view
			CstmListView listView = new CstmListView();
			listView.Name = name;
			listView.Anchor = anchorStyle;
			int y = nextY + titleHeight + 3 + AutoScrollPosition.Y;
			listView.Location = new System.Drawing.Point(leftMargin, y);

			//
			// Common property
			//
			listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			listView.View = View.Details;
			listView.Font = listViewFont;
			listView.FullRowSelect = true;
			listView.GridLines = true;
			listView.MultiSelect = false;
			listView.AllowDrop = true;
			listView.TabStop = false; // to avoid the default distribution based on location
			listView.Scrollable = true;
			listView.HideSelection = false;
			listView.Scrollable = false;
			Size sizef = SystemInformation.PrimaryMonitorSize;
			listView.Size = new Size(sizef.Width, sizef.Height); // to avoid a scroll bar appear on the right

			//
			// Events
			//
			listView.Leave += new System.EventHandler(this.listView_Leave);
			listView.Enter += new System.EventHandler(this.listView_Enter);
			listView.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_DragEnter);
			listView.DragLeave += new System.EventHandler(this.listView_DragLeave);
			listView.DragOver += new System.Windows.Forms.DragEventHandler(this.listView_DragOver);
			listView.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_DragDrop);
			listView.ItemDrag += new ItemDragEventHandler(this.listView_ItemDrag);
			listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			listView.KeyDown += new KeyEventHandler(this.listView_KeyDown);
			listView.MouseWheel += new MouseEventHandler(this.listView_MouseWheel);
			listView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView_MouseDown);
			listView.DoubleClick += new EventHandler(this.listView_DoubleClick);
			listView.DragOver += new System.Windows.Forms.DragEventHandler(this.OnViewForm_DragOver);

			listView.ContextMenu = this.contextMenu1;

			//
			// create the column headers
			//
			for(int column = 0; column < numberOfColumns; column++)
			{
				ColumnHeader columnHeader = new ColumnHeader();
				columnHeader.Text = (string)slotColumnData.HeaderTexts[column];
				if(column == numberOfColumns - 1)
				{
					columnHeader.Width = -2; // automatic
				}
				listView.Columns.Add(columnHeader);
			}

			//
			// create the items
			//
			while(listView.Items.Count < numberOfRows)
			{
				ListViewItem listViewItem = new ListViewItem("");
				for(int column = 0; column < numberOfColumns; column++)
				{
					listViewItem.SubItems.Add("");
				}
				listView.Items.Add(listViewItem);
			}

			// get the view height
			Rectangle itemRectangle = listView.GetItemRect(0);
			int itemHeight = itemRectangle.Height;

			Rectangle firstItemRectangle = listView.RectangleToScreen(itemRectangle);
			Rectangle listViewRectangle = listView.RectangleToScreen(listView.ClientRectangle);
			int emptySpaceSize = firstItemRectangle.Top - listViewRectangle.Top;
			int height = 4 + emptySpaceSize + itemHeight * numberOfRows + 2;

			listView.Size = new Size(this.Size.Width - rightMargin, height);

			// create the title above the list
			createTitle(title);

			this.Controls.Add(listView);

			// next y value
			nextY += titleHeight + height + gapSize;

			return listView;
		}

		/// <summary>
		/// Create a title
		/// </summary>
		/// <param name="sTitle"></param>
		/// <returns></returns>
		protected Label createTitle(string sTitle)
		{
			Label title = new Label();
			title.Size = new Size(Size.Width - rightMargin, titleHeight);
			title.Name = sTitle;
			title.Text = sTitle;
			title.Anchor = anchorStyle;
			title.ForeColor = Color.Blue;
			title.BackColor = SystemColors.Info;
			title.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			title.Font = titleFont;
			title.Location = new Point(leftMargin, nextY + AutoScrollPosition.Y);
			title.AllowDrop = true; // to be able to receive drop events from the selector windows
			title.DragOver += new System.Windows.Forms.DragEventHandler(this.OnViewForm_DragOver);
			this.Controls.Add(title);
			return title;
		}

		/// <summary>
		/// Update the objects after document replacement (after label edition)
		/// </summary>
		public void ChangeDeviceAfterLabelEdition(DevDocument document)
		{
			ChangeDevice(document, DeviceDocumentChangeReasons.AfterLabelEdition, false);
		}

		/// <summary>
		/// Update the objects after document replacement (user command)
		/// </summary>
		public void ChangeDeviceAfterUserCommand(DevDocument document)
		{
			ChangeDevice(document, DeviceDocumentChangeReasons.UserAction, false);
		}

		/// <summary>
		/// Update the objects after document replacement (after upload)
		/// </summary>
		public void ChangeDeviceAfterUpload(DevDocument document)
		{
			ChangeDevice(document, DeviceDocumentChangeReasons.AfterUpload, false);
		}

		/// <summary>
		/// Update the objects after document replacement (after slot module move)
		/// </summary>
		public void ChangeDeviceAfterMove(DevDocument document)
		{
			ChangeDevice(document, DeviceDocumentChangeReasons.AfterMove, false);
		}

		/// <summary>
		/// Update the objects after document replacement (after slot module insertion)
		/// </summary>
		public void ChangeDeviceAfterInsert(DevDocument document)
		{
			ChangeDevice(document, DeviceDocumentChangeReasons.AfterInsert, false);
		}

		/// <summary>
		/// Update the objects after document replacement (after removal of expansion)
		/// </summary>
		public void ChangeDeviceAfterRemoveExpansion(DevDocument document)
		{
			ChangeDevice(document, DeviceDocumentChangeReasons.AfterRemoveExpansion, false);
		}

		/// <summary>
		/// Update the objects after device type change
		/// </summary>
		/// <param name="document"></param>
		/// <param name="changeReasons"></param>
		/// <param name="bRequestFromUndoRedo"></param>
		private void ChangeDevice(DevDocument document, DeviceDocumentChangeReasons changeReasons, bool bRequestFromUndoRedo)
		{
			MainForm parentForm = (MainForm)this.MdiParent;
			if(this != parentForm.ActiveMdiChild)
			{
				return;
			}
			if(!bRequestFromUndoRedo)
			{
				UndoRedoActions action = UndoRedoActions.ChangeDeviceType;
				switch(changeReasons)
				{
					case DeviceDocumentChangeReasons.UserAction:
						action = UndoRedoActions.ChangeDeviceType;
						break;
					case DeviceDocumentChangeReasons.AfterUpload:
						action = UndoRedoActions.Upload;
						break;
					case DeviceDocumentChangeReasons.AfterLabelEdition:
						action = UndoRedoActions.LabelEdition;
						break;
					case DeviceDocumentChangeReasons.AfterMove:
						action = UndoRedoActions.MoveModule;
						break;
					case DeviceDocumentChangeReasons.AfterInsert:
						action = UndoRedoActions.InsertModule;
						break;
					case DeviceDocumentChangeReasons.AfterRemoveExpansion:
						action = UndoRedoActions.RemoveExpansion;
						break;
				}
				this.addUndoableAction(action, null, null, string.Empty, null, string.Empty,
					string.Empty, string.Empty, this.document, this.document.IsModified);
			}
			parentForm.selectorWindow2.BeginUpdate();
			parentForm.selectorWindow2.Clear();
			parentForm.selectorWindow2.EndUpdate();
			parentForm.messageWindow1.RemoveClientMessageView(Handle.ToString());
			this.showProperties(null);

			//
			// Delete the view
			//
			for(int i = this.Controls.Count - 1; i >= 0; i--)
			{
				this.RemoveEventFromControl(this.Controls[i]);
				this.Controls.RemoveAt(i);
			}

			//////////////////////////////////
			///// Replace document, Notify controls, recreate view
			/////////////////////////////////
			this.document = document;
			CreateView();
			this.DoDocumentChange(this, new System.EventArgs());
			this.document.View = this;
			this.viewForm_Activated(this, null);

			//
			// Check power consumption
			//
			this.CheckPowerConsumption();
		}

		public event System.EventHandler OnDocumentChange;

		protected void DoDocumentChange(object obj, System.EventArgs e)
		{
			if(OnDocumentChange != null)
			{
				OnDocumentChange(obj, e);
			}
		}

		/// <summary>
		/// Update the data after a property (in the xmlpropertygris control) change that is without href (spinedit list, dialog)
		/// </summary>
		public void UpdateAfterPropertiesChange()
		{
			//
			// Update properties
			//
			showProperties(null);
			document.IsModified = true;
			this.viewForm_Activated(this, null);
		}

		#endregion

		#region menu device type

		/// <summary>
		/// Verify if the menu change for device type is activated.
		/// </summary>
		public bool ChangeDeviceTypeMenuVisible()
		{
			CstmListView listView;
			ListViewItem listViewItem;
			if(getViewAndItem(out listView, out listViewItem))
			{
				if(listView.Name == thisDevice)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Action when the menu for device type change is clicked.
		/// </summary>
		private void menuChangeDeviceType_Click(object sender, EventArgs e)
		{
			////
			////	Avoid only for the menu item for the Active view form
			////
			MainForm parentForm = (MainForm)MdiParent;
			if(this != parentForm.ActiveMdiChild)
			{
				return;
			}
			parentForm.fileChangeDeviceType_Click(sender, e);
		}

		/// <summary>
		/// Makes a complete validation of the device : before save, upload or download.
		/// </summary>
		/// <remarks>
		///	- Validate the properties windows (the current edited field is not validated)
		///	- Script validation
		///	- Power consumption verification
		///	</remarks>
		/// <returns>Returns false if there is validation errors that should be displayed to the user
		///			and avoid the save/upload/download</returns>
		public DeviceValidationResult ValidateDeviceConfiguration()
		{
			DeviceValidationResult validationResult = ValidateDevice();
			if(validationResult == DeviceValidationResult.Errors)
			{
				return DeviceValidationResult.Errors;
			}
			if(this.CheckPowerConsumption())
			{
				return validationResult;
			}
			else
			{
				return DeviceValidationResult.Errors;
			}
		}

		/// <summary>
		/// Validate the device configuration.
		/// </summary>
		/// <returns>True if the configuration is valid, false otherwise.</returns>
		/// <remarks>
		/// Returns true if the following conditions are verified :
		///		- Script Validation success (returns null)
		/// </remarks>
		private DeviceValidationResult ValidateDevice()
		{
			SaveProperties();

			MainForm parentForm = (MainForm)MdiParent;
			MessageList messageList;
			messageList = document.ObjectManager.ScriptValidateDevice(document.GetDeviceElement());
			if(messageList == null)
			{
				return DeviceValidationResult.Ok;
			}
			else
			{
				parentForm.messageWindow1.ClearList();
				parentForm.messageWindow1.SetMessages(messageList);
				if( messageList.Count == 0 )
					return DeviceValidationResult.Ok;

				foreach( MessageData msg in messageList.Messages )
				{
					if( msg.Level == MessageLevel.Error )
						return DeviceValidationResult.Errors;
				}
				return DeviceValidationResult.Warnings;
			}
		}

		/// <summary>
		/// Computes the power consumption of the local device
		/// </summary>
		protected bool CheckPowerConsumption()
		{
			MessageList messageList;
			messageList = DevTool.CheckPowerConsumption(document.GetDeviceElement());
			bool bValid = true;
			if(messageList != null)
			{
				// dirty conversion from numeric id to slot name
				foreach(MessageData message in messageList.Messages)
				{
					if(message != null)
					{
						if(message.Tag != null && !string.IsNullOrEmpty(message.Item))
						{

							string[] sItems = message.Item.Split(new char[] { '/' }, 2);
							if(sItems.Length == 2 && !string.IsNullOrEmpty(sItems[1]))
							{
								string[] sData = sItems[1].Split(new char[] { '.' }, 2);
								if(sData.Length == 2)
								{
									XmlNode node = objectManager.GetTemplateNode(sItems[0],
										string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']/Desc",
										sData[0], sData[1]));
									if(node != null)
									{
										string sDesc = node.InnerText;
										if(!string.IsNullOrEmpty(sDesc))
										{
											string sObjectDescription = string.Empty;
											XmlNode slotNode = message.Tag as XmlNode;
											if(slotNode != null)
											{
												XmlNode objectNode = slotNode.SelectSingleNode("Object");
												if(objectNode != null && ((XmlElement)objectNode).HasAttribute("name"))
												{
													string sObjectName = objectNode.Attributes["name"].Value;
													if(!string.IsNullOrEmpty(sObjectName))
													{
														LanverexObjectData objectData = objectManager.GetObjectData(sObjectName);
														if(objectData != null &&
															!string.IsNullOrEmpty(objectData.Desc))
														{
															string[] sObjectData = objectData.Desc.Split(new char[] { ',' }, 2);
															if(sObjectData.Length >= 1)
															{
																sObjectDescription = sObjectData[0];
															}
														}

														message.Item = sDesc + " : " + sObjectDescription;
														message.Description = objectManager.GetObjectMessage(document.DeviceName, string.Empty, message.MessageIDString);
														if(message.Level == MessageLevel.Error)
														{
															bValid = false;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				MainForm mainForm = (MainForm)MdiParent;
				mainForm.messageWindow1.SetMessages(messageList);
			}
			return bValid;
		}

		#endregion

		#region form event methods
		/// <summary>
		/// Update the title of the view
		/// </summary>
		public void UpdateTitle()
		{
			if(document.FilePath == null)
			{
				int iMarkPosition = this.Text.IndexOf(" *");
				string sFileName = iMarkPosition > 0 ? this.Text.Substring(0, iMarkPosition) : this.Text;
				if(document.IsModified)
				{
					this.Text = sFileName + " *";
				}
				else
				{
					if(iMarkPosition > 0)
					{
						this.Text = sFileName;
					}
				}
			}
			else
			{
				if(document.IsModified)
				{
					this.Text = document.FileName + " *";
				}
				else
				{
					this.Text = document.FileName;
				}
			}

			if(document.ReadOnly)
			{
				this.Text += " (Read-Only)";
			}
		}

		/// <summary>
		/// Gains the focus
		/// </summary>
		private void listView_Enter(object sender, System.EventArgs e)
		{
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, string.Format("Verbose: Enter list view {0}.", ((CstmListView)sender).Name));
			CstmListView listViewSender = sender as CstmListView;
			lastFocusedListView = listViewSender;
			foreach(Control control in this.Controls)
			{
				if(control is CstmListView)
				{
					if(listViewSender == null || listViewSender != (CstmListView)control)
					{
						((CstmListView)control).SelectedItems.Clear();
					}
				}
			}
			listView_SelectedIndexChanged(sender, e);
		}

		/// <summary>
		/// Lost the focus
		/// </summary>
		private void listView_Leave(object sender, System.EventArgs e)
		{
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, string.Format("Verbose: Leave listView '{0}'.", ((CstmListView)sender).Name));
			SaveProperties();
		}

		/// <summary>
		/// The list view that had the focus last. Mono forgets the active control of the view when the focus moves to
		/// a window docked in the main form (selector, property window); Windows keeps it, and the selector and the
		/// edit commands act on the slot selected there.
		/// </summary>
		private CstmListView lastFocusedListView;

		public new Control ActiveControl
		{
			get
			{
				if(base.ActiveControl == null && lastFocusedListView != null && !lastFocusedListView.IsDisposed && lastFocusedListView.Parent == this)
				{
					return lastFocusedListView;
				}
				return base.ActiveControl;
			}
			set { base.ActiveControl = value; }
		}

		/// <summary>
		/// Get the actual ListView and ListViewItem
		/// </summary>
		protected bool getViewAndItem(out CstmListView listView, out ListViewItem lvi)
		{
			listView = null;
			lvi = null;

			if(this.ActiveControl == null)
			{
				return false;// no control is active to avoid null reference ( (Control)ActiveControl).Tag )
			}

			if(!(this.ActiveControl is CstmListView)) // no a list view
			{
				return false;
			}

			listView = (CstmListView)this.ActiveControl;
			if(listView.Tag == null)
			{
				return false;
			}

			if(listView.SelectedItems.Count > 0)
			{
				lvi = (ListViewItem)listView.SelectedItems[0];
			}

			if(lvi != null)
			{
				if(lvi.Tag == null)
				{
					return false;
				}
			}

			return lvi != null;
		}

		/// <summary>
		/// Called only after a view creation : refresh view after being re-parented for tabbed mdi
		/// </summary>
		private void ViewForm_Load(object sender, EventArgs e)
		{
			MainForm parentForm = this.MdiParent as MainForm;
			if(parentForm != null && parentForm.TabbedMDIOn)
			{
				//
				// When tabbedmdi is activated controls must be recreated to take into account WM_SIZE message
				//
				for(int i = this.Controls.Count - 1; i >= 0; i--)
				{
					this.RemoveEventFromControl(this.Controls[i]);
					this.Controls.RemoveAt(i);
				}
				CreateView();
				this.viewForm_Activated(this, null);
			}
		}

		/// <summary>
		/// Preview before closing the view
		/// </summary>
		public event System.EventHandler PreviewClosing;

		/// <summary>
		/// Called when he window is closing
		/// Check modifications and ask to save if needed
		/// </summary>
		private void viewForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Don't check the changes and propose to the user to save the changes.
			if(MainForm.bDiscardAllChangesAndClose == true)
			{
				return;
			}
			if(bNotAskToSaveWhenModified)
			{
				return;
			}

			if(PreviewClosing != null)
			{
				PreviewClosing(this, new System.EventArgs());
			}

			if(document.IsModified)
			{
				MainForm parentForm = (MainForm)MdiParent;
				DeviceValidationResult validationResult = ValidateDeviceConfiguration();
				if( validationResult!= DeviceValidationResult.Ok && !parentForm.ContinueAfterValidationFailed(this.Text, validationResult))
				{
					e.Cancel = true;
					return;
				}
				DialogResult result = parentForm.AskSave(this);
				if(result == DialogResult.Cancel)
				{
					e.Cancel = true;
					return;
				}
				if(result == DialogResult.Yes)
				{
					if(!string.IsNullOrEmpty(document.filePath))
					{
						if(!parentForm.SaveWithoutDialog(this))
						{
							if(!parentForm.SaveAs(this))
							{
								e.Cancel = true;
								return;
							}
						}
					}
					else
					{
						if(!parentForm.SaveAs(this))
						{
							e.Cancel = true;
							return;
						}
					}
				}
				else
				{
					document.IsModified = false;
				}
			}
		}

		/// <summary>
		/// Called when the view is closed
		/// </summary>
		private void viewForm_Closed(object sender, System.EventArgs e)
		{
			MainForm parentForm = (MainForm)MdiParent;
			if(this != parentForm.ActiveMdiChild)
			{
				return;
			}
			document.Close();
			parentForm.selectorWindow2.BeginUpdate();
			parentForm.selectorWindow2.Clear();
			parentForm.selectorWindow2.EndUpdate();
			parentForm.messageWindow1.RemoveClientMessageView(Handle.ToString());
			this.showProperties(null);
		}

		/// <summary>
		/// Called when the view is activated
		/// </summary>
		public void viewForm_Activated(object sender, System.EventArgs e)
		{
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, string.Format("Verbose: ViewForm activated '{0}'.", this.Text));
			bActive = true;

			MainForm parentForm = (MainForm)MdiParent;
			parentForm.selectorWindow2.BeginUpdate();
			for(int i = 0; true; i++)
			{
				LanverexObjectData selectorData = objectManager.GetSelectorData(document.ObjectData.Name, i, -1);
				if(selectorData == null)
				{
					break;
				}
				TreeNode category = parentForm.selectorWindow2.AddCategory(selectorData);
				for(int j = 0; true; j++)
				{
					selectorData = objectManager.GetSelectorData(document.ObjectData.Name, i, j);
					if(selectorData == null)
					{
						break;
					}
					parentForm.selectorWindow2.AddObject(category, selectorData);
				}
			}
			parentForm.selectorWindow2.EndUpdate();

			//
			// Highlight object that are allowed in the selected slot
			//
			listView_SelectedIndexChanged(sender, e);

			//
			// Message handling
			//
			parentForm.messageWindow1.SetClientMessageView(Handle.ToString());
			parentForm.messageWindow1.MWMessageSelected -= new MessageWindow.MessageWindow.DelegateMessageSelected(this.On_MWMessageSelected);
			parentForm.messageWindow1.MWMessageSelected += new MessageWindow.MessageWindow.DelegateMessageSelected(this.On_MWMessageSelected);

			contextMenu1_Popup(null, null);
		}

		/// <summary>
		/// Called when the view is deactivated
		/// </summary>
		private void ViewForm_Deactivate(object sender, System.EventArgs e)
		{
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, string.Format("Verbose: ViewForm deactivate '{0}'.", this.Text));
			bActive = false;

			SaveProperties();

			// Message handling
			MainForm parentForm = (MainForm)MdiParent;
			parentForm.messageWindow1.MWMessageSelected -= new MessageWindow.MessageWindow.DelegateMessageSelected(this.On_MWMessageSelected);
		}

		/// <summary>
		/// Mono raises neither Deactivate nor Activated when a click on a view's title bar makes it the active MDI child:
		/// the view that became or stopped being the active one is told on the next idle.
		/// </summary>
		private void ViewForm_Idle(object sender, System.EventArgs e)
		{
			if(MdiParent != null && (MdiParent.ActiveMdiChild == this) != bActive)
			{
				if(bActive)
				{
					OnDeactivate(EventArgs.Empty);
				}
				else
				{
					OnActivated(EventArgs.Empty);
				}
			}
		}
		#endregion

		#region slot management

		/// <summary>
		/// Selects a slot when selecting a message
		/// </summary>
		protected void selectSlot(ListViewItem lvi)
		{
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, "Verbose : SelectSlot : ->");
			//
			// Remove the focus of the other list views
			//
			foreach(Control control in this.Controls)
			{
				if(control is CstmListView)
				{
					((CstmListView)control).HideSelection = false;
					((CstmListView)control).TabStop = false;
					foreach(ListViewItem item in ((CstmListView)control).Items)
					{
						if(item != lvi)
						{
							if(item.Focused == true)
							{
								item.Focused = false;
								Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, "Verbose : SelectSlot : set to not focused.");
							}
							else
								if(item.Selected == true)
							{
								item.Selected = false;
								Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, "Verbose : SelectSlot : set to not selected.");
							}
						}
						else
						{
							(control as CstmListView).TabStop = true;
						}
					}
				}
			}
			lvi.ListView.Focus();
			lvi.Selected = true;
			lvi.Focused = true;
		}

		/// <summary>
		/// Selects a slot through the node of the document
		/// </summary>
		/// <param name="slotNode">The node to select</param>
		protected void selectSlot(XmlNode slotNode)
		{
			//
			// Search the associated ListViewItem
			//
			ListViewItem listViewItem = findSlotListViewItem(slotNode);
			if(listViewItem != null)
			{
				selectSlot(listViewItem);
			}
		}

		/// <summary>
		/// Selects a slot from it's base address
		/// </summary>
		/// <param name="baseAddress">The base address</param>
		protected void selectSlot(int iBaseAddress)
		{
			foreach(Control control in this.Controls)
			{
				if(control is CstmListView)
				{
					foreach(ListViewItem item in ((CstmListView)control).Items)
					{
						if(item.Tag != null && item.Tag is ViewData) //verify it's a slot
						{
							XmlNode node = ((ViewData)item.Tag).Node;
							if(node != null && ((XmlElement)node).HasAttribute("baseaddress")) //verify it has a base address
							{
								if(node.Attributes["baseaddress"].Value == iBaseAddress.ToString()) //if it's the same as the given one, select it
								{
									selectSlot(item);
									return;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Selects a slot from it's location
		/// </summary>
		/// <param name="sSlotLocation">The slot location</param>
		protected void selectSlot(string sSlotLocation)
		{
			string sPrefix = string.Empty;
			foreach(Control control in this.Controls)
			{
				if(control is CstmListView)
				{
					foreach(ListViewItem item in ((CstmListView)control).Items)
					{
						if(item.Tag != null && item.Tag is ViewData) //verify it's a slot
						{
							string sFullSlotLocation = sPrefix + ((ViewData)item.Tag).Data.Name;
							if(sFullSlotLocation == sSlotLocation)
							{
								selectSlot(item);
								return;
							}
							if(sFullSlotLocation.EndsWith(sSLOT_EXPANSION))
							{
								sPrefix = sFullSlotLocation + ".";
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Find the ListViewItem associated to a slot having as XmlNode slotNode
		/// </summary>
		/// <param name="slotNode">The node to find</param>
		/// <returns>The associated ListViewItem</returns>
		private ListViewItem findSlotListViewItem(XmlNode slotNode)
		{
			foreach(Control control in this.Controls)
			{
				if(control is CstmListView)
				{
					foreach(ListViewItem item in ((CstmListView)control).Items)
					{
						if(item.Tag != null && item.Tag is ViewData)
						{
							if(((ViewData)item.Tag).Node == slotNode)
							{
								return item;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Put an object in the slot.
		/// </summary>
		/// <param name="objectData">Object data describing the object to put.</param>
		/// <returns>true if slot insertion succeeded, else otherwise.</returns>
		protected bool putObjectInSlot(XmlNode slotNode, LanverexObjectData objectData,
			string sDataPropNodeText, string sDataSlotNodeText, string sDataLabelNodeText,
			bool bShowProperties, XmlNode xDeletedNode, string ObjectID)
		{
			CstmListView newCreatedListView;
			return putObjectInSlot(slotNode, objectData, sDataPropNodeText, sDataSlotNodeText, sDataLabelNodeText, bShowProperties, xDeletedNode, ObjectID, out newCreatedListView);
		}

		/// <summary>
		/// Put an object in the slot.
		/// </summary>
		/// <param name="sDataPropNodeText">Dada from properties to insert.</param>
		/// <param name="sDataSlotNodeText">Dada from slots to insert.</param>
		/// <param name="objectData">Object data describing the object to put.</param>
		/// <returns>true if slot insertion succeeded, else otherwise.</returns>
		protected bool putObjectInSlot(XmlNode slotNode, LanverexObjectData objectData, string sDataPropNodeText, string sDataSlotNodeText,
			string sDataLabelNodeText, bool bShowProperties, XmlNode xDeletedNode, string ObjectID, out CstmListView newCreatedListView)
		{
			newCreatedListView = null;

			ListViewItem lvi = findSlotListViewItem(slotNode);
			if(lvi == null)
			{
				return false;
			}
			ViewData slotData = (ViewData)lvi.Tag;
			ListView listView = lvi.ListView;
			ViewData listViewData = (ViewData)listView.Tag;
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, string.Format("Verbose : Put object in slot: name '{0}' into slot '{1}'.",
				objectData.Name, slotData.Data.Name));

			//
			// Delete reserved slot objects
			//
			int slotNumber = objectManager.GetNumberOfSlots(objectData.Name);
			if(slotNumber > 1)// reserves slots
			{
				XmlNode currentSlotNode = slotNode;
				for(int i = 1; i < slotNumber; i++)
				{
					currentSlotNode = currentSlotNode.NextSibling;
					if(currentSlotNode == null)
					{
						Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, string.Format("Warning : Put object in slot: name '{0}' into slot '{1}', next slot is null.",
							objectData.Name, slotData.Data.Name));
						break;
					}
					string sObjectNamePut;
					XmlNode dataPropNode;
					XmlNode dataSlotNode;
					XmlNode dataLabelNode;
					if(document.GetSlotContents(currentSlotNode, out sObjectNamePut, out dataPropNode, out dataSlotNode, out dataLabelNode))
					{
						int nReservedSlotNb = objectManager.GetNumberOfSlots(sObjectNamePut);

						if(nReservedSlotNb > 1) //delete if it reserves some slot
						{
							XmlNode reservedSlotNode = currentSlotNode;
							for(int j = 1; j < nReservedSlotNb; j++)
							{
								if(reservedSlotNode != null)
								{
									reservedSlotNode = reservedSlotNode.NextSibling;
									if(reservedSlotNode == null)
									{
										Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, string.Format("Warning : Put object in slot: name '{0}' into slot '{1}', reserved slot is null.",
											objectData.Name, slotData.Data.Name));
										break;
									}

									//
									// Delete the property
									//
									XmlNode reservedObjectNode = reservedSlotNode.SelectSingleNode("Object");
									if(reservedObjectNode != null)
									{
										reservedObjectNode.RemoveAll();
									}
									((XmlElement)reservedObjectNode).SetAttribute("name", string.Empty);

									int ireservedSlotNumber = lvi.Index + i + j;
									ListViewItem reservedSlotLvi = lvi.ListView.Items[ireservedSlotNumber];
									reservedSlotLvi.SubItems[1].Text = string.Empty;
									reservedSlotLvi.SubItems[2].Text = string.Empty;
									bAlreadyDeleted = true;
								}
							}
						}

						//
						// Delete the property
						//
						XmlNode objectNode2 = currentSlotNode.SelectSingleNode("Object");
						if(objectNode2 != null)
						{
							objectNode2.RemoveAll();
						}
						((XmlElement)objectNode2).SetAttribute("name", string.Empty);
						int ilvItemIndex = lvi.Index + i;
						ListViewItem lviItem = lvi.ListView.Items[ilvItemIndex];
						lviItem.SubItems[1].Text = string.Empty;
						lviItem.SubItems[2].Text = string.Empty;
						bAlreadyDeleted = true;
					}
				}
			}

			//
			// Create the new object for this slot
			//
			XmlNode objectNode = document.SetSlotContents(slotNode, objectData, sDataPropNodeText, sDataSlotNodeText,
				sDataLabelNodeText, true, ObjectID);

			//
			// Set column values
			//
			int lastPosition = slotData.Data.Name.IndexOf('.');
			string sColumnName = slotData.Data.Name.Substring(0, lastPosition);
			SlotColumnData slotColumnData = objectManager.GetSlotColumnData(listViewData.Data.Name, sColumnName);
			for(int column = 1; column < slotColumnData.Contents.Count; column++)
			{
				lvi.SubItems[column].Text =
					document.GetSlotColumnText(listViewData.Data.Name, slotData.Node, slotData.Data,
					slotColumnData.Contents[column], languageManager.CurrentLanguage);
			}

			//
			// Set columns of the other slots of this object
			//
			int newSlotNumber = objectManager.GetNumberOfSlots(objectData.Name);
			if(newSlotNumber > 1)
			{
				XmlNode currentSlotNode = slotNode;
				for(int i = 1; i < newSlotNumber; i++)
				{
					int iSubLvItemIndex = lvi.Index + i;
					if(iSubLvItemIndex >= lvi.ListView.Items.Count)
					{
						return false;
					}
					ListViewItem lvItemSub = lvi.ListView.Items[iSubLvItemIndex];
					lvItemSub.SubItems[1].Text = "<reserved>";
					lvItemSub.SubItems[2].Text = string.Empty;
					currentSlotNode = currentSlotNode.NextSibling;
					if(currentSlotNode != null)
					{
						XmlNode subObjectNode = currentSlotNode.SelectSingleNode("Object");
						subObjectNode.RemoveAll();
						((XmlElement)subObjectNode).SetAttribute("name", sOBJECT_RESERVED);
					}
				}
			}

			//
			// Has sub slots
			//
			if(objectManager.HasSlots(objectData.Name))
			{
				UpdateObjectThatHasSlotsWithOldContents(objectData, objectNode, xDeletedNode);
				document.UpdateObjectsPropertiesOfSlotCategory(document.GetDeviceElement(), slotData.sFullPath + ".slots");
				if(string.IsNullOrEmpty(sDataSlotNodeText))
				{
					XmlNodeList slotNodeList = objectNode.SelectNodes("./SlotList/Category/Slot[Object/PropertyList]");
					foreach(XmlNode scriptSlotNode in slotNodeList)
					{
						Document.DoAddCard(scriptSlotNode);
					}
				}
				//
				// Create the slot views 
				//
				this.SuspendLayout();
				CstmListView createdListView = createSlotCategories(objectData.Name, objectNode, slotData.sFullPath, false);
				SetSameWidthToAllControls();
				this.ResumeLayout();
				this.ScrollControlIntoView(createdListView);
				newCreatedListView = createdListView;
			}

			//
			// Check power consumption
			//
			this.CheckPowerConsumption();

			if(bShowProperties)
			{
				showProperties(slotData);
				HighligthObjectsInSelector(slotData);
			}
			else
			{
				document.UpdateObjectProperties(document.GetDeviceElement(),
					objectData.Name, slotData.sFullPath, slotData.Node);
			}
			document.IsModified = true;
			return true;
		}

		/// <summary>
		/// Try to change automatically the container object of old modules
		/// </summary>
		/// <param name="objectData"></param>
		/// <param name="xNewObjectNode"></param>
		/// <param name="xOldObjectNode"></param>
		private void UpdateObjectThatHasSlotsWithOldContents(LanverexObjectData objectData, XmlNode xNewObjectNode, XmlNode xOldObjectNode)
		{
			//
			// Verify the old node
			//
			if(xOldObjectNode == null)
			{
				return;
			}
			XmlNode xContainerObject = xOldObjectNode.FirstChild;
			if(xContainerObject == null)
			{
				return;
			}
			if(!((XmlElement)xContainerObject).HasAttribute("name"))
			{
				return;
			}
			string sOldContainerObjectName = xContainerObject.Attributes["name"].InnerText;
			if(!objectManager.HasSlots(sOldContainerObjectName))
			{
				return; // the previous node was not an object
			}

			string sNewContainerObjectName = objectData.Name;

			XmlNodeList slotNodeList = xNewObjectNode.SelectNodes("SlotList/Category/Slot");
			int iSlotPos = 0;
			foreach(XmlNode slotNode in slotNodeList)
			{
				if(iSlotPos == 0)
				{
					if(((XmlElement)slotNode).HasAttribute("name"))
					{
						string sSlotName = slotNode.Attributes["name"].InnerXml;
						string sXPath = string.Format("SlotList/Category/Slot[@name='{0}']/Object", sSlotName);
						XmlNode xSlotObject = xContainerObject.SelectSingleNode(sXPath);
						if(xSlotObject != null && ((XmlElement)xSlotObject).HasAttribute("name"))
						{
							string sObjectName = xSlotObject.Attributes["name"].InnerXml;
							if(!string.IsNullOrEmpty(sObjectName) && sObjectName != sOBJECT_RESERVED)
							{
								bool bResult = objectManager.IsAllowedInSlot(sNewContainerObjectName,
									"slots." + sSlotName, "slots." + sSlotName, sObjectName,
									document.GetDeviceElement(), (XmlElement)xSlotObject);
								if(bResult)
								{
									XmlNode previousNode = slotNode.ChildNodes[0];
									slotNode.ReplaceChild(xSlotObject, previousNode);
									int slotObjectSlotNumber = objectManager.GetNumberOfSlots(sObjectName);
									if(slotObjectSlotNumber > 1)
									{
										iSlotPos = slotObjectSlotNumber - 1;
									}
								}
							}
						}
					}
				}
				else
				{
					XmlNode xObject = DevTool.GetObjectFromSlot(slotNode);
					if(xObject != null)
					{
						xObject.Attributes["name"].InnerText = sOBJECT_RESERVED;
					}
					iSlotPos--;
				}
			}
		}

		/// <summary>
		/// Set all the same width to the label and the listviews controls of the viewform
		/// </summary>
		private void SetSameWidthToAllControls()
		{
			bool bFirst = true;
			int iControlWidth = 0;
			foreach(Control control in this.Controls)
			{
				if(control is Label || control is CstmListView)
				{
					if(bFirst)
					{
						iControlWidth = control.Width;
						bFirst = false;
					}
					else
					{
						control.Width = iControlWidth;
					}
				}
			}
		}

		/// <summary>
		/// Delete object in slot.
		/// </summary>
		/// <param name="slotData">Slot data.</param>
		protected void deleteObjectFromSlot(ViewData slotData)
		{
			ListViewItem lvi = findSlotListViewItem(slotData.Node);
			if(lvi == null)
			{
				return;
			}
			ListView listView = lvi.ListView;
			ViewData listViewData = (ViewData)listView.Tag;
			string objectName;
			XmlNode dataPropNodeText;
			XmlNode dataSlotNodeText;
			XmlNode dataLabelNodeText;
			document.GetSlotContents(slotData.Node, out objectName, out dataPropNodeText, out dataSlotNodeText, out dataLabelNodeText);

			bool bHasSlots = objectManager.HasSlots(objectName);

			//
			// Delete following reserved slots
			//
			int slotNumber = objectManager.GetNumberOfSlots(objectName);
			if(slotNumber > 1)
			{
				XmlNode currentSlotNode = slotData.Node;
				for(int i = 1; i < slotNumber && lvi.Index + i < listView.Items.Count; i++)
				{
					ListViewItem lvItemSub = listView.Items[lvi.Index + i];
					for(int column = 1; column < lvItemSub.SubItems.Count; column++)
					{
						lvItemSub.SubItems[column].Text = string.Empty;
					}
					currentSlotNode = currentSlotNode.NextSibling;
					if(currentSlotNode != null)
					{
						XmlNode subObjectNode = currentSlotNode.SelectSingleNode("Object");
						if(subObjectNode != null)
						{
							((XmlElement)subObjectNode).SetAttribute("name", string.Empty);
						}
					}
				}
			}

			//
			// Remove the property
			//
			document.DeleteSlotContents(slotData.Node);

			//
			// Remove in listview
			//
			lvi.SubItems[1].Text = string.Empty;
			lvi.SubItems[2].Text = string.Empty;
			curFullPropNode = null; // object property already deleted

			//
			// Refresh properties is needed
			//
			if(slotData == curSlotData)
			{
				showProperties(slotData);
			}

			//
			// Delete child slots
			//
			if(bHasSlots)
			{
				bool bDeleteSubSlot = false;
				for(int i = 0; i < this.Controls.Count; i++)
				{
					// remove linked controls after this object list view.
					if(bDeleteSubSlot)
					{
						RemoveEventFromControl(this.Controls[i]);
						this.Controls.RemoveAt(i);
						i--;
					}
					else
						if(this.Controls[i] is CstmListView && this.Controls[i] == lvi.ListView)
					{
						bDeleteSubSlot = true;
						nextY = this.Controls[i + 1].Location.Y - AutoScrollPosition.Y; // before subcategories
					}
				}
			}

			//
			// Check power consumption
			//
			this.CheckPowerConsumption();

			//
			// Document is modified
			//
			document.IsModified = true;
		}

		protected void RemoveEventFromControl(Control ctrl)
		{
			if(ctrl is CstmListView)
			{
				ctrl.Leave -= new System.EventHandler(this.listView_Leave);
				ctrl.Enter -= new System.EventHandler(this.listView_Enter);
				ctrl.DragEnter -= new System.Windows.Forms.DragEventHandler(this.listView_DragEnter);
				ctrl.DragLeave -= new System.EventHandler(this.listView_DragLeave);
				ctrl.DragOver -= new System.Windows.Forms.DragEventHandler(this.listView_DragOver);
				ctrl.DragDrop -= new System.Windows.Forms.DragEventHandler(this.listView_DragDrop);
				((CstmListView)ctrl).ItemDrag -= new ItemDragEventHandler(this.listView_ItemDrag);
				((CstmListView)ctrl).SelectedIndexChanged -= new System.EventHandler(this.listView_SelectedIndexChanged);
				ctrl.KeyDown -= new KeyEventHandler(this.listView_KeyDown);
				ctrl.MouseWheel -= new MouseEventHandler(this.listView_MouseWheel);
				ctrl.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.listView_MouseDown);
				ctrl.DoubleClick -= new EventHandler(this.listView_DoubleClick);
				ctrl.DragOver -= new System.Windows.Forms.DragEventHandler(this.OnViewForm_DragOver);
			}
			else
			{
				ctrl.DragOver -= new System.Windows.Forms.DragEventHandler(this.OnViewForm_DragOver);
			}
		}

		/// <summary>
		/// Check if the given slot contains a module to be replaced, asking if the user want to replace.
		/// </summary>
		/// <param name="slotData">The slot to be checked</param>
		/// <param name="bDisplayMessage">True if the user need to be warned, false otherwise</param>
		/// <returns>True if the slot is empty or the user accepts to replace</returns>
		protected bool warnIfSlotFilled(ViewData slotData, string sObjectName, bool bDisplayMessage, out XmlNode xDeletedNode)
		{
			xDeletedNode = null;
			string objectName;
			XmlNode dataPropNode;
			XmlNode dataSlotNode;
			XmlNode dataLabelNode;
			if(!document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode))
			{
				// slot empty nothing to check
				return true;
			}

			//
			// Found a slot filler
			//
			if(bDisplayMessage == false)
			{
				// Slot filled and the user can't be asked to replace
				return false;
			}
			if(objectName == sOBJECT_RESERVED)
			{
				//
				// Inserting in a reserved slot: don't authorize this action
				//
				if(bDisplayMessage)
				{
					languageManager.Show(
						this,
						"@Device_SlotOccupied",
						"@Device_AddModule",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
				return false;
			}

			//
			// Save the properties is the object filling the slot is actually edited
			//
			if(curSlotData != null && curSlotData.Node == slotData.Node && curFullPropNode != null)
			{
				dataPropNode = document.SaveSlotProperties(slotData.Node, objectName, curFullPropNode);
			}

			DialogResult dialogResult = languageManager.Show(
				this,
				"@Device_ReplaceModule",
				"@Device_AddModule",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question);
			if(dialogResult != DialogResult.Yes)
			{
				return false;
			}

			//
			// Delete slot.
			//
			string sObjectID = DevTool.GetObjectId(null, ((XmlNode)slotData.Node)["Object"], true);
			ListViewItem deleteLvi = findSlotListViewItem(slotData.Node);
			addUndoableAction(UndoRedoActions.Delete, deleteLvi, null, objectName, sObjectID,
				dataPropNode == null ? null : dataPropNode.InnerXml,
				dataSlotNode == null ? null : dataSlotNode.InnerXml,
				dataLabelNode == null ? null : dataLabelNode.InnerXml,
				null, document.IsModified);

			//
			// Keep copy of delete node
			//
			xDeletedNode = ((XmlNode)slotData.Node).Clone();

			deleteObjectFromSlot(slotData);
			this.Update();
			return true;
		}


		/// <summary>
		/// Known if an object can be put inside a slot
		/// </summary>
		/// <param name="slotData">The slot</param>
		/// <param name="sObjectName">The object to put</param>
		/// <param name="bDisplayMessage">True if a message must be displayed if the object can't be put inside the slot</param>
		/// <returns>True if the slot accept the module, else false</returns>
		protected bool canPutObjectInSlot(string sSlotOwnerName, ViewData slotData, string sObjectName, XmlNode xObjectToInsert,
			bool bCheckIfSlotFilled, bool bDisplayMessage, out XmlNode xDeletedNode)
		{
			xDeletedNode = null;

			////
			////		Validate constraints
			////
			if(!objectManager.IsAllowedInSlot(sSlotOwnerName, slotData.Data.Name, slotData.sFullPath, sObjectName, document.GetDeviceElement(), (XmlElement)xObjectToInsert))
			{
				if(bDisplayMessage)
				{
					languageManager.Show(
						this,
						"@Device_CardNotAllowedInSlot",
						"@Device_CannotAddCard",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
				}
				return false;
			}

			//
			//		Find out the number of reserved slot needed
			//
			int iRequiredNumberOfSlot = objectManager.GetNumberOfSlots(sObjectName);
			if(iRequiredNumberOfSlot > 1)
			{
				string objectName;
				XmlNode dataNodeObj;
				XmlNode dataNodeProp;
				XmlNode dataNodeLabel;

				//
				//		Verify that on the number module needed slot following the selected slot are free
				//		to be filled without a confirmation dialog. Normally the last one is free if the controller begin to
				//		be too full for the module it will automatically go to leave the last slot free
				//
				XmlNode currentSlotNode = slotData.Node;
				for(int i = 1; i < iRequiredNumberOfSlot; i++)
				{
					currentSlotNode = currentSlotNode.NextSibling;
					if(currentSlotNode != null)
					{
						if(document.GetSlotContents(currentSlotNode, out objectName, out dataNodeObj, out dataNodeProp, out dataNodeLabel))
						{
							if(objectName != sOBJECT_RESERVED && objectName != sObjectName)
							{
								if(bDisplayMessage)
								{
									languageManager.Show(
										this,
										"@Device_NeedMoreThanOneSlot",
										"@Device_CannotAddCard",
										MessageBoxButtons.OK,
										MessageBoxIcon.Warning);
								}
								return false;
							}
						}
					}
				}
			}

			if(objectManager.HasSlots(sObjectName))
			{
				int iNumberOfIO = document.GetNumberOfIO(sObjectName, xObjectToInsert);

				// Check if before that slot there is enough IOs to not exceed the max IO of the controller
				XmlNode previousSlot = slotData.Node.PreviousSibling; // as a IO module has slots, if there is already an object there this slot should have a base address
				int basePreviousSlot = 0;
				if(previousSlot != null && ((XmlElement)previousSlot).HasAttribute("baseaddress")
					&& int.TryParse(previousSlot.Attributes["baseaddress"].Value, out basePreviousSlot)
					&& iNumberOfIO + basePreviousSlot + 16 > document.MaxIOs)
				{

					if(bDisplayMessage)
					{
						languageManager.Show(
							this,
							"@Device_TooManyIO",
							document.MaxIOs,
							"@Device_CannotAddCard",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
					}
					return false;
				}
			}

			if(bCheckIfSlotFilled && !warnIfSlotFilled(slotData, sObjectName, bDisplayMessage, out xDeletedNode))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Put an object in the slot.
		/// </summary>
		/// <param name="objectData">Object data describing the object to put.</param>
		public void SelectorDoubleClick(LanverexObjectData objectData)
		{
			//
			// Validation
			//
			if(document.ReadOnly == true)
			{
				return;
			}

			if(this.ActiveControl == null)
			{
				return;// no control is active to avoid null reference ( (Control)ActiveControl).Tag )
			}

			if(!(this.ActiveControl is CstmListView)) // no a list view
			{
				return;
			}

			//
			// Get a cursor
			//
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			CstmListView listView;
			ListViewItem lvi;
			if(!getViewAndItem(out listView, out lvi))
			{
				return;
			}
			ViewData listViewData = (ViewData)listView.Tag;
			ViewData slotData = (ViewData)lvi.Tag;

			//
			// Not allowed in the device
			//
			if(listView.Name == thisDevice)
			{
				languageManager.Show(
					this,
					"@Device_CardNotAllowedInSlot",
					"@Device_SelectorDoubleClick",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			XmlNode outDeletedNode;
			if(!canPutObjectInSlot(listViewData.Data.Name, slotData, objectData.Name, document.GetXmlObjectNode(objectData.Name, null, null), true, true, out outDeletedNode))
			{
				return;
			}

			//
			// Get an id for the object
			//
			string sObjectID = DevTool.GetNextObjectID(slotData.Node.OwnerDocument["LanverexObjectData"]);

			//
			// Add undoable add action
			//
			addUndoableAction(UndoRedoActions.Insert, lvi, null, objectData.Name, sObjectID, null, null, null, null, document.IsModified);

			//
			// Determine if there are free slots where to put
			//
			bool bFreeSlotBelow = false;
			if(lvi.Index + 1 < listView.Items.Count)
			{
				ViewData belowSlotData = listView.Items[lvi.Index + 1].Tag as ViewData;
				if(belowSlotData != null)
				{
					string sObjectNameBelow = String.Empty;
					XmlNode dataPropBelow;
					XmlNode dataSlotBelow;
					XmlNode dataLabelBelow;
					bFreeSlotBelow = !document.GetSlotContents(belowSlotData.Node, out sObjectNameBelow, out dataPropBelow,
						out dataSlotBelow, out dataLabelBelow);
				}
			}

			if(bFreeSlotBelow)
			{
				//
				// Put the object in the slot without deleting the existing module
				//
				putObjectInSlot(slotData.Node, objectData, null, null, null, false, null, sObjectID);

				//
				// Select next slot not belonging to the object (the last slot when the object reaches the end of the list)
				//
				int slotsOffset = 0;
				string objectNamePut = string.Empty;
				do
				{
					slotsOffset++;
					XmlNode dataPropNode, dataSlotNode, dataLabelNode;
					ViewData nextSlotData = listView.Items[lvi.Index + slotsOffset].Tag as ViewData;
					bFreeSlotBelow = !document.GetSlotContents(nextSlotData.Node, out objectNamePut,
						out dataPropNode, out dataSlotNode, out dataLabelNode);
				}
				while(objectNamePut == sOBJECT_RESERVED && lvi.Index + slotsOffset + 1 < listView.Items.Count);
				selectSlot(listView.Items[lvi.Index + slotsOffset]);
				showProperties((ViewData)listView.Items[lvi.Index + slotsOffset].Tag);
				HighligthObjectsInSelector((ViewData)listView.Items[lvi.Index + slotsOffset].Tag);
			}
			else
				if(document.ObjectManager.HasSlots(objectData.Name)) // not a free slot but an object with slots
			{
				//
				// Put the object in the slot
				//
				CstmListView createdListView;
				putObjectInSlot(slotData.Node, objectData, null, null, null, false, outDeletedNode, sObjectID, out createdListView); // don't show properties
				if(createdListView != null)
				{
					selectSlot(createdListView.Items[0]);
					showProperties((ViewData)createdListView.Items[0].Tag);
					HighligthObjectsInSelector((ViewData)createdListView.Items[0].Tag);
				}
				else
				{
					selectSlot(lvi);
					showProperties((ViewData)lvi.Tag);
				}
			}
			else // not a free slot and no slot has been created
			{

				//
				// Put the object in the slot
				//
				putObjectInSlot(slotData.Node, objectData, null, null, null, true, null, sObjectID);
			}

			System.Windows.Forms.Cursor.Current = Cursors.Default;
		}
		#endregion slot management

		#region drag and drop methods
		/// <summary>
		/// Auto-scroll when a device is dropped on the border of the view
		/// </summary>
		private void OnViewForm_DragOver(object sender, DragEventArgs e)
		{
			int maxScrollWindowHeight 
				= ClientRectangle.Size.Height;

			int maxFormHeight
				= DisplayRectangle.Size.Height;

			// Nothing to scroll
			if(maxScrollWindowHeight == maxFormHeight)
			{
				return;
			}

			// get the position of the cursor in form's coordinates
			Point p = PointToClient(new Point(e.X, e.Y));

			//
			// Check wether the form scroll up
			//
			if(p.Y < 24) // 24 pixels of tollerance
			{
				if(VerticalScroll.Value > 0)
				{
					// Scroll the view upwards up to 12 pixels by 6 steps
					if(VerticalScroll.Value - ((24 - p.Y) / 2) <= 0)
					{
						VerticalScroll.Value = 0;
					}
					else
					{
						VerticalScroll.Value -= ((24 - p.Y) / 2);
					}
				}
				else
				{
					return;
				}
			}
				//
				// Check wether the form scroll down
				//
			else if(p.Y > maxScrollWindowHeight - 24)
			{
				if(VerticalScroll.Value < maxFormHeight - maxScrollWindowHeight)
				{
					// Scroll the view downwards up to 12 pixels by 6 steps
					if(VerticalScroll.Value + ((p.Y - (maxScrollWindowHeight - 24)) / 2) >= maxFormHeight - maxScrollWindowHeight)
					{
						VerticalScroll.Value = maxFormHeight - maxScrollWindowHeight;
					}
					else
					{
						VerticalScroll.Value += ((p.Y - (maxScrollWindowHeight - 24)) / 2);
					}
				}
				else
				{
					return;
				}
			}
			else
			{
				return;
			}

			Update();
		}

		private void listView_DragEnter(object sender, DragEventArgs e)
		{
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, "Verbose: drag enter.");
			inDrag = true;
			listView_DragOver(sender, e);
		}

		private void listView_DragLeave(object sender, System.EventArgs e)
		{
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, "Verbose: drag leave.");
			inDrag = false;
		}

		private void listView_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			if(Document.ReadOnly == true)
			{
				return;
			}
			if(sender == null || !(sender is CstmListView))
			{
				return;
			}
			CstmListView listView = (CstmListView)sender;
			if(listView.Name == thisDevice)
			{
				return;
			}
			ViewData listViewData = (ViewData)listView.Tag;

			Point p = listView.PointToClient(new Point(e.X, e.Y));
			ListViewItem lvi = listView.GetItemAt(p.X, p.Y);
			if(lvi == null)
			{
				return;
			}

			ViewData slotData = (ViewData)lvi.Tag;
			if(slotData == null)
			{
				return;
			}
			string objectName;
			XmlNode objectData;
			XmlNode dataPropNode;
			XmlNode dataLabelNode;
			if(document.GetSlotContents(slotData.Node, out objectName, out objectData, out dataPropNode, out dataLabelNode))
			{
				if(objectName == sOBJECT_RESERVED) // not authorized on a slot of an object
				{
					return;
				}
			}

			bool selectorDragDrop = false;
			LanverexObjectData objData = null;
			if(e.Data.GetDataPresent(typeof(LanverexObjectData))) // drag from library
			{
				objData = (LanverexObjectData)e.Data.GetData(typeof(LanverexObjectData));
				if(objData == null)
				{
					return;
				}
				selectorDragDrop = true;
			}
			else
				if(e.Data.GetDataPresent(typeof(SlotClipboardObject)))
			{
				SlotClipboardObject slotClipboardObject = (SlotClipboardObject)e.Data.GetData(typeof(SlotClipboardObject));
				if(slotClipboardObject == null)
				{
					return;
				}
				objData = objectManager.GetObjectData(slotClipboardObject.ObjectName);
				if(objData == null)
				{
					return;
				}
				//
				// Module is sent on his actual location
				//
				if(slotClipboardObject.SlotLvi == lvi)
				{
					return;
				}
				//
				// Module that contains slots can be moved, not copied
				//
				if(objectManager.HasSlots(objData.Name))
				{
					return;
				}
			}
			else
			{
				return;
			}

			if(objData.Name == sOBJECT_RESERVED)
			{
				return;
			}
			if(!objectManager.IsAllowedInSlot(listViewData.Data.Name, slotData.Data.Name, slotData.sFullPath, objData.Name, document.GetDeviceElement(), null))
			{
				return;
			}

			if((e.KeyState & 8) == 8) // Control key
			{
				//
				// Force to set a copy cursors (sometimes (the sources when not a selector) the copy cursor is not drawed : not enough rights ? 
				//
				e.Effect = DragDropEffects.Copy;
				dragDropState = DragDropState.CopyFromListView;
			}
			else
				if(selectorDragDrop)
			{
				//
				// force the drag source to send a copy effect (sources are the selector)
				//
				e.Effect = DragDropEffects.Copy;
				dragDropState = DragDropState.CopyFromSelector;
			}
			else
			{
				//
				// Move is the default effect when d'n'd in a listview
				//
				e.Effect = DragDropEffects.Move;
				dragDropState = DragDropState.MoveFromLisView;
			}

			lvi.Selected = true;
			lvi.Focused = true;
			// Unselect all the item in the others list views
			foreach(Control control in this.Controls)
			{
				if((control is CstmListView) && (CstmListView)control != listView)
				{
					((CstmListView)control).SelectedItems.Clear();
					((CstmListView)control).Update();
				}
			}
		}

		private void listView_DragDrop(object sender, DragEventArgs e)
		{
			Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			listView_doDragDrop(sender, e);
			Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		private void listView_doDragDrop(object sender, DragEventArgs e)
		{
			inDrag = false;

			DragDropEffects savedEffect = e.Effect;
			e.Effect = DragDropEffects.None;
			if(sender == null || !(sender is CstmListView))
			{
				return;
			}
			CstmListView listView = (CstmListView)sender;
			if(listView.Name == thisDevice)
			{
				return;
			}
			ViewData listViewData = (ViewData)listView.Tag;
			Point p = listView.PointToClient(new Point(e.X, e.Y));
			ListViewItem lvi = listView.GetItemAt(p.X, p.Y);
			if(lvi == null)
			{
				return;
			}
			selectSlot(lvi);
			ViewData slotData = (ViewData)(lvi.Tag);

			if(e.Data.GetDataPresent(typeof(LanverexObjectData)))
			{
				LanverexObjectData objectData = (LanverexObjectData)e.Data.GetData(typeof(LanverexObjectData));
				if(objectData == null)
				{
					return;
				}
				string sObjectID = DevTool.GetObjectId(null, (lvi.Tag as ViewData).Node.FirstChild, true);

				XmlNode outDeletedNode;
				if(!canPutObjectInSlot(listViewData.Data.Name, slotData, objectData.Name, document.GetXmlObjectNode(objectData.Name, null, null), true, true, out outDeletedNode))
				{
					return;
				}

				//
				// Undo insert module
				//
				this.addUndoableAction(UndoRedoActions.Insert, lvi, null, objectData.Name, sObjectID, null, null, null, null, document.IsModified);

				//
				// Get an id for the object
				//
				sObjectID = DevTool.GetNextObjectID(slotData.Node.OwnerDocument["LanverexObjectData"]);

				putObjectInSlot(slotData.Node, objectData, null, null, null, true, outDeletedNode, sObjectID);
			}
			else
				if(e.Data.GetDataPresent(typeof(SlotClipboardObject)))
			{
				SlotClipboardObject slotClipboardObject = (SlotClipboardObject)e.Data.GetData(typeof(SlotClipboardObject));
				if(slotClipboardObject == null)
				{
					return;
				}

				XmlNode xDeletedNode;
				if(!canPutObjectInSlot(listViewData.Data.Name, slotData, slotClipboardObject.ObjectName,
					document.GetXmlObjectNode(slotClipboardObject.ObjectName, slotClipboardObject.DataPropNodeText, slotClipboardObject.DataSlotNodeText), true, true, out xDeletedNode))
				{
					return;
				}
				LanverexObjectData objectData = objectManager.GetObjectData(slotClipboardObject.ObjectName);
				if(objectData == null)
				{
					return;
				}
				string sObjectID = DevTool.GetObjectId(null, (slotClipboardObject.SlotLvi.Tag as ViewData).Node["Object"] as XmlNode, true);
				this.addUndoableAction(UndoRedoActions.Move, slotClipboardObject.SlotLvi, lvi, slotClipboardObject.ObjectName,
					sObjectID, slotClipboardObject.DataPropNodeText, slotClipboardObject.DataSlotNodeText, slotClipboardObject.DataLabelNodeText,
					null, document.IsModified);
				putObjectInSlot(slotData.Node, objectData, slotClipboardObject.DataPropNodeText, slotClipboardObject.DataSlotNodeText, slotClipboardObject.DataLabelNodeText, true, null, sObjectID);
			}

			selectSlot(lvi);
			e.Effect = savedEffect;
		}

		private void listView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			//
			// Validation
			//
			if(Document.ReadOnly == true)
			{
				return;
			}

			ListViewItem lvi = (ListViewItem)e.Item;
			if(lvi == null || lvi.ListView.Name == thisDevice)
			{
				return;
			}
			ViewData listViewData = (ViewData)lvi.ListView.Tag;
			ViewData slotData = (ViewData)lvi.Tag;
			if(slotData == null)
			{
				return;
			}
			string objectName;
			XmlNode dataPropNode;
			XmlNode dataSlotNode;
			XmlNode dataLabelNode;
			if(!document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode))
			{ // empty slot nothing to drag
				return;
			}
			if(objectName == sOBJECT_RESERVED)
			{ // reserved slot cannot be dragged
				return;
			}
			if(objectManager.IsFixedSlot(listViewData.Data.Name, slotData.Data.Name))
			{ // it's a slot like external terminal or base slot who can't be changed
				return;
			}
			// don't d'n'd the module that has slots on it
			//
			if(objectManager.HasSlots(objectName))
			{
				return;
			}

			//
			// Save the properties is the object filling the slot is actually edited
			//
			if(curSlotData != null && curFullPropNode != null && curSlotData.Node == slotData.Node)
			{
				dataPropNode = document.SaveSlotProperties(slotData.Node, objectName, curFullPropNode);
			}

			SlotClipboardObject slotClipboardObject = new SlotClipboardObject();
			slotClipboardObject.SlotLvi = lvi;
			slotClipboardObject.ObjectName = objectName;
			if(dataPropNode != null)
			{
				slotClipboardObject.DataPropNodeText = dataPropNode.InnerXml;
			}
			if(dataSlotNode != null)
			{
				slotClipboardObject.DataSlotNodeText = dataSlotNode.InnerXml;
			}
			if(dataLabelNode != null)
			{
				slotClipboardObject.DataLabelNodeText = dataLabelNode.InnerXml;
			}
			inDrag = true;
			bAlreadyDeleted = false;
			DragDropEffects dropDragEffect = this.DoDragDrop(slotClipboardObject, DragDropEffects.Copy | DragDropEffects.Move);
			XmlNode savedPropNode = curFullPropNode; // not saved at the next validate event
			if(dropDragEffect == DragDropEffects.Move && !bAlreadyDeleted) // already delete by Control_DragOver (selector drop)
			{
				deleteObjectFromSlot(slotData);
			}
			curFullPropNode = savedPropNode;
			inDrag = false;
		}
		#endregion

		#region edit commands
		/// <summary>
		/// Called when doing a cut or copy from the context menu or the main form menu
		/// </summary>
		public void EditCutCopy_Click(object sender, System.EventArgs e)
		{
			bool bCut = false;
			if(sender is Syncfusion.Windows.Forms.Tools.XPMenus.BarItem)
			{
				if(((Syncfusion.Windows.Forms.Tools.XPMenus.BarItem)sender).ID == "Cut")
				{
					bCut = true;
				}
			}
			else
				if(sender is MenuItem && (MenuItem)sender == this.menuCut)
			{
				bCut = true;
			}

			CstmListView listView;
			ListViewItem lvi;
			if(getViewAndItem(out listView, out lvi) == false)
			{
				return;
			}
			if(listView.Name == thisDevice)
			{
				return;
			}
			ViewData listViewData = (ViewData)listView.Tag;
			ViewData slotData = (ViewData)lvi.Tag;
			string objectName;
			XmlNode dataPropNode;
			XmlNode dataSlotNode;
			XmlNode dataLabelNode;
			if(!document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode))
			{ // empty slot nothing to cut
				return;
			}
			if(objectName == sOBJECT_RESERVED)
			{ // reserved slot cannot be cut
				return;
			}
			//
			// Save the properties is the object filling the slot is actually edited
			//
			if(curSlotData != null && curSlotData.Node == slotData.Node && curFullPropNode != null)
			{
				dataPropNode = document.SaveSlotProperties(slotData.Node, objectName, curFullPropNode);
			}


			SlotClipboardObject slotClipboardObject = new SlotClipboardObject();
			slotClipboardObject.SlotLvi = lvi;
			slotClipboardObject.ObjectName = objectName;
			if(dataPropNode != null)
			{
				slotClipboardObject.DataPropNodeText = dataPropNode.InnerXml;
			}
			if(dataSlotNode != null)
			{
				slotClipboardObject.DataSlotNodeText = dataSlotNode.InnerXml;
			}
			if(dataLabelNode != null)
			{
				slotClipboardObject.DataLabelNodeText = dataLabelNode.InnerXml;
			}
			slotClipboardObject.ObjectID = DevTool.GetObjectId(null, (lvi.Tag as ViewData).Node["Object"] as XmlNode, true);
			slotClipboardObject.DeviceID = document.FilePath;
			Clipboard.SetDataObject(slotClipboardObject);
			if(bCut)
			{
				string sObjectID = slotClipboardObject.ObjectID;
				this.addUndoableAction(UndoRedoActions.Cut, lvi, null, objectName, sObjectID,
					dataPropNode == null ? null : dataPropNode.InnerXml,
					dataSlotNode == null ? null : dataSlotNode.InnerXml,
					dataLabelNode == null ? null : dataLabelNode.InnerXml,
					null, document.IsModified);
				deleteObjectFromSlot(slotData);
			}
		}

		/// <summary>
		/// Paste in a selected slot and delete the action slot
		/// </summary>
		public void EditPaste_Click(object sender, System.EventArgs e)
		{
			CstmListView listView;
			ListViewItem lvi;
			if(getViewAndItem(out listView, out lvi) == false)
			{
				return;
			}

			if(listView.Name == thisDevice)
			{
				return;
			}
			ViewData listViewData = (ViewData)listView.Tag;
			ViewData slotData = (ViewData)lvi.Tag;
			IDataObject data = Clipboard.GetDataObject();
			if(data == null)
			{
				return;
			}
			if(data.GetDataPresent(typeof(LanverexObjectData)))
			{
				LanverexObjectData objectData = (LanverexObjectData)data.GetData(typeof(LanverexObjectData));
				if(objectData == null)
				{
					return;
				}

				XmlNode xDeletedNode;
				if(!canPutObjectInSlot(listViewData.Data.Name, slotData, objectData.Name, document.GetXmlObjectNode(objectData.Name, null, null), true, true, out xDeletedNode))
				{
					return;
				}
				//
				// Get an id for the object
				//
				string sObjectID = DevTool.GetNextObjectID(slotData.Node.OwnerDocument["LanverexObjectData"]);

				this.addUndoableAction(UndoRedoActions.Paste, lvi, null, objectData.Name, sObjectID, null, null, null, null, document.IsModified);
				putObjectInSlot(slotData.Node, objectData, null, null, null, true, xDeletedNode, sObjectID);
			}
			else
				if(data.GetDataPresent(typeof(SlotClipboardObject)))
			{
				SlotClipboardObject slotClipboardObject = (SlotClipboardObject)data.GetData(typeof(SlotClipboardObject));
				if(slotClipboardObject == null)
				{
					return;
				}
				LanverexObjectData objectData = objectManager.GetObjectData(slotClipboardObject.ObjectName);
				if(objectData == null)
				{
					return;
				}
				if(slotClipboardObject.SlotLvi == lvi)
				{
					languageManager.Show(
						this,
						"@Device_CannotPaste",
						"@Device_Paste",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return;
				}

				XmlNode xDeletedNode;
				if(!canPutObjectInSlot(listViewData.Data.Name, slotData, objectData.Name,
					document.GetXmlObjectNode(slotClipboardObject.ObjectName, slotClipboardObject.DataPropNodeText, slotClipboardObject.DataSlotNodeText), true, true, out xDeletedNode))
				{
					return;
				}
				string sObjectID = slotClipboardObject.ObjectID;
				if(slotClipboardObject.ObjectID == null || slotClipboardObject.DeviceID == null || // module from previous Pg5 version have no ID
					slotClipboardObject.DeviceID != document.FilePath || // from another device
					DevTool.GetObjectFromObjectId(slotData.Node.OwnerDocument, slotClipboardObject.ObjectID) != null) // from the same device but the ID is not unique,
				{ // in both case need to create a new ID
					sObjectID = DevTool.GetNextObjectID(slotData.Node.OwnerDocument["LanverexObjectData"]);
				}

				this.addUndoableAction(UndoRedoActions.Paste, lvi, null, objectData.Name, sObjectID,
					slotClipboardObject.DataPropNodeText, slotClipboardObject.DataSlotNodeText, slotClipboardObject.DataLabelNodeText,
					null, document.IsModified);
				putObjectInSlot(slotData.Node, objectData, slotClipboardObject.DataPropNodeText, slotClipboardObject.DataSlotNodeText, slotClipboardObject.DataLabelNodeText, true, null, sObjectID);
			}
		}
		#endregion edit commands

		#region context menu

		private void contextMenu1_Popup(object sender, EventArgs e)
		{
			menuCut.Enabled = EditCutDelete_Enabled();
			menuCopy.Enabled = EditCopy_Enabled();
			menuDelete.Enabled = menuCut.Enabled;
			menuPaste.Enabled = EditPaste_Enabled();
			menuProperties.Enabled = ShowProperties_Enabled();

			menuChangeDeviceType.Visible = menuSeparator1.Visible = this.ChangeDeviceTypeMenuVisible();
			menuChangeDeviceType.Enabled = (Document.ReadOnly == false);

			menuMoveUp.Enabled = false;
			menuMoveDown.Enabled = false;
			menuInsert.Enabled = false;
			string sSlotCategory;
			string sSlotFullPath;
			bool bIsExpansionSlot;
			bool bMoveEnabled = Move_Enabled(out sSlotFullPath, out sSlotCategory, out bIsExpansionSlot);
			bCanInsert = Insert_Enabled();
			if(bMoveEnabled)
			{
				MoveUp_Enabled(sSlotFullPath, sSlotCategory);
				MoveDown_Enabled(sSlotFullPath, sSlotCategory);
			}
			else
			{
				if(bIsExpansionSlot)
				{
					if(bCanInsert)
					{
						menuInsert.Enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Verify if the Edit Cut is enabled
		/// </summary>
		public bool EditCutDelete_Enabled()
		{
			//
			//		Read-only mode
			//
			if(Document.ReadOnly == true)
			{
				return false;
			}

			return CutCopyDeleteEnabledOnCurrentSlot();
		}

		/// <summary>
		/// Verify if the Edit Copy is enabled
		/// </summary>
		public bool EditCopy_Enabled()
		{
			return CutCopyDeleteEnabledOnCurrentSlot();
		}

		/// <summary>
		/// Verify if the Edit Paste is enabled
		/// </summary>
		public bool EditPaste_Enabled()
		{
			//
			//		Read-only mode
			//
			if(Document.ReadOnly == true)
			{
				return false;
			}

			CstmListView listView;
			ListViewItem lvi;
			if(getViewAndItem(out listView, out lvi) == false)
			{
				return false;
			}

			if(listView.Name == thisDevice)
			{
				return false;
			}
			ViewData slotData = (ViewData)lvi.Tag;
			if(slotData == null)
			{
				return false;
			}
			IDataObject data = Clipboard.GetDataObject();
			if(data == null)
			{
				return false;
			}
			string objectName;
			XmlNode dataPropNode;
			XmlNode dataSlotNode;
			XmlNode dataLabelNode;
			bool bSlotFilled = document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode);
			if(bSlotFilled && objectName == sOBJECT_RESERVED) // not possible to paste on a reserved slot
			{
				return false;
			}
			if(data.GetDataPresent(typeof(LanverexObjectData)))
			{
				return true;
			}
			else
				if(data.GetDataPresent(typeof(SlotClipboardObject)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Verify if Cut or copy are enabled
		/// </summary>
		private bool CutCopyDeleteEnabledOnCurrentSlot()
		{
			CstmListView listView;
			ListViewItem lvi;
			if(getViewAndItem(out listView, out lvi))
			{
				if(listView.Name == thisDevice)
				{
					return false;
				}
				ViewData listViewData = (ViewData)listView.Tag;
				ViewData slotData = (ViewData)lvi.Tag;
				if(slotData == null)
				{
					return false;
				}
				if(objectManager.IsFixedSlot(listViewData.Data.Name, slotData.Data.Name))
				{ // it's a slot like external terminal or base slot who can't be changed
					return false;
				}
				string objectName;
				XmlNode dataPropNode;
				XmlNode dataSlotNode;
				XmlNode dataLabelNode;
				bool bSlotFilled = document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode);
				if(bSlotFilled && objectName != sOBJECT_RESERVED) // can be ok
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Verify if modules properties is enabled
		/// </summary>
		private bool ShowProperties_Enabled()
		{
			CstmListView listView;
			ListViewItem lvi;
			if(this.getViewAndItem(out listView, out lvi))
			{
				ViewData listViewData = (ViewData)listView.Tag;
				ViewData slotData = (ViewData)lvi.Tag;
				string objectName;
				XmlNode dataPropNode;
				XmlNode dataSlotNode;
				XmlNode dataLabelNode;
				bool bSlotFilled = document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode);
				if(bSlotFilled && objectName != sOBJECT_RESERVED) // not possible to copy a free slot or a reserved slot
				{
					return true;
				}
			}
			return false;
		}

		private void menuProperties_Click(object sender, EventArgs e)
		{
			if(this.MdiParent is MainForm)
			{
				((MainForm)this.MdiParent).ShowAndActivatePropertyWindow();
			}
		}
		#endregion

		#region delete slot
		/// <summary>
		/// Delete object in slot.
		/// </summary>
		public void EditDelete_Click(object sender, System.EventArgs e)
		{
			CstmListView listView;
			ListViewItem lvi;
			if(getViewAndItem(out listView, out lvi) == false)
			{
				return;
			}
			if(listView.Name == thisDevice)
			{
				// no delete for the device modify the label instead
				languageManager.Show(
					this,
					"@Device_CannotDelete",
					"@Device_Delete",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}
			ViewData slotData = (ViewData)lvi.Tag;
			string objectName;
			XmlNode dataPropNode;
			XmlNode dataSlotNode;
			XmlNode dataLabelNode;
			bool bOccupied = document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode);
			if(!bOccupied)
			{ // nothing to do the slot is empty
				return;
			}

			// delete whitout special behavior
			if(!document.ObjectManager.HasSlots(objectName)) // no sub slot
			{
				DeleteObject(slotData.Data.Desc, objectName, lvi, dataPropNode, dataSlotNode, dataLabelNode, slotData, true);
				return;
			}

			XmlNode expansionNode;
			if(!Document.IsExpansionSlotFilled(dataSlotNode, out expansionNode))
			{
				DeleteAllExpansions(objectName, lvi, dataPropNode, dataSlotNode, dataLabelNode, slotData);
				return;
			}
			if(expansionNode == null) // unknown expansion
			{
				DeleteAllExpansions(objectName, lvi, dataPropNode, dataSlotNode, dataLabelNode, slotData);
				return;
			}
			if(!((XmlElement)expansionNode).HasAttribute("name"))
			{
				Trace.WriteLineIf(ViewFormTraceSwitch.TraceWarning, "Warning : Name of expansion object not found.");
				DeleteAllExpansions(objectName, lvi, dataPropNode, dataSlotNode, dataLabelNode, slotData);
				return;
			}
			string sExpansionObjectName = expansionNode.Attributes["name"].Value;
			if(string.IsNullOrEmpty(sExpansionObjectName))
			{
				Trace.WriteLineIf(ViewFormTraceSwitch.TraceWarning, "Warning : Name of expansion object not found.");
				DeleteAllExpansions(objectName, lvi, dataPropNode, dataSlotNode, dataLabelNode, slotData);
				return;
			}

			//
			// Check wether the slot containing this expansion can contains an expansion
			//
			string sObjectThatContainsExpansionSlot = ElveRo.PG5.XMLTools.DevTool.GetObjectThatContainsSlotFromSlot(slotData.Node);
			XmlNode xDeletedNode;
			if(!canPutObjectInSlot(sObjectThatContainsExpansionSlot, slotData, sExpansionObjectName, expansionNode, false, false, out xDeletedNode))
			{
				if(languageManager.Show(
					this,
					"@Device_DeleteOnlyOnExpansionNotPossible",
					"@Device_DeleteExpansion",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) == DialogResult.Yes)
				{
					DeleteAllExpansions(objectName, lvi, dataPropNode, dataSlotNode, dataLabelNode, slotData);
					return;
				}
				return;
			}

			DialogResult r = languageManager.Show(
				this,
				"@Device_DeleteAllOrSelectedExpansion",
				"@Device_DeleteExpansion",
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Question);
			if(r == DialogResult.Yes)
			{
				DeleteOnlySelectedExpansion(slotData.sFullPath);
				return; // delete deleted the slots
			}
			if(r == DialogResult.No) // delete the object include expansion object
			{
				DeleteObject(slotData.Data.Desc, objectName, lvi, dataPropNode, dataSlotNode, dataLabelNode, slotData, false);
				return; // delete deleted the slots
			}
		}

		private void DeleteObject(string sSlotDescription, string sObjectName, ListViewItem lvi, XmlNode dataPropNode, XmlNode dataSlotNode,
			XmlNode dataLabelNode, ViewData slotData, bool bShowConfirmationDialog)
		{
			if(bShowConfirmationDialog)
			{
				DialogResult dialogResult = languageManager.Show(
					this,
					"@Device_DeleteContents",
					sSlotDescription,
					"@Device_Delete",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
				if(dialogResult != DialogResult.Yes)
				{
					return;
				}
			}

			//
			// Undo Delete action
			//
			string sObjectID = DevTool.GetObjectId(null, (lvi.Tag as ViewData).Node["Object"] as XmlNode, true);
			this.addUndoableAction(UndoRedoActions.Delete, lvi, null, sObjectName, sObjectID,
				dataPropNode != null ? dataPropNode.InnerXml : null,
				dataSlotNode != null ? dataSlotNode.InnerXml : null,
				dataLabelNode != null ? dataLabelNode.InnerXml : null,
				null, document.IsModified);

			deleteObjectFromSlot(slotData);
		}

		private void DeleteAllExpansions(string sExpansionObjectName, ListViewItem lvi, XmlNode dataPropNode, XmlNode dataSlotNode,
			XmlNode dataLabelNode, ViewData slotData)
		{
			string sObjectDesc;
			try
			{
				sObjectDesc = document.ObjectManager.GetObjectData(sExpansionObjectName).Desc;
				sObjectDesc = sObjectDesc.Substring(0, sObjectDesc.IndexOf(','));
			}
			catch
			{
				Trace.WriteLineIf(ViewFormTraceSwitch.TraceWarning,
					string.Format("Warning : object description not found for '{0}'.", sExpansionObjectName));
				sObjectDesc = string.Empty;
			}
			DialogResult dialogResult = languageManager.Show(
				this,
				"@Device_DeleteExpansionContents",
				sObjectDesc,
				"@Device_Delete",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question);
			if(dialogResult != DialogResult.Yes)
			{
				return;
			}

			//
			// Set the Id to null => keep the id for delete expansion undo/redo
			//
			string sObjectID = null;

			//
			// Undo Delete action
			//
			this.addUndoableAction(UndoRedoActions.Delete, lvi, null, sExpansionObjectName, sObjectID,
				dataPropNode != null ? dataPropNode.InnerXml : null,
				dataSlotNode != null ? dataSlotNode.InnerXml : null,
				dataLabelNode != null ? dataLabelNode.InnerXml : null,
				null, document.IsModified);

			deleteObjectFromSlot(slotData);
		}

		private void DeleteOnlySelectedExpansion(string sSlotFullPath)
		{


			//
			// Remove the expansion
			//
			Cursor oldCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;

			//
			//		Get the new device fitted with the parameter in argument
			//
			DevDocument newDevice = new DevDocument(Document.ObjectManager);
			newDevice.New(this.Document.DeviceName);	// Create the new document according to the given device name
			newDevice.XmlDoc = (XmlDocument)Document.XmlDoc.Clone();
			newDevice.SendFileModified = Document.SendFileModified;
			newDevice.SendFileSaved = Document.SendFileSaved;

			newDevice.filePath = Document.FilePath;

			if(newDevice.DeleteExpansion(sSlotFullPath))
			{
				ChangeDeviceAfterRemoveExpansion(newDevice);
				Document.IsModified = true;
			}
			this.Cursor = oldCursor;

			selectSlot(sSlotFullPath);
		}
		#endregion

		#region move

		/// <summary>
		/// Verify if module move is enabled
		/// </summary>
		private bool Move_Enabled(out string sSlotFullPath, out string sSlotCategory, out bool bIsExpansionSlot)
		{
			sSlotFullPath = string.Empty;
			sSlotCategory = string.Empty;
			bIsExpansionSlot = false;

			//
			//		Read-only mode
			//
			if(Document.ReadOnly == true)
			{
				return false;
			}

			CstmListView listView;
			ListViewItem lvi;
			if(getViewAndItem(out listView, out lvi))
			{
				if(listView.Name != sSLOTCAT_ONBOARDSLOTS && listView.Name != sSLOTCAT_SLOTS)
				{
					return false;
				}
				ViewData slotData = (ViewData)lvi.Tag;
				string objectName;
				XmlNode dataPropNode;
				XmlNode dataSlotNode;
				XmlNode dataLabelNode;
				bool bInSlot = document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode);
				if(!bInSlot || objectName == sOBJECT_RESERVED)
				{
					return false;
				}
				//
				// Move is not enabled if this is an expansion slot
				//
				if(slotData.sFullPath.EndsWith(sSLOT_EXPANSION))
				{
					bIsExpansionSlot = true;
					return false;
				}
				sSlotFullPath = slotData.sFullPath;
				sSlotCategory = listView.Name;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Move up the selected slot
		/// </summary>
		private void menuMoveUp_Click(object sender, EventArgs e)
		{
			Cursor oldCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			if(Document.ReadOnly == true)
			{
				this.Cursor = oldCursor;
				return;
			}

			CstmListView listView;
			ListViewItem lvi;
			if(getViewAndItem(out listView, out lvi) == false)
			{
				this.Cursor = oldCursor;
				return;
			}
			if(listView.Name != sSLOTCAT_ONBOARDSLOTS && listView.Name != sSLOTCAT_SLOTS)
			{
				this.Cursor = oldCursor;
				return;
			}
			ViewData slotData = (ViewData)lvi.Tag;
			if(slotData.sFullPath.EndsWith(sSLOT_EXPANSION))
			{
				this.Cursor = oldCursor;
				return;
			}
			string objectName;
			XmlNode dataPropNode;
			XmlNode dataSlotNode;
			XmlNode dataLabelNode;
			bool bInSlot = document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode);
			if(!bInSlot || objectName == sOBJECT_RESERVED)
			{
				this.Cursor = oldCursor;
				return;
			}

			//
			//		Get the new device fitted with the parameter in argument
			//
			DevDocument newDevice = new DevDocument(Document.ObjectManager);
			newDevice.New(this.Document.DeviceName);	// Create the new document according to the given device name
			newDevice.XmlDoc = (XmlDocument)Document.XmlDoc.Clone();
			newDevice.SendFileModified = Document.SendFileModified;
			newDevice.SendFileSaved = Document.SendFileSaved;

			newDevice.filePath = Document.FilePath;

			if(newDevice.MoveUp(slotData.sFullPath, listView.Name))
			{
				ChangeDeviceAfterMove(newDevice);
				Document.IsModified = true;
				selectSlot(slotData.sFullPath);
			}
			this.Cursor = oldCursor;
		}

		private void MoveUp_Enabled(string sSlotFullPath, string sSlotCategory)
		{
			if(!backgroundWorkerCanMoveUp.IsBusy)
			{
				backgroundWorkerCanMoveUp.RunWorkerAsync(new object[] { sSlotFullPath, sSlotCategory });
			}
		}

		private void backgroundWorkerCanMoveUp_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			object[] r = e.Argument as object[];
			e.Result = document.CanMoveUp((string)r[0], (string)r[1]);
		}

		private void backgroundWorkerCanMoveUp_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			menuMoveUp.Enabled = (bool)e.Result;
		}


		/// <summary>
		/// Move down the selected slot
		/// </summary>
		private void menuMoveDown_Click(object sender, EventArgs e)
		{
			Cursor oldCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			if(Document.ReadOnly == true)
			{
				this.Cursor = oldCursor;
				return;
			}

			CstmListView listView;
			ListViewItem lvi;
			if(getViewAndItem(out listView, out lvi) == false)
			{
				this.Cursor = oldCursor;
				return;
			}
			if(listView.Name != sSLOTCAT_ONBOARDSLOTS && listView.Name != sSLOTCAT_SLOTS)
			{
				this.Cursor = oldCursor;
				return;
			}
			ViewData slotData = (ViewData)lvi.Tag;
			if(slotData.sFullPath.EndsWith(sSLOT_EXPANSION))
			{
				this.Cursor = oldCursor;
				return;
			}
			string objectName;
			XmlNode dataPropNode;
			XmlNode dataSlotNode;
			XmlNode dataLabelNode;
			bool bInSlot = document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode);
			if(!bInSlot || objectName == sOBJECT_RESERVED)
			{
				this.Cursor = oldCursor;
				return;
			}

			//
			//		Get the new device fitted with the parameter in argument
			//
			DevDocument newDevice = new DevDocument(Document.ObjectManager);
			newDevice.New(this.Document.DeviceName);	// Create the new document according to the given device name
			newDevice.XmlDoc = (XmlDocument)Document.XmlDoc.Clone();
			newDevice.SendFileModified = Document.SendFileModified;
			newDevice.SendFileSaved = Document.SendFileSaved;

			newDevice.filePath = Document.FilePath;

			if(newDevice.MoveDown(slotData.sFullPath, listView.Name))
			{
				ChangeDeviceAfterMove(newDevice);
				Document.IsModified = true;
				selectSlot(slotData.sFullPath);
			}
			this.Cursor = oldCursor;
		}
		private void MoveDown_Enabled(string sSlotFullPath, string sSlotCategory)
		{
			if(!backgroundWorkerCanMoveDown.IsBusy)
			{
				backgroundWorkerCanMoveDown.RunWorkerAsync(new object[] { sSlotFullPath, sSlotCategory });
			}
		}

		private void backgroundWorkerCanMoveDown_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			object[] r = e.Argument as object[];
			e.Result = document.CanMoveDown((string)r[0], (string)r[1]);
		}

		private void backgroundWorkerCanMoveDown_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			menuMoveDown.Enabled = (bool)e.Result;
			if(bCanInsert)
			{
				menuInsert.Enabled = (bool)e.Result;
			}
		}

		#endregion

		#region insert

		/// <summary>
		/// Check wether the insert command is enabled
		/// </summary>
		private bool Insert_Enabled()
		{
			IDataObject data = Clipboard.GetDataObject();
			if(data == null)
			{
				return false;
			}
			if(data.GetDataPresent(typeof(LanverexObjectData)))
			{
				LanverexObjectData objectData = (LanverexObjectData)data.GetData(typeof(LanverexObjectData));
				if(objectManager.GetNumberOfSlots(objectData.Name) > 1)
				{
					return false;
				}
				return true;
			}
			else
				if(data.GetDataPresent(typeof(SlotClipboardObject)))
			{
				SlotClipboardObject slotClipboardObject = (SlotClipboardObject)data.GetData(typeof(SlotClipboardObject));
				if(slotClipboardObject == null)
				{
					return false;
				}
				LanverexObjectData objectData = objectManager.GetObjectData(slotClipboardObject.ObjectName);
				if(objectData == null)
				{
					return false;
				}
				if(objectManager.GetNumberOfSlots(objectData.Name) > 1)
				{
					return false;
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Insert the module in the clipboard in the selected slot : data can be automatically pasted
		/// or redirected to open the insert module for expansion / general case
		/// </summary>
		private void menuInsert_Click(object sender, EventArgs e)
		{
			Cursor oldCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			CstmListView listView;
			ListViewItem lvi;
			if(getViewAndItem(out listView, out lvi) == false)
			{
				this.Cursor = oldCursor;
				return;
			}
			if(listView.Name == thisDevice)
			{
				this.Cursor = oldCursor;
				return;
			}
			if(listView.Name != sSLOTCAT_ONBOARDSLOTS && listView.Name != sSLOTCAT_SLOTS)
			{
				this.Cursor = oldCursor;
				return;
			}
			ViewData listViewData = (ViewData)listView.Tag;
			ViewData slotData = (ViewData)lvi.Tag;
			string objectName;
			XmlNode dataPropNode;
			XmlNode dataSlotNode;
			XmlNode dataLabelNode;
			bool bInSlot = document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode);
			if(!bInSlot || objectName == sOBJECT_RESERVED)
			{
				this.Cursor = oldCursor;
				return;
			}

			IDataObject data = Clipboard.GetDataObject();
			if(data == null)
			{
				this.Cursor = oldCursor;
				return;
			}
			//
			// Insert an expansion in the expansion slot
			//
			if(slotData.Data.Name.EndsWith(sSLOT_EXPANSION))
			{
				InsertExpansion(slotData.sFullPath, data);
				this.Cursor = oldCursor;
				return;
			}
			if(data.GetDataPresent(typeof(LanverexObjectData)))
			{
				LanverexObjectData objectData = (LanverexObjectData)data.GetData(typeof(LanverexObjectData));
				if(objectData == null)
				{
					this.Cursor = oldCursor;
					return;
				}
				InsertFromSelector(objectData, slotData, listViewData, listView.Name);
				this.Cursor = oldCursor;
				return;
			}
			if(data.GetDataPresent(typeof(SlotClipboardObject)))
			{
				SlotClipboardObject slotClipboardObject = (SlotClipboardObject)data.GetData(typeof(SlotClipboardObject));
				if(slotClipboardObject == null)
				{
					this.Cursor = oldCursor;
					return;
				}
				string sObjectID = slotClipboardObject.ObjectID;
				if(slotClipboardObject.ObjectID == null || slotClipboardObject.DeviceID == null || // module from previous Pg5 version have no ID
					slotClipboardObject.DeviceID != document.FilePath || // from another device
					DevTool.GetObjectFromObjectId(slotData.Node.OwnerDocument, slotClipboardObject.ObjectID) != null) // from the same device but the ID is not unique,
				{ // in both case need to create a new ID
					sObjectID = DevTool.GetNextObjectID(slotData.Node.OwnerDocument["LanverexObjectData"]);
				}
				InsertFromAnotherSlot(slotClipboardObject.ObjectName, slotData, listViewData, listView.Name,
					slotClipboardObject.DataPropNodeText, slotClipboardObject.DataSlotNodeText, slotClipboardObject.DataLabelNodeText, sObjectID);
				this.Cursor = oldCursor;
				return;
			}
			this.Cursor = oldCursor;
		}

		private void InsertFromSelector(LanverexObjectData objectData, ViewData slotData, ViewData slotOwnerData, string sSlotCategoryWhereInsertion)
		{
			XmlNode xDeletedNode;
			if(!canPutObjectInSlot(slotOwnerData.Data.Name, slotData, objectData.Name, document.GetXmlObjectNode(objectData.Name, null, null), false, true, out xDeletedNode))
			{
				return;
			}

			if(objectManager.GetNumberOfSlots(objectData.Name) > 1)
			{
				return;
			}

			//
			//		Get the new device fitted with the parameter in argument
			//
			DevDocument newDevice = new DevDocument(Document.ObjectManager);
			newDevice.New(this.Document.DeviceName);	// Create the new document according to the given device name
			newDevice.XmlDoc = (XmlDocument)Document.XmlDoc.Clone();
			newDevice.SendFileModified = Document.SendFileModified;
			newDevice.SendFileSaved = Document.SendFileSaved;

			newDevice.filePath = Document.FilePath;
			if(newDevice.MoveDown(slotData.sFullPath, sSlotCategoryWhereInsertion))
			{
				XmlNode xPropertyNode = newDevice.SetSlotContents(objectData, slotData.sFullPath, null, null, null, true, null);
				DevTool.GetObjectId(null, xPropertyNode, true);
				ChangeDeviceAfterInsert(newDevice);
				Document.IsModified = true;
				selectSlot(slotData.sFullPath);
			}
			else
			{
				Trace.WriteLineIf(ViewFormTraceSwitch.TraceWarning,
					string.Format("Warning : Unable to complete the move down action module for slot '{0}'.", slotData.sFullPath));
			}
		}

		private void InsertFromAnotherSlot(string sObjectNameToInsert, ViewData slotData, ViewData slotOwnerData, string sSlotCategoryWhereInsertion,
			string sDataPropertyNodeText, string sDataSlotNodeText, string sDataLabelNodeText, string objectID)
		{
			//
			// Validate insertion
			//
			LanverexObjectData objectData = objectManager.GetObjectData(sObjectNameToInsert);
			if(objectData == null)
			{
				return;
			}
			XmlNode xDeletedNode;
			if(!canPutObjectInSlot(slotOwnerData.Data.Name, slotData, objectData.Name, document.GetXmlObjectNode(objectData.Name, null, null), false, true, out xDeletedNode))
			{
				return;
			}

			if(objectManager.GetNumberOfSlots(objectData.Name) > 1)
			{
				return;
			}


			//
			//		Get the new device fitted with the parameter in argument
			//
			DevDocument newDevice = new DevDocument(Document.ObjectManager);
			newDevice.New(this.Document.DeviceName);	// Create the new document according to the given device name
			newDevice.XmlDoc = (XmlDocument)Document.XmlDoc.Clone();
			newDevice.SendFileModified = Document.SendFileModified;
			newDevice.SendFileSaved = Document.SendFileSaved;

			newDevice.filePath = Document.FilePath;
			if(newDevice.MoveDown(slotData.sFullPath, sSlotCategoryWhereInsertion))
			{
				XmlNode xPropertyNode = newDevice.SetSlotContents(objectData, slotData.sFullPath, sDataPropertyNodeText, sDataSlotNodeText, sDataLabelNodeText, true, objectID);
				ChangeDeviceAfterInsert(newDevice);
				Document.IsModified = true;
				selectSlot(slotData.sFullPath);
			}
			else
			{
				Trace.WriteLineIf(ViewFormTraceSwitch.TraceWarning,
					string.Format("Warning : Unable to complete the move down action module for slot '{0}'.", slotData.sFullPath));
			}
		}

		//
		//		Methods to make an expansion plugging and give special behavior when expansion slot is filled
		//
		/// <summary>
		/// Add an expansion in the selected expansion slot
		/// if no expansion is reserved for this slot a new device is created with this expansion
		/// if the expansion is reserved, an more general error message is displayed
		/// </summary>
		private void InsertExpansion(string sInsertionSlotFullPath, IDataObject data)
		{
			if(data.GetDataPresent(typeof(LanverexObjectData)))
			{
				LanverexObjectData objectData = (LanverexObjectData)data.GetData(typeof(LanverexObjectData));
				if(objectData == null)
				{
					return;
				}
				InsertExpansionFromSelector(sInsertionSlotFullPath, objectData);
				return;
			}
			if(data.GetDataPresent(typeof(SlotClipboardObject)))
			{
				SlotClipboardObject slotClipboardObject = (SlotClipboardObject)data.GetData(typeof(SlotClipboardObject));
				if(slotClipboardObject == null)
				{
					return;
				}
				InsertExpansionFromAnotherSlot(sInsertionSlotFullPath, slotClipboardObject.ObjectName, slotClipboardObject.DataPropNodeText,
					slotClipboardObject.DataSlotNodeText, slotClipboardObject.DataLabelNodeText);
				return;
			}
		}

		/// <summary>
		/// Insert expansion from library selectorWindow
		/// </summary>
		private void InsertExpansionFromSelector(string sInsertionSlotFullPath, LanverexObjectData objectData)
		{
			//
			//	Get expansion slot
			//
			ElveRo.PG5.XMLTools.DevTool.xDeviceRoot = document.GetDeviceElement();
			string sObjectIDToIncrement = DevTool.GetObjectIdFromSlot(null, DevTool.GetSlotObject(sInsertionSlotFullPath), true);
			DevDocument newDevice = new DevDocument(Document.ObjectManager);
			newDevice.New(this.Document.DeviceName);
			newDevice.XmlDoc = (XmlDocument)Document.XmlDoc.Clone();
			XmlElement newDeviceElementRoot = newDevice.GetDeviceElement();
			DevTool.xDeviceRoot = newDeviceElementRoot;

			XmlNode slotNode = DevTool.GetSlotObject(sInsertionSlotFullPath);
			string sObjectName;
			XmlNode objectData2;
			XmlNode dataPropNode;
			XmlNode dataLabelNode;
			newDevice.GetSlotContents(slotNode, out sObjectName, out objectData2, out dataPropNode, out dataLabelNode);

			//
			// Remove actual expansion 
			//
			XmlNode objectNode = DevTool.GetObjectFromSlot(slotNode);
			XmlNode saveExpansionObjectNode = objectNode.Clone();
			objectNode.RemoveAll();  // remove the expansion in the default device
			((XmlElement)objectNode).SetAttribute("name", string.Empty);

			//
			// Validate insertion
			//
			string sObjectThatContainsSlot = ElveRo.PG5.XMLTools.DevTool.GetObjectThatContainsSlotFromSlot(slotNode);
			string slotPath = DevTool.GetSlotPathFromSlotFullPath(sInsertionSlotFullPath);

			if(!objectManager.IsAllowedInSlot(sObjectThatContainsSlot, slotPath, sInsertionSlotFullPath, objectData.Name, newDeviceElementRoot, null))
			{
				languageManager.Show(
					this,
					"@Device_InsertExpansionCombinationNotPossible",
					"@Device_Insert",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			//
			// Add selected expansion 
			//
			XmlNode xPropertyNode = newDevice.SetSlotContents(objectData, sInsertionSlotFullPath, null, null, null, true, null);

			//
			// verify if existing expansion between the selected expansion and the expansion slot
			//
			string sNewExpansionSlotFullPath = DevTool.GetLastExpansionSlotFullPath();
			slotNode = DevTool.GetSlotObject(sNewExpansionSlotFullPath);
			if(DevTool.GetObjectNameFromSlot(slotNode) != string.Empty)
			{
				languageManager.Show(
					this,
					"@Device_InsertExpansionCombinationNotPossible",
					"@Device_Insert",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			//
			// verify if it can contains the old expansion
			//
			sObjectThatContainsSlot = ElveRo.PG5.XMLTools.DevTool.GetObjectThatContainsSlotFromSlot(slotNode);
			slotPath = DevTool.GetSlotPathFromSlotFullPath(sNewExpansionSlotFullPath);
			if(!objectManager.IsAllowedInSlot(sObjectThatContainsSlot, slotPath, sNewExpansionSlotFullPath, sObjectName, newDeviceElementRoot, (XmlElement)saveExpansionObjectNode))
			{
				languageManager.Show(
					this,
					"@Device_InsertExpansionCombinationNotPossible",
					"@Device_Insert",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			//
			// insert old expansion into the slot
			//
			LanverexObjectData saveExpansionObjectData = objectManager.GetObjectData(sObjectName);
			XmlNode saveExpansionObjectPropNode = newDevice.SetSlotContents(slotNode, saveExpansionObjectData, objectData2.InnerXml, dataPropNode.InnerXml, string.Empty, true, null);

			//
			// Update properties
			//
			newDevice.UpdateObjectsPropertiesOfSlotCategory(newDeviceElementRoot, sNewExpansionSlotFullPath + ".slots");

			//
			// increment object id
			//
			DevTool.GetObjectId(null, xPropertyNode, true); // allocate the next id in the given property node
			DevTool.SetObjectId(null, saveExpansionObjectPropNode, sObjectIDToIncrement);

			ChangeDeviceAfterInsert(newDevice);
			Document.IsModified = true;
			selectSlot(sInsertionSlotFullPath);
		}

		/// <summary>
		/// Insert expansion from another slot
		/// </summary>
		private void InsertExpansionFromAnotherSlot(string sInsertionSlotFullPath, string sObjectNameToInsert,
			string sDataPropertyNodeText, string sDataSlotNodeText, string sDataLabelNodeText)
		{
			//
			//	Get expansion slot
			//
			ElveRo.PG5.XMLTools.DevTool.xDeviceRoot = document.GetDeviceElement();
			string sObjectIDToIncrement = DevTool.GetObjectIdFromSlot(null, DevTool.GetSlotObject(sInsertionSlotFullPath), true);
			DevDocument newDevice = new DevDocument(Document.ObjectManager);
			newDevice.New(this.Document.DeviceName);
			newDevice.XmlDoc = (XmlDocument)Document.XmlDoc.Clone();
			XmlElement newDeviceElementRoot = newDevice.GetDeviceElement();
			DevTool.xDeviceRoot = newDeviceElementRoot;

			XmlNode slotNode = DevTool.GetSlotObject(sInsertionSlotFullPath);
			string sObjectName;
			XmlNode objectData2;
			XmlNode dataPropNode;
			XmlNode dataLabelNode;
			newDevice.GetSlotContents(slotNode, out sObjectName, out objectData2, out dataPropNode, out dataLabelNode);

			//
			// Remove actual expansion 
			//
			XmlNode objectNode = DevTool.GetObjectFromSlot(slotNode);
			XmlNode saveExpansionObjectNode = objectNode.Clone();
			objectNode.RemoveAll();  // remove the expansion in the default device
			((XmlElement)objectNode).SetAttribute("name", string.Empty);

			//
			// Validate insertion
			//
			string sObjectThatContainsSlot = ElveRo.PG5.XMLTools.DevTool.GetObjectThatContainsSlotFromSlot(slotNode);
			string slotPath = DevTool.GetSlotPathFromSlotFullPath(sInsertionSlotFullPath);

			// Build the object to insert on a copy of the slot to validate it
			XmlNode cloneSlotNode = slotNode.Clone();
			LanverexObjectData objectData = objectManager.GetObjectData(sObjectNameToInsert);
			XmlNode newDataNode = newDevice.SetSlotContents(cloneSlotNode, objectData, sDataPropertyNodeText,
				sDataSlotNodeText, sDataLabelNodeText, false, null);

			if(!objectManager.IsAllowedInSlot(sObjectThatContainsSlot, slotPath, sInsertionSlotFullPath, sObjectNameToInsert, newDeviceElementRoot, (XmlElement)newDataNode))
			{
				languageManager.Show(
					this,
					"@Device_InsertExpansionCombinationNotPossible",
					"@Device_Insert",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			//
			// Add selected expansion 
			//
			XmlNode xPropertyNode = newDevice.SetSlotContents(objectData, sInsertionSlotFullPath, sDataPropertyNodeText,
				sDataSlotNodeText, sDataLabelNodeText, true, null);

			//
			// verify if there is an empty slot between the selected expansion and the expansion slot
			//
			string sNewExpansionSlotFullPath = DevTool.GetLastExpansionSlotFullPath();
			slotNode = DevTool.GetSlotObject(sNewExpansionSlotFullPath);
			if(DevTool.GetObjectNameFromSlot(slotNode) != string.Empty)
			{
				languageManager.Show(
					this,
					"@Device_InsertExpansionCombinationNotPossible",
					"@Device_Insert",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			//
			// verify if it can contains the old expansion
			//
			sObjectThatContainsSlot = ElveRo.PG5.XMLTools.DevTool.GetObjectThatContainsSlotFromSlot(slotNode);
			slotPath = DevTool.GetSlotPathFromSlotFullPath(sNewExpansionSlotFullPath);
			if(!objectManager.IsAllowedInSlot(sObjectThatContainsSlot, slotPath, sNewExpansionSlotFullPath, sObjectName, newDeviceElementRoot, (XmlElement)saveExpansionObjectNode))
			{
				languageManager.Show(
					this,
					"@Device_InsertExpansionCombinationNotPossible",
					"@Device_Insert",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			//
			// increment the source id if used
			//
			DevTool.GetObjectId(null, xPropertyNode, true);
			// used to recalculate unique id on every objects that stand on the paste object except its expansion

			XmlNodeList collectionOfObjects = xPropertyNode.SelectNodes(".//Object[@idobject]");
			foreach(XmlNode node in collectionOfObjects)
			{
				DevTool.SetObjectId(null, node, DevTool.GetNextObjectID(xPropertyNode.OwnerDocument["LanverexObjectData"]));
			}

			//
			// insert old expansion into the slot
			//
			LanverexObjectData saveExpansionObjectData = objectManager.GetObjectData(sObjectName);
			XmlNode saveExpansionObjectPropNode = newDevice.SetSlotContents(slotNode, saveExpansionObjectData, objectData2.InnerXml,
				dataPropNode.InnerXml, string.Empty, true, null);
			DevTool.SetObjectId(null, saveExpansionObjectPropNode, sObjectIDToIncrement);
			newDevice.UpdateObjectsPropertiesOfSlotCategory(newDeviceElementRoot, sInsertionSlotFullPath + ".slots");

			ChangeDeviceAfterInsert(newDevice);
			Document.IsModified = true;
			selectSlot(sInsertionSlotFullPath);
		}
		#endregion

		#region show properties
		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(inDrag) // done by drag and drop
			{
				return;
			}
			hasNewProperties = false;
			this.timer1.Stop();
			CstmListView listView;
			ListViewItem lvi;
			if(!getViewAndItem(out listView, out lvi))
			{
				return;
			}
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, string.Format("Verbose: listView_SelectedIndexChanged, slot={0} hash={1}.",
				lvi.Text, lvi.GetHashCode()));

			newSlotData = (ViewData)lvi.Tag;
			hasNewProperties = true;
			this.timer1.Interval = 500; // wait 500 millisecond before showing the properties
			this.timer1.Start(); // if a selection changed occurs in this interval the timer stop and restart
		}

		protected void timer1_Tick(object sender, EventArgs e)
		{
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, "Verbose : timer1_Tick.");
			this.timer1.Stop();
			if(hasNewProperties)
			{
				Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, "Verbose: calling showProperties() from timer1_Tick().");
				showProperties(newSlotData);
				// Highlight objects in selector window
				HighligthObjectsInSelector(newSlotData);
			}
		}

		/// <summary>
		/// Show properties of the given slot if it contains an object
		/// </summary>
		/// <param name="slotData">The slot</param>
		protected void showProperties(ViewData slotData)
		{
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, "Verbose: showProperties ->");
			this.timer1.Stop();
			hasNewProperties = false;
			//
			// Save property editor
			//
			if(curFullPropNode != null)
			{
				SaveProperties();
			}

			curSlotData = null;
			curObjectData = null;
			curFullPropNode = null;
			PropertiesModified = false;

			//
			// Right input.
			//
			if(slotData == null)
			{
				((MainForm)this.MdiParent).xmlPropertyGrid1.SetProperties(string.Empty, string.Empty, null, null, string.Empty);
				return;
			}

			string objectName;
			XmlNode dataPropNode;
			XmlNode dataSlotNode;
			XmlNode dataLabelNode;
			bool occupied = document.GetSlotContents(slotData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode);
			string slotObject;
			if(objectName == sOBJECT_RESERVED)
			{
				slotObject = string.Format("{0} : <reserved slot>", slotData.Data.Desc);
				((MainForm)MdiParent).xmlPropertyGrid1.SetProperties(slotObject, "",
					null, null, string.Empty);
				return;
			}

			LanverexObjectData objectData = null;
			if(occupied)
			{
				objectData = objectManager.GetObjectData(objectName);
			}

			XmlNode fullPropNode = null;
			if(occupied)
			{
				fullPropNode = objectManager.MergePropertiesAndData(objectData.Name, dataPropNode);
			}

			string sSlotTitle = slotData.Data.Desc;
			string sBaseAddress = string.Empty;
			string sObjectDesc = string.Empty;

			XmlAttribute baseaddress = slotData.Node.Attributes["baseaddress"];
			if(baseaddress != null)
			{
				int sbaseaddress = 0;
				int.TryParse(baseaddress.Value, out sbaseaddress);
				MatchCollection mc = Regex.Matches(sSlotTitle, @"\D*(\d+)\D*$");
				if(mc.Count > 0)
				{
					sSlotTitle = string.Format("{0}{1}{2}",
						sSlotTitle.Substring(0, mc[0].Groups[1].Index),
						(sbaseaddress / 16).ToString(),
						sSlotTitle.Substring(mc[0].Groups[1].Index + mc[0].Groups[1].Length));
				}
			}
			if(!occupied)
			{
				if(baseaddress != null)
				{
					sBaseAddress = string.Format("({0} {1}) ",
						languageManager.GetMessage("@Device_BaseAddress"), baseaddress.Value);
				}
				sObjectDesc = string.Format("<{0}>", languageManager.GetMessage("@Device_EmptySlot"));
			}
			else
			{
				sObjectDesc = objectData.Desc;
			}

			string title = string.Format("{0} {1}: {2}",
				sSlotTitle, sBaseAddress, sObjectDesc);

			string sSlotFullPath = DevTool.GetSlotFullPathFromSlotNode(slotData.Node);

			curSlotData = slotData;
			curObjectData = objectData;
			curFullPropNode = fullPropNode;

			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, string.Format("Info: Showing properties : {0}", title));

			((MainForm)MdiParent).xmlPropertyGrid1.SetProperties(title, sSlotFullPath, (XmlElement)fullPropNode,
				document.GetDeviceElement(), document.FilePath, document.ReadOnly);
			MdiParent.Focus();
		}

		public void SaveProperties()
		{
			this.timer1.Stop();
			if(!PropertiesModified)
			{
				return;
			}
			PropertiesModified = false;
			document.SaveSlotProperties(curSlotData.Node, curObjectData.Name, curFullPropNode);
		}

		/// <summary>
		/// Highlight objects that are allowed in the slot selected
		/// </summary>
		private void HighligthObjectsInSelector(ViewData slotData)
		{
			if(slotData == null)
			{
				((MainForm)MdiParent).selectorWindow2.HighlightObjects(null);
				return;
			}

			XmlNode objectNode;
			XmlNode dataNode;
			string containerObjectName;
			string containerObjectSlotCategory;
			string containerObjectSlotName;
			if(Document.ExtractContainerObjectAndSlotNodes(slotData.sFullPath, out objectNode, out dataNode,
				out containerObjectName, out containerObjectSlotCategory, out containerObjectSlotName))
			{
				string[] objectAllowed = Document.ObjectManager.GetObjectsAllowedInSlot(containerObjectName,
					containerObjectSlotCategory, containerObjectSlotName);
				((MainForm)MdiParent).selectorWindow2.HighlightObjects(objectAllowed);
			}
			else
			{
				((MainForm)MdiParent).selectorWindow2.HighlightObjects(null);
			}
		}
		#endregion

		#region catch keys
		/// <summary>
		/// Catch keys
		/// </summary>
		private void listView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			Keys keyPressed = e.KeyCode;
			if(keyPressed == Keys.Home || keyPressed == Keys.End)
			{
				CstmListView firstListView = null;
				CstmListView lastListView = null;
				foreach(Control control in this.Controls)
				{
					if(control is CstmListView)
					{
						CstmListView listView = (CstmListView)control;
						if(firstListView == null)
						{
							firstListView = listView;
						}
						else
						{
							lastListView = listView;
						}
					}
				}
				if(keyPressed == Keys.Home)
				{
					selectSlot(firstListView.Items[0]);
				}
				else
				{
					selectSlot(lastListView.Items[lastListView.Items.Count - 1]);
				}
				e.Handled = true;
				return;
			}
				// up, down
			else
				if(keyPressed == Keys.Up ||
				keyPressed == Keys.Down ||
				keyPressed == Keys.PageUp ||
				keyPressed == Keys.PageDown)

			{
				//
				// Move the slot selection
				//
				CstmListView inputListView = (CstmListView)sender;
				if(inputListView == null)
				{
					return;
				}
				ListViewItem listViewItem = inputListView.FocusedItem;
				if(listViewItem == null)
				{
					return;
				}
				int inputIndex = -1;
				ArrayList listViewArray = new ArrayList();
				foreach(Control control in this.Controls)
				{
					if(control is CstmListView)
					{
						listViewArray.Add(control);
						if((CstmListView)control == inputListView)
						{
							inputIndex = listViewArray.Count - 1;
						}
					}
				}
				if(keyPressed == Keys.Up && listViewItem.Index == 0)
				{
					if(inputIndex == 0)
					{
						return;// there is no view before
					}
					inputListView = (CstmListView)listViewArray[inputIndex - 1];
					listViewItem = inputListView.Items[inputListView.Items.Count - 1];
				}
				else
					if((keyPressed == Keys.Down || keyPressed == Keys.Tab) && listViewItem.Index == inputListView.Items.Count - 1)
				{
					if(inputIndex == listViewArray.Count - 1)
					{
						return;// there is no view after
					}
					inputListView = (CstmListView)listViewArray[inputIndex + 1];
					listViewItem = (ListViewItem)inputListView.Items[0];
				}
				else
						if(keyPressed == Keys.PageUp && inputIndex > 0)
				{
					inputListView = (CstmListView)listViewArray[inputIndex - 1];
					listViewItem = inputListView.Items[0];
				}
				else
							if(keyPressed == Keys.PageDown && inputIndex < listViewArray.Count - 1)
				{
					inputListView = (CstmListView)listViewArray[inputIndex + 1];
					listViewItem = inputListView.Items[0];
				}
				else
				{
					return;// key already processed
				}
				selectSlot(listViewItem);
				e.Handled = true;
				return;
			}
				//
				// Tab to prop key
				//
			else
					if(keyPressed == Keys.Tab)
			{
				((MainForm)this.MdiParent).xmlPropertyGrid1.Select();
				((MainForm)MdiParent).xmlPropertyGrid1.Focus();
			}
		}

		/// <summary>
		/// Catcch key (cpu mode) for up and down arrow key.<br/>
		/// Solve the bug when the cpu key moduleup and cpu key moduledown don't function on pg5.
		/// </summary>
		protected void listView_MouseWheel(object sender, MouseEventArgs e)
		{
			int delta = e.Delta;

			if(delta < 0) // goes down
			{
				while(delta < 0)
				{
					SendKeys.Send("{DOWN}");
					delta += 120;
				}
			}
			else
				if(delta > 0)
			{
				while(delta > 0)
				{
					SendKeys.Send("{UP}");
					delta -= 120;
				}
			}
		}

		/// <summary>
		/// Processes the mouse down event.
		/// Mouse cliked on the list view.
		/// </summary>
		protected void listView_MouseDown(object sender, MouseEventArgs e)
		{
			CstmListView listView = (CstmListView)sender;
			ListViewItem itemFocused = listView.GetItemAt(e.X, e.Y);

			if(itemFocused == null)
				return;

			//
			// Selects the item at the position focused by the mouse.
			//
			selectSlot(itemFocused);

			showProperties((ViewData)(itemFocused.Tag));
			HighligthObjectsInSelector((ViewData)(itemFocused.Tag));
		}
		#endregion

		#region edit device type
		protected void listView_DoubleClick(object sender, EventArgs e)
		{
			CstmListView listView = sender as CstmListView;
			if(listView == null)
			{
				return;
			}
			if(listView.SelectedItems.Count != 1)
			{
				return;
			}
			ListViewItem lvi = listView.SelectedItems[0];
			ViewData slotData = lvi.Tag as ViewData;
			if(slotData == null)
			{
				return;
			}
			if(slotData.Data.Name == deviceSlotName)
			{
				MainForm parentForm = this.MdiParent as MainForm;
				if(parentForm == null)
				{
					return;
				}
				//
				//	Verify that the parent form is top most parent
				//
				if(this != parentForm.ActiveMdiChild)
				{
					return;
				}
				parentForm.fileChangeDeviceType_Click(sender, e);
			}
		}
		#endregion

		#region undo redo
		/// <summary>
		/// Prepare a message for the undo/redo of change device,
		/// Manage the list for a maximum of MAXUNDOLEVEL element
		/// </summary>
		protected void addUndoableAction(UndoRedoActions action, ListViewItem slotLvi, ListViewItem destSlotLvi, string sObjectName, string sObjectID,
			string sDataPropNodeText, string sDataSlotNodeText, string sDataLabelText, DevDocument devDocument, bool bIsModified)
		{
			redoArray.Clear(); // reset redo array whenever an operation is completed
			UndoRedoData undoRedoData = new UndoRedoData(action, slotLvi, destSlotLvi, sObjectName, sObjectID,
				sDataPropNodeText, sDataSlotNodeText, sDataLabelText, devDocument, bIsModified);

			// implement a MAXUNDOLEVEL undo dolevel
			if(undoArray.Count == MAXUNDOLEVEL)
			{
				undoArray.RemoveAt(MAXUNDOLEVEL - 1);
			}

			undoArray.Insert(0, undoRedoData);
		}

		/// <summary>
		/// Discard all the data in the undo and redo array
		/// </summary>
		protected void clearUndoRedo()
		{
			undoArray.Clear();
			redoArray.Clear();
		}

		/// <summary>
		/// Specify if the next undo action is available
		/// </summary>
		public bool CanUndo(out string undoAction)
		{
			if(undoArray.Count == 0)
			{
				undoAction = null;
				return false;
			}
			UndoRedoData undoRedoData = (UndoRedoData)undoArray[0];
			undoAction = getUndoRedoActionText(ref undoRedoData);
			return true;
		}

		/// <summary>
		/// Specify if the next redo action is available
		/// </summary>
		public bool CanRedo(out string redoAction)
		{
			if(redoArray.Count == 0)
			{
				redoAction = null;
				return false;
			}
			UndoRedoData undoRedoData = (UndoRedoData)redoArray[0];
			redoAction = getUndoRedoActionText(ref undoRedoData);
			return true;
		}

		/// <summary>
		/// Get the action to undo/redo for a given undo redo data
		/// </summary>
		/// <param name="undoRedoData"></param>
		/// <returns></returns>
		protected string getUndoRedoActionText(ref UndoRedoData undoRedoData)
		{
			switch(undoRedoData.Action)
			{
				case UndoRedoActions.Cut:
					return languageManager.GetMessage("@Device_Cut");
				case UndoRedoActions.Copy:
					return languageManager.GetMessage("@Device_Copy");
				case UndoRedoActions.Paste:
					return languageManager.GetMessage("@Device_Paste");
				case UndoRedoActions.Delete:
					return languageManager.GetMessage("@Device_Delete");
				case UndoRedoActions.Insert:
					return languageManager.GetMessage("@Device_Insert");
				case UndoRedoActions.Move:
					return languageManager.GetMessage("@Device_Move");
				case UndoRedoActions.ChangeDeviceType:
					return languageManager.GetMessage("@Device_ChangeType");
				case UndoRedoActions.Upload:
					return languageManager.GetMessage("@Device_Upload");
				case UndoRedoActions.LabelEdition:
					return languageManager.GetMessage("@Device_LabelEdition");
				case UndoRedoActions.MoveModule:
					return languageManager.GetMessage("@Device_Move");
				case UndoRedoActions.InsertModule:
					return languageManager.GetMessage("@Device_Insert");
				case UndoRedoActions.RemoveExpansion:
					return languageManager.GetMessage("@Device_RemoveExpansion");
			}
			return null;
		}

		/// <summary>
		/// Take the last undo command, REMOVE the last undo command and ADD it to the redo until it is made,
		/// and do the undo command
		/// </summary>
		public void Undo()
		{
			if(undoArray.Count == 0)
			{
				return;
			}
			UndoRedoData undoRedoData = (UndoRedoData)undoArray[0];
			undoArray.RemoveAt(0);

			// don't redo on expansion change
			if(undoRedoData.Action != UndoRedoActions.ChangeDeviceType)
			{
				// implement a MAXUNDOLEVEL redo dolevel
				if(redoArray.Count == MAXUNDOLEVEL)
				{
					redoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				redoArray.Insert(0, undoRedoData);
			}


			// Load concerned stuff
			ViewData slotViewData = null;
			LanverexObjectData objectData = null;
			if(undoRedoData.SlotLvi != null)
			{
				slotViewData = (ViewData)undoRedoData.SlotLvi.Tag;
				objectData = objectManager.GetObjectData(undoRedoData.sObjectName);
			}

			if(undoRedoData.Action == UndoRedoActions.Delete)
			{
				putObjectInSlot(slotViewData.Node, objectData, undoRedoData.sDataPropNodeText, undoRedoData.sDataSlotNodeText,
					undoRedoData.sDataLabelNodeText, true, null, undoRedoData.sObjectID);
				selectSlot(undoRedoData.SlotLvi);
				document.IsModified = undoRedoData.bIsModified;
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.Cut)
			{
				//
				// Clear clipboard don't paste the cutted text
				//
				IDataObject data = Clipboard.GetDataObject();
				if(data != null)
				{
					SlotClipboardObject slotClipboardObject = (SlotClipboardObject)data.GetData(typeof(SlotClipboardObject));
					if(slotClipboardObject != null)
					{
						LanverexObjectData objectData2 = objectManager.GetObjectData(slotClipboardObject.ObjectName);
					}
				}
				Clipboard.SetDataObject("");

				putObjectInSlot(slotViewData.Node, objectData, undoRedoData.sDataPropNodeText, undoRedoData.sDataSlotNodeText,
					undoRedoData.sDataLabelNodeText, true, null, undoRedoData.sObjectID);
				selectSlot(undoRedoData.SlotLvi);
				document.IsModified = undoRedoData.bIsModified;
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.Insert)
			{
				selectSlot(undoRedoData.SlotLvi);
				deleteObjectFromSlot(slotViewData);
				document.IsModified = undoRedoData.bIsModified;
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.Move)
			{
				ViewData destSlotViewData = (ViewData)undoRedoData.DestSlotLvi.Tag;
				deleteObjectFromSlot(destSlotViewData);
				putObjectInSlot(slotViewData.Node, objectData, undoRedoData.sDataPropNodeText, undoRedoData.sDataSlotNodeText,
					undoRedoData.sDataLabelNodeText, true, null, undoRedoData.sObjectID);
				selectSlot(undoRedoData.SlotLvi);
				document.IsModified = undoRedoData.bIsModified;
				return;
			}

			if(undoRedoData.Action == UndoRedoActions.Paste)
			{
				selectSlot(undoRedoData.SlotLvi);
				deleteObjectFromSlot(slotViewData);
				SlotClipboardObject slotClipboardObject = new SlotClipboardObject();
				slotClipboardObject.SlotLvi = undoRedoData.SlotLvi;
				slotClipboardObject.ObjectName = objectData.Name;
				slotClipboardObject.ObjectID = undoRedoData.sObjectID;
				if(undoRedoData.sDataPropNodeText != null)
				{
					slotClipboardObject.DataPropNodeText = undoRedoData.sDataPropNodeText;
				}
				Clipboard.SetDataObject(slotClipboardObject);
				document.IsModified = undoRedoData.bIsModified;
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.Copy)
			{
				selectSlot(undoRedoData.SlotLvi);
				Clipboard.SetDataObject("");
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.ChangeDeviceType)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.ChangeDeviceType, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(redoArray.Count == MAXUNDOLEVEL)
				{
					redoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				redoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.UserAction, true);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.Upload)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.Upload, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(redoArray.Count == MAXUNDOLEVEL)
				{
					redoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				redoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.AfterUpload, true);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.LabelEdition)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.LabelEdition, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(redoArray.Count == MAXUNDOLEVEL)
				{
					redoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				redoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.AfterLabelEdition, true);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.MoveModule)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.MoveModule, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(redoArray.Count == MAXUNDOLEVEL)
				{
					redoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				redoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.AfterMove, true);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.InsertModule)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.InsertModule, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(redoArray.Count == MAXUNDOLEVEL)
				{
					redoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				redoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.AfterInsert, true);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.RemoveExpansion)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.RemoveExpansion, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(redoArray.Count == MAXUNDOLEVEL)
				{
					redoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				redoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.AfterRemoveExpansion, true);
				return;
			}
		}

		/// <summary>
		/// Take the last redo command, REMOVE the last redo command and ADD it to the undo until it is made,
		/// and do the redo command
		/// </summary>
		public void Redo()
		{
			if(redoArray.Count == 0)
			{
				return;
			}
			UndoRedoData undoRedoData = (UndoRedoData)redoArray[0];
			redoArray.RemoveAt(0);

			// don't redo on expansion change
			if(undoRedoData.Action != UndoRedoActions.ChangeDeviceType)
			{
				// implement a MAXUNDOLEVEL undo dolevel
				if(undoArray.Count == MAXUNDOLEVEL)
				{
					undoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				undoArray.Insert(0, undoRedoData);
			}

			// Load concerned stuff
			LanverexObjectData objectData = null;
			ViewData slotViewData = null;
			if(undoRedoData.sObjectName != string.Empty)
			{
				objectData = objectManager.GetObjectData(undoRedoData.sObjectName);
				slotViewData = (ViewData)undoRedoData.SlotLvi.Tag;
			}

			if(undoRedoData.Action == UndoRedoActions.Delete)
			{
				deleteObjectFromSlot(slotViewData);
				selectSlot(undoRedoData.SlotLvi);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.Cut)
			{
				SlotClipboardObject slotClipboardObject = new SlotClipboardObject();
				slotClipboardObject.SlotLvi = undoRedoData.SlotLvi;
				slotClipboardObject.ObjectName = objectData.Name;
				if(undoRedoData.sDataPropNodeText != null)
				{
					slotClipboardObject.DataPropNodeText = undoRedoData.sDataPropNodeText;
				}
				Clipboard.SetDataObject(slotClipboardObject);
				deleteObjectFromSlot(slotViewData);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.Insert)
			{
				selectSlot(undoRedoData.SlotLvi);
				putObjectInSlot(slotViewData.Node, objectData, undoRedoData.sDataPropNodeText, undoRedoData.sDataSlotNodeText,
					undoRedoData.sDataLabelNodeText, true, null, undoRedoData.sObjectID);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.Move)
			{
				ViewData destSlotViewData = (ViewData)undoRedoData.DestSlotLvi.Tag;
				deleteObjectFromSlot(slotViewData);
				selectSlot(undoRedoData.DestSlotLvi);
				putObjectInSlot(destSlotViewData.Node, objectData, undoRedoData.sDataPropNodeText,
					undoRedoData.sDataSlotNodeText, undoRedoData.sDataLabelNodeText, true, null, undoRedoData.sObjectID);
				return;
			}

			if(undoRedoData.Action == UndoRedoActions.Paste)
			{
				IDataObject data = Clipboard.GetDataObject();
				if(data != null)
				{
					SlotClipboardObject slotClipboardObject = (SlotClipboardObject)data.GetData(typeof(SlotClipboardObject));
					if(slotClipboardObject != null)
					{
						LanverexObjectData objectData2 = objectManager.GetObjectData(slotClipboardObject.ObjectName);
					}
				}
				selectSlot(undoRedoData.SlotLvi);
				putObjectInSlot(slotViewData.Node, objectData, undoRedoData.sDataPropNodeText, undoRedoData.sDataSlotNodeText,
					undoRedoData.sDataLabelNodeText, true, null, undoRedoData.sObjectID);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.Copy)
			{
				selectSlot(undoRedoData.SlotLvi);
				string objectName;
				XmlNode dataPropNode;
				XmlNode dataSlotNode;
				XmlNode dataLabelNode;
				document.GetSlotContents(slotViewData.Node, out objectName, out dataPropNode, out dataSlotNode, out dataLabelNode);
				SlotClipboardObject slotClipboardObject = new SlotClipboardObject();
				slotClipboardObject.SlotLvi = undoRedoData.SlotLvi;
				slotClipboardObject.ObjectName = objectData.Name;
				if(undoRedoData.sDataPropNodeText != null)
				{
					slotClipboardObject.DataPropNodeText = undoRedoData.sDataPropNodeText;
				}
				Clipboard.SetDataObject(slotClipboardObject);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.ChangeDeviceType)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.ChangeDeviceType, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(undoArray.Count == MAXUNDOLEVEL)
				{
					undoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				undoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.UserAction, true);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.Upload)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.Upload, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(undoArray.Count == MAXUNDOLEVEL)
				{
					undoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				undoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.AfterUpload, true);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.LabelEdition)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.LabelEdition, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(undoArray.Count == MAXUNDOLEVEL)
				{
					undoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				undoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.AfterLabelEdition, true);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.MoveModule)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.MoveModule, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(undoArray.Count == MAXUNDOLEVEL)
				{
					undoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				undoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.AfterMove, true);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.InsertModule)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.InsertModule, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(undoArray.Count == MAXUNDOLEVEL)
				{
					undoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				undoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.AfterInsert, true);
				return;
			}
			if(undoRedoData.Action == UndoRedoActions.RemoveExpansion)
			{
				UndoRedoData redoData = new UndoRedoData(UndoRedoActions.RemoveExpansion, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty, this.document, this.document.IsModified);
				if(undoArray.Count == MAXUNDOLEVEL)
				{
					undoArray.RemoveAt(MAXUNDOLEVEL - 1);
				}
				undoArray.Insert(0, redoData);

				this.ChangeDevice(undoRedoData.DeviceDocument, DeviceDocumentChangeReasons.AfterRemoveExpansion, true);
				return;
			}
		}
		#endregion undo redo

		#region Message manager
		/// <summary>
		/// Called when clicking on a message, validate the message
		/// than do an action according to locationType and location
		/// </summary>
		private void On_MWMessageSelected(object sender, MessageSelectionEventArgs messageArg)
		{
			Trace.WriteLineIf(ViewFormTraceSwitch.TraceVerbose, "Verbose: On_MWMessageSelected");
			MessageData message = messageArg.Message;
			if(message == null)
			{
				Trace.WriteLineIf(ViewFormTraceSwitch.TraceWarning,
					"Warning : the selected message contains no data (null)");
				return;
			}

			if(message.Tag is string)
			{
				selectSlot((string)message.Tag);
			}
			else
				if(message.Tag is XmlNode)
			{
				selectSlot((XmlNode)message.Tag);
			}
			else
			{
				Trace.WriteLineIf(ViewFormTraceSwitch.TraceWarning, "Warning: the selected message is not valid");
			}
		}
		#endregion

		#region language manager
		/// <summary>
		/// Apply the new language to ViewForm
		/// </summary>
		public void SetLanguage()
		{
			if(this.languageManager == null)
			{
				languageManager = new LanguageManager(this);
			}

			this.languageManager.SetControlLanguage(this, contextMenu1);

			Form parentForm = this.MdiParent.ActiveMdiChild;

			for(int i = this.Controls.Count - 1; i >= 0; i--)
			{
				this.RemoveEventFromControl(this.Controls[i]);
				this.Controls.RemoveAt(i);
			}

			CreateView();
		}
		#endregion

		#region help management
		/// <summary>
		/// Open a help window containing the topic for the config device view
		/// </summary>
		private void ViewForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			if(helpManager == null)
			{
				return;
			}
			helpManager.ShowTopic(this, sHELPTOPIC);
		}
		#endregion

		#region automation
		public void SelectSlotFromIOSymbol(string sIOSymbolName)
		{
			SelectSlotFromIOSymbol(sIOSymbolName, new string[] { "flagsymbols", "registersymbols" });
		}

		public void SelectSlotFromIOBaseSymbol(string sIOSymbolName)
		{
			SelectSlotFromIOSymbol(sIOSymbolName, new string[] { "basesymbols" });
		}

		public void SelectSlotFromIOSymbol(string sIOSymbolName, string[] sPropertyName)
		{
			DevTool.xDeviceRoot = document.GetDeviceElement();
			string slotFullPath = DevTool.GetSlotWhereIOSymbolIsDefined(sIOSymbolName, sPropertyName);

			if(!string.IsNullOrEmpty(slotFullPath))
			{
				Trace.WriteLineIf(ViewFormTraceSwitch.TraceInfo,
					string.Format("Info : IO symbol '{0}' found in slot '{1}'.", sIOSymbolName, slotFullPath));
				selectSlot(slotFullPath);
			}
			else
			{
				Trace.WriteLineIf(ViewFormTraceSwitch.TraceWarning,
					string.Format("Warning : IO symbol '{0}' not found.", sIOSymbolName));
			}
		}
		#endregion

		#region view data class
		///
		///		Class to associate data to slot
		///
		public class ViewData
		{
			public LanverexObjectData Data;
			public XmlNode Node;
			public string sFullPath;


			public ViewData(LanverexObjectData data, XmlNode node, string sFullPath)
			{
				this.Data = data;
				this.Node = node;
				this.sFullPath = sFullPath; // Slot full path
			}
		}
		#endregion

		#region slot clip board object
		/// <summary>
		/// Allow to drag'n'drop an object in the xml format
		/// </summary>
		[Serializable]
		public class SlotClipboardObject
		{
			public ListViewItem SlotLvi;
			public string ObjectName;
			public string DataPropNodeText;
			public string DataSlotNodeText;
			public string DataLabelNodeText;
			public string ObjectID;
			public string DeviceID;
		}
		#endregion

		#region undo redo
		///
		///		The differents undo/redo actions

		protected enum UndoRedoActions
		{
			Cut = 1,
			Copy = 2,
			Paste = 3,
			Delete = 4,
			Insert = 5,
			Move = 6,
			ChangeDeviceType = 7,
			Upload = 8,
			LabelEdition = 9,
			MoveModule = 10,
			InsertModule = 11,
			RemoveExpansion = 12,
		}

		///
		///		The data stored for do undo/redo
		///
		protected class UndoRedoData
		{
			public UndoRedoActions Action;
			public ListViewItem SlotLvi;
			public ListViewItem DestSlotLvi;
			public string sObjectName;
			public string sObjectID;
			public string sDataPropNodeText;
			public string sDataSlotNodeText;
			public string sDataLabelNodeText;
			public DevDocument DeviceDocument; // the device after changes
			public bool bIsModified;

			public UndoRedoData(UndoRedoActions action, ListViewItem slotLvi, ListViewItem destSlotLvi, string sObjectName, string sObjectID,
				string sDataPropNodeText, string sDataSlotNodeText, string sDataLabelText, DevDocument devDocument, bool bIsModified)
			{
				Action = action;
				SlotLvi = slotLvi;
				DestSlotLvi = destSlotLvi;
				this.sObjectName = sObjectName;
				this.sObjectID = sObjectID;
				this.sDataPropNodeText = sDataPropNodeText;
				this.sDataSlotNodeText = sDataSlotNodeText;
				this.sDataLabelNodeText = sDataLabelText;
				DeviceDocument = devDocument;
				this.bIsModified = bIsModified;
			}
		}
		#endregion

		#region validation
		/// <summary>
		/// State of validation of the device
		/// </summary>
		public enum DeviceValidationResult
		{
			Ok = 0,
			Errors = 1,
			Warnings = 2
		}
		#endregion

		enum DeviceDocumentChangeReasons
		{
			UserAction = 0,
			AfterUpload,
			AfterLabelEdition,
			AfterMove,
			AfterInsert,
			AfterRemoveExpansion,
		}

		#region drag and drop
		private enum DragDropState
		{
			CopyFromSelector,
			CopyFromListView,
			MoveFromLisView,
		}
		#endregion
	}
}
