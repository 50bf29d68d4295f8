// Stand-in for the .NET Framework's ngen.exe (Native Image Generator, part of the Windows runtime; Mono has none).
// "ngen install <file> [/nologo] [/silent]" compiles the file ahead of time with "mono --aot", which leaves the native
// image <file>.so beside it, where Mono loads it from; "ngen uninstall <file> [/nologo] [/verbose]" removes that image.
// The exit code is 0 on success, otherwise the compiler's exit code (install) or 1 (no image, bad command line).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Ngen
{
    static class Program
    {
        static int Main(string[] args)
        {
            // ngen <action> <assembly path> [options]: on Linux the path itself may start with '/'
            string[] options = args.Skip(2).Select(a => a.ToLowerInvariant()).ToArray();
            bool silent = options.Contains("/silent");
            bool verbose = options.Contains("/verbose");

            if (!options.Contains("/nologo"))
                Console.WriteLine("Native image generator (stand-in using mono --aot)");

            if (args.Length < 2 || (args[0] != "install" && args[0] != "uninstall"))
            {
                Console.Error.WriteLine("Usage: ngen install|uninstall <assembly path> [/nologo] [/silent] [/verbose]");
                return 1;
            }

            string assemblyPath = Path.GetFullPath(args[1]);
            string imagePath = assemblyPath + ".so";

            if (args[0] == "install")
            {
                if (!File.Exists(assemblyPath))
                {
                    Console.Error.WriteLine("Error: file not found: " + assemblyPath);
                    return 1;
                }
                ProcessStartInfo startInfo = new ProcessStartInfo("mono", "--aot \"" + assemblyPath + "\"");
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = silent;
                startInfo.RedirectStandardError = silent;
                using (Process aot = Process.Start(startInfo))
                {
                    if (silent)
                    {
                        aot.ErrorDataReceived += (s, e) => { };
                        aot.BeginErrorReadLine();
                        aot.StandardOutput.ReadToEnd();
                    }
                    aot.WaitForExit();
                    if (aot.ExitCode == 0 && !silent)
                        Console.WriteLine("Installed " + assemblyPath + " -> " + imagePath);
                    return aot.ExitCode;
                }
            }

            if (!File.Exists(imagePath))
            {
                Console.Error.WriteLine("Error: no native image of " + assemblyPath);
                return 1;
            }
            File.Delete(imagePath);
            if (verbose)
                Console.WriteLine("Uninstalled " + assemblyPath + " (" + imagePath + ")");
            return 0;
        }
    }
}
