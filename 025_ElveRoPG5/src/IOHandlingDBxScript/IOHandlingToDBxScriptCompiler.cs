/*
 * Compiles a C# source string into an assembly held in memory, against a fixed list of referenced
 * assemblies built in the constructor. Check and Compile share one routine and differ only in how
 * failures surface. Check throws an exception describing the first problem, while Compile writes
 * each problem to the trace switch and returns null. Name is set by the caller beforehand and only
 * labels those messages.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Reflection;

using Microsoft.CSharp;

namespace ElveRo.PG5.IOHandlingDBxScript
{
    /// <summary>
    /// Providing a means to compile ioHandlingToDBxScript code stored in strings to executable code stored in an assembly
    /// </summary>
    class IOHandlingToDBxScriptCompiler
    {
        /// <summary>
        /// This collection holds all the names of the assemblies required to compile to a dll.
        /// </summary>
        private string[] references;
        private string sName;

        public IOHandlingToDBxScriptCompiler()
        {
            sName = string.Empty;
            references = new string[]
                {
                    "System.dll",
                    "System.Xml.dll",
                    "System.Data.dll",
                    "System.Windows.Forms.dll",
                    "TalbeNor.dll"
                };
            // Only the fifth reference becomes a full path under the directory returned by
            // LanverexLib; the other four stay bare file names, so inserting or reordering entries
            // changes which one gets the path.
            references[4] = System.IO.Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), references[4]);
        }
        public Assembly Check(string sCode)
        {
            return CompileCheck(sCode, true);
        }
        public Assembly Compile(string sCode)
        {
            return CompileCheck(sCode, false);
        }
        /// <summary>
        /// With check true every failure becomes an exception; with false each failure is traced
        /// and the method falls through to return null.
        /// </summary>
        private Assembly CompileCheck(string sCode, bool check)
        {
            CSharpCodeProvider codeProvider;
            CompilerParameters cp = new CompilerParameters();
            CompilerResults compilerResults;

            // The assembly is produced in memory, so no output file path is set.
            cp.GenerateInMemory = true;
            cp.TreatWarningsAsErrors = false;
            cp.WarningLevel = 4;
            cp.ReferencedAssemblies.AddRange(references);
            try
            {
                codeProvider = new CSharpCodeProvider();
                compilerResults = codeProvider.CompileAssemblyFromSource(cp, new String[] { sCode });
            }
            catch (Exception exc)
            {
                // Only failures thrown by the provider itself land here; errors in the source
                // arrive in compilerResults.Errors instead.
                if (check == true)
                {
                    throw new Exception(string.Format("Error : '{0}' compilation error", Name), exc);
                }
                else
                {
                    Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format("Error : '{0}' compilation error", Name));
                    compilerResults = null;
                }
            }
            if (compilerResults != null)
            {
                // Errors also holds warnings, and WarningLevel is 4, so a source that yields only
                // warnings still takes the failure branch.
                if (compilerResults.Errors.Count == 0)
                {
                    return compilerResults.CompiledAssembly;
                }
                else
                {
                    foreach (CompilerError error in compilerResults.Errors)
                    {
                        // In check mode the throw leaves the loop at the first entry, so only that
                        // one is reported.
                        if (check == true)
                        {
                            throw new Exception(string.Format("Compilation error in '{0}': Line {1}, Col {2}: Error {3} - {4}", 
                                Name, error.Line, error.Column, error.ErrorNumber, error.ErrorText));
                        }
                        else
                        {
                            Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format("Compilation error in '{0}': Line {1}, Col {2}: Error {3} - {4}",
                                Name, error.Line, error.Column, error.ErrorNumber, error.ErrorText));
                        }
                    }
                }
            }

            return null;
        }

        public string Name
        {
            get
            {
                return sName;
            }
            set
            {
                sName = value;
            }
        }
    }
}
