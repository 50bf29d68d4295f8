/*
 * Tools > Options dialog of UDP Trace Capture: the source address and port to listen on, capture at
 * program start, logging to a file, and the buffer limit. OK checks the address with IPAddress.Parse
 * and the port with IPPort.Parse before it closes; while capture runs the caller sets ReadOnly and
 * nothing can be edited.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace ElveRo.PG5.UDPTrace
{
    public class SettingsDialog : Form
    {
        private TextBox textBoxIPAddress = new TextBox();
        private TextBox textBoxPort = new TextBox();
        private CheckBox checkBoxCaptureAtStart = new CheckBox();
        private CheckBox checkBoxLogToFile = new CheckBox();
        private TextBox textBoxLogFileName = new TextBox();
        private CheckBox checkBoxLimitBufferLength = new CheckBox();
        private NumericUpDown numericMaxBufferLength = new NumericUpDown();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();

        public SettingsDialog()
        {
            int y = 12;
            AddRow("IP address:", textBoxIPAddress, "textBoxIPAddress", ref y);
            AddRow("Port:", textBoxPort, "textBoxPort", ref y);
            AddCheck(checkBoxCaptureAtStart, "checkBoxCaptureAtStart", "Capture at program start", ref y);
            AddCheck(checkBoxLogToFile, "checkBoxLogToFile", "Log to file", ref y);
            AddRow("Log file:", textBoxLogFileName, "textBoxLogFileName", ref y);
            AddCheck(checkBoxLimitBufferLength, "checkBoxLimitBufferLength", "Limit buffer length", ref y);
            numericMaxBufferLength.Maximum = int.MaxValue;
            numericMaxBufferLength.Minimum = 1;
            AddRow("Max. buffer length:", numericMaxBufferLength, "numericMaxBufferLength", ref y);

            buttonOK.Name = "buttonOK";
            buttonOK.Text = "OK";
            buttonOK.SetBounds(196, y + 8, 75, 23);
            buttonOK.Click += new EventHandler(buttonOK_Click);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.SetBounds(277, y + 8, 75, 23);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Text = "Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(364, y + 43);
        }

        private void AddRow(string sLabel, Control control, string sName, ref int y)
        {
            Label label = new Label();
            label.Text = sLabel;
            label.SetBounds(12, y + 3, 120, 20);
            control.Name = sName;
            control.SetBounds(136, y, 216, 20);
            Controls.Add(label);
            Controls.Add(control);
            y += 28;
        }

        private void AddCheck(CheckBox checkBox, string sName, string sText, ref int y)
        {
            checkBox.Name = sName;
            checkBox.Text = sText;
            checkBox.SetBounds(136, y, 216, 20);
            Controls.Add(checkBox);
            y += 28;
        }

        public string SourceIPAddress
        {
            get { return textBoxIPAddress.Text; }
            set { textBoxIPAddress.Text = value; }
        }

        public int SourcePort
        {
            get { return int.Parse(textBoxPort.Text); }
            set { textBoxPort.Text = value.ToString(); }
        }

        public bool CaptureAtProgramStart
        {
            get { return checkBoxCaptureAtStart.Checked; }
            set { checkBoxCaptureAtStart.Checked = value; }
        }

        public bool LogToFile
        {
            get { return checkBoxLogToFile.Checked; }
            set { checkBoxLogToFile.Checked = value; }
        }

        public string LogFileName
        {
            get { return textBoxLogFileName.Text; }
            set { textBoxLogFileName.Text = value; }
        }

        public bool LimitBufferLength
        {
            get { return checkBoxLimitBufferLength.Checked; }
            set { checkBoxLimitBufferLength.Checked = value; }
        }

        public int MaxBufferLength
        {
            get { return (int)numericMaxBufferLength.Value; }
            set { numericMaxBufferLength.Value = value; }
        }

        public bool ReadOnly
        {
            set
            {
                foreach (Control control in Controls)
                {
                    if (control != buttonOK && control != buttonCancel)
                        control.Enabled = !value;
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                IPAddress.Parse(textBoxIPAddress.Text);
                IPPort.Parse(textBoxPort.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Options", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
