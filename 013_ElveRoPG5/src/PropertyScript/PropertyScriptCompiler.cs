/*
 * Compiles C# source text into an in-memory assembly against a fixed reference list. Check and
 * Compile share one path and differ only in how they handle errors: Check throws on the first
 * failure, while Compile writes every error to the trace and returns null. Name only labels these
 * messages and can be set at any time before compiling.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;

using Microsoft.CSharp;

namespace ElveRo.PG5.PropertyScript
{
    internal class PropertyScriptCompiler
    {
        #region Constructor
        public PropertyScriptCompiler()
        {
            sName = string.Empty;
            this.references = new string[] { "System.dll", 
                "System.Xml.dll", 
                "System.Data.dll",
                "System.Windows.Forms.dll", 
                "TalbeNor.dll" 
                                           };
            // The fifth reference becomes a full path under the folder this library is loaded from
            // (beside the executable), so the compiler loads TalbeNor.dll from there rather than
            // from its search paths.
            references[4] = System.IO.Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), references[4]);
        }
        #endregion

        #region Methods
        public System.Reflection.Assembly Check(string sCode)
        {
            return CompileCheck(sCode, true);
        }

        public System.Reflection.Assembly Compile(string sCode)
        {
            return CompileCheck(sCode, false);
        }

        private System.Reflection.Assembly CompileCheck(string sCode, bool check)
        {
            CompilerParameters cp = new CompilerParameters();
            // The assembly is produced in memory only, and warnings are never promoted to errors.
            cp.GenerateInMemory = true;
            cp.TreatWarningsAsErrors = false;
            cp.WarningLevel = 4;
            cp.TreatWarningsAsErrors = false;
            cp.WarningLevel = 4;
            cp.ReferencedAssemblies.AddRange(references);
            CSharpCodeProvider cProvider;
            CompilerResults results;

            try
            {
                cProvider = new CSharpCodeProvider();
                results = cProvider.CompileAssemblyFromSource(cp, sCode);
            }
            catch (Exception e)
            {
                // In check mode a provider failure is wrapped with the script name and thrown.
                // Otherwise results becomes null and the method falls through to return null.
                if (check)
                {
                    throw new Exception(string.Format("Error : '{0}' compilation error", this.Name), e);
                }
                else
                {
                    Trace.WriteLineIf(PS_Global.PS_Switch.TraceError, string.Format("Error : '{0}' compilation error", this.Name));
                    results = null;
                }
            }
            if (results != null)
            {
                if (!results.Errors.HasErrors)
                    return results.CompiledAssembly;
                else
                {
                    // In check mode the first error ends the method with an exception, while in
                    // compile mode the loop traces every error. Warnings are left out.
                    foreach (CompilerError err in results.Errors)
                    {
                        if (err.IsWarning)
                            continue;
                        if (check)
                        {
                            string sString = "Compilation error in '{0}': Line {1}, Col {2}, {3} : Error {4} - {5}";

                            throw new Exception(string.Format(sString, this.Name, err.Line, err.Column, err.FileName, err.ErrorNumber, err.ErrorText));
                        }
                        else
                        {
                            Trace.WriteLineIf(PS_Global.PS_Switch.TraceError, 
                                string.Format("Compilation error in '{0}': Line {1}, Col {2}, {3} : Error {4} - {5}", this.Name, err.Line, err.Column, err.FileName, err.ErrorNumber, err.ErrorText));
                        }
                    }
                }
            }
            // Reached when there were errors, or when the provider threw in compile mode.
            return null;
        }
        #endregion

        #region Member variables
        string[] references;
        #endregion

        #region Variable Accessors
        public string Name
        {
            get { return this.sName; }
            set { this.sName = value; }
        }
        string sName;
        #endregion
    }
}
