using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using ElveRo.PG5.Printing;
using ElveRo.PG5.Serialization;

namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// Print manager of the device configuration (as LEPrintManager is the label editor's): page setup
	/// with EditorPageSetup, settings of its own (TESpecificPrintSettings) kept in the user's
	/// application data folder.
	/// </summary>
	public class TEPrintManager : PrintManager
	{
		private const string sSETTINGS_FILENAME = "DeviceConfigurator.saiaprint";

		/// <summary>Settings of the device configuration printout; PrintFormatter reads them.</summary>
		public TESpecificPrintSettings specificPrintSettings;

		public TEPrintManager()
		{
			try
			{
				specificPrintSettings = (TESpecificPrintSettings)Serializer.Deserialize(SettingsFilePath);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(PE_Global.PrintEngineSwitch.TraceWarning,
					string.Format("Warning: unable to open specific print settings ({0})", e.Message));
			}
			if (specificPrintSettings != null)
			{
				specificPrintSettings.UpdatePageSettingsWithSpecificSettings(printEngine.DefaultPageSettings);
			}
			else
			{
				specificPrintSettings = new TESpecificPrintSettings();
			}
		}

		private static string SettingsFilePath
		{
			get { return Path.Combine(Application.UserAppDataPath, sSETTINGS_FILENAME); }
		}

		public override void PrintSetup()
		{
			if (!printEngine.PrinterInstalled(true))
			{
				return;
			}

			EditorPageSetup pageSetupDlg = new EditorPageSetup();
			pageSetupDlg.StandardPageSettings = printEngine.DefaultPageSettings;
			pageSetupDlg.HeaderConfiguration = printEngine.HeaderConfiguration;
			pageSetupDlg.FooterConfiguration = printEngine.FooterConfiguration;
			pageSetupDlg.SpecificSettings = specificPrintSettings;
			pageSetupDlg.HelpManager = helpManager;

			if (pageSetupDlg.ShowDialog() == DialogResult.OK)
			{
				printEngine.DefaultPageSettings = pageSetupDlg.StandardPageSettings;
				printEngine.HeaderConfiguration = pageSetupDlg.HeaderConfiguration;
				printEngine.FooterConfiguration = pageSetupDlg.FooterConfiguration;
				printEngine.StoreCommonSettings();
				specificPrintSettings = pageSetupDlg.SpecificSettings;
				StoreSpecificSettings();
			}
			pageSetupDlg.Dispose();
		}

		public override void ShowPrintPreview(Form parentForm)
		{
			base.PrintPreview(parentForm, specificPrintSettings.PrintPreviewFormSettings);
			StoreSpecificSettings();
		}

		/// <summary>Puts the elements of the printout into the body of the page.</summary>
		public void SetupBody(IPrintPrimitive bodyElement)
		{
			if (printEngine.Body == null)
			{
				printEngine.Body = new PrintElement(null);
			}
			printEngine.Body.Clear();
			printEngine.Body.AddPrimitive(bodyElement);
		}

		/// <summary>Puts the rows of a printout (DevDocument.FormatPrintout) into the body of the page.</summary>
		public void SetupBody(List<CTwoColPrintElement> elements)
		{
			if (printEngine.Body == null)
			{
				printEngine.Body = new PrintElement(null);
			}
			printEngine.Body.Clear();
			printEngine.Body.AddElements(elements);
		}

		private void StoreSpecificSettings()
		{
			specificPrintSettings.UpdateSpecificSettingWithPageSettings(printEngine.DefaultPageSettings);
			try
			{
				Serializer.Serialize(SettingsFilePath, specificPrintSettings);
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Print setup", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
