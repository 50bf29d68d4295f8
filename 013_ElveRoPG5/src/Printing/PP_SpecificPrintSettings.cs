/*
 * Holds the print options one kind of printout keeps between sessions and copies them into and out
 * of a PageSettings. A concrete subclass supplies its defaults through InitializeSpecificValue.
 * UpdatePageSettingsWithSpecificSettings pushes the stored values into the settings used for
 * printing, and UpdateSpecificSettingWithPageSettings pulls back what the user chose, so the two
 * are used as a pair around a print or page setup dialog. FormSettings stores where and how large
 * the print preview window was.
 */
using System;
using System.Drawing.Printing;
using System.Drawing;
using System.Windows.Forms;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// The public fields form the saved state, so renaming or retyping them changes what is written
	/// to and read back from file.
	/// </summary>
	[Serializable]
	public abstract class SpecificPrintSettings
	{
		// class gets saved to file
		public bool bLandscape;
		/// <summary>
		/// Margin values are handed unchanged to PageSettings.Margins, whose unit is hundredths of
		/// an inch.
		/// </summary>
		public int iMarginLeft;
		public int iMarginRight;
		public int iMarginTop;
		public int iMarginBottom;
		public PrintRange PrintRange;
		/// <summary>
		/// FromPage and ToPage only take effect for printing when PrintRange is SomePages.
		/// </summary>
		public int iFromPage;
		public int iToPage;
		/// <summary>
		/// iCopies is not transferred by either update method below.
		/// </summary>
		public int iCopies;

		/// <summary>
		/// Created in the constructor, so a new instance never has a null preview setting.
		/// </summary>
		public FormSettings previewFormSettings;

		protected SpecificPrintSettings()
		{
			this.previewFormSettings = new FormSettings();
		}
		public abstract void InitializeSpecificValue();

		/// <summary>
		/// Copies landscape, the four margins and the page range into the given settings; copies
		/// are not touched.
		/// </summary>
		public void UpdatePageSettingsWithSpecificSettings(PageSettings pageSettings)
		{
			pageSettings.Landscape = bLandscape;
			pageSettings.Margins.Left = iMarginLeft;
			pageSettings.Margins.Right = iMarginRight;
			pageSettings.Margins.Top = iMarginTop;
			pageSettings.Margins.Bottom = iMarginBottom;
			pageSettings.PrinterSettings.PrintRange = PrintRange;
			pageSettings.PrinterSettings.FromPage = iFromPage;
			pageSettings.PrinterSettings.ToPage = iToPage;
		}

		/// <summary>
		/// Reverse of the method above, copying the same eight values back, so a round trip leaves
		/// them unchanged.
		/// </summary>
		public void UpdateSpecificSettingWithPageSettings(PageSettings pageSettings)
		{
			this.bLandscape = pageSettings.Landscape;
			this.iMarginLeft = pageSettings.Margins.Left;
			this.iMarginRight = pageSettings.Margins.Right;
			this.iMarginTop = pageSettings.Margins.Top;
			this.iMarginBottom = pageSettings.Margins.Bottom;
			this.PrintRange = pageSettings.PrinterSettings.PrintRange;
			this.iFromPage = pageSettings.PrinterSettings.FromPage;
			this.iToPage = pageSettings.PrinterSettings.ToPage;
		}

		public FormSettings PrintPreviewFormSettings
		{
			get {return this.previewFormSettings;}
			set {this.previewFormSettings = value;}
		}


	}

	[Serializable]
	public class FormSettings
	{
		/// <summary>
		/// Defaults come from PE_Global when a FormSettings is constructed, so changing those
		/// globals later does not alter existing instances.
		/// </summary>
		public Point printPreviewLocation;
		public Size printPreviewSize;
		public FormWindowState printPreviewWndState;
		public FormSettings()
		{
			this.printPreviewLocation = new Point(PE_Global.iPrintPreviewX, PE_Global.iPrintPreviewY);
			this.printPreviewSize = new Size(PE_Global.iPrintPreviewWidth, PE_Global.iPrintPreviewHeight);
			this.printPreviewWndState = FormWindowState.Normal;
		}
	}
}
