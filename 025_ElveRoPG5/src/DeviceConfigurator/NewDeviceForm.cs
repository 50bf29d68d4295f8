/*
 * Builds a modal dialog that lists device templates from the object manager, grouped under their
 * parent devices, preselects one device on load and returns the chosen template name through
 * DeviceName. The constructor fills the selector tree once. Load restores the saved size, centers
 * the dialog on its owner and picks the first selection. OK or a double-click stores the selected
 * name and closes the dialog, and FormClosing then saves that name and the dialog size through
 * SettingsManager. Help from the button, F1 or the selector shows one topic, and does nothing
 * until HelpManager is assigned.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using ElveRo.PG5.SelectorWindow;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.SettingsManagement;

namespace ElveRo.PG5.DeviceConfigurator
{
	public class NewDeviceForm : System.Windows.Forms.Form, ILanguage
	{
		#region "Constants"

		private const string sSETTING_NEWDEVICEDLGSIZE	= "newdevicedlgsize";
		private const string sSETTING_LASTNEWDEVICE	= "lastnewdevice";

		private const string sHELPTOPIC = "TPC_NewDeviceForm";

		#endregion

		#region "Trace switches"

		public TraceSwitch NewDeviceFormSwitch = new TraceSwitch("NewDeviceFormSwitch", "New device form trace switch");

		#endregion

		#region "Constructor"

		/// <summary>
		/// Templates from every requested category are merged into one list, and null or empty
		/// category names are skipped. When nothing is found, the tree stays empty, OK is disabled
		/// and DevicesListAvailable reports false, which also stops FormClosing from saving a last
		/// device.
		/// </summary>
		public NewDeviceForm(LanverexObjectManager objectManager, string[] sObjectCategories)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Set dialog language
			SetLanguage();
			// Remove copy menu item from device configurator selector window
			selectorWindow2.AllowCopy = false;
			// Populate the new device form with all the categories defined on the form constructor parameter
			ArrayList xmlObjectsTmplArray = new ArrayList();
			foreach (string sCategory in sObjectCategories)
			{
				if (string.IsNullOrEmpty(sCategory))
					continue;
				ArrayList xmlObjectsTmplArray1 = objectManager.GetMultipleObjectsData(null, sCategory);
				xmlObjectsTmplArray.AddRange(xmlObjectsTmplArray1);
			}
			// If the category is not available, display a warning and disable OK button
			if ((xmlObjectsTmplArray == null) || (xmlObjectsTmplArray.Count == 0))
			{
				Trace.WriteLineIf(NewDeviceFormSwitch.TraceWarning, "Warning: No controller device found in object manager !");
				bDevicesListAvailable = false;
				buttonOK.Enabled = false;
				return;
			}
			bDevicesListAvailable = true;

			// BeginUpdate and EndUpdate bracket the bulk insert, and the early return above
			// happens before BeginUpdate, so the pair stays balanced.
			selectorWindow2.BeginUpdate();

			for (int iObj = 0; iObj < xmlObjectsTmplArray.Count; iObj++)
			{
				LanverexObjectData dataObjectTemplate = (LanverexObjectData)xmlObjectsTmplArray[iObj];
				string sParentDevice;
				try
				{
					// The parent device name is the part of the template name before the first
					// dot, so "abc.def.ghi" gives "abc". For a name without a dot, IndexOf returns
					// -1, Substring throws and the template is skipped.
					sParentDevice = dataObjectTemplate.Name.Substring(0, dataObjectTemplate.Name.IndexOf("."));
				}
				catch
				{
					continue;
				}
				// Templates whose parent is not a known object are left out of the tree.
				LanverexObjectData devTempDevice = objectManager.GetObjectData(sParentDevice);
				if (devTempDevice == null)
					continue;
				// A category node is created the first time a parent appears and is reused for all
				// later templates of that parent.
				TreeNode tnParentDevice = selectorWindow2.GetCategory(devTempDevice);
				if (tnParentDevice == null)
				{
					// No tree node of described category yet
					// Add parent node
					tnParentDevice = selectorWindow2.AddCategory(devTempDevice);
				}
				// Add tree node
				selectorWindow2.AddObject(tnParentDevice, dataObjectTemplate);
			}
			selectorWindow2.EndUpdate();
		}
		#endregion

		#region "Public properties"

		/// <summary>
		/// Works both ways: the caller may set a template name to preselect, and after an OK close
		/// it holds the chosen template name.
		/// </summary>
		public string DeviceName
		{
			get { return sDeviceName; }
			set { sDeviceName = value; }
		}

		public bool DevicesListAvailable
		{
			get { return bDevicesListAvailable; }
		}

		public HelpManager HelpManager
		{
			set { helpManager = value; }
		}

		#endregion

		#region "Event handlers"

		private void NewDeviceForm1_Load(object sender, EventArgs e)
		{
			// Restore last dialog size
			Size newDeviceDlgSize = SettingsManager.ReadSize(sSETTING_NEWDEVICEDLGSIZE);
			// A saved size with zero width or height is ignored, so the designer size stays. With
			// an owner at (100, 100) sized 800 x 600, the owner's center is (500, 400), so a saved
			// 300 x 400 dialog is placed at (350, 200).
			if ((newDeviceDlgSize.Width != 0) && (newDeviceDlgSize.Height != 0))
			{
				// Move dialog to the center of the parent form
				if (Owner != null)
				{
					Point ownerLocation = Owner.Location;
					Point ownerCenter = new Point(ownerLocation.X + Owner.Size.Width / 2, Owner.Location.Y + Owner.Size.Height / 2);
					Location = new Point(ownerCenter.X - newDeviceDlgSize.Width / 2, ownerCenter.Y - newDeviceDlgSize.Height / 2);
				}
				Size = newDeviceDlgSize;
			}
			// Reduce all tree nodes
			selectorWindow2.menuItemCollapse_Click(null, null);
			// Expand object which has been passed in the DeviceName property
			if (string.IsNullOrEmpty(sDeviceName) || !selectorWindow2.SelectObject(sDeviceName))
			{
				// If no object has been passed in the DeviceName property
				// select last created device, if any
				string sLastDevice = SettingsManager.Read(sSETTING_LASTNEWDEVICE);
				// SelectObject returns false when the name is not in the tree, so a saved name
				// that no longer exists falls through to the fixed default.
				if (string.IsNullOrEmpty(sLastDevice) || !selectorWindow2.SelectObject(sLastDevice))
				{
					// If no last created device, select a default device
					selectorWindow2.SelectObject("pcd3.controller.pcd3m5540");
				}
			}
			selectorWindow2.Focus();
		}

		private void NewDeviceForm1_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The last device is remembered only after an OK close with a non-empty name, while
			// the size is saved on every close, Cancel included.
			if ((DialogResult == DialogResult.OK) && bDevicesListAvailable && !string.IsNullOrEmpty(sDeviceName))
			{
				SettingsManager.Edit(sSETTING_LASTNEWDEVICE, sDeviceName, false);
			}
			SettingsManager.EditSize(sSETTING_NEWDEVICEDLGSIZE, Size);
		}

		private void selectorWindow1_DoubleClickEvent(object sender, SelectorEventArgs e)
		{
			// A double-click that carries no object data is ignored and the dialog stays open.
			if (e.ObjectData == null)
			{
				return;
			}
			sDeviceName = e.ObjectData.Name;
			// DialogResult is set before Close so that FormClosing sees OK and stores the name.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Check if a device is selected
			LanverexObjectData sod = selectorWindow2.GetSelectedObject();
			// buttonOK has no DialogResult in the designer, so the dialog closes through this
			// handler only once an object is selected; otherwise a localized warning is shown.
			if (sod == null)
			{
				languageManager.Show(this, "@NewDevice_SelectDevice", "@NewDevice", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				return;
			}
			sDeviceName = sod.Name;
			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion

		#region "ILanguage Members"

		public void SetLanguage()
		{
			// The manager is created once and reused, so later calls only apply the texts again.
			if (languageManager == null)
			{
				languageManager = new LanguageManager(this);
			}
			languageManager.SetControlLanguage(this);
		}

		#endregion

		#region "Internal events handlers"

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			if (helpManager == null)
			{
				return;
			}
			helpManager.ShowTopic(this, sHELPTOPIC);
		}

		private void NewDeviceForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			if (helpManager == null)
			{
				return;
			}
			helpManager.ShowTopic(this, sHELPTOPIC);
			// Marking the event handled keeps it from reaching parent controls; without a
			// HelpManager the event is left unhandled.
			hlpevent.Handled = true;
		}

		private void selectorWindow2_SelectorHelpRequestEvent(object sender, HelpEventArgs hlpevent)
		{
			if (helpManager == null)
			{
				return;
			}
			helpManager.ShowTopic(this, sHELPTOPIC);
			hlpevent.Handled = true;
		}

		#endregion

		#region "Windows Form Designer generated code"

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewDeviceForm));
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.selectorWindow2 = new ElveRo.PG5.SelectorWindow.SelectorWindow();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonHelp.Location = new System.Drawing.Point(12, 265);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 3;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(182, 265);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.Location = new System.Drawing.Point(101, 265);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.selectorWindow2);
			this.groupBox1.Location = new System.Drawing.Point(12, 2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(244, 257);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			// 
			// selectorWindow2
			// 
			this.selectorWindow2.AllowCopy = true;
			this.selectorWindow2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.selectorWindow2.Location = new System.Drawing.Point(6, 10);
			this.selectorWindow2.Name = "selectorWindow2";
			this.selectorWindow2.Padding = new System.Windows.Forms.Padding(5);
			this.selectorWindow2.Size = new System.Drawing.Size(232, 241);
			this.selectorWindow2.TabIndex = 0;
			this.selectorWindow2.DoubleClickEvent += new ElveRo.PG5.SelectorWindow.SelectorWindow.SelectorDoubleClickEvent(this.selectorWindow1_DoubleClickEvent);
			this.selectorWindow2.SelectorHelpRequestEvent += new ElveRo.PG5.SelectorWindow.SelectorWindow.SelectorHelpRequest_Event(this.selectorWindow2_SelectorHelpRequestEvent);
			// 
			// NewDeviceForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(269, 300);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(285, 336);
			this.Name = "NewDeviceForm";
			this.ShowInTaskbar = false;
			this.Text = "New Device";
			this.Load += new System.EventHandler(this.NewDeviceForm1_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewDeviceForm1_FormClosing);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.NewDeviceForm_HelpRequested);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region "Instance variables"

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set once in the constructor, and false when no template was found.
		/// </summary>
		private bool				bDevicesListAvailable;
		private Button buttonHelp;
		private string				sDeviceName;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.GroupBox groupBox1;
		private SelectorWindow.SelectorWindow selectorWindow2;
		private LanguageManager			languageManager;
		private HelpManager				helpManager;

		#endregion
	}
}
