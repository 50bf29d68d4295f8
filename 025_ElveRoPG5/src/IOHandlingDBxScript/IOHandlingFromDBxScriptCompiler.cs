/*
 * Builds C# source into an in-memory assembly against a fixed list of references. Check and
 * Compile differ only in how they fail: Check throws at the first problem, while Compile writes
 * trace output and returns null. Name is used only in those messages.
 */
using System;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Reflection;
using System.Windows.Forms;

namespace ElveRo.PG5.IOHandlingDBxScript
{
	internal class IOHandlingFromDBxScriptCompiler
	{
		private string[] references;
		private string sName;

		public IOHandlingFromDBxScriptCompiler()
		{
			sName = string.Empty;
			references = new string[] {"System.dll", 
										  "System.Xml.dll",
										  "System.Data.dll",
										  "System.Windows.Forms.dll",
										  "TalbeNor.dll",
										  "SDevConf52.exe"};
			// The last two references are program files, so they get the program's folder (where the
			// library is loaded from) prefixed; the framework references stay as bare file names.
			references[4] = System.IO.Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), references[4]);
			references[5] = System.IO.Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), references[5]);
		}

		public Assembly Check(string sCode)
		{
			return CompileCheck(sCode, true);
		}

		public Assembly Compile(string sCode)
		{
			return CompileCheck(sCode, false);
		}

		private Assembly CompileCheck(string sCode, bool check)
		{
			CompilerParameters cmpParam = new CompilerParameters();
			CompilerResults compileResults;
			CSharpCodeProvider csProvider;

			// Keeps the result in memory, so no assembly file is written to disk.
			cmpParam.GenerateInMemory = true;
			cmpParam.TreatWarningsAsErrors = false;
			cmpParam.WarningLevel = 4;

			cmpParam.ReferencedAssemblies.AddRange(references);

			try
			{
				csProvider = new CSharpCodeProvider();
				compileResults = csProvider.CompileAssemblyFromSource(cmpParam, sCode);
			}
			catch(Exception e)
			{
				// This catches failures to run the compiler at all, as opposed to errors in the
				// source, which are reported in the results.
				if(check)
				{
					throw new Exception(string.Format("Error : '{0}' compilation error", this.Name), e);				
				}
				else
				{
					System.Diagnostics.Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceError,
																		string.Format("Error : '{0}' compilation error", this.Name));
					compileResults = null;
				}
			}
			if(compileResults != null)
			{
				if(compileResults.Errors.Count == 0)
				{
					return compileResults.CompiledAssembly;
				}
				else
				{
					// In check mode the loop throws on the first error, so only that one is
					// reported; otherwise every error is traced and null is returned below.
					foreach(CompilerError error in compileResults.Errors)
					{
						if(check)
						{
							throw new Exception(string.Format(@"Compilation error in '{0}': Line {1}, Col {2}: Error {3} - {4}",
								Name, error.Line, error.Column, error.ErrorNumber, error.ErrorText));
						}
						else
						{
							System.Diagnostics.Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceError,
																				string.Format(@"Compilation error in '{0}': Line {1}, Col {2}: Error {3} - {4}",
																									Name, error.Line, error.Column, error.ErrorNumber, error.ErrorText));
						}
					}
				}
			}
			return null;
		}

		public string Name
		{
			get{return sName;}
			set{sName = value;}
		}
	}
}
