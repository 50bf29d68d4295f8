/*
 * Hosts an MDI editor window for the labels of one device XML document. The constructor restores
 * the saved window placement from a config file and keeps the device data, but the child view that
 * edits it is only built in the Shown handler, after the label types are read and, when there are
 * two, the user picks one. Until that view exists, the menu UpdateUI handlers keep the print items
 * disabled, and the document accessors return false or null. Undo and redo go to the docked
 * property grid, and printing hands the view to the print manager. On closing, the layout is
 * written back and the view is asked to save; a refusal keeps the window open.
 */
#region Using directives
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;

using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.Serialization;
using ElveRo.PG5.StatusBarControl;
using ElveRo.PG5.XmlPropertyGrid;
using ElveRo.PG5.XmlTemplateManager;

#endregion
namespace ElveRo.PG5.ModuleLabelEditor
{
	public class LabelsEditorMainForm : System.Windows.Forms.Form, ILanguage
	{
		/// <summary>
		/// Never null once the constructor has run, because ReadSettings falls back to a fresh
		/// LESettings when deserialization fails.
		/// </summary>
		private LESettings settings = null;
		private LEPrintManager printManager = null;

		/// <summary>
		/// Stays null until Shown creates it, and stays null for good if no label type is found, so
		/// every handler that depends on it checks for null.
		/// </summary>
		LabelsViewForm labelViewForm = null;

		private LanguageManager languageManager = null;
		public HelpManager helpManager = null;

		private System.ComponentModel.IContainer components = null;
		private Syncfusion.Windows.Forms.Tools.DockingManager dockingManagerLE;
        public ElveRo.PG5.XmlPropertyGrid.XmlPropertyGrid xmlPropertyGrid1;
		private Syncfusion.Windows.Forms.Tools.XPMenus.MainFrameBarManager mainFrameBarManagerLE;
		private Syncfusion.Windows.Forms.Tools.XPMenus.Bar barMenu;
		private Syncfusion.Windows.Forms.Tools.XPMenus.Bar barToolbar;
		private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItemFile;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemPrintSetup;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemClose;
		private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItemHelp;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemHelpTopics;
		private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItemEdit;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemUndo;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemRedo;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemSave;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemPrint;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemPrintPreview;
		private ElveRo.PG5.StatusBarControl.StatusBar statusBar1;
		private System.Windows.Forms.ImageList imageListLE;
		private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItemView;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemPropertiesWindow;

		/// <summary>
		/// These five values are only held so they can be passed to the view form when Shown builds
		/// it.
		/// </summary>
		XmlDocument deviceDocument = null;
		XmlTemplateManager.LanverexObjectManager objectManager = null;
		private string sDeviceFileName = null;
		private bool bDeviceFileModified = false;
		private bool bDeviceFileReadOnly = false;

		#region Constructor
		public LabelsEditorMainForm(XmlDocument deviceDocument, LanverexObjectManager objectManager, string sDeviceFileName,
									bool bDeviceFileModified, bool bDeviceFileReadOnly)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must run before the placement lines below, since they read from settings.
			ReadSettings();

			this.SuspendLayout();
			this.WindowState = settings.MainFormState;
			this.Location = settings.MainFormLocation;
			this.Size = settings.MainFormSize;

			this.printManager = new LEPrintManager();

			this.deviceDocument = deviceDocument;
			this.objectManager = objectManager;
			this.sDeviceFileName = sDeviceFileName;
			this.bDeviceFileModified = bDeviceFileModified;
			this.bDeviceFileReadOnly = bDeviceFileReadOnly;

			// Creates languageManager, which Shown later needs for its warning and for the dock
			// labels.
			SetLanguage();

			this.ResumeLayout(false);
 		}
		#endregion
		#region Properties
		public LabelsViewForm CurrentViewForm
		{
			get => labelViewForm;
		}
		internal LESettings Settings
		{
			get => settings;
		}
		/// <summary>
		/// Write-only. Load copies the value into the grid and the print manager, so a value set
		/// after Load reaches only the Help Topics handler and the type-selection dialog.
		/// </summary>
		public HelpManager HelpManager
		{
			set => helpManager = value;
		}
		#endregion

