using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElveRo.PG5.UDPTrace
{
    /// <summary>
    /// Zusammenfassung für UDPTraceView.
    /// </summary>
    public partial class UDPTraceView : System.Windows.Forms.Form
	{
		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UDPTraceView));
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuItemSaveBufferAs = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuExit = new System.Windows.Forms.MenuItem();
            this.menuEdit = new System.Windows.Forms.MenuItem();
            this.menuClear = new System.Windows.Forms.MenuItem();
            this.menuCommand = new System.Windows.Forms.MenuItem();
            this.menuStop = new System.Windows.Forms.MenuItem();
            this.menuStart = new System.Windows.Forms.MenuItem();
            this.menuTools = new System.Windows.Forms.MenuItem();
            this.menuOptions = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.richTextTrace = new System.Windows.Forms.RichTextBox();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.sbPanelIPAddress = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
            this.sbPanelPort = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
            this.sbStatus = new System.Windows.Forms.StatusBarPanel();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbPanelIPAddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbPanelPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuEdit,
            this.menuCommand,
            this.menuTools,
            this.menuItemHelp});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemSaveBufferAs,
            this.menuItem1,
            this.menuExit});
            this.menuFile.Text = "&File";
            // 
            // menuItemSaveBufferAs
            // 
            this.menuItemSaveBufferAs.Index = 0;
            this.menuItemSaveBufferAs.Text = "&Save buffer as ...";
            this.menuItemSaveBufferAs.Click += new System.EventHandler(this.menuItemSaveBufferAs_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 1;
            this.menuItem1.Text = "-";
            // 
            // menuExit
            // 
            this.menuExit.Index = 2;
            this.menuExit.Text = "E&xit";
            this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
            // 
            // menuEdit
            // 
            this.menuEdit.Index = 1;
            this.menuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuClear});
            this.menuEdit.Text = "&Edit";
            // 
            // menuClear
            // 
            this.menuClear.Index = 0;
            this.menuClear.Text = "&Clear";
            this.menuClear.Click += new System.EventHandler(this.menuClear_Click);
            // 
            // menuCommand
            // 
            this.menuCommand.Index = 2;
            this.menuCommand.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuStop,
            this.menuStart});
            this.menuCommand.Text = "&Command";
            this.menuCommand.Select += new System.EventHandler(this.menuCommand_Select);
            // 
            // menuStop
            // 
            this.menuStop.Index = 0;
            this.menuStop.Text = "St&op";
            this.menuStop.Click += new System.EventHandler(this.menuStop_Click);
            // 
            // menuStart
            // 
            this.menuStart.Index = 1;
            this.menuStart.Text = "St&art";
            this.menuStart.Click += new System.EventHandler(this.menuStart_Click);
            // 
            // menuTools
            // 
            this.menuTools.Index = 3;
            this.menuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuOptions});
            this.menuTools.Text = "&Tools";
            // 
            // menuOptions
            // 
            this.menuOptions.Index = 0;
            this.menuOptions.Text = "&Options";
            this.menuOptions.Click += new System.EventHandler(this.menuOptions_Click);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.Index = 4;
            this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemAbout});
            this.menuItemHelp.Text = "&Help";
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Index = 0;
            this.menuItemAbout.Text = "&About";
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // richTextTrace
            // 
            this.richTextTrace.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextTrace.Location = new System.Drawing.Point(1, 0);
            this.richTextTrace.Name = "richTextTrace";
            this.richTextTrace.Size = new System.Drawing.Size(820, 465);
            this.richTextTrace.TabIndex = 1;
            this.richTextTrace.Text = "";
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 466);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanel1,
            this.sbPanelIPAddress,
            this.statusBarPanel2,
            this.sbPanelPort,
            this.statusBarPanel3,
            this.sbStatus});
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(822, 17);
            this.statusBar1.TabIndex = 3;
            // 
            // statusBarPanel1
            // 
            this.statusBarPanel1.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
            this.statusBarPanel1.Name = "statusBarPanel1";
            this.statusBarPanel1.Text = "   IP address:";
            this.statusBarPanel1.Width = 70;
            // 
            // sbPanelIPAddress
            // 
            this.sbPanelIPAddress.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.sbPanelIPAddress.Name = "sbPanelIPAddress";
            // 
            // statusBarPanel2
            // 
            this.statusBarPanel2.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
            this.statusBarPanel2.Name = "statusBarPanel2";
            this.statusBarPanel2.Text = "   Port: ";
            this.statusBarPanel2.Width = 40;
            // 
            // sbPanelPort
            // 
            this.sbPanelPort.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.sbPanelPort.Name = "sbPanelPort";
            this.sbPanelPort.Width = 50;
            // 
            // statusBarPanel3
            // 
            this.statusBarPanel3.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
            this.statusBarPanel3.Name = "statusBarPanel3";
            this.statusBarPanel3.Text = "  Status:   ";
            this.statusBarPanel3.Width = 55;
            // 
            // sbStatus
            // 
            this.sbStatus.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.sbStatus.Name = "sbStatus";
            this.sbStatus.Width = 90;
            // 
            // UDPTraceView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(822, 483);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.richTextTrace);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "UDPTraceView";
            this.Text = "UDP Trace Capture";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UDPTraceView_FormClosing);
            this.Load += new System.EventHandler(this.UDPTraceView_Load);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbPanelIPAddress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbPanelPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbStatus)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
