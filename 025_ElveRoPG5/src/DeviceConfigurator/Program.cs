using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

using ElveRo.PG5.UpDownloadManagement;
using ElveRo.PG5.CommunicationWithSPM;
using ElveRo.PG5.SNetConfigUpdater;
using ElveRo.PG5.ConfigurationConversion;


namespace ElveRo.PG5.DeviceConfigurator
{
	class Program
	{
		public static TraceSwitch ProgramSwitch = new TraceSwitch("ProgramSwitch", "Program trace switch");
		static string filePath;
		static string devicePath;
		static bool bOpenFromSconf;


		static MainForm mainForm;


		[STAThread]
		static int Main(string[] args)
		{
			Trace.WriteLineIf(ProgramSwitch.TraceVerbose, "Verbose : Main =>");

			if (args.Length > 0)//Mode ligne de commande
			{
				CommClient comClient = new CommClient();

				if (CreateDeviceCommandManager.IsCreateCommand(args))
				{
					CreateDeviceCommandManager createDeviceCommandManager = new CreateDeviceCommandManager(comClient);
					bool bOK = createDeviceCommandManager.Create(args[0]);
					if (!bOK) return 1;
					return 0;
				}

				if (DownloadConfigCommandManager.IsDownloadConfigCommand(args))
				{
					DownloadConfigCommandManager downloadConfigCommandManager = new DownloadConfigCommandManager();
					bool bOK = downloadConfigCommandManager.DownloadConfiguration(args[0]);
					if (!bOK) return 1;
					return 0;
				}

				//Ouverture du fichier dans l'app PG
				if (comClient.FindInstanceAndSendCommand(args))
				{
					return 0;
				}

				if (UpdateSNetCommandManager.IsUpdateSNetConfigCommand(args))
				{
					UpdateSNetCommandManager readConfigFileFromCommandLine = new UpdateSNetCommandManager();
					readConfigFileFromCommandLine.UpdateInFiles(args[0]);

					return 0;
				}

			}

			Application.EnableVisualStyles();

			//Ouverture de l'application lorsque l'application n'a pas été appelée en mode ligne de commande ou
			//lors du premier appel de la ligne de commande
			mainForm = new MainForm();

			//rendre form principale inactive pendant le démarrage
			mainForm.Enabled = false;
			mainForm.Show();

			//force show the main form before open doc
			mainForm.Update();



			if (args.Length > 2)
			{
				mainForm.languageManager.Show(mainForm, "@CommandLine_Invalid", mainForm.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else if (args.Length > 0)
			{
				filePath = args[0];
				if (args.Length == 2)
				{
					if (args[1] == "/sconf")
					{
						bOpenFromSconf = true;
					}
					else
					{
						devicePath = args[1];
						bOpenFromSconf = false;
					}
				}

				mainForm.saveFileDialog1.InitialDirectory = LanverexLib.GetParentDir(filePath);
			}

			mainForm.objectManager = new XmlTemplateManager.LanverexObjectManager();
			mainForm.objectManager.LoadIndex(mainForm.languageManager.CurrentLanguage);

			Application.Idle += new EventHandler(Application_Idle);

			//rendre form principale active pendant le démarrage
			mainForm.Enabled = true;

			Application.Run(mainForm);

			Trace.WriteLineIf(ProgramSwitch.TraceVerbose, "Verbose : Main <=");
			return 0;
		}

		/// <summary>
		/// Arguments a second start of the program handed over (CommServer): the file with "/sconf" or a device
		/// type, taken on the next idle as the first start's arguments are.
		/// </summary>
		internal static void HandOver(string sFilePath, string sOption)
		{
			filePath = sFilePath;
			bOpenFromSconf = sOption == "/sconf";
			devicePath = bOpenFromSconf ? null : sOption;
		}

		static void Application_Idle(object sender, EventArgs e)
		{
			if (devicePath != null)
			{
				string sfilePath = filePath;
				string sdevicePath = devicePath;
				devicePath = null;
				filePath = null;
				mainForm.NewFile(sfilePath, sdevicePath);
			}
			else if (filePath != null)
			{
				//uploading
				string s = filePath;
				filePath = null;
				if (bOpenFromSconf)
				{
					UpDownloadManager updownManager = new UpDownloadManager();

					FileInfo sconfFile = new FileInfo(s);

					FileInfo imageFile = new FileInfo(sconfFile.Directory.FullName + "\\PCD.SCFG");
					if (imageFile.Exists)
						imageFile.Delete();

					FileInfo fileOther = new FileInfo(sconfFile.Directory.FullName + "\\OnboardSysInfo.ini");
					if (fileOther.Exists)
						fileOther.Delete();

					// all necessary check already done
					DevDocument devDocument;
					int iConnectionStatus = updownManager.UploadDeviceSettingsAndIOHandlingDBx(s, mainForm.objectManager, (IWin32Window)mainForm, mainForm.helpManager, out devDocument, imageFile.FullName, fileOther.FullName);
					if (iConnectionStatus == 0 || //Download ok
						iConnectionStatus == -9)	//Config of the cards in subbus small
					{
						FileInfo newFile = new FileInfo(sconfFile.FullName.Substring(0, sconfFile.FullName.LastIndexOf(".")) + ".saiadev");
						devDocument.SaveAs(newFile.FullName);
						mainForm.OpenFile(newFile.FullName, true);
					}

				}
				else
				{
					mainForm.OpenFile(s, false);
				}
			}

			mainForm.UpdateDockLabel();
		}
	}
}
