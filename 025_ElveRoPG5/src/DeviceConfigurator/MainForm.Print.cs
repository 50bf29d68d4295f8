using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools.XPMenus;

using ElveRo.PG5.Printing;

namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// Printing of the device of the active view (File menu): page setup, print preview and print, through the
	/// device's printout (DevDocument.FormatPrintout) and the print manager of the device configuration.
	/// </summary>
	public partial class MainForm
	{
		private BarItem barItemPrintSetup;
		private BarItem barItemPrintPreview;
		private BarItem barItemPrint;

		private TEPrintManager printManager;

		/// <summary>One print manager for all printouts: the page settings chosen stay for the next.</summary>
		private TEPrintManager PrintManager
		{
			get
			{
				if (printManager == null)
				{
					printManager = new TEPrintManager();
					printManager.HelpManager = helpManager;
				}
				return printManager;
			}
		}

		/// <summary>Puts the device of the view (with the properties being edited) into the printout.</summary>
		private bool PreparePrintout(ViewForm view)
		{
			view.SaveProperties();
			List<CTwoColPrintElement> elements = new List<CTwoColPrintElement>();
			if (!view.Document.FormatPrintout(elements, PrintManager))
			{
				return false;
			}
			PrintManager.SetupBody(elements);
			PrintManager.PrintInfo.FileName = string.IsNullOrEmpty(view.Document.FilePath) ? view.Text.TrimEnd('*', ' ') : view.Document.FilePath;
			PrintManager.PrintInfo.CPUName = string.Empty;
			PrintManager.PrintInfo.ProjectName = string.Empty;
			PrintManager.PrintInfo.UserName = string.Empty;
			return true;
		}

		private void barItemPrintSetup_Click(object sender, EventArgs e)
		{
			PrintManager.PrintSetup();
		}

		private void barItemPrintPreview_Click(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			if (view != null && PreparePrintout(view))
			{
				PrintManager.ShowPrintPreview(this);
			}
		}

		private void barItemPrint_Click(object sender, EventArgs e)
		{
			ViewForm view = ActiveView;
			if (view != null && PreparePrintout(view))
			{
				PrintManager.Print();
			}
		}
	}
}