		#region Events
		#region Form
		private void LabelsEditorMainForm_Load(object sender, System.EventArgs e)
		{
			xmlPropertyGrid1.HelpManager = helpManager;
			printManager.HelpManager = helpManager;

		}
		private void LabelsEditorMainForm_Shown(object sender, System.EventArgs e)
		{

			// These items stay disabled while the view is being built and are re-enabled once it
			// is shown.
			barItemPrint.Enabled = false;
			barItemPrintSetup.Enabled = false;
			barItemPrintPreview.Enabled = false;

			UpdateDockLabels();

            // The cast yields null if the path "LanverexObjectData/Object" does not match. The
            // element is stored on a static member before the label types are queried.
            XMLTools.DevTool.xDeviceRoot = (XmlElement)deviceDocument.SelectSingleNode("LanverexObjectData/Object");

            string devices = XMLTools.DevTool.GetLabelTypes();
            // With no label type the window warns and closes. labelViewForm then stays null, so
            // FormClosing skips the save step.
            if(string.IsNullOrEmpty(devices))
            {
                languageManager.Show(this, "@LabelEditor_NoLabelFound", "@LabelEditor", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Close();
                return;
            }

            // The types string is ';'-separated. "A;B" splits into 2 entries, so the user chooses
            // and the dialog's LabelType replaces devices. A single "A" or "A;B;C" is passed on
            // unchanged.
            string[] types = devices.Split(';');
            if(types.Length==2)
            {
                LabelTypeSelectionForm form = new LabelTypeSelectionForm();
                form.HelpManager = helpManager;
                form.ShowDialog(this);
                devices = form.LabelType;
                form.Dispose();
            }
            labelViewForm = new LabelsViewForm(this, deviceDocument, objectManager, this.sDeviceFileName, 
                this.bDeviceFileModified, this.bDeviceFileReadOnly, devices);
			
			// The view becomes an MDI child and fills the client area left by the docked grid.
			labelViewForm.MdiParent = this;
			labelViewForm.WindowState = FormWindowState.Maximized;
			labelViewForm.Show();

			barItemPrint.Enabled = true;
			barItemPrintSetup.Enabled = true;
			barItemPrintPreview.Enabled = true;
		}
		private void LabelsEditorMainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// The window state is always kept. Bounds are kept only in Normal state, so a
			// maximized or minimized size does not overwrite the restore bounds.
			settings.MainFormState = this.WindowState;
			if (this.WindowState == FormWindowState.Normal)
			{
				settings.MainFormLocation = this.Location;
				settings.MainFormSize = this.Size;
			}
			// Runs before the save attempt, so the layout is written even when the close is then
			// cancelled.
			StoreSettings();

			if (labelViewForm!=null)
			{
				// A false result from Save cancels the close and leaves the editor open with its
				// changes.
				if(!labelViewForm.Save())
				{
					e.Cancel = true;
				}
			}
		}
		#endregion
		#region File menu
		private void barItemSave_Click(object sender, System.EventArgs e)
		{
			labelViewForm.Save();
		}	
		/// <summary>
		/// Save is enabled only while the view reports unsaved working changes.
		/// </summary>
		private void barItemSave_UpdateUI(object sender, System.EventArgs e)
		{
			if (labelViewForm != null)
			{
				this.barItemSave.Enabled = labelViewForm.WorkingDocumentModified;
			}
			else
			{
				this.barItemSave.Enabled = false;
			}
		}
		private void barItemClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion
		#region Print Group
		private void barItemPrintPreview_UpdateUI(object sender, System.EventArgs e)
		{
			this.barItemPrintPreview.Enabled = labelViewForm!=null;
		}
		private void barItemPrintPreview_Click(object sender, System.EventArgs e)
		{
			// The body and file name come from the view, and the CPU, project and user fields are
			// blanked. The start position and column chosen in print setup are copied into the
			// view before previewing.
			this.printManager.SetupBody(this.labelViewForm);
			this.printManager.PrintInfo.FileName = labelViewForm.DeviceDataFileName;
			this.printManager.PrintInfo.CPUName = string.Empty;
			this.printManager.PrintInfo.ProjectName = string.Empty;
			this.printManager.PrintInfo.UserName = string.Empty;
			this.labelViewForm.PrintStartPositionNumber = printManager.SpecificSettings.StartPosition;
			this.labelViewForm.PrintStartColumnNumber = printManager.SpecificSettings.ColumnNumber;
			printManager.ShowPrintPreview(this);
		}
		private void barItemPrint_UpdateUI(object sender, System.EventArgs e)
		{
			this.barItemPrint.Enabled = (labelViewForm!=null);
		}
		private void barItemPrint_Click(object sender, System.EventArgs e)
		{
			// Prepares the same print data as the preview handler, then prints directly.
			this.printManager.SetupBody(this.labelViewForm);
			this.printManager.PrintInfo.FileName = labelViewForm.DeviceDataFileName;
			this.printManager.PrintInfo.CPUName = string.Empty;
			this.printManager.PrintInfo.ProjectName = string.Empty;
			this.printManager.PrintInfo.UserName = string.Empty;
			this.labelViewForm.PrintStartPositionNumber = printManager.SpecificSettings.StartPosition;
			this.labelViewForm.PrintStartColumnNumber = printManager.SpecificSettings.ColumnNumber;
			printManager.Print();
		}
		private void barItemPrintSetup_UpdateUI(object sender, System.EventArgs e)
		{
			this.barItemPrintSetup.Enabled = labelViewForm!=null;
		}
		private void barItemPrintSetup_Click(object sender, System.EventArgs e)
		{
			// Tells the print manager whether the view's labels use the position and column
			// parameters before its setup dialog opens.
			printManager.SpecificSettings.StartPositionParameterIsUsed = labelViewForm.PositionNumberParameterIsUsedForPrint();
			printManager.SpecificSettings.ColumnNumberParameterIsUsed = labelViewForm.ColumnNumberParameterIsUsedForPrint();
			this.printManager.PrintSetup();
		}
		#endregion
		#region Edit menu
		private void barItemUndo_Click(object sender, System.EventArgs e)
		{
			// Checked again here because a shortcut can fire before UpdateUI has refreshed the
			// item state.
			if(xmlPropertyGrid1.CanUndo)
			{
				xmlPropertyGrid1.Undo();
			}
		}
		private void barItemUndo_UpdateUI(object sender, System.EventArgs e)
		{
			barItemUndo.Enabled = xmlPropertyGrid1.CanUndo;
		}
		private void barItemRedo_Click(object sender, System.EventArgs e)
		{
			if(xmlPropertyGrid1.CanRedo)
			{
				xmlPropertyGrid1.Redo();
			}
		}
		private void barItemRedo_UpdateUI(object sender, System.EventArgs e)
		{
			barItemRedo.Enabled = xmlPropertyGrid1.CanRedo;
		}
		#endregion
		#region View menu
		private void barItemPropertiesWindow_Click(object sender, System.EventArgs e)
		{
			// Toggles the grid's visibility, and activates it only when showing it, so hiding does
			// not try to focus a hidden control.
			bool bShow = !xmlPropertyGrid1.Visible;

			dockingManagerLE.SetDockVisibility(xmlPropertyGrid1, bShow);
			if (bShow)
			{
				dockingManagerLE.ActivateControl(xmlPropertyGrid1);
			}
		}
		private void barItemPropertiesWindow_UpdateUI(object sender, System.EventArgs e)
		{
			this.barItemPropertiesWindow.Checked = xmlPropertyGrid1.Visible;
			// The item is disabled while the grid is in auto-hide mode, so the toggle cannot act
			// on it then.
			this.barItemPropertiesWindow.Enabled = !dockingManagerLE.GetAutoHideMode(xmlPropertyGrid1);
		}
		#endregion		
		#region Help
		private void barItemHelpTopics_Click(object sender, System.EventArgs e)
		{
			// Nothing happens until a help manager has been assigned.
			if(helpManager==null)
			{
				return;
			}

			helpManager.ShowTopic(this,"TPC_LabelEditor_General");
		}
		#endregion	
		#region Dock management
		private void dockingManagerLE_DockAllow(object sender, DockAllowEventArgs arg)
		{
			// Refuses to dock into Fill over the form itself, which keeps the MDI client area free
			// for the view.
			if( (arg.DockStyle==DockingStyle.Fill)&&(arg.TargetControl == this) )
			{
				arg.Cancel = true;
			}
		}
		#endregion
		#endregion

