/*
 * Lets the user pick one concrete device type for a configuration being converted. The constructor
 * fills a tree with the controller objects named in the given selection list, grouped under a
 * category node for each type, and expands it. On Load, a DeviceName set beforehand is
 * preselected. OK or a double-click on an object stores the chosen name in DeviceName and closes
 * the form with DialogResult.OK. HelpManager and DeviceName must be assigned before the form is
 * shown, because Load reads both.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ElveRo.PG5.SelectorWindow;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.ConfigurationConversion
{
    public class DeviceSelectionForm : System.Windows.Forms.Form, ElveRo.PG5.LanguageManagement.ILanguage
    {
        private const string sHELPTOPIC = "TPC_DeviceSelectionForm";

        /// <summary>
        /// Set by FillSelectorTree: false when the object manager returns no controller objects,
        /// true otherwise.
        /// </summary>
        private bool bDevicesListAvailable;
        /// <summary>
        /// When set before showing, it names the object to preselect. After OK or a double-click,
        /// it holds the chosen object's name.
        /// </summary>
        private string sDeviceName;

        private ElveRo.PG5.LanguageManagement.LanguageManager languageManager = null;
        private ElveRo.PG5.HelpManagement.HelpManager helpManager = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelHelpText;
        private System.Windows.Forms.Label labelSelectType;
        private ElveRo.PG5.SelectorWindow.SelectorWindow selectorWindow2;

        public DeviceSelectionForm(LanverexObjectManager objectManager, List<string> devicesSelectionList)
        {
            InitializeComponent();
            SetLanguage();
            // Overrides the AllowCopy = true set in InitializeComponent, so the order of these
            // calls matters.
            this.selectorWindow2.AllowCopy = false;
            FillSelectorTree(objectManager, devicesSelectionList);
            // Calls the expand menu handler directly with null arguments so the tree opens fully
            // expanded once it is filled.
            this.selectorWindow2.menuItemExpand_Click(null, null);
        }

        public string DeviceName
        {
            get { return sDeviceName; }
            set { sDeviceName = value; }
        }
        public ElveRo.PG5.HelpManagement.HelpManager HelpManager
        {
            set { helpManager = value; }
        }


        private void FillSelectorTree(LanverexObjectManager objectManager, List<string> devicesSelectionList)
        {
            // get objects data of category "controller" from the object manager
            System.Collections.ArrayList moduleList = objectManager.GetMultipleObjectsData(null, "controller");
            // With no controller objects the tree stays empty, and OK can only show the "select a
            // device" message.
            if ((moduleList == null) || (moduleList.Count == 0))
            {
                bDevicesListAvailable = false;
            }
            else
            {
                bDevicesListAvailable = true;

                // begin updating the tree
                selectorWindow2.BeginUpdate();

                // browse modules in devices selection list
                for (int iIndex = 0; iIndex < moduleList.Count; iIndex++)
                {
                    LanverexObjectData moduleData = (LanverexObjectData)moduleList[iIndex];

                    // A controller is listed only if its exact name is in devicesSelectionList.
                    // Names in the list with no matching controller are ignored.
                    if (devicesSelectionList.Contains(moduleData.Name) == true)
                    {
                        // get module type
                        string sType;
                        try
                        {
                            // The type is the part of the name before the first dot; for example,
                            // "A.B" gives type "A". A name without a dot makes IndexOf return -1,
                            // so Substring throws and that module is skipped.
                            sType = moduleData.Name.Substring(0, moduleData.Name.IndexOf("."));
                        }
                        catch
                        {
                            continue;
                        }
                        LanverexObjectData typeData = objectManager.GetObjectData(sType);
                        // A module whose type object cannot be found is left out of the tree.
                        if (typeData != null)
                        {
                            // get the corresponding category in the tree
                            TreeNode categoryNode = this.selectorWindow2.GetCategory(typeData);
                            // Each type's category node is created once and then reused, so
                            // modules of the same type are grouped under one node.
                            if (categoryNode == null)
                            {
                                categoryNode = this.selectorWindow2.AddCategory(typeData);
                            }
                            // add module node
                            selectorWindow2.AddObject(categoryNode, moduleData);
                        }
                    }
                }
                // end updating the tree
                selectorWindow2.EndUpdate();
            }
        }

        private void DeviceSelectionForm_Load(object sender, EventArgs e)
        {
           if (string.IsNullOrEmpty(sDeviceName)==false)
            {
                // Runs on Load rather than in the constructor, so a DeviceName assigned after
                // construction is still honoured.
                selectorWindow2.SelectObject(sDeviceName);
            }
           if (helpManager == null)
            {
                // Hides the Help button when no HelpManager was injected, since its click would do
                // nothing.
                buttonHelp.Visible = false;
            }
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            LanverexObjectData selectedObject = this.selectorWindow2.GetSelectedObject();
            // A category node or an empty selection yields null here. The form shows a message and
            // stays open.
            if (selectedObject == null)
            {
                languageManager.Show(this, "@DeviceSelection_SelectDevice", "@DeviceSelection", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }
            sDeviceName = selectedObject.Name;

            // The form has no ControlBox and OK has no DialogResult of its own, so setting it here
            // is the only way this path returns OK.
            this.DialogResult = DialogResult.OK;
            this.Close();
        } // buttonOK_Click()

        private void selectorWindow2_DoubleClickEvent(object sender, SelectorEventArgs e)
        {
            // Ignores double-clicks that do not land on an object, so the form stays open.
            if (e.ObjectData == null)
            {
                return;
            }
            sDeviceName = e.ObjectData.Name;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        #region Language management
        public void SetLanguage()
        {
            if (languageManager == null)
            {
                // Created once and reused. The same manager also shows the message box in
                // buttonOK_Click.
                languageManager = new ElveRo.PG5.LanguageManagement.LanguageManager(this);
            }
            languageManager.SetControlLanguage(this);

        }  //SetLanguage()        

        #endregion

        #region help
        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            if (helpManager == null)
            {
                return;
            }
            helpManager.ShowTopic(this, sHELPTOPIC);
        } // buttonHelp_Click()
        #endregion 

        #region Help Event Handling

        private void DeviceSelectionForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            if (helpManager == null)
            {
                return;
            }
            helpManager.ShowTopic(this, sHELPTOPIC);
            // Marked handled only when a topic was shown. Without a HelpManager, F1 passes on to
            // the parent.
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Wired to the selector's own help event, so F1 inside the tree opens the same topic as
        /// the form.
        /// </summary>
        private void selectorWindow2_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            if (helpManager == null)
            {
                return;
            }
            helpManager.ShowTopic(this, sHELPTOPIC);
            hlpevent.Handled = true;
        } 
        #endregion



        #region enhanced_windows_fomrs_code_generated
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelSelectType = new System.Windows.Forms.Label();
            this.labelHelpText = new System.Windows.Forms.Label();
            this.selectorWindow2 = new ElveRo.PG5.SelectorWindow.SelectorWindow();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonHelp
            // 
            this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonHelp.Location = new System.Drawing.Point(10, 297);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(75, 23);
            this.buttonHelp.TabIndex = 5;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(179, 297);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.labelSelectType);
            this.groupBox1.Controls.Add(this.labelHelpText);
            this.groupBox1.Controls.Add(this.selectorWindow2);
            this.groupBox1.Location = new System.Drawing.Point(10, 7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(246, 284);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // labelSelectType
            // 
            this.labelSelectType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSelectType.Location = new System.Drawing.Point(12, 57);
            this.labelSelectType.Name = "labelSelectType";
            this.labelSelectType.Size = new System.Drawing.Size(223, 31);
            this.labelSelectType.TabIndex = 1;
            this.labelSelectType.Text = "Please select the corresponding device type:";
            this.labelSelectType.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // labelHelpText
            // 
            this.labelHelpText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHelpText.Location = new System.Drawing.Point(13, 14);
            this.labelHelpText.Name = "labelHelpText";
            this.labelHelpText.Size = new System.Drawing.Size(222, 43);
            this.labelHelpText.TabIndex = 0;
            this.labelHelpText.Text = "The hardware settings information are not suffisant to set the specific type numb" +
                "er.";
            // 
            // selectorWindow2
            // 
            this.selectorWindow2.AllowCopy = true;
            this.selectorWindow2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.selectorWindow2.Location = new System.Drawing.Point(16, 98);
            this.selectorWindow2.Name = "selectorWindow2";
            this.selectorWindow2.Padding = new System.Windows.Forms.Padding(5);
            this.selectorWindow2.Size = new System.Drawing.Size(234, 184);
            this.selectorWindow2.TabIndex = 7;
            this.selectorWindow2.DoubleClickEvent += new ElveRo.PG5.SelectorWindow.SelectorWindow.SelectorDoubleClickEvent(this.selectorWindow2_DoubleClickEvent);
            this.selectorWindow2.SelectorHelpRequestEvent += new ElveRo.PG5.SelectorWindow.SelectorWindow.SelectorHelpRequest_Event(this.selectorWindow2_HelpRequested);
            // 
            // DeviceSelectionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(266, 332);
            this.ControlBox = false;
            this.Controls.Add(this.selectorWindow2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(282, 348);
            this.Name = "DeviceSelectionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Device Type";
            this.Load += new System.EventHandler(this.DeviceSelectionForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DeviceSelectionForm_HelpRequested);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
