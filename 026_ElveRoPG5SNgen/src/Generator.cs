/*
 * Creates or removes native images for a fixed list of module files by running the runtime's
 * ngen.exe once per file and collecting its exit codes. InstallAll and UninstallAll walk the list
 * in order, skip names that are not present, and call the private Install or Uninstall helper.
 * Each helper starts ngen in a hidden window and blocks until it exits. The forms call the public
 * methods from a BackgroundWorker so their windows stay responsive during this blocking work.
 */
using System.Runtime.InteropServices; // for environment
using System.IO; // for path
using System.Diagnostics;

namespace ElveRo.PG5.SNgen
{
    public class Generator
    {
        /// <summary>
        /// These are bare file names, so FileInfo resolves them against the process's current
        /// working directory, not against the folder of the executable.
        /// </summary>
        private string[] sModuleList = {    "stdole.dll",
		                                    "EnvDTE.dll",
		                                    "SDevConf52.exe",
		                                    "SMsgWnd52.dll",
		                                    "AdjustWnd52.dll",
		                                    "SymFrm52.dll",
                                            "SRmdb52.dll"
                                       };
        
        public int InstallAll()
        {
            // Holds the most recent non-zero exit code; it stays 0 if every run succeeded or if
            // none of the listed files exists.
            int nFailure = 0;

            foreach (string module in sModuleList)
            {
                System.IO.FileInfo pFileInfo = new System.IO.FileInfo(module);

                if (!pFileInfo.Exists)
                {
                    pFileInfo = null;
                    continue;
                }

                // Example: exit codes 0, 2, 0, 1 in list order give a result of 1. The loop never
                // stops early, and each later failure overwrites the code of an earlier one.
                int nModInstallExitCode = Install(pFileInfo.FullName);
                
                // Consolidate the result
                if (nModInstallExitCode != 0)
                    nFailure = nModInstallExitCode;

                pFileInfo = null;
            }

            // Return the last failure exit code
            return nFailure;
        }

        public int UninstallAll()
        {
            // Same consolidation as InstallAll: the last non-zero ngen exit code wins, and missing
            // files count as success.
            int nFailure = 0;

            foreach (string module in sModuleList)
            {
                System.IO.FileInfo pFileInfo = new System.IO.FileInfo(module);

                if (!pFileInfo.Exists)
                {
                    pFileInfo = null;
                    continue;
                }

                int nModUninstallExitCode = Uninstall(pFileInfo.FullName);

                // Consolidate the result
                if (nModUninstallExitCode != 0)
                    nFailure = nModUninstallExitCode;

                pFileInfo = null;
            }

            // Return the last failure exit code
            return nFailure;
        }

        // #### PRIVATE FUNCTIONS ###
        private int Install( string sAssemblyPath )
        {
            // Get the path of the .NET runtime
            string runtimeDirectory = RuntimeEnvironment.GetRuntimeDirectory();

            // Set the ngen process
            string ngenPath = Path.Combine(runtimeDirectory, "ngen.exe");

            // Create new process
            using (System.Diagnostics.Process ngenProcess = new System.Diagnostics.Process())
            {

            // arguments
            ngenProcess.StartInfo.FileName = ngenPath;

            // install
            ngenProcess.StartInfo.Arguments = string.Format("install \"{0}\" /nologo /silent", sAssemblyPath);
            
            // ngen is taken from the directory of the runtime this process runs on, so the images
            // are built for that runtime; the hidden window style keeps ngen's console out of
            // view.
            ngenProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            // Launch the ngen process.
            ngenProcess.Start();

            // Wait for the process to exit (synchronous)
            ngenProcess.WaitForExit();

            // return the exit code
            return ngenProcess.ExitCode;
            }
        }
        /// <summary>
        /// Mirrors Install but uses the uninstall command. WaitForExit blocks the calling thread
        /// until ngen finishes, and the exit code is returned unchanged; the forms report any
        /// non-zero result of an uninstall as "no image found in cache".
        /// </summary>
        private int Uninstall( string sAssemblyPath )
        {
            // Get the path of the .NET runtime
            string runtimeDirectory = RuntimeEnvironment.GetRuntimeDirectory();

            // Set the ngen process
            string ngenPath = Path.Combine(runtimeDirectory, "ngen.exe");

            // Create new process
            using (System.Diagnostics.Process ngenProcess = new System.Diagnostics.Process())
            {

            // arguments
            ngenProcess.StartInfo.FileName = ngenPath;

            // uninstall
            ngenProcess.StartInfo.Arguments = string.Format("uninstall \"{0}\" /nologo /verbose", sAssemblyPath);
            ngenProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            // Launch the ngen process.
            ngenProcess.Start();

            // Wait for the process to exit (synchronous)
            ngenProcess.WaitForExit();

            // return the exit code
            return ngenProcess.ExitCode;
            }
        }

    }
}
