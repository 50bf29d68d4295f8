using System;
using System.Drawing;
using System.Windows.Forms;

using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;

namespace ElveRo.PG5.NetworkGroupsDialog
{
	/// <summary>
	/// Edits the network groups of an IP module: for each group, one bit of the client flags
	/// (the module connects to the group as a client) and one bit of the server flags
	/// (the module serves the group).
	/// </summary>
	public class NetworkGroupsDialog : Form, ILanguage
	{
		private const string sHELPTOPIC = "TPC_NetworkGroupsDialog";
		/// <summary>Number of network groups: one bit each in the flags.</summary>
		private const int iGROUP_COUNT = 8;

		private readonly CheckBox[] checkBoxClient = new CheckBox[iGROUP_COUNT];
		private readonly CheckBox[] checkBoxServer = new CheckBox[iGROUP_COUNT];
		private Label labelClient;
		private Label labelServer;
		private Button buttonOK;
		private Button buttonCancel;
		private Button buttonHelp;

		private LanguageManager languageManager;
		private HelpManager helpManager;
		private bool bReadOnly;

		public NetworkGroupsDialog()
		{
			InitializeComponent();
			SetLanguage();
		}

		private void InitializeComponent()
		{
			this.labelClient = new Label();
			this.labelServer = new Label();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.buttonHelp = new Button();
			this.SuspendLayout();

			this.labelClient.Location = new Point(120, 12);
			this.labelClient.Name = "labelClient";
			this.labelClient.Size = new Size(70, 16);
			this.labelClient.Text = "Client";
			this.labelServer.Location = new Point(200, 12);
			this.labelServer.Name = "labelServer";
			this.labelServer.Size = new Size(70, 16);
			this.labelServer.Text = "Server";
			this.Controls.Add(this.labelClient);
			this.Controls.Add(this.labelServer);
			for (int i = 0; i < iGROUP_COUNT; i++)
			{
				int y = 34 + 24 * i;
				Label labelGroup = new Label();
				labelGroup.Location = new Point(12, y + 2);
				labelGroup.Name = "labelGroup" + (i + 1);
				labelGroup.Size = new Size(100, 16);
				labelGroup.Text = "Group " + (i + 1);
				checkBoxClient[i] = new CheckBox();
				checkBoxClient[i].Location = new Point(135, y);
				checkBoxClient[i].Name = "checkBoxClient" + (i + 1);
				checkBoxClient[i].Size = new Size(20, 20);
				checkBoxServer[i] = new CheckBox();
				checkBoxServer[i].Location = new Point(215, y);
				checkBoxServer[i].Name = "checkBoxServer" + (i + 1);
				checkBoxServer[i].Size = new Size(20, 20);
				this.Controls.Add(labelGroup);
				this.Controls.Add(checkBoxClient[i]);
				this.Controls.Add(checkBoxServer[i]);
			}
			int yButtons = 44 + 24 * iGROUP_COUNT;
			this.buttonHelp.Location = new Point(12, yButtons);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new Size(75, 23);
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new EventHandler(this.buttonHelp_Click);
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(120, yButtons);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = "OK";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(200, yButtons);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);

			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(290, yButtons + 35);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NetworkGroupsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Network Groups";
			this.HelpRequested += new HelpEventHandler(this.NetworkGroupsDialog_HelpRequested);
			this.Load += new EventHandler(this.NetworkGroupsDialog_Load);
			this.ResumeLayout(false);
		}

		/// <summary>Groups the module connects to as a client, one bit a group.</summary>
		public int ClientFlags
		{
			get { return GetFlags(checkBoxClient); }
			set { SetFlags(checkBoxClient, value); }
		}

		/// <summary>Groups the module serves, one bit a group.</summary>
		public int ServerFlags
		{
			get { return GetFlags(checkBoxServer); }
			set { SetFlags(checkBoxServer, value); }
		}

		public bool ReadOnly
		{
			set { bReadOnly = value; }
		}

		public HelpManager HelpManager
		{
			set { helpManager = value; }
		}

		private static int GetFlags(CheckBox[] checkBoxes)
		{
			int iFlags = 0;
			for (int i = 0; i < checkBoxes.Length; i++)
				if (checkBoxes[i].Checked)
					iFlags |= 1 << i;
			return iFlags;
		}

		private static void SetFlags(CheckBox[] checkBoxes, int iFlags)
		{
			for (int i = 0; i < checkBoxes.Length; i++)
				checkBoxes[i].Checked = (iFlags & (1 << i)) != 0;
		}

		private void NetworkGroupsDialog_Load(object sender, EventArgs e)
		{
			for (int i = 0; i < iGROUP_COUNT; i++)
			{
				checkBoxClient[i].Enabled = !bReadOnly;
				checkBoxServer[i].Enabled = !bReadOnly;
			}
			buttonOK.Enabled = !bReadOnly;
		}

		public void SetLanguage()
		{
			if (languageManager == null)
				languageManager = new LanguageManager(this);
			languageManager.SetControlLanguage(this);
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			if (helpManager != null)
				helpManager.ShowTopic(this, sHELPTOPIC);
		}

		private void NetworkGroupsDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			buttonHelp_Click(sender, hlpevent);
			hlpevent.Handled = true;
		}
	}
}
