/*
 * Runs the IO handling to DBx script of a module, already compiled into an assembly: the public
 * static GenerateDBx method of Script.IOHandlingScript (see IOHandlingToDBxScriptSourceBuilder),
 * called by reflection. Every failure is traced and reported as false.
 */
using System;
using System.Reflection;
using System.Diagnostics;

namespace ElveRo.PG5.IOHandlingDBxScript
{
	internal class IOHandlingToDBxScritpRunner
	{
		private Type scriptType;
		private string sName;

		public IOHandlingToDBxScritpRunner()
		{
			sName = string.Empty;
		}

		public void SetClassAssembly(Assembly assembly)
		{
			try
			{
				scriptType = assembly.GetType("Script.IOHandlingScript");
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format("Error: '{0}' getting the type of the assembly failed ({1}).", sName, ex.Message));
				scriptType = null;
			}
		}

		public bool RunIOToDBx(object[] arguments)
		{
			if (scriptType == null)
			{
				Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format("Error: run IO handling to DBx failed for '{0}' (script type is not set).", sName));
				return false;
			}
			try
			{
				object objRetVal = scriptType.InvokeMember("GenerateDBx", BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod, null, null, arguments);
				if (objRetVal is bool)
				{
					return (bool)objRetVal;
				}
				Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format("Error: run IO handling to DBx failed for '{0}' (return value is not valid).", sName));
				return false;
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format("Error: run IO handling to DBx failed for '{0}' ({1}).", sName, ex.Message));
				return false;
			}
		}

		public string Name
		{
			get { return sName; }
			set { sName = value; }
		}
	}
}
