/*
 * Compiles a user script into an in-memory assembly and later runs it once per slot. A script is
 * given through the check or set entry points, which share one private routine: the check path
 * throws when the script is missing or its build fails, while the set path only writes trace
 * output. On success the assembly is handed to the runner and the ready flag is raised. Run reads
 * both flags and does nothing until they hold.
 */
using System;
using System.Reflection;
using System.Xml;
using ElveRo.PG5.DBBuilder;
using ElveRo.PG5.SymbolDefinitionBuilder;
using System.Collections.Generic;

namespace ElveRo.PG5.IOHandlingDBxScript
{
	public class IOHandlingDBxScriptManager
	{
		/// <summary>
		/// True when the last script given was non-empty; Run needs this together with bReadyToRun
		/// before it calls the runner.
		/// </summary>
		private bool bScriptDefined;
		private bool bReadyToRun;
		private IOHandlingToDBxScritpRunner runner;
		/// <summary>
		/// Set this through ObjectName before giving a script, because it is copied into the
		/// compiler name and into every message built during setup.
		/// </summary>
		private string sObjectName;
		
		public IOHandlingDBxScriptManager()
		{
			runner = new IOHandlingToDBxScritpRunner();
			sObjectName = string.Empty;
		}

		public void CheckIOHandlingToDBxScript(string sScriptSource)
		{
			SetIOHandlingToDBxScript(sScriptSource, true);
		}

		public void SetIOHandlingToDBxScript(string sScriptSource)
		{
			SetIOHandlingToDBxScript(sScriptSource, false);
		}

		private void SetIOHandlingToDBxScript(string sScriptSource, bool check)
		{
			bScriptDefined = !string.IsNullOrEmpty(sScriptSource);
			if(!bScriptDefined)
			{
				bReadyToRun = false;
				if(check)
				{
					throw new Exception(string.Format("Info: no script define for {0}.", sObjectName));
				}
				else
				{
					System.Diagnostics.Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceInfo,
																		string.Format("Info: no script define for {0}.", sObjectName));
				}
			}
			else
			{
				IOHandlingToDBxScriptSourceBuilder sourceBuilder = new IOHandlingToDBxScriptSourceBuilder();
				IOHandlingToDBxScriptCompiler compiler = new IOHandlingToDBxScriptCompiler();
				
				compiler.Name = sObjectName;
				// The user script is wrapped into full class source before compiling, so positions
				// in compiler messages refer to that generated text rather than to the user's
				// script.
				string sCode = sourceBuilder.GetClassSourceCode(sScriptSource);

				try
				{
					Assembly assembly;
					if(check)
					{
						assembly = compiler.Check(sCode);
					}
					else
					{
						assembly = compiler.Compile(sCode);
					}
					// A null assembly means the compiler reported errors; the runner then keeps
					// whatever assembly it already held.
					if(assembly != null)
					{
						runner.SetClassAssembly(assembly);
						bReadyToRun = true;
					}
					else
					{
						bReadyToRun = false;
					}
				}
				catch(Exception e)
				{
					if(check)
					{
						// The original exception is kept as the inner exception, so callers of the
						// check path can still reach the cause.
						throw new Exception(string.Format("Error: assembly setup fail for '{0}' ({1}).", sObjectName, e.Message), e);
					}
					else
					{
						System.Diagnostics.Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceError,
																			string.Format("Error: assembly setup fail for '{0}' ({1}).", sObjectName, e.Message));
						bReadyToRun = false;
					}
				}
			}
		}

		public bool Run(XmlElement xDeviceRoot,
						XmlElement xSlot,
						UInt16 usSlotNumber,
						DBConfVersion configuratorVersion,
						DBSourceBuilder onboardConfiguration,
						DBSourceBuilder slotConfiguration, 
						List<DBSourceBuilder> inputTransferDefinitionsListForSlot,
						List<DBSourceBuilder> outputTransferDefinitionsListForSlot,
						DBSourceBuilder slotDescription,
						List<SymbolDefinition> symbolDefinitionListForSlot)
		{
			// A missing script, or one that failed to build, counts as success, so slots without a
			// script pass through unchanged.
			if(!bScriptDefined || !bReadyToRun)
			{
				return true; // OK if nothing declared
			}

			// The array order is the order the runner receives; moving one entry shifts every
			// argument after it.
			object[] oParams ={xDeviceRoot,
								 xSlot,
								 usSlotNumber,
								 configuratorVersion,
								 onboardConfiguration,
								 slotConfiguration,
								 inputTransferDefinitionsListForSlot,
								 outputTransferDefinitionsListForSlot,
								 slotDescription,
								 symbolDefinitionListForSlot};
			return runner.RunIOToDBx(oParams);
		}

		public bool ReadyToRun
		{
			get{return bReadyToRun;}
		}

		public string ObjectName
		{
			get{return sObjectName;}
			set{sObjectName = value;}
		}
	}
}
