/*
 * A user control that pairs a text box with a "+" button; clicking the button opens a context
 * menu, and each menu item appends a two-character placeholder code to the end of the text. The
 * control's Text property reads and writes the text box directly, so typed text and appended codes
 * come back as one string. InitializeComponent creates and wires the child controls, and the
 * constructor runs it before anything else touches them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// Summary description for SubstituteSymbol.
	/// </summary>
	public class SubstituteSymbol : System.Windows.Forms.UserControl
	{
		#region Control variables
		/// <summary>
		/// Dispose releases this container when disposing is true; InitializeComponent never
		/// assigns it, so it stays null here.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Button button;
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.ContextMenu contextMenuSubstituteSymbol;
		private System.Windows.Forms.MenuItem menuFileName;
		private System.Windows.Forms.MenuItem menuPageNumber;
		private System.Windows.Forms.MenuItem menuPrintDate;
		private System.Windows.Forms.MenuItem menuPrintTime;
		private System.Windows.Forms.MenuItem menuUserName;
		private System.Windows.Forms.MenuItem menuProjectName;
		private System.Windows.Forms.MenuItem menuCPUName;
		
		#endregion Control variables
		#region Constructor
		public SubstituteSymbol()
		{
			InitializeComponent();
		}
		#endregion

		#region Events management
		/// <summary>
		/// Browsable lets Text appear in the designer; it forwards to the text box instead of the
		/// control's own text.
		/// </summary>
		[Browsable(true)]
		public override string Text {
			get {
				return textBox.Text;
			}
			set{
				textBox.Text = value;
			}
		}		
		#endregion Events management
		#region Click management
		private void button_Click(object sender, System.EventArgs e)
		{
			// Opens the menu at (button width, 0) relative to the button, its top-right corner;
			// for the 20-pixel button that is (20, 0).
			contextMenuSubstituteSymbol.Show((System.Windows.Forms.Control) sender, new Point(((System.Windows.Forms.Button) sender).Width, 0));
		}

		private void menuFileName_Click(object sender, System.EventArgs e)
		{
			// Appends at the end, not at the caret: "Report " becomes "Report %f".
			this.textBox.Text = this.textBox.Text + "%f";
		}

		private void menuPageNumber_Click(object sender, System.EventArgs e)
		{
			// The case of the letter matters: %P is the page number, while %p is the project name.
			this.textBox.Text = this.textBox.Text + "%P";
		}

		private void menuPrintDate_Click(object sender, System.EventArgs e)
		{
			this.textBox.Text = this.textBox.Text + "%D";
		}

		private void menuPrintTime_Click(object sender, System.EventArgs e)
		{
			this.textBox.Text = this.textBox.Text + "%T";
		}

		private void menuUserName_Click(object sender, System.EventArgs e)
		{
			this.textBox.Text = this.textBox.Text + "%u";
		}

		private void menuProjectName_Click(object sender, System.EventArgs e)
		{
			this.textBox.Text = this.textBox.Text + "%p";
		}

		private void menuCPUName_Click(object sender, System.EventArgs e)
		{
			this.textBox.Text = this.textBox.Text + "%c";
		}
		#endregion Click management

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.button = new System.Windows.Forms.Button();
			this.textBox = new System.Windows.Forms.TextBox();
			this.contextMenuSubstituteSymbol = new System.Windows.Forms.ContextMenu();
			this.menuFileName = new System.Windows.Forms.MenuItem();
			this.menuPageNumber = new System.Windows.Forms.MenuItem();
			this.menuPrintDate = new System.Windows.Forms.MenuItem();
			this.menuPrintTime = new System.Windows.Forms.MenuItem();
			this.menuUserName = new System.Windows.Forms.MenuItem();
			this.menuProjectName = new System.Windows.Forms.MenuItem();
			this.menuCPUName = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// button
			// 
			this.button.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button.Location = new System.Drawing.Point(217, 1);
			this.button.Name = "button";
			this.button.Size = new System.Drawing.Size(20, 20);
			this.button.TabIndex = 2;
			this.button.Text = "+";
			this.button.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.button.Click += new System.EventHandler(this.button_Click);
			// 
			// textBox
			// 
			this.textBox.Location = new System.Drawing.Point(9, 1);
			this.textBox.Name = "textBox";
			this.textBox.Size = new System.Drawing.Size(200, 20);
			this.textBox.TabIndex = 1;
			this.textBox.Text = "";
			// 
			// contextMenuSubstituteSymbol
			// 
			this.contextMenuSubstituteSymbol.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																										 this.menuFileName,
																										 this.menuPageNumber,
																										 this.menuPrintDate,
																										 this.menuPrintTime,
																										 this.menuUserName,
																										 this.menuProjectName,
																										 this.menuCPUName});
			// 
			// menuFileName
			// 
			this.menuFileName.Index = 0;
			this.menuFileName.Text = "%f = file name";
			this.menuFileName.Click += new System.EventHandler(this.menuFileName_Click);
			// 
			// menuPageNumber
			// 
			this.menuPageNumber.Index = 1;
			this.menuPageNumber.Text = "%P = page number";
			this.menuPageNumber.Click += new System.EventHandler(this.menuPageNumber_Click);
			// 
			// menuPrintDate
			// 
			this.menuPrintDate.Index = 2;
			this.menuPrintDate.Text = "%D = print date";
			this.menuPrintDate.Click += new System.EventHandler(this.menuPrintDate_Click);
			// 
			// menuPrintTime
			// 
			this.menuPrintTime.Index = 3;
			this.menuPrintTime.Text = "%T = print time";
			this.menuPrintTime.Click += new System.EventHandler(this.menuPrintTime_Click);
			// 
			// menuUserName
			// 
			this.menuUserName.Index = 4;
			this.menuUserName.Text = "%u = registered user name";
			this.menuUserName.Click += new System.EventHandler(this.menuUserName_Click);
			// 
			// menuProjectName
			// 
			this.menuProjectName.Index = 5;
			this.menuProjectName.Text = "%p = project name";
			this.menuProjectName.Click += new System.EventHandler(this.menuProjectName_Click);
			// 
			// menuCPUName
			// 
			this.menuCPUName.Index = 6;
			this.menuCPUName.Text = "%c = CPU name";
			this.menuCPUName.Click += new System.EventHandler(this.menuCPUName_Click);
			// 
			// SubstituteSymbol
			// 
			this.Controls.Add(this.button);
			this.Controls.Add(this.textBox);
			this.Name = "SubstituteSymbol";
			this.Size = new System.Drawing.Size(247, 22);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
