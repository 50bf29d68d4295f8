/*
 * Keeps the label editor's own print settings alongside the shared print engine and stores them in
 * LabelEditor.saiaprint under the user's application data folder. The constructor loads that file,
 * or builds default settings when the file cannot be read. PrintSetup and ShowPrintPreview first
 * fold the engine's current page settings into these settings and then write them back. SetupBody
 * replaces the printed body with a single primitive.
 */
using System;
using System.Windows.Forms;
using ElveRo.PG5.Printing;
using ElveRo.PG5.Serialization;
using System.Diagnostics;
using System.Drawing.Printing;


namespace ElveRo.PG5.ModuleLabelEditor
{
	internal class LEPrintManager : PrintManager

	{
		#region Private attributes
		private LESpecificPrintSettings specificSettings;
		#endregion

		#region Constructor
		public LEPrintManager()
		{
			InitilizeSpecificSettings();
		}
		#endregion

		#region Class properties
		public LESpecificPrintSettings SpecificSettings
		{ get { return specificSettings; } }

		#endregion

		#region Class methods
		public override void PrintSetup()
		{
			// Without an installed printer, no dialog is shown and no settings change.
			if (!printEngine.PrinterInstalled(true))
			{
				return;
			}

			Cursor.Current = Cursors.WaitCursor;

			//creation du dialogue
			LabelEditorPageSetup pageSetupDlg = new LabelEditorPageSetup();
			pageSetupDlg.StandardPageSettings = printEngine.DefaultPageSettings;
			pageSetupDlg.HeaderConfiguration = printEngine.HeaderConfiguration;
			pageSetupDlg.FooterConfiguration = printEngine.FooterConfiguration;
			pageSetupDlg.SpecificSettings = specificSettings;
			pageSetupDlg.HelpManager = helpManager;

			//affiche le dialogue
			if (pageSetupDlg.ShowDialog() == DialogResult.OK)
			{
				//recuperation des reglages choisis
				printEngine.DefaultPageSettings = pageSetupDlg.StandardPageSettings;
				printEngine.HeaderConfiguration = pageSetupDlg.HeaderConfiguration;
				printEngine.FooterConfiguration = pageSetupDlg.FooterConfiguration;
				printEngine.StoreCommonSettings();

				//recuperation des reglages choisis
				specificSettings = pageSetupDlg.SpecificSettings;
				// A failed save only shows a warning. The new settings stay in memory and in the
				// engine.
				try
				{
					StoreSpecificSettings();
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, "Print setup",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}


			}
			pageSetupDlg.Dispose();
			Cursor.Current = Cursors.Default;
		}

		public override void ShowPrintPreview(Form parentForm)
		{
			base.PrintPreview(parentForm, specificSettings.PrintPreviewFormSettings);
			// Saves after every preview. Unlike PrintSetup, this call lets a save failure reach
			// the caller.
			StoreSpecificSettings();

		}

		public void SetupBody(IPrintPrimitive bodyElement)
		{
			if (printEngine.Body == null)
			{
				printEngine.Body = new PrintElement(null);
			}
			// Clearing before adding leaves exactly one primitive in the body. The body is created
			// on first use.
			printEngine.Body.Clear();
			printEngine.Body.AddPrimitive(bodyElement);

		}
		#endregion

		#region Private methods
		private void InitilizeSpecificSettings()
		{
			try
			{
				// Any read or cast failure only logs a warning. The field then stays null, and
				// defaults are built below.
				specificSettings = (LESpecificPrintSettings)Serializer.Deserialize(Application.UserAppDataPath + "\\LabelEditor.saiaprint");
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(PE_Global.PrintEngineSwitch.TraceWarning,
												  string.Format("Warning: unable to open specific IniFile ({0})", e.Message));
			}
			if (specificSettings != null)
			{
				// Loaded settings are applied to the engine's page settings here.
				// StoreSpecificSettings copies them in the other direction.
				specificSettings.UpdatePageSettingsWithSpecificSettings(printEngine.DefaultPageSettings);
			}
			else
			{
				Trace.WriteLineIf(PE_Global.PrintEngineSwitch.TraceWarning,
					"Warning: unable to open specific IniFile.");
				specificSettings = new LESpecificPrintSettings();
				// Mono's page settings refuse their margins while no printer is installed
				if (printEngine.PrinterInstalled(false))
					specificSettings.UpdatePageSettingsMargins(printEngine.DefaultPageSettings);

			}
		}
		private void StoreSpecificSettings()
		{
			specificSettings.UpdateSpecificSettingWithPageSettings(printEngine.DefaultPageSettings);

			try
			{
				Serializer.Serialize(Application.UserAppDataPath + "\\LabelEditor.saiaprint", specificSettings);
			}
			catch (Exception e)
			{
				// Rethrows with only the original message, so callers receive a plain Exception.
				throw new Exception(e.Message);
			}
		}
		#endregion
	}
}
