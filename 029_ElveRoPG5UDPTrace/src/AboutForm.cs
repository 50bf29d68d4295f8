/*
 * Help > About box of UDP Trace Capture: the program's name and version, closed with OK.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ElveRo.PG5.UDPTrace
{
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Label labelText = new Label();
            labelText.Text = "UDP Trace Capture\nVersion " + Assembly.GetExecutingAssembly().GetName().Version;
            labelText.SetBounds(12, 12, 260, 40);
            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.SetBounds(197, 60, 75, 23);
            Controls.AddRange(new Control[] { labelText, buttonOK });
            AcceptButton = buttonOK;
            CancelButton = buttonOK;
            Text = "About UDP Trace Capture";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(284, 95);
        }
    }
}
