/*
 * Compiles C# source text into an in-memory assembly against a fixed set of references. Check and
 * Compile share one routine and differ only in error handling: Check throws on the first failure,
 * while Compile traces errors and returns null. Name only labels the error messages, so set it
 * before compiling.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using ElveRo.PG5.SymbolDefinitionBuilder;
using ElveRo.PG5.Messages;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace ElveRo.PG5.ObjectScript
{
	/// <summary>
	/// Container class for DLL created to script Object
	/// </summary>
	internal class ObjectScriptCompiler
	{
		private string[] references;
		private string sName;

		public ObjectScriptCompiler()
		{
			sName=string.Empty;
			// The fifth entry is a bare file name until the constructor turns it into a full path.
			references=new string[]{"System.dll",
									 "System.Xml.dll",
									 "System.Data.dll",
									 "System.Windows.Forms.dll",
									 "TalbeNor.dll"};
			// Resolves this library from the application directory rather than the default
			// assembly search.
			references[4]=System.IO.Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(),references[4]);
		}

		public Assembly Check(string sCode)
		{
			return CompileCheck(sCode,true);
		}

		public Assembly Compile(string sCode)
		{
			return CompileCheck(sCode,false);
		}

		private Assembly CompileCheck(string sCode,bool check)
		{
			CSharpCodeProvider codeProvider;
			CompilerParameters cp = new CompilerParameters();
			// Warnings are reported at level 4 but never block the result; only entries that are
			// not warnings count as failures.
			cp.GenerateInMemory=true;
			cp.TreatWarningsAsErrors=false;
			cp.WarningLevel=4;
			cp.ReferencedAssemblies.AddRange(references);

			CompilerResults cr;
			try
			{
				codeProvider = new CSharpCodeProvider();
				cr=codeProvider.CompileAssemblyFromSource(cp,new string[] {sCode});
			}
			catch(Exception e)
			{
				if(check)
					throw new Exception(string.Format("Error : '{0}' compilation error",Name),e);
				else
					Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error : '{0}' compilation error",Name));
				cr=null;
			}
			// cr is null only when Compile hit an exception, which has already been traced at that
			// point.
			if(cr!=null)
			{
				if (cr.Errors.HasErrors)
				{
					foreach(CompilerError ce in cr.Errors)
					{
						if(ce.IsWarning)
							continue;
						// In check mode the loop stops at the first real error. Otherwise every
						// error is traced before null is returned.
						if(check)
							throw new Exception(string.Format("Compilation error in '{0}': Line {1}, Col {2}, {3} : Error {4} - {5}",Name,ce.Line,ce.Column,ce.FileName,ce.ErrorNumber,ce.ErrorText));
						else
							Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Compilation error in '{0}': Line {1}, Col {2}, {3} : Error {4} - {5}",Name,ce.Line,ce.Column,ce.FileName,ce.ErrorNumber,ce.ErrorText));
					}					
				}
				else
					return cr.CompiledAssembly;
			}
			// Reached on any failure, so a null return always means no usable assembly.
			return null;
		}

		public string Name
		{
			set
			{
				sName=value;
			}
			get
			{
				return sName;
			}
		}
	}
}
