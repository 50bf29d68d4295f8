using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace ElveRo.PG5.StatusBarControl
{
    /// <summary>
    /// StatusBar with custom draw and version with 4 panels with indicators (CAP, NUM, INS, OVR)
    /// </summary>
    public class StatusBar : System.Windows.Forms.StatusBar
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        private StatusBarPanel messagePanel;
        private StatusBarPanel capsLockPanel;
        private StatusBarPanel numLockPanel;
        private StatusBarPanel insertPanel;
        protected SolidBrush errorBrush;
        protected bool isError = false;
        private static bool bNoKeyStates;

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern short GetKeyState(int keyCode);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Application.Idle -= new System.EventHandler(OnIdle);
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
            //
            // StatusBar
            //
            this.components = new System.ComponentModel.Container();
        }

        protected string[] panelTexts = { "CAP", "NUM", "INS", "OVR" };

        // Added when using the Designer, as the Visual Studio Designer
        // can only handle components whose constructor takes
        // an IContainer as an argument.
        public StatusBar(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            createStatusBar();
        }

        public StatusBar()
        {
            InitializeComponent();
            createStatusBar();
        }

        /// <summary>
        /// Redraws the panels for the Status bar.
        /// </summary>
        protected void createStatusBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
               ControlStyles.DoubleBuffer, true);

            Font = new System.Drawing.Font("Tahoma", 8);
            ShowPanels = true;

            messagePanel = new StatusBarPanel();
            Panels.Add(messagePanel);
            capsLockPanel = new StatusBarPanel();
            Panels.Add(capsLockPanel);
            numLockPanel = new StatusBarPanel();
            Panels.Add(numLockPanel);
            insertPanel = new StatusBarPanel();
            Panels.Add(insertPanel);

            Graphics graphics = CreateGraphics();
            float maxPanelTextWidth = 0;
            SizeF size;
            foreach (string str in panelTexts)
            {
                size = graphics.MeasureString(str, Font);
                if (size.Width > maxPanelTextWidth)
                {
                    maxPanelTextWidth = size.Width;
                }
            }

            graphics.Dispose();
            int mptw = System.Convert.ToInt32(maxPanelTextWidth + 2.5f);
            Size = new System.Drawing.Size(300, FontHeight + 7);

            messagePanel.BorderStyle = StatusBarPanelBorderStyle.None;
            messagePanel.AutoSize = StatusBarPanelAutoSize.Spring;
            messagePanel.Width = 10;
            messagePanel.Style = StatusBarPanelStyle.OwnerDraw;
            messagePanel.Text = "Ready";
            capsLockPanel.Width = mptw;
            capsLockPanel.BorderStyle = StatusBarPanelBorderStyle.None;
            capsLockPanel.Alignment = HorizontalAlignment.Center;
            capsLockPanel.Style = StatusBarPanelStyle.OwnerDraw;
            numLockPanel.Width = mptw;
            numLockPanel.BorderStyle = StatusBarPanelBorderStyle.None;
            numLockPanel.Alignment = HorizontalAlignment.Center;
            numLockPanel.Style = StatusBarPanelStyle.OwnerDraw;
            insertPanel.Width = mptw;
            insertPanel.BorderStyle = StatusBarPanelBorderStyle.None;
            insertPanel.Alignment = HorizontalAlignment.Center;
            insertPanel.Style = StatusBarPanelStyle.OwnerDraw;

            errorBrush = new SolidBrush(Color.Red);
            Application.Idle += new System.EventHandler(OnIdle);
        }

        /// <summary>
        /// Called when the application is idle and determines the state of the Caps lock, Num Lock and Insert Keys.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        /// <summary>Toggle state of a lock key (user32 GetKeyState is not on every platform; a key the platform can't tell is off).</summary>
        private static bool IsKeyToggled(Keys key)
        {
            try
            {
                return Control.IsKeyLocked(key);
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }

        /// <summary>Sets a panel's text when it changes (each set repaints the bar, and under Mono the repaint raises the next idle).</summary>
        private static void SetPanelText(StatusBarPanel panel, string sText)
        {
            if (panel.Text != sText)
            {
                panel.Text = sText;
            }
        }

        protected void OnIdle(object sender, System.EventArgs e)
        {
            // user32 has no key states under Mono: the indicators then stay as they are
            if (bNoKeyStates)
                return;
            try
            {
            #region Keyboard state buttons
            bool bcl = IsKeyToggled(Keys.CapsLock);
            bool bnl = IsKeyToggled(Keys.NumLock);
            bool bIns = IsKeyToggled(Keys.Insert);
            #endregion

            if (!(capsLockPanel == null))
            {
                SetPanelText(capsLockPanel, bcl ? panelTexts[0] : "");
            }
            if (!(numLockPanel == null))
            {
                SetPanelText(numLockPanel, bnl ? panelTexts[1] : "");
            }
            if (!(insertPanel == null))
            {
                SetPanelText(insertPanel, bIns ? panelTexts[2] : panelTexts[3]);
            }
            }
            catch (EntryPointNotFoundException)
            {
                bNoKeyStates = true;
            }
            catch (DllNotFoundException)
            {
                bNoKeyStates = true;
            }
        }

        /// <summary>
        /// Sets the message and is error flag
        /// </summary>
        /// <param name="text">The message text.</param>
        /// <param name="isError">if set to <c>true</c> [is error].</param>
        public void SetMessage(string text, bool isError)
        {
            this.isError = isError;
            messagePanel.Text = text;
            this.Invalidate();
        }

        /// <summary>
        /// Handles the DrawItem event of each panel in the status bar
        /// </summary>
        /// <param name="statusBarDrawItemEventArgs">The <see cref="StatusBarDrawItemEventArgs"/> instance containing the event data.</param>
        protected override void OnDrawItem(StatusBarDrawItemEventArgs statusBarDrawItemEventArgs)
        {
            base.OnDrawItem(statusBarDrawItemEventArgs);
            StatusBarPanel panel = statusBarDrawItemEventArgs.Panel;
            StringFormat formatter = new StringFormat();
            formatter.LineAlignment = StringAlignment.Center;
            formatter.FormatFlags = StringFormatFlags.NoWrap;
            if (panel.Alignment == HorizontalAlignment.Center)
            {
                formatter.Alignment = StringAlignment.Center;
            }
            else if (panel.Alignment == HorizontalAlignment.Left)
            {
                formatter.Alignment = StringAlignment.Near;
            }
            else
            {
                formatter.Alignment = StringAlignment.Far;
            }
            Graphics graphics = statusBarDrawItemEventArgs.Graphics;
            if (!(panel == messagePanel))
            {
                Rectangle rect = statusBarDrawItemEventArgs.Bounds;
                rect.Width = rect.Width - 1;
                rect.Y = rect.Y + 1;
                rect.Height = rect.Height - 4;
                graphics.FillRectangle(SystemBrushes.Control, statusBarDrawItemEventArgs.Bounds);
                graphics.DrawRectangle(SystemPens.ControlDark, rect);
                graphics.DrawLine(SystemPens.ControlLightLight, new Point(rect.X, rect.Y + rect.Height), new Point(rect.X + rect.Width, rect.Y + rect.Height));
                graphics.DrawLine(SystemPens.ControlLightLight, new Point(rect.X + rect.Width, rect.Y), new Point(rect.X + rect.Width, rect.Y + rect.Height));
            }
            if ((panel == messagePanel) && isError)
            {
                graphics.DrawString(panel.Text, Font, errorBrush, statusBarDrawItemEventArgs.Bounds, formatter);
            }
            else
            {
                graphics.DrawString(panel.Text, Font, SystemBrushes.ControlText, statusBarDrawItemEventArgs.Bounds, formatter);
            }
            formatter.Dispose();

        }

        /// <summary>
        /// Overrides to draw each panel to the status bar
        /// </summary>
        /// <param name="e">The <see cref="PaintEventArgs"/> instance containing the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            int xpos = 0;
            OnDrawItem(new StatusBarDrawItemEventArgs(e.Graphics, Font, new Rectangle(xpos, 2, messagePanel.Width - 2, Height - 1), 1, DrawItemState.Default, messagePanel));
            xpos += messagePanel.Width;
            OnDrawItem(new StatusBarDrawItemEventArgs(e.Graphics, Font, new Rectangle(xpos, 2, capsLockPanel.Width - 2, Height - 1), 1, DrawItemState.Default, capsLockPanel));
            xpos += capsLockPanel.Width;
            OnDrawItem(new StatusBarDrawItemEventArgs(e.Graphics, Font, new Rectangle(xpos, 2, numLockPanel.Width - 2, Height - 1), 1, DrawItemState.Default, numLockPanel));
            xpos += numLockPanel.Width;
            OnDrawItem(new StatusBarDrawItemEventArgs(e.Graphics, Font, new Rectangle(xpos, 2, insertPanel.Width, Height - 1), 1, DrawItemState.Default, insertPanel));

            if (SizingGrip == true)
            {
                ControlPaint.DrawSizeGrip(e.Graphics, SystemColors.Control, new Rectangle(Width - 17, Height - 17, 16, 16));
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Handles the resize event and sends it to control
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnResize(System.EventArgs e)
        {
            if (Parent is Form)
            {
                SizingGrip = !(((Form)Parent).WindowState == FormWindowState.Maximized);
            }
            base.OnResize(e);
        }
    }
}