		#region Methods
		private void ReadSettings()
        {
            
			try
			{
                // Any failure, such as a missing or unreadable file, is only traced, and the
                // fallback below supplies defaults.
                settings = (LESettings)ElveRo.PG5.Serialization.Serializer.Deserialize("LabelEditor.config");
			}
			catch
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning,"Warning : unable to read settings info.");
			}
	
			// if not yet loaded 
			if (settings == null)
			{
				settings = new LESettings();
			}
		}
		private void StoreSettings()
		{
			try
			{
				// A failure here is traced and swallowed, so the close goes on without a saved
				// layout.
				Serializer.Serialize("LabelEditor.config",settings);
			}
			catch
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning,"Warning : unable to store settings");
			}
		}
		private void UpdateDockLabels()
		{
			// The key is the control name plus "DOCKLABEL", so "xmlPropertyGrid1DOCKLABEL" is
			// looked up under "LabelsEditorMainForm". This replaces the fixed "Properties" label
			// set at design time.
			dockingManagerLE.SetDockLabel(xmlPropertyGrid1, languageManager.GetMessage(this.Name,xmlPropertyGrid1.Name + "DOCKLABEL"));
		}
        #endregion
        #region Document management
        /// <summary>
        /// Reports the view's original document, not its working copy, and false before any view
        /// exists.
        /// </summary>
        public bool IsDeviceDocumentModified()
		{
			if(labelViewForm==null)
			{
				return false;
			}
			return labelViewForm.OriginalDocumentModified;
		}
		/// <summary>
		/// Returns null when no view was created, for example when no label type was found.
		/// </summary>
		public XmlDocument GetXmlDeviceDocument()
		{
			if (labelViewForm==null)
			{
				return null;
			}
			return labelViewForm.OriginalDocument;
		}
		#endregion
		#region Language management
		public void SetLanguage()
		{
			// The manager is created once; later calls reuse it and only reapply the texts.
			if (languageManager == null)
			{
				languageManager = new LanguageManager(this);
			}

			languageManager.SetControlLanguage(this, this.mainFrameBarManagerLE, this.dockingManagerLE, null);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelsEditorMainForm));
			Syncfusion.Windows.Forms.Tools.CaptionButtonsCollection ccbxmlPropertyGrid1 = new Syncfusion.Windows.Forms.Tools.CaptionButtonsCollection();
			this.dockingManagerLE = new Syncfusion.Windows.Forms.Tools.DockingManager(this.components);
			this.xmlPropertyGrid1 = new ElveRo.PG5.XmlPropertyGrid.XmlPropertyGrid();
			this.mainFrameBarManagerLE = new Syncfusion.Windows.Forms.Tools.XPMenus.MainFrameBarManager(this);
			this.barMenu = new Syncfusion.Windows.Forms.Tools.XPMenus.Bar(this.mainFrameBarManagerLE, "Menu");
			this.parentBarItemFile = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
			this.barItemSave = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.barItemPrint = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.barItemPrintPreview = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.barItemPrintSetup = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.barItemClose = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.parentBarItemEdit = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
			this.barItemUndo = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.barItemRedo = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.parentBarItemView = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
			this.barItemPropertiesWindow = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.parentBarItemHelp = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
			this.barItemHelpTopics = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.barToolbar = new Syncfusion.Windows.Forms.Tools.XPMenus.Bar(this.mainFrameBarManagerLE, "Toolbar");
			this.imageListLE = new System.Windows.Forms.ImageList(this.components);
			this.statusBar1 = new ElveRo.PG5.StatusBarControl.StatusBar(this.components);
			((System.ComponentModel.ISupportInitialize)(this.dockingManagerLE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mainFrameBarManagerLE)).BeginInit();
			this.SuspendLayout();
			// 
			// dockingManagerLE
			// 
			this.dockingManagerLE.ActiveCaptionFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.dockingManagerLE.DockLayoutStream = ((System.IO.MemoryStream)(resources.GetObject("dockingManagerLE.DockLayoutStream")));
			this.dockingManagerLE.EnableContextMenu = false;
			this.dockingManagerLE.HostControl = this;
			this.dockingManagerLE.InActiveCaptionFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.dockingManagerLE.MenuButtonEnabled = false;
			this.dockingManagerLE.PersistState = true;
			this.dockingManagerLE.ShowIconInAutoHideContextMenu = false;
			this.dockingManagerLE.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2003;
			this.dockingManagerLE.DockAllow += new Syncfusion.Windows.Forms.Tools.DockAllowEventHandler(this.dockingManagerLE_DockAllow);
			this.dockingManagerLE.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Close, "CloseButton"));
			this.dockingManagerLE.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Pin, "PinButton"));
			this.dockingManagerLE.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Menu, "MenuButton"));
			this.dockingManagerLE.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Maximize, "MaximizeButton"));
			this.dockingManagerLE.SetDockLabel(this.xmlPropertyGrid1, "Properties");
			ccbxmlPropertyGrid1.MergeWith(this.dockingManagerLE.CaptionButtons, false);
			this.dockingManagerLE.SetCustomCaptionButtons(this.xmlPropertyGrid1, ccbxmlPropertyGrid1);
			this.dockingManagerLE.SetEnableDocking(this.xmlPropertyGrid1, true);
			// 
			// xmlPropertyGrid1
			// 
			this.xmlPropertyGrid1.HelpManager = null;
			this.xmlPropertyGrid1.Location = new System.Drawing.Point(1, 26);
			this.xmlPropertyGrid1.Name = "xmlPropertyGrid1";
			this.xmlPropertyGrid1.Size = new System.Drawing.Size(234, 395);
			this.xmlPropertyGrid1.TabIndex = 1;
			// 
			// mainFrameBarManagerLE
			// 
			this.mainFrameBarManagerLE.AllowUserRenaming = false;
			this.mainFrameBarManagerLE.BarPositionInfo = ((System.IO.MemoryStream)(resources.GetObject("mainFrameBarManagerLE.BarPositionInfo")));
			this.mainFrameBarManagerLE.Bars.Add(this.barMenu);
			this.mainFrameBarManagerLE.Bars.Add(this.barToolbar);
			this.mainFrameBarManagerLE.Categories.Add("File");
			this.mainFrameBarManagerLE.Categories.Add("Popup");
			this.mainFrameBarManagerLE.Categories.Add("Help");
			this.mainFrameBarManagerLE.Categories.Add("Edit");
			this.mainFrameBarManagerLE.Categories.Add("View");
			this.mainFrameBarManagerLE.CurrentBaseFormType = "";
			this.mainFrameBarManagerLE.EnableCustomizing = false;
			this.mainFrameBarManagerLE.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.mainFrameBarManagerLE.Form = this;
			this.mainFrameBarManagerLE.ImageList = this.imageListLE;
			this.mainFrameBarManagerLE.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.parentBarItemFile,
            this.barItemPrintSetup,
            this.parentBarItemHelp,
            this.barItemClose,
            this.parentBarItemEdit,
            this.barItemHelpTopics,
            this.barItemUndo,
            this.barItemRedo,
            this.barItemPrint,
            this.barItemPrintPreview,
            this.barItemSave,
            this.parentBarItemView,
            this.barItemPropertiesWindow});
			this.mainFrameBarManagerLE.ResetCustomization = false;
			this.mainFrameBarManagerLE.ShowItemsInCustomizationDialog = false;
			this.mainFrameBarManagerLE.Style = Syncfusion.Windows.Forms.VisualStyle.Office2003;
			// 
			// barMenu
			// 
			this.barMenu.AllowCustomizing = false;
			this.barMenu.BarName = "Menu";
			this.barMenu.BarStyle = ((Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle)(((((Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.AllowQuickCustomizing
            | Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.IsMainMenu)
            | Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.DrawDragBorder)
            | Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.RotateWhenVertical)
            | Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.Visible)));
			this.barMenu.Caption = "Menu";
			this.barMenu.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.parentBarItemFile,
            this.parentBarItemEdit,
            this.parentBarItemView,
            this.parentBarItemHelp});
			this.barMenu.Manager = this.mainFrameBarManagerLE;
			// 
			// parentBarItemFile
			// 
			this.parentBarItemFile.CategoryIndex = 1;
			this.parentBarItemFile.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.parentBarItemFile.ID = "File";
			this.parentBarItemFile.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemSave,
            this.barItemPrint,
            this.barItemPrintPreview,
            this.barItemPrintSetup,
            this.barItemClose});
			this.parentBarItemFile.SeparatorIndices.AddRange(new int[] {
            1,
            4});
			this.parentBarItemFile.Text = "File";
			this.parentBarItemFile.UpdateUIMFCStyle = true;
			// 
			// barItemSave
			// 
			this.barItemSave.CategoryIndex = 0;
			this.barItemSave.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.barItemSave.ID = "Save";
			this.barItemSave.Text = "Save...";
			this.barItemSave.Tooltip = "Save Labels into current device configuration.";
			this.barItemSave.UpdateUI += new System.EventHandler(this.barItemSave_UpdateUI);
			this.barItemSave.Click += new System.EventHandler(this.barItemSave_Click);
			// 
			// barItemPrint
			// 
			this.barItemPrint.CategoryIndex = 0;
			this.barItemPrint.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.barItemPrint.ID = "Print";
			this.barItemPrint.ImageIndex = 0;
			this.barItemPrint.Text = "Print ...";
			this.barItemPrint.UpdateUI += new System.EventHandler(this.barItemPrint_UpdateUI);
			this.barItemPrint.Click += new System.EventHandler(this.barItemPrint_Click);
			// 
			// barItemPrintPreview
			// 
			this.barItemPrintPreview.CategoryIndex = 0;
			this.barItemPrintPreview.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.barItemPrintPreview.ID = "PrintPreview";
			this.barItemPrintPreview.ImageIndex = 1;
			this.barItemPrintPreview.Text = "Print Preview ...";
			this.barItemPrintPreview.UpdateUI += new System.EventHandler(this.barItemPrintPreview_UpdateUI);
			this.barItemPrintPreview.Click += new System.EventHandler(this.barItemPrintPreview_Click);
			// 
			// barItemPrintSetup
			// 
			this.barItemPrintSetup.CategoryIndex = 0;
			this.barItemPrintSetup.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.barItemPrintSetup.ID = "PrintSettings";
			this.barItemPrintSetup.Text = "Print Setup...";
			this.barItemPrintSetup.UpdateUI += new System.EventHandler(this.barItemPrintSetup_UpdateUI);
			this.barItemPrintSetup.Click += new System.EventHandler(this.barItemPrintSetup_Click);
			// 
			// barItemClose
			// 
			this.barItemClose.CategoryIndex = 0;
			this.barItemClose.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.barItemClose.ID = "Close";
			this.barItemClose.Text = "Close";
			this.barItemClose.Click += new System.EventHandler(this.barItemClose_Click);
			// 
			// parentBarItemEdit
			// 
			this.parentBarItemEdit.CategoryIndex = 1;
			this.parentBarItemEdit.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.parentBarItemEdit.ID = "Edit";
			this.parentBarItemEdit.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemUndo,
            this.barItemRedo});
			this.parentBarItemEdit.Text = "Edit";
			this.parentBarItemEdit.UpdateUIMFCStyle = true;
			// 
			// barItemUndo
			// 
			this.barItemUndo.CategoryIndex = 3;
			this.barItemUndo.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.barItemUndo.Enabled = false;
			this.barItemUndo.ID = "Undo";
			this.barItemUndo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.barItemUndo.Text = "Undo";
			this.barItemUndo.UpdateUI += new System.EventHandler(this.barItemUndo_UpdateUI);
			this.barItemUndo.Click += new System.EventHandler(this.barItemUndo_Click);
			// 
			// barItemRedo
			// 
			this.barItemRedo.CategoryIndex = 3;
			this.barItemRedo.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.barItemRedo.ID = "Redo";
			this.barItemRedo.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
			this.barItemRedo.Text = "Redo";
			this.barItemRedo.UpdateUI += new System.EventHandler(this.barItemRedo_UpdateUI);
			this.barItemRedo.Click += new System.EventHandler(this.barItemRedo_Click);
			// 
			// parentBarItemView
			// 
			this.parentBarItemView.CategoryIndex = 1;
			this.parentBarItemView.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.parentBarItemView.ID = "View";
			this.parentBarItemView.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemPropertiesWindow});
			this.parentBarItemView.Text = "View";
			this.parentBarItemView.UpdateUIMFCStyle = true;
			// 
			// barItemPropertiesWindow
			// 
			this.barItemPropertiesWindow.CategoryIndex = 4;
			this.barItemPropertiesWindow.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.barItemPropertiesWindow.ID = "Properties Window";
			this.barItemPropertiesWindow.Shortcut = System.Windows.Forms.Shortcut.F7;
			this.barItemPropertiesWindow.Text = "Properties Window";
			this.barItemPropertiesWindow.UpdateUI += new System.EventHandler(this.barItemPropertiesWindow_UpdateUI);
			this.barItemPropertiesWindow.Click += new System.EventHandler(this.barItemPropertiesWindow_Click);
			// 
			// parentBarItemHelp
			// 
			this.parentBarItemHelp.CategoryIndex = 1;
			this.parentBarItemHelp.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.parentBarItemHelp.ID = "Help";
			this.parentBarItemHelp.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemHelpTopics});
			this.parentBarItemHelp.Text = "Help";
			this.parentBarItemHelp.UpdateUIMFCStyle = true;
			// 
			// barItemHelpTopics
			// 
			this.barItemHelpTopics.CategoryIndex = 2;
			this.barItemHelpTopics.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.barItemHelpTopics.ID = "Help Topics";
			this.barItemHelpTopics.Text = "Help Topics";
			this.barItemHelpTopics.Click += new System.EventHandler(this.barItemHelpTopics_Click);
			// 
			// barToolbar
			// 
			this.barToolbar.AllowCustomizing = false;
			this.barToolbar.BarName = "Toolbar";
			this.barToolbar.BarStyle = ((Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle)(((Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.DrawDragBorder
            | Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.RotateWhenVertical)
            | Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.Visible)));
			this.barToolbar.Caption = "Toolbar";
			this.barToolbar.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemPrint,
            this.barItemPrintPreview});
			this.barToolbar.Manager = this.mainFrameBarManagerLE;
			// 
			// imageListLE
			// 
			this.imageListLE.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLE.ImageStream")));
			this.imageListLE.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListLE.Images.SetKeyName(0, "printer.ico");
			this.imageListLE.Images.SetKeyName(1, "PrintPreview.ico");
			// 
			// statusBar1
			// 
			this.statusBar1.Font = new System.Drawing.Font("Tahoma", 8F);
			this.statusBar1.Location = new System.Drawing.Point(0, 473);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(854, 20);
			this.statusBar1.TabIndex = 7;
			this.statusBar1.Text = "statusBar1";
			// 
			// LabelsEditorMainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(854, 493);
			this.Controls.Add(this.statusBar1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.MinimizeBox = false;
			this.Name = "LabelsEditorMainForm";
			this.ShowInTaskbar = false;
			this.Text = "LabelEditorMainForm";
			this.Load += new System.EventHandler(this.LabelsEditorMainForm_Load);
			this.Shown += new System.EventHandler(this.LabelsEditorMainForm_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LabelsEditorMainForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.dockingManagerLE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mainFrameBarManagerLE)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
