/*
 * Compiles the IO handling from DBx script of a module (read from its template) and runs it on
 * the module's slot after an upload, so that the slot's properties follow the uploaded DBx. A
 * module without a script, or whose script does not build, is left as it is.
 */
using System;
using System.Reflection;
using System.Xml;
using ElveRo.PG5.ConfigurationConversion;

namespace ElveRo.PG5.IOHandlingDBxScript
{
	public class IOHandlingFromDBxScriptManager
	{
		private bool bReadyToRun;
		private readonly IOHandlingFromDBxScritpRunner runner = new IOHandlingFromDBxScritpRunner();
		private string sObjectName = string.Empty;

		public void SetIOHandlingFromDBxScript(string sScriptSource)
		{
			bReadyToRun = false;
			if (string.IsNullOrEmpty(sScriptSource))
			{
				System.Diagnostics.Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceInfo,
					string.Format("Info: no script define for {0}.", sObjectName));
				return;
			}
			IOHandlingFromDBxScriptCompiler compiler = new IOHandlingFromDBxScriptCompiler();
			compiler.Name = sObjectName;
			runner.Name = sObjectName;
			Assembly assembly = compiler.Compile(new IOHandlingFromDBxScriptSourceBuilder().GetClassSourceCode(sScriptSource));
			if (assembly != null)
			{
				runner.SetClassAssembly(assembly);
				bReadyToRun = true;
			}
		}

		public bool Run(XmlElement xDeviceRoot, XmlElement xSlot, ModuleConfiguration moduleConfiguration)
		{
			if (!bReadyToRun)
			{
				return true; // OK if nothing declared
			}
			return runner.RunIOFromDBx(new object[] { xDeviceRoot, xSlot, moduleConfiguration });
		}

		public bool ReadyToRun
		{
			get { return bReadyToRun; }
		}

		public string ObjectName
		{
			get { return sObjectName; }
			set { sObjectName = value; }
		}
	}
}
