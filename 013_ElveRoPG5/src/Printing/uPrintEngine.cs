/*
 * Prints a document laid out as header, body and footer, and keeps the user's printer, paper and
 * header/footer settings in a serialized file under the user's application data path. PrintEngine
 * derives from PrintDocument. InitializeSettings loads CommonPrintSettings and applies them to
 * DefaultPageSettings, the print dialog lets the user change them, and StoreCommonSettings copies
 * them back and writes the file. At each print start the page counter resets and the header and
 * footer are rebuilt from the stored configurations. Each page then draws header, footer and body,
 * and the body decides whether more pages follow.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.Serialization;

namespace ElveRo.PG5.Printing
{
	#region "CommonPrintSettings Class"
	/// <summary>
	/// Instances are written to the settings file and read back through Serializer, including both
	/// header and footer configurations.
	/// </summary>
	[Serializable]
	public class CommonPrintSettings
	{
		public string				sPrinterName;
		public PaperKind			paperKind;
		public string				sPaperSourceName;
		public HeaderFooterConfiguration	headerConfig;
		public HeaderFooterConfiguration	footerConfig;

		/// <summary>
		/// New settings start with the default header and footer texts. Printer name, paper kind
		/// and source stay unset until Set is called.
		/// </summary>
		public CommonPrintSettings ()
		{
			headerConfig = new HeaderFooterConfiguration ();
			footerConfig = new HeaderFooterConfiguration ();
			headerConfig.SetDefaultHeader ();
			footerConfig.SetDefaultFooter ();
		}

		/// <summary>
		/// Applies the stored printer only if pageSettings reports it as valid. Otherwise the
		/// previous printer name is restored, and paper size and source are left untouched.
		/// </summary>
		public void Get (PageSettings pageSettings)
		{
			string sOldPrinterName = pageSettings.PrinterSettings.PrinterName;
			pageSettings.PrinterSettings.PrinterName = sPrinterName;
			if (! pageSettings.PrinterSettings.IsValid) {
				pageSettings.PrinterSettings.PrinterName = sOldPrinterName;
				return;
			}

			// The first paper size of the stored kind wins. If the printer offers none, the
			// current paper size stays.
			foreach (PaperSize paper in pageSettings.PrinterSettings.PaperSizes) {
				if (paperKind == paper.Kind) {
					pageSettings.PaperSize = paper;
					break;
				}
			}

            // Sources are matched by exact name. With no match the current source stays.
            foreach (PaperSource paperSource in pageSettings.PrinterSettings.PaperSources)
            {
                if (sPaperSourceName == paperSource.SourceName)
                {
                    pageSettings.PaperSource = paperSource;
                    break;
                }
            }
		}

		/// <summary>
		/// Captures the printer, paper kind and source name currently in pageSettings, ready to be
		/// written to the settings file.
		/// </summary>
		public void Set (PageSettings pageSettings)
		{
			sPrinterName = pageSettings.PrinterSettings.PrinterName;
			paperKind = pageSettings.PaperSize.Kind;
			sPaperSourceName = pageSettings.PaperSource.SourceName;
		}
	}
	#endregion	// CommonPrintSettings Class


	#region "Printing Engine Class"
	/// <summary>
	/// Body may stay null, in which case only header and footer are drawn and printing ends after
	/// one page.
	/// </summary>
	public class PrintEngine : PrintDocument
	{
		/// <summary>
		/// Invoked after the print dialog closes, so callers can save their own settings next to
		/// the common ones.
		/// </summary>
		public delegate void	DelegateStoreSpecificSettings();

		// -- public members
		public DelegateStoreSpecificSettings	StoreSpecificSetting;
		public PrintElement			Header;
		public PrintElement			Footer;
		public PrintElement			Body;
		/// <summary>
		/// Primitives such as the rule draw with this brush.
		/// </summary>
		public Brush				PrintBrush = Brushes.Black;

		// -- private members
		private int				iPageNumber;
		/// <summary>
		/// Never null once the constructor has run, because a failed load is replaced by a default
		/// instance.
		/// </summary>
		private CommonPrintSettings		commonSettings;
		private PrintInformation		printInfo;
		private ArrayList			printObjects = new ArrayList();
        private LanguageManager         languageManager;


		/// <summary>
		/// Settings are loaded before Header and Footer are created. Body stays null until the
		/// caller assigns it.
		/// </summary>
		public PrintEngine()
		{
            InitializeSettings();
			Header = new PrintElement(null);
			Footer = new PrintElement(null);
            printInfo = new PrintInformation();
		}

		#region "Properties"
		/// <summary>
		/// Reads and writes go straight to the shared settings object. A change therefore shows in
		/// the next OnBeginPrint and is saved by the next StoreCommonSettings.
		/// </summary>
		public HeaderFooterConfiguration	HeaderConfiguration
		{
			get {
				return commonSettings.headerConfig;
			}
			set {
				commonSettings.headerConfig = value;
			}
		}

		public HeaderFooterConfiguration	FooterConfiguration
		{
			get {
				return commonSettings.footerConfig;
			}
			set {
				commonSettings.footerConfig = value;
			}
		}

		public PrintInformation	printInformation
		{
			get {return printInfo;}
		}
		#endregion	// Properties


		#region PublicMethods
		
		///	Show the print preview dialog
		public void ShowPreview(Form parentForm, FormSettings previewDlgSettings)
		{
			// With no printer installed, the warning is shown and no dialog opens.
			if (! PrinterInstalled(true))
				return;
			PrintPreviewDialog previewDlg = new PrintPreviewDialog();
			try {
				// Mono's preview and Print keep the controller an earlier preview left on the document, and its preview
				// asks for a file name while the last print went to a file
				PrintController = new StandardPrintController();
				PrinterSettings.PrintToFile = false;
				previewDlg.Document = this;

				previewDlg.Icon = parentForm.Icon;
				previewDlg.MaximizeBox = true;
				//
				// Preview dialog size & position.
				//
				previewDlg.Location = previewDlgSettings.printPreviewLocation;
				previewDlg.Size = previewDlgSettings.printPreviewSize;
				previewDlg.WindowState = previewDlgSettings.printPreviewWndState;

				//
				// Show the preview.
				//
				previewDlg.ShowDialog();
			}
			catch(Exception ex) {
				// Errors are traced and shown to the user rather than rethrown. The window
				// placement below is still saved.
				Trace.WriteLineIf(PE_Global.PrintEngineSwitch.TraceError, string.Format("Error: print preview ({0})", ex.Message));
                // The language manager is created on first need and reused for later messages.
                if (languageManager == null)
                {
                    languageManager = new LanguageManager(this);
                }
				languageManager.Show(null ,ex.Message, "@PrintEngine", MessageBoxButtons.OK, MessageBoxIcon.Error);			
			}
			//
			// Store Preview dialog size & position.
			//
            previewDlgSettings.printPreviewWndState = previewDlg.WindowState;
			// When the dialog is maximized or minimized, its restore bounds are saved instead, so
			// it reopens at its normal size and position.
			if (previewDlg.WindowState == FormWindowState.Normal) {
				previewDlgSettings.printPreviewLocation = previewDlg.Location;
				previewDlgSettings.printPreviewSize = previewDlg.Size;
			}
			else {
				previewDlgSettings.printPreviewLocation = previewDlg.RestoreBounds.Location;
				previewDlgSettings.printPreviewSize = previewDlg.RestoreBounds.Size;
			}
			previewDlg.Dispose();
		}

		/// <summary>
		/// Replacement is case-sensitive, so %P is the page number while %p is the project name.
		/// For example, "%p page %P" on the third page gives the project name followed by "page 3".
		/// Date and time use the current clock at the moment of the call.
		/// </summary>
		public string	ReplaceTokens(string sBuffer)
		{
			sBuffer = sBuffer.Replace("%P", this.iPageNumber.ToString());
			sBuffer = sBuffer.Replace("%D", System.DateTime.Now.ToString("dd/MM/yyyy"));
			sBuffer = sBuffer.Replace("%T", System.DateTime.Now.ToString("HH:mm"));
            sBuffer = sBuffer.Replace("%f", printInfo.FileName);
            sBuffer = sBuffer.Replace("%u", printInfo.UserName);
            sBuffer = sBuffer.Replace("%p", printInfo.ProjectName);
            sBuffer = sBuffer.Replace("%c", printInfo.CPUName);
			return sBuffer;
		}

		/// <summary>
        /// Show the print dialog
		/// </summary>
		public void ShowPrintDialog()
		{
			ShowPrintDialog(false, false);
		}

		/// <summary>
		/// Show the print dialog
		/// </summary>
		/// <param name="bAllowSomePages">Flag allows to select pages or not</param>
		public void ShowPrintDialog(bool bAllowSomePages)
		{
			ShowPrintDialog(bAllowSomePages, false);
		}

		/// <summary>
		/// Show the print dialog
		/// </summary>
		/// <param name="bAllowSomePages">Flag allows to select pages or not</param>
		public void ShowPrintDialog(bool bAllowSomePages, bool bAllowSelection)
		{
			if (! PrinterInstalled(true))
				return;
            // Stored settings are reloaded before every dialog, so the dialog starts from what was
            // last saved.
            InitializeSettings();
			PrintDialog printDlg = new PrintDialog();
			try {
				printDlg.PrinterSettings = DefaultPageSettings.PrinterSettings;
				printDlg.Document = this;
				if (printDlg.ShowDialog() == DialogResult.OK) {
					// Only an OK result copies the chosen printer back and starts printing.
					DefaultPageSettings.PrinterSettings = printDlg.PrinterSettings;
					PrintController = new PrintControllerWithStatusDialog(new StandardPrintController());
					Print();
				}

				//	store today's settings
                StoreCommonSettings();
                // Settings are stored whether the dialog was confirmed or cancelled.
                if (StoreSpecificSetting != null)
                {
                    StoreSpecificSetting();
                }
			}
			catch (Exception ex) {
				Trace.WriteLineIf(PE_Global.PrintEngineSwitch.TraceError, string.Format("Error: {0}", ex.Message));
                if (languageManager == null)
                {
                    languageManager = new LanguageManager(this);
                }
				languageManager.Show(null ,ex.Message, "@PrintEngine", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public bool PrinterInstalled(bool bShowMessage)
		{
			// Only counts installed printers. It does not check whether the selected printer is
			// valid.
			if (PrinterSettings.InstalledPrinters.Count > 0)
				return true;
			if (bShowMessage)
			{
                if (languageManager == null)
                {
                    languageManager = new LanguageManager(this);
                }
                languageManager.Show(null, "@NoPrinter", "@PrintEngine", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);						
			}
			return false;
		}

		/// <summary>
		/// Store today's settings in the common ini file.
		/// </summary>
		public void StoreCommonSettings()
		{
			// The current page settings are copied in first, so the file reflects the latest
			// printer choice. Write failures are only traced.
			commonSettings.Set(this.DefaultPageSettings);
			try {
				Serializer.Serialize(Application.UserAppDataPath + "\\" + PE_Global.CommonIniFileName, commonSettings);
			}
			catch (Exception ex) {
				Trace.WriteLineIf(PE_Global.PrintEngineSwitch.TraceError, string.Format("Error : Serialization failed {0}.", ex.Message));
			}
		}
		#endregion	// PublicMethods


		#region "Private methods"
		protected override void OnBeginPrint(PrintEventArgs e)
		{
			// OnPrintPage increments before drawing, so resetting here makes %P start at 1 on
			// every print or preview run.
			iPageNumber = 0;
			// Header and footer are rebuilt at each print start, so configuration changes take
			// effect on the next run.
			SetupHeader();
			SetupFooter();

			if (Body != null)
			{
				Body.OnBeginDraw();
			}
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage (e);
			iPageNumber ++;
			bool bMorePages = false;

			// --- Draw the header...
			float fBodyYPos;
			// The header height is needed first, because the body area starts below it.
			float fHeaderHeight = Header.CalculateHeight(this, e.Graphics, e.MarginBounds);

			RectangleF boundsOfHeader = new RectangleF (e.MarginBounds.Left, 
				e.MarginBounds.Top, e.MarginBounds.Width, fHeaderHeight);

			Header.Draw(this, boundsOfHeader.Top, e.Graphics, boundsOfHeader);

			// --- Draw the footer...
			float fFooterHeight = Footer.CalculateHeight(this, e.Graphics, e.MarginBounds);
			RectangleF boundsOfFooter = new RectangleF (e.MarginBounds.Left, 
				e.MarginBounds.Top + e.MarginBounds.Height - fHeaderHeight, 
				e.MarginBounds.Width, fHeaderHeight);

			// The footer is drawn at the margin bottom minus its own height, so its last line ends
			// at the bottom margin.
			Footer.Draw(this, e.MarginBounds.Bottom - fFooterHeight, e.Graphics, e.MarginBounds);

			// -- Draw the body...
			RectangleF boundsOfBody = new RectangleF (e.MarginBounds.Left, 
				e.MarginBounds.Top + fHeaderHeight, e.MarginBounds.Width, 
				e.MarginBounds.Height - fFooterHeight - fHeaderHeight);

			// The body fills what remains. With margin top 100, height 900, header 40 and footer
			// 30, the body starts at 140 and is 830 high.
			fBodyYPos = boundsOfBody.Top;
			
			if (Body != null)
			{
				Body.Draw(this, fBodyYPos, e.Graphics, boundsOfBody);
				// The body alone decides whether printing continues.
				bMorePages = Body.MorePages;
			}
			
			// -- Determine if there are more pages to print...
			e.HasMorePages = bMorePages;
		}

        /// <summary>
        /// read today's settings from the common ini settings file.
        /// </summary>
        private void InitializeSettings()
        {
            // A missing or unreadable file is only traced. The null check below then decides what
            // happens.
            try {
				this.commonSettings = (CommonPrintSettings) Serializer.Deserialize(Application.UserAppDataPath + "\\" + PE_Global.CommonIniFileName);
			}
			catch (Exception ex) {
				Trace.WriteLineIf(PE_Global.PrintEngineSwitch.TraceWarning, string.Format("Warning: unable to open Common IniFile ({0})", ex.Message));
			}
            // On a repeated call, a failed load leaves the previously loaded settings in place,
            // and those are applied again.
            if (this.commonSettings != null)
            {
                commonSettings.Get(this.DefaultPageSettings);
            }
            else
            {
                 Trace.WriteLineIf(PE_Global.PrintEngineSwitch.TraceWarning, string.Format("Warning: unable to open Common IniFile."));
                 // Defaults are created but not applied to DefaultPageSettings, so the current
                 // printer setup stays as it is.
                 this.commonSettings = new CommonPrintSettings();
            }
        }

		private void SetupHeader()
		{
			Header.Clear();
			// The header is built only when at least one of the three texts is non-empty.
			// Otherwise it stays cleared and takes no space.
			if (! string.IsNullOrEmpty(commonSettings.headerConfig.sTextLeft) 
				|| ! string.IsNullOrEmpty(commonSettings.headerConfig.sTextCenter) 
				|| ! string.IsNullOrEmpty(commonSettings.headerConfig.sTextRight))
			{
				// The order is text, optional rule, then a blank line, which leaves a gap between
				// the header and the body.
				PrintPrimitivHeaderFooterText header = new PrintPrimitivHeaderFooterText(commonSettings.headerConfig.sTextLeft, commonSettings.headerConfig.sTextCenter, commonSettings.headerConfig.sTextRight, commonSettings.headerConfig.textFont.ToFont());
				Header.AddPrimitive(header);
				if (commonSettings.headerConfig.bPrintSeparator)
					Header.AddHorizontalRule();
				Header.AddBlankLine(new Font("Courier New", 10, GraphicsUnit.Point));
			}
		}

		private void SetupFooter()
		{
			Footer.Clear();
			if (! string.IsNullOrEmpty(commonSettings.footerConfig.sTextLeft) 
				|| ! string.IsNullOrEmpty(commonSettings.footerConfig.sTextCenter) 
				|| ! string.IsNullOrEmpty(commonSettings.footerConfig.sTextRight))
			{
				PrintPrimitivHeaderFooterText footer = new PrintPrimitivHeaderFooterText(commonSettings.footerConfig.sTextLeft, commonSettings.footerConfig.sTextCenter, commonSettings.footerConfig.sTextRight, commonSettings.footerConfig.textFont.ToFont());
				// The footer reverses that order (blank line, optional rule, then text), so the
				// gap sits above the footer text at the bottom of the page.
				Footer.AddBlankLine(new Font("Courier New", 10, GraphicsUnit.Point));
				if (commonSettings.footerConfig.bPrintSeparator)
					Footer.AddHorizontalRule();
				Footer.AddPrimitive(footer);
			}
		}
		#endregion	// PrivateMethods

	}
	#endregion		// Printing Engine Class
}
