using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;

using ElveRo.PG5.CommunicationWithSPM;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.ModuleLabelEditor;
using ElveRo.PG5.SelectorWindow;
using ElveRo.PG5.SettingsManagement;
using ElveRo.PG5.SNetConfigUpdater;
using ElveRo.PG5.SourceCodeCreater;
using ElveRo.PG5.XmlPropertyGrid;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// Main window of the device configurator: an MDI frame whose children are the device views (ViewForm), with the
	/// property, selector and message windows docked beside them and the menus of the commands. It serves a second
	/// start of the program (CommServer) and the project manager (WM_COPYDATA).
	/// </summary>
	public partial class MainForm : Form, ILanguage
	{
		public static TraceSwitch MainFormTraceSwitch = new TraceSwitch("MainFormTraceSwitch", "Main form trace switch");

		private const string sHELPTOPIC = "TPC_MainForm";
		private const string sDEVICE_EXTENSION = ".saiadev";
		private const string sDEVICE_FILTER = "Device configuration (*.saiadev)|*.saiadev|All files (*.*)|*.*";

		/// <summary>
		/// Set while the project manager closes the program: the views close without asking to save.
		/// </summary>
		public static bool bDiscardAllChangesAndClose;

		public LanguageManager languageManager;
		public HelpManager helpManager;
		public LanverexObjectManager objectManager;

		public SaveFileDialog saveFileDialog1;
		private OpenFileDialog openFileDialog1;
		public ElveRo.PG5.MessageWindow.MessageWindow messageWindow1;
		public ElveRo.PG5.SelectorWindow.SelectorWindow selectorWindow2;
		public ElveRo.PG5.XmlPropertyGrid.XmlPropertyGrid xmlPropertyGrid1;

		private System.ComponentModel.IContainer components;
		private DockingManager dockingManager1;
		private MainFrameBarManager mainFrameBarManager1;
		private Bar barMainMenu;
		private Bar barToolbar;
		private ParentBarItem parentBarItemFile;
		private BarItem barItemNew;
		private BarItem barItemOpen;
		private BarItem barItemClose;
		private BarItem barItemSave;
		private BarItem barItemSaveAs;
		private BarItem barItemSaveAsDefault;
		private BarItem barItemChangeDeviceType;
		private BarItem barItemExit;
		private ParentBarItem parentBarItemEdit;
		private BarItem barItemUndo;
		private BarItem barItemRedo;
		private BarItem barItemCut;
		private BarItem barItemCopy;
		private BarItem barItemPaste;
		private BarItem barItemDelete;
		private ParentBarItem parentBarItemDevice;
		private BarItem barItemValidate;
		private BarItem barItemUpload;
		private BarItem barItemDownload;
		private BarItem barItemLabelEditor;
		private ParentBarItem parentBarItemView;
		private BarItem barItemPropertiesWindow;
		private BarItem barItemSelectorWindow;
		private BarItem barItemMessageWindow;
		private ParentBarItem parentBarItemWindow;
		private BarItem barItemCascade;
		private BarItem barItemTile;
		private ParentBarItem parentBarItemHelp;
		private BarItem barItemHelpTopics;
		private BarItem barItemAbout;

		private CommServer commServer;
		private string sTitle;
		private int iNewDeviceCount;

		public MainForm()
		{
			InitializeComponent();
			SetLanguage();
			sTitle = Text;
			SettingsManager.Init(this, "ElveRo.PG5.DeviceConfigurator");

			helpManager = new HelpManager(Properties.Settings.Default.HelpFile, languageManager.CurrentLanguage);
			xmlPropertyGrid1.HelpManager = helpManager;
			messageWindow1.HelpManager = helpManager;
			selectorWindow2.HelpManager = helpManager;
			saveFileDialog1.Filter = openFileDialog1.Filter = sDEVICE_FILTER;
			saveFileDialog1.DefaultExt = sDEVICE_EXTENSION;
		}

		#region Properties

		/// <summary>Title of the program, for the message boxes.</summary>
		public string Title
		{
			get { return sTitle; }
		}

		/// <summary>The views are MDI windows of their own (no tabs).</summary>
		public bool TabbedMDIOn
		{
			get { return false; }
		}

		private ViewForm ActiveView
		{
			get { return ActiveMdiChild as ViewForm; }
		}

		#endregion

		#region Documents

		/// <summary>
		/// Opens a new device in a view. Without a device type the user picks one; with a file path the device is
		/// to be saved there.
		/// </summary>
		public void NewFile(string sFilePath, string sDeviceName)
		{
			if (string.IsNullOrEmpty(sDeviceName))
			{
				NewDeviceForm newDeviceForm = new NewDeviceForm(objectManager, GetDeviceCategories());
				newDeviceForm.HelpManager = helpManager;
				if (newDeviceForm.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(newDeviceForm.DeviceName))
				{
					return;
				}
				sDeviceName = newDeviceForm.DeviceName;
			}

			DevDocument document = new DevDocument(objectManager);
			if (!document.New(sDeviceName))
			{
				languageManager.Show(this, "@Device_TemplateFileNotFound", sDeviceName, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			string sViewTitle;
			if (string.IsNullOrEmpty(sFilePath))
			{
				sViewTitle = string.Format("{0}{1}", languageManager.GetMessage("@MainForm_NewDevice"), ++iNewDeviceCount);
			}
			else
			{
				document.filePath = sFilePath;
				sViewTitle = Path.GetFileName(sFilePath);
			}
			CreateView(document, sViewTitle);
			document.IsModified = true;
		}

		/// <summary>
		/// Opens a device file in a view, or brings its view to the front if it is open already. After an upload
		/// the file has been written anew: its old view is closed and the file opened again.
		/// </summary>
		public bool OpenFile(string sFilePath, bool bFromUpload)
		{
			sFilePath = Path.GetFullPath(sFilePath);
			ViewForm openView = FindView(sFilePath);
			if (openView != null)
			{
				if (!bFromUpload)
				{
					openView.Activate();
					return true;
				}
				openView.NotAskToSaveWhenModified = true;
				openView.Close();
			}

			DevDocument document = new DevDocument(objectManager);
			string sErrorID;
			if (!document.Open(sFilePath, out sErrorID))
			{
				languageManager.Show(this, sErrorID, sFilePath, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			string sUpdateMessage = document.UpdateProjectVersion(false);
			if (sUpdateMessage == "@File_FailedProjectVerToRecent" || sUpdateMessage == "@File_FailedToUpdateProject")
			{
				languageManager.Show(this, sUpdateMessage, sFilePath, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			CreateView(document, document.FileName);
			if (!string.IsNullOrEmpty(sUpdateMessage))
			{
				languageManager.Show(this, sUpdateMessage, sFilePath, Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			return true;
		}

		private ViewForm CreateView(DevDocument document, string sViewTitle)
		{
			document.SendFileModified = new DevDocument.SendFileStatusDelegate(SendFileModifiedToSPM);
			document.SendFileSaved = new DevDocument.SendFileStatusDelegate(SendFileSavedToSPM);
			return new ViewForm(this, document, sViewTitle);
		}

		private ViewForm FindView(string sFilePath)
		{
			foreach (Form form in MdiChildren)
			{
				ViewForm view = form as ViewForm;
				if (view != null && !string.IsNullOrEmpty(view.Document.FilePath) &&
					string.Compare(Path.GetFullPath(view.Document.FilePath), sFilePath, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return view;
				}
			}
			return null;
		}

		/// <summary>True if the device file is open in a view.</summary>
		public bool IsFileOpen(string sFilePath)
		{
			return FindView(Path.GetFullPath(sFilePath)) != null;
		}

		private string[] GetDeviceCategories()
		{
			return new string[] { SCC_Global.sCONTROLLER_CLASSIC, SCC_Global.sCONTROLLER_XX7, SCC_Global.sCONTROLLER_ETHERNETRIO,
				LanverexLib.IsBUESEnabled() ? SCC_Global.sCONTROLLER_BUES : null };
		}

		/// <summary>Asks whether the changes of the view are to be saved.</summary>
		public DialogResult AskSave(ViewForm view)
		{
			return languageManager.Show(this, "@MainForm_SaveChanges", view.Text.TrimEnd('*', ' '), Title,
				MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
		}

		/// <summary>
		/// The device holds errors or warnings (shown in the message window): asks whether to go on all the same.
		/// </summary>
		public bool ContinueAfterValidationFailed(string sTitle, ViewForm.DeviceValidationResult validationResult)
		{
			string sMessage = validationResult == ViewForm.DeviceValidationResult.Errors ? "@MainForm_ValidationErrors" : "@MainForm_ValidationWarnings";
			return languageManager.Show(this, sMessage, sTitle.TrimEnd('*', ' '), Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
		}

		/// <summary>Saves the device of the view in its file; false if it has none or is read-only.</summary>
		public bool SaveWithoutDialog(ViewForm view)
		{
			if (string.IsNullOrEmpty(view.Document.FilePath) || view.Document.ReadOnly)
			{
				return false;
			}
			return SaveDocument(view, view.Document.FilePath);
		}

		/// <summary>Saves the device of the view in a file the user chooses.</summary>
		public bool SaveAs(ViewForm view)
		{
			DevDocument document = view.Document;
			if (!string.IsNullOrEmpty(document.FilePath))
			{
				saveFileDialog1.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(document.FilePath));
				saveFileDialog1.FileName = Path.GetFileName(document.FilePath);
			}
			else
			{
				saveFileDialog1.FileName = view.Text.TrimEnd('*', ' ') + sDEVICE_EXTENSION;
			}
			if (saveFileDialog1.ShowDialog(this) != DialogResult.OK)
			{
				return false;
			}
			return SaveDocument(view, saveFileDialog1.FileName);
		}

		private bool SaveDocument(ViewForm view, string sFilePath)
		{
			view.SaveProperties();
			Cursor oldCursor = Cursor;
			Cursor = Cursors.WaitCursor;
			bool bSaved = view.Document.SaveAs(sFilePath);
			Cursor = oldCursor;
			if (!bSaved)
			{
				languageManager.Show(this, "@MainForm_SaveFailed", sFilePath, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			view.UpdateTitle();
			return true;
		}

		/// <summary>Validates the device of the view; asks whether to go on when it holds errors or warnings.</summary>
		private bool ValidateBeforeSave(ViewForm view)
		{
			ViewForm.DeviceValidationResult validationResult = view.ValidateDeviceConfiguration();
			return validationResult == ViewForm.DeviceValidationResult.Ok || ContinueAfterValidationFailed(view.Text, validationResult);
		}

		#endregion

		#region File menu

		private void barItemNew_Click(object sender, EventArgs e)
		{
			NewFile(null, null);
		}

		private void barItemOpen_Click(object sender, EventArgs e)
		{
			if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
			{
				OpenFile(openFileDialog1.FileName, false);
			}
		}

		private void barItemClose_Click(object sender, EventArgs e)
		{
			if (ActiveMdiChild != null)
			{
				ActiveMdiChild.Close();
			}
		}

		private void barItemSave_Click(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			if (view == null || !ValidateBeforeSave(view))
			{
				return;
			}
			if (!SaveWithoutDialog(view))
			{
				SaveAs(view);
			}
		}

		private void barItemSaveAs_Click(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			if (view != null && ValidateBeforeSave(view))
			{
				SaveAs(view);
			}
		}

		private void barItemSaveAsDefault_Click(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			if (view == null || !ValidateBeforeSave(view))
			{
				return;
			}
			view.SaveProperties();
			if (!view.Document.SaveAsDefault())
			{
				languageManager.Show(this, "@MainForm_SaveFailed", LanverexLib.GetDefaultDeviceConfigurationFilePath(), Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Changes the type of the active device: the user picks the new type, the modules of the old device are
		/// taken over where the new one has the slots.
		/// </summary>
		public void fileChangeDeviceType_Click(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			if (view == null || view.Document.ReadOnly)
			{
				return;
			}
			DevDocument oldDocument = view.Document;
			NewDeviceForm newDeviceForm = new NewDeviceForm(objectManager, GetDeviceCategories());
			newDeviceForm.DeviceName = oldDocument.DeviceName;
			newDeviceForm.HelpManager = helpManager;
			if (newDeviceForm.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(newDeviceForm.DeviceName) ||
				newDeviceForm.DeviceName == oldDocument.DeviceName)
			{
				return;
			}
			view.SaveProperties();
			DevDocument newDocument = new DevDocument(objectManager);
			if (!newDocument.New(newDeviceForm.DeviceName))
			{
				languageManager.Show(this, "@Device_TemplateFileNotFound", newDeviceForm.DeviceName, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			newDocument.UpdateNewDeviceType(oldDocument);
			// the modules of the old device that found no place in the new one are told
			StringBuilder notKept = new StringBuilder();
			foreach (System.Xml.XmlNode xObject in oldDocument.XmlDoc.SelectNodes("LanverexObjectData/Object/SlotList/Category/Slot/Object[@name!='' and @name!='reserved']"))
			{
				string sSlot = xObject.ParentNode.ParentNode.Attributes["name"].Value + "']/Slot[@name='" + xObject.ParentNode.Attributes["name"].Value;
				if (newDocument.XmlDoc.SelectSingleNode("LanverexObjectData/Object/SlotList/Category[@name='" + sSlot + "']/Object[@name='" + xObject.Attributes["name"].Value + "']") == null &&
					!objectManager.IsFixedSlot(oldDocument.DeviceName, sSlot.Replace("']/Slot[@name='", ".")))
					notKept.AppendLine(objectManager.GetObjectData(xObject.Attributes["name"].Value).Desc);
			}
			if (notKept.Length > 0)
			{
				languageManager.Show(this, "@MainForm_ModulesNotKept", notKept.ToString(), Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			newDocument.filePath = oldDocument.FilePath;
			newDocument.SendFileModified = oldDocument.SendFileModified;
			newDocument.SendFileSaved = oldDocument.SendFileSaved;
			view.ChangeDeviceAfterUserCommand(newDocument);
			newDocument.IsModified = true;
		}

		private void barItemExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void DocumentCommand_UpdateUI(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			((BarItem)sender).Enabled = view != null;
			barItemChangeDeviceType.Enabled = view != null && !view.Document.ReadOnly;
		}

		#endregion

		#region Edit menu

		private bool PropertyWindowHasFocus
		{
			get { return xmlPropertyGrid1.ContainsFocus; }
		}

		private void barItemUndo_Click(object sender, EventArgs e)
		{
			string sAction;
			if (PropertyWindowHasFocus && xmlPropertyGrid1.CanUndo)
			{
				xmlPropertyGrid1.Undo();
			}
			else if (ActiveView != null && ActiveView.CanUndo(out sAction))
			{
				ActiveView.Undo();
			}
		}

		private void barItemRedo_Click(object sender, EventArgs e)
		{
			string sAction;
			if (PropertyWindowHasFocus && xmlPropertyGrid1.CanRedo)
			{
				xmlPropertyGrid1.Redo();
			}
			else if (ActiveView != null && ActiveView.CanRedo(out sAction))
			{
				ActiveView.Redo();
			}
		}

		private void barItemCutCopy_Click(object sender, EventArgs e)
		{
			if (ActiveView != null)
			{
				ActiveView.EditCutCopy_Click(sender, e);
			}
		}

		private void barItemPaste_Click(object sender, EventArgs e)
		{
			if (ActiveView != null)
			{
				ActiveView.EditPaste_Click(sender, e);
			}
		}

		private void barItemDelete_Click(object sender, EventArgs e)
		{
			if (ActiveView != null)
			{
				ActiveView.EditDelete_Click(sender, e);
			}
		}

		private void EditMenu_UpdateUI(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			string sAction;
			barItemUndo.Enabled = (PropertyWindowHasFocus && xmlPropertyGrid1.CanUndo) || (view != null && view.CanUndo(out sAction));
			barItemRedo.Enabled = (PropertyWindowHasFocus && xmlPropertyGrid1.CanRedo) || (view != null && view.CanRedo(out sAction));
			barItemCut.Enabled = barItemDelete.Enabled = view != null && view.EditCutDelete_Enabled();
			barItemCopy.Enabled = view != null && view.EditCopy_Enabled();
			barItemPaste.Enabled = view != null && view.EditPaste_Enabled();
		}

		#endregion

		#region Device menu

		private void barItemValidate_Click(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			if (view != null && view.ValidateDeviceConfiguration() == ViewForm.DeviceValidationResult.Ok)
			{
				messageWindow1.ClearList();
				languageManager.Show(this, "@MainForm_ValidationOk", view.Text.TrimEnd('*', ' '), Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>Saved device with its settings file (.5hw): needed to upload or download.</summary>
		private bool SavedForUpDownload(ViewForm view)
		{
			if (view.Document.IsModified || string.IsNullOrEmpty(view.Document.FilePath))
			{
				if (!ValidateBeforeSave(view) || (!SaveWithoutDialog(view) && !SaveAs(view)))
				{
					return false;
				}
			}
			return true;
		}

		private void barItemUpload_Click(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			if (view == null || !SavedForUpDownload(view))
			{
				return;
			}
			DevDocument document = view.Document;
			string sDirectory = Path.GetDirectoryName(Path.GetFullPath(document.FilePath));
			UploadForm uploadForm = new UploadForm(LanverexLib.ChangeFileExtension(document.FilePath, ".5hw"), document.FilePath,
				Path.Combine(sDirectory, SCC_Global.sSOURCEFILECFGINI_NAME), Path.Combine(sDirectory, "OnboardSysInfo.ini"), objectManager);
			uploadForm.HelpManager = helpManager;
			if (uploadForm.ShowDialog(this) == DialogResult.OK && uploadForm.DeviceDocument != null)
			{
				DevDocument newDocument = uploadForm.DeviceDocument;
				newDocument.filePath = document.FilePath;
				newDocument.SendFileModified = document.SendFileModified;
				newDocument.SendFileSaved = document.SendFileSaved;
				view.ChangeDeviceAfterUpload(newDocument);
				newDocument.IsModified = true;
			}
		}

		private void barItemDownload_Click(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			if (view == null || !SavedForUpDownload(view))
			{
				return;
			}
			DevDocument document = view.Document;
			DownloadForm downloadForm = new DownloadForm(document.FilePath, LanverexLib.ChangeFileExtension(document.FilePath, ".5hw"), document.GetDeviceElement());
			downloadForm.HelpManager = helpManager;
			downloadForm.ShowDialog(this);
		}

		private void barItemLabelEditor_Click(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			if (view == null)
			{
				return;
			}
			view.SaveProperties();
			DevDocument document = view.Document;
			LabelsEditorMainForm labelsEditor = new LabelsEditorMainForm(document.XmlDoc, objectManager, document.FilePath,
				document.IsModified, document.ReadOnly);
			labelsEditor.HelpManager = helpManager;
			labelsEditor.ShowDialog(this);
			if (labelsEditor.IsDeviceDocumentModified() && labelsEditor.GetXmlDeviceDocument() != null)
			{
				DevDocument newDocument = new DevDocument(objectManager);
				newDocument.New(document.DeviceName);
				newDocument.XmlDoc = labelsEditor.GetXmlDeviceDocument();
				newDocument.filePath = document.FilePath;
				newDocument.SendFileModified = document.SendFileModified;
				newDocument.SendFileSaved = document.SendFileSaved;
				view.ChangeDeviceAfterLabelEdition(newDocument);
				newDocument.IsModified = true;
			}
		}

		#endregion

		#region View and window menus

		/// <summary>Shows the property window and gives it the focus.</summary>
		public void ShowAndActivatePropertyWindow()
		{
			dockingManager1.SetDockVisibility(xmlPropertyGrid1, true);
			dockingManager1.ActivateControl(xmlPropertyGrid1);
		}

		private void ToggleDockedWindow(Control control)
		{
			bool bShow = !control.Visible;
			dockingManager1.SetDockVisibility(control, bShow);
			if (bShow)
			{
				dockingManager1.ActivateControl(control);
			}
		}

		private void barItemPropertiesWindow_Click(object sender, EventArgs e)
		{
			ToggleDockedWindow(xmlPropertyGrid1);
		}

		private void barItemSelectorWindow_Click(object sender, EventArgs e)
		{
			ToggleDockedWindow(selectorWindow2);
		}

		private void barItemMessageWindow_Click(object sender, EventArgs e)
		{
			ToggleDockedWindow(messageWindow1);
		}

		private void ViewMenu_UpdateUI(object sender, EventArgs e)
		{
			barItemPropertiesWindow.Checked = xmlPropertyGrid1.Visible;
			barItemSelectorWindow.Checked = selectorWindow2.Visible;
			barItemMessageWindow.Checked = messageWindow1.Visible;
		}

		private void barItemCascade_Click(object sender, EventArgs e)
		{
			LayoutMdi(MdiLayout.Cascade);
		}

		private void barItemTile_Click(object sender, EventArgs e)
		{
			LayoutMdi(MdiLayout.TileHorizontal);
		}

		/// <summary>Labels of the docked windows in the current language.</summary>
		public void UpdateDockLabel()
		{
			foreach (Control control in new Control[] { xmlPropertyGrid1, selectorWindow2, messageWindow1 })
			{
				dockingManager1.SetDockLabel(control, languageManager.GetMessage(Name, control.Name + "DOCKLABEL"));
			}
		}

		#endregion

		#region Help menu

		private void barItemHelpTopics_Click(object sender, EventArgs e)
		{
			helpManager.ShowTopic(this, sHELPTOPIC);
		}

		private void barItemAbout_Click(object sender, EventArgs e)
		{
			AboutForm aboutForm = new AboutForm();
			aboutForm.LinkLanverex = Properties.Settings.Default.LanverexLink;
			aboutForm.IExplorer = Properties.Settings.Default.InternetExplorer;
			aboutForm.ShowDialog(this);
		}

		private void MainForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			helpManager.ShowTopic(this, sHELPTOPIC);
			hlpevent.Handled = true;
		}

		#endregion

		#region Docked windows

		private void selectorWindow2_DoubleClickEvent(object sender, SelectorEventArgs e)
		{
			if (ActiveView != null && e.ObjectData != null)
			{
				ActiveView.SelectorDoubleClick(e.ObjectData);
			}
		}

		/// <summary>A property of the selected module changed in the property window: it goes into the device.</summary>
		private void xmlPropertyGrid1_PropertyValueChanged(object sender, XmlPropertyChangedEventArgs e)
		{
			ViewForm view = ActiveView;
			if (view == null || view.Document.ReadOnly)
			{
				return;
			}
			view.PropertiesModified = true;
			view.SaveProperties();
			view.Document.IsModified = true;
		}

		/// <summary>
		/// The property window was left: the messages of the module's property validation script (values it
		/// refuses) go into the message window.
		/// </summary>
		private void xmlPropertyGrid1_ValidationErrorHandler(object sender, PropertyValidationErrorEventArgs e)
		{
			messageWindow1.ClearList();
			messageWindow1.SetMessages(e.Messages);
		}

		private void dockingManager1_DockAllow(object sender, DockAllowEventArgs arg)
		{
			// the MDI client area stays free for the views
			if (arg.DockStyle == DockingStyle.Fill && arg.TargetControl == this)
			{
				arg.Cancel = true;
			}
		}

		#endregion

		#region Start and close

		private void MainForm_Load(object sender, EventArgs e)
		{
			// a second start of the program hands its arguments over to this one
			commServer = new CommServer();
			commServer.OpenFileDelegate += new OpenFileHandlerDelegate(CommServer_OpenFile);
			commServer.OpenFileWithOptionDelegate += new OpenFileWithOptionDelegate(CommServer_OpenFileWithOption);
			commServer.UpdateSNetConfig += new UpdateSNetConfigDelegate(CommServer_UpdateSNetConfig);
			commServer.FileAlreadyOpenDelegate += new CheckIfFileAlreadyOpenDelegate(CommServer_IsFileOpen);
			commServer.Start();
		}

		private void CommServer_OpenFile(string sFilePath)
		{
			BeginInvoke(new MethodInvoker(delegate { Activate(); OpenFile(sFilePath, false); }));
		}

		private void CommServer_OpenFileWithOption(string sFilePath, string sOption)
		{
			BeginInvoke(new MethodInvoker(delegate { Activate(); Program.HandOver(sFilePath, sOption); }));
		}

		private void CommServer_UpdateSNetConfig(string sSNetFilePath)
		{
			BeginInvoke(new MethodInvoker(delegate { new UpdateSNetCommandManager().UpdateInViewOrFiles(sSNetFilePath, MdiChildren); }));
		}

		private bool CommServer_IsFileOpen(string sFilePath)
		{
			return (bool)Invoke(new Func<bool>(delegate { return IsFileOpen(sFilePath); }));
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// the views ask to save their changes (unless the project manager discards them)
			foreach (Form child in MdiChildren)
			{
				child.Close();
				if (!child.IsDisposed && child.Visible)
				{
					e.Cancel = true;
					return;
				}
			}
		}

		#endregion

		#region Project manager

		/// <summary>
		/// Messages of the project manager (WM_COPYDATA with a DATASTRUCT): close the program, is a device open,
		/// save a device. The answer goes back as the message result (WindowMessageResult).
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == CW_Global.WM_COPYDATA && m.LParam != IntPtr.Zero)
			{
				COPYDATASTRUCT copyData = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
				if (copyData.lpData != IntPtr.Zero && copyData.cbData >= Marshal.SizeOf(typeof(DATASTRUCT)))
				{
					DATASTRUCT data = (DATASTRUCT)Marshal.PtrToStructure(copyData.lpData, typeof(DATASTRUCT));
					string sFilePath = Encoding.Unicode.GetString(data.XMLFileFullPath).TrimEnd('\0');
					m.Result = (IntPtr)(int)OnMessageFromSPM(this, new MessageFromSPMEventArg(data.iMessageID, sFilePath));
					return;
				}
			}
			base.WndProc(ref m);
		}

		private WindowMessageResult OnMessageFromSPM(object sender, MessageFromSPMEventArg args)
		{
			Trace.WriteLineIf(MainFormTraceSwitch.TraceVerbose, string.Format("Verbose: message {0} from the project manager ('{1}').", args.MessageID, args.FilePath));
			switch (args.MessageID)
			{
				case CW_Global.iMSG_CLOSE:
					bDiscardAllChangesAndClose = true;
					BeginInvoke(new MethodInvoker(Close));
					return WindowMessageResult.OK;
				case CW_Global.iMSG_ISDEVICEOPEN:
					ViewForm openView = string.IsNullOrEmpty(args.FilePath) ? null : FindView(Path.GetFullPath(args.FilePath));
					if (openView == null)
						return WindowMessageResult.NO;
					return openView.Document.IsModified ? WindowMessageResult.MODIFIED : WindowMessageResult.YES;
				case CW_Global.iMSG_SAVEDEVICE:
					ViewForm view = string.IsNullOrEmpty(args.FilePath) ? null : FindView(Path.GetFullPath(args.FilePath));
					if (view == null)
						return WindowMessageResult.NO;
					return SaveWithoutDialog(view) ? WindowMessageResult.OK : WindowMessageResult.ERROR;
				default:
					return WindowMessageResult.ERROR;
			}
		}

		private void SendFileModifiedToSPM(string sFilePath)
		{
			SendToSPM(CW_Global.iMSG_FILEMODIFIED, sFilePath);
		}

		private void SendFileSavedToSPM(string sFilePath)
		{
			SendToSPM(CW_Global.iMSG_FILESAVED, sFilePath);
		}

		/// <summary>
		/// Tells the project manager that a device file changed state. Without its window (or without the Windows
		/// messages, as under Mono) there is nobody to tell.
		/// </summary>
		private void SendToSPM(int iMessageID, string sFilePath)
		{
			if (string.IsNullOrEmpty(sFilePath))
			{
				return;
			}
			try
			{
				IntPtr hSPMWindow = Win32Class.FindWindow(CW_Global.sSPMWINDOW, null);
				if (hSPMWindow == IntPtr.Zero)
				{
					return;
				}
				DATASTRUCT data = new DATASTRUCT();
				data.iMessageID = (uint)iMessageID;
				data.XMLFileFullPath = new byte[1024];
				byte[] path = Encoding.Unicode.GetBytes(Path.GetFullPath(sFilePath));
				Array.Copy(path, data.XMLFileFullPath, Math.Min(path.Length, data.XMLFileFullPath.Length - 2));
				IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DATASTRUCT)));
				try
				{
					Marshal.StructureToPtr(data, pData, false);
					COPYDATASTRUCT copyData = new COPYDATASTRUCT();
					copyData.dwData = BitConverter.ToUInt32(Encoding.ASCII.GetBytes(CW_Global.sAPPLICATION_ID), 0);
					copyData.cbData = (uint)Marshal.SizeOf(typeof(DATASTRUCT));
					copyData.lpData = pData;
					Win32Class.SendMessageCOPYDATA(hSPMWindow, CW_Global.WM_COPYDATA, Handle, ref copyData);
				}
				finally
				{
					Marshal.FreeHGlobal(pData);
				}
			}
			catch (Exception exp)
			{
				// no Windows messages here (DllNotFoundException, EntryPointNotFoundException)
				Trace.WriteLineIf(MainFormTraceSwitch.TraceInfo, string.Format("Info: project manager not told ({0}).", exp.Message));
			}
		}

		#endregion

		#region Language

		public void SetLanguage()
		{
			if (languageManager == null)
			{
				languageManager = new LanguageManager(this);
			}
			languageManager.SetControlLanguage(this, mainFrameBarManager1, dockingManager1, null);
		}

		#endregion

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private BarItem CreateBarItem(string sID, string sText, Shortcut shortcut, EventHandler click)
		{
			BarItem barItem = new BarItem();
			barItem.ID = sID;
			barItem.Text = sText;
			barItem.Shortcut = shortcut;
			barItem.Click += click;
			return barItem;
		}

		private ParentBarItem CreateParentBarItem(string sID, string sText, EventHandler updateUI, params BarItem[] items)
		{
			ParentBarItem parentBarItem = new ParentBarItem();
			parentBarItem.ID = sID;
			parentBarItem.Text = sText;
			parentBarItem.Items.AddRange(items);
			parentBarItem.UpdateUIMFCStyle = true;
			if (updateUI != null)
			{
				foreach (BarItem item in items)
				{
					item.UpdateUI += updateUI;
				}
			}
			return parentBarItem;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.dockingManager1 = new DockingManager(this.components);
			this.mainFrameBarManager1 = new MainFrameBarManager(this);
			this.xmlPropertyGrid1 = new ElveRo.PG5.XmlPropertyGrid.XmlPropertyGrid();
			this.selectorWindow2 = new ElveRo.PG5.SelectorWindow.SelectorWindow();
			this.messageWindow1 = new ElveRo.PG5.MessageWindow.MessageWindow();
			this.saveFileDialog1 = new SaveFileDialog();
			this.openFileDialog1 = new OpenFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.dockingManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mainFrameBarManager1)).BeginInit();
			this.SuspendLayout();
			this.IsMdiContainer = true;

			// File
			this.barItemNew = CreateBarItem("New", "&New...", Shortcut.CtrlN, new EventHandler(this.barItemNew_Click));
			this.barItemOpen = CreateBarItem("Open", "&Open...", Shortcut.CtrlO, new EventHandler(this.barItemOpen_Click));
			this.barItemClose = CreateBarItem("Close", "&Close", Shortcut.None, new EventHandler(this.barItemClose_Click));
			this.barItemSave = CreateBarItem("Save", "&Save", Shortcut.CtrlS, new EventHandler(this.barItemSave_Click));
			this.barItemSaveAs = CreateBarItem("SaveAs", "Save &As...", Shortcut.None, new EventHandler(this.barItemSaveAs_Click));
			this.barItemSaveAsDefault = CreateBarItem("SaveAsDefault", "Save as &Default", Shortcut.None, new EventHandler(this.barItemSaveAsDefault_Click));
			this.barItemChangeDeviceType = CreateBarItem("ChangeDeviceType", "C&hange Device Type...", Shortcut.None, new EventHandler(this.fileChangeDeviceType_Click));
			this.barItemPrintSetup = CreateBarItem("PrintSetup", "Page Set&up...", Shortcut.None, new EventHandler(this.barItemPrintSetup_Click));
			this.barItemPrintPreview = CreateBarItem("PrintPreview", "Print Pre&view", Shortcut.None, new EventHandler(this.barItemPrintPreview_Click));
			this.barItemPrint = CreateBarItem("Print", "&Print...", Shortcut.CtrlP, new EventHandler(this.barItemPrint_Click));
			this.barItemExit = CreateBarItem("Exit", "E&xit", Shortcut.None, new EventHandler(this.barItemExit_Click));
			this.parentBarItemFile = CreateParentBarItem("File", "&File", null, this.barItemNew, this.barItemOpen, this.barItemClose,
				this.barItemSave, this.barItemSaveAs, this.barItemSaveAsDefault, this.barItemChangeDeviceType,
				this.barItemPrintSetup, this.barItemPrintPreview, this.barItemPrint, this.barItemExit);
			this.parentBarItemFile.SeparatorIndices.AddRange(new int[] { 3, 6, 7, 10 });
			foreach (BarItem item in new BarItem[] { this.barItemClose, this.barItemSave, this.barItemSaveAs, this.barItemSaveAsDefault, this.barItemChangeDeviceType,
				this.barItemPrintPreview, this.barItemPrint })
			{
				item.UpdateUI += new EventHandler(this.DocumentCommand_UpdateUI);
			}

			// Edit
			this.barItemUndo = CreateBarItem("Undo", "&Undo", Shortcut.CtrlZ, new EventHandler(this.barItemUndo_Click));
			this.barItemRedo = CreateBarItem("Redo", "&Redo", Shortcut.CtrlY, new EventHandler(this.barItemRedo_Click));
			this.barItemCut = CreateBarItem("Cut", "Cu&t", Shortcut.CtrlX, new EventHandler(this.barItemCutCopy_Click));
			this.barItemCopy = CreateBarItem("Copy", "&Copy", Shortcut.CtrlC, new EventHandler(this.barItemCutCopy_Click));
			this.barItemPaste = CreateBarItem("Paste", "&Paste", Shortcut.CtrlV, new EventHandler(this.barItemPaste_Click));
			this.barItemDelete = CreateBarItem("Delete", "&Delete", Shortcut.Del, new EventHandler(this.barItemDelete_Click));
			this.parentBarItemEdit = CreateParentBarItem("Edit", "&Edit", new EventHandler(this.EditMenu_UpdateUI), this.barItemUndo, this.barItemRedo,
				this.barItemCut, this.barItemCopy, this.barItemPaste, this.barItemDelete);
			this.parentBarItemEdit.SeparatorIndices.Add(2);

			// Device
			this.barItemValidate = CreateBarItem("Validate", "&Validate", Shortcut.F8, new EventHandler(this.barItemValidate_Click));
			this.barItemUpload = CreateBarItem("Upload", "&Upload Configuration...", Shortcut.None, new EventHandler(this.barItemUpload_Click));
			this.barItemDownload = CreateBarItem("Download", "&Download Configuration...", Shortcut.None, new EventHandler(this.barItemDownload_Click));
			this.barItemLabelEditor = CreateBarItem("LabelEditor", "&Label Editor...", Shortcut.None, new EventHandler(this.barItemLabelEditor_Click));
			this.parentBarItemDevice = CreateParentBarItem("Device", "&Device", new EventHandler(this.DocumentCommand_UpdateUI), this.barItemValidate,
				this.barItemUpload, this.barItemDownload, this.barItemLabelEditor);
			this.parentBarItemDevice.SeparatorIndices.AddRange(new int[] { 1, 3 });

			// View
			this.barItemPropertiesWindow = CreateBarItem("PropertiesWindow", "&Properties Window", Shortcut.F4, new EventHandler(this.barItemPropertiesWindow_Click));
			this.barItemSelectorWindow = CreateBarItem("SelectorWindow", "&Selector Window", Shortcut.None, new EventHandler(this.barItemSelectorWindow_Click));
			this.barItemMessageWindow = CreateBarItem("MessageWindow", "&Message Window", Shortcut.None, new EventHandler(this.barItemMessageWindow_Click));
			this.parentBarItemView = CreateParentBarItem("View", "&View", new EventHandler(this.ViewMenu_UpdateUI), this.barItemPropertiesWindow,
				this.barItemSelectorWindow, this.barItemMessageWindow);

			// Window
			this.barItemCascade = CreateBarItem("Cascade", "&Cascade", Shortcut.None, new EventHandler(this.barItemCascade_Click));
			this.barItemTile = CreateBarItem("Tile", "&Tile", Shortcut.None, new EventHandler(this.barItemTile_Click));
			this.parentBarItemWindow = CreateParentBarItem("Window", "&Window", null, this.barItemCascade, this.barItemTile);

			// Help
			this.barItemHelpTopics = CreateBarItem("HelpTopics", "&Help Topics", Shortcut.F1, new EventHandler(this.barItemHelpTopics_Click));
			this.barItemAbout = CreateBarItem("About", "&About...", Shortcut.None, new EventHandler(this.barItemAbout_Click));
			this.parentBarItemHelp = CreateParentBarItem("Help", "&Help", null, this.barItemHelpTopics, this.barItemAbout);

			// mainFrameBarManager1
			this.barMainMenu = new Bar(this.mainFrameBarManager1, "MainMenu");
			this.barMainMenu.BarStyle = BarStyle.IsMainMenu | BarStyle.Visible;
			this.barMainMenu.Items.AddRange(new BarItem[] { this.parentBarItemFile, this.parentBarItemEdit, this.parentBarItemDevice,
				this.parentBarItemView, this.parentBarItemWindow, this.parentBarItemHelp });
			this.barToolbar = new Bar(this.mainFrameBarManager1, "Toolbar");
			this.barToolbar.BarStyle = BarStyle.Visible;
			this.barToolbar.Items.AddRange(new BarItem[] { this.barItemNew, this.barItemOpen, this.barItemSave, this.barItemValidate });
			this.mainFrameBarManager1.Bars.Add(this.barMainMenu);
			this.mainFrameBarManager1.Bars.Add(this.barToolbar);
			foreach (ParentBarItem parent in new ParentBarItem[] { this.parentBarItemFile, this.parentBarItemEdit, this.parentBarItemDevice,
				this.parentBarItemView, this.parentBarItemWindow, this.parentBarItemHelp })
			{
				this.mainFrameBarManager1.Items.Add(parent);
				this.mainFrameBarManager1.Items.AddRange(parent.Items.ToArray());
			}
			this.mainFrameBarManager1.EnableCustomizing = false;
			this.mainFrameBarManager1.Form = this;

			// docked windows
			this.xmlPropertyGrid1.Name = "xmlPropertyGrid1";
			this.xmlPropertyGrid1.Size = new System.Drawing.Size(280, 400);
			this.xmlPropertyGrid1.PropertyValueChanged += new ElveRo.PG5.XmlPropertyGrid.XmlPropertyGrid.DelegatePropertyValueChanged(this.xmlPropertyGrid1_PropertyValueChanged);
			this.xmlPropertyGrid1.ValidationErrorHandler += new ElveRo.PG5.XmlPropertyGrid.XmlPropertyGrid.DelegateValidationErrorHandler(this.xmlPropertyGrid1_ValidationErrorHandler);
			this.selectorWindow2.Name = "selectorWindow2";
			this.selectorWindow2.Size = new System.Drawing.Size(240, 400);
			this.selectorWindow2.DoubleClickEvent += new ElveRo.PG5.SelectorWindow.SelectorWindow.SelectorDoubleClickEvent(this.selectorWindow2_DoubleClickEvent);
			this.messageWindow1.Name = "messageWindow1";
			this.messageWindow1.Size = new System.Drawing.Size(600, 140);
			this.dockingManager1.HostControl = this;
			this.dockingManager1.DockAllow += new DockAllowEventHandler(this.dockingManager1_DockAllow);
			this.dockingManager1.SetDockLabel(this.xmlPropertyGrid1, "Properties");
			this.dockingManager1.SetDockLabel(this.selectorWindow2, "Selector");
			this.dockingManager1.SetDockLabel(this.messageWindow1, "Messages");
			this.dockingManager1.DockControl(this.xmlPropertyGrid1, this, DockingStyle.Right, 280);
			this.dockingManager1.DockControl(this.selectorWindow2, this, DockingStyle.Left, 240);
			this.dockingManager1.DockControl(this.messageWindow1, this, DockingStyle.Bottom, 140);

			// MainForm
			this.ClientSize = new System.Drawing.Size(1024, 700);
			this.Name = "MainForm";
			this.StartPosition = FormStartPosition.WindowsDefaultBounds;
			this.Text = "Device Configurator";
			this.Load += new EventHandler(this.MainForm_Load);
			this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
			this.HelpRequested += new HelpEventHandler(this.MainForm_HelpRequested);
			((System.ComponentModel.ISupportInitialize)(this.dockingManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mainFrameBarManager1)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
