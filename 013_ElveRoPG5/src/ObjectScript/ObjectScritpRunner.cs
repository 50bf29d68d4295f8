/*
 * Invokes the public static entry points of a compiled script type by reflection. SetClassAssembly
 * must run first, because it resolves the type named OS_Global.sTYPE_SCRIPT that every Run method
 * calls. Each Run method passes its argument array straight to InvokeMember, so the array must
 * match the script method's parameters. No Run method throws: failures are traced and turned into
 * a fixed fallback result.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using ElveRo.PG5.SymbolDefinitionBuilder;
using ElveRo.PG5.Messages;
	
namespace ElveRo.PG5.ObjectScript
{
	/// <summary>
	/// Container class for DLL created to script Object
	/// </summary>
	internal class ObjectScritpRunner
	{
		private Assembly assembly;
		private Type scriptType;
		private string sName;

		public ObjectScritpRunner()
		{
			sName=string.Empty;
		}

		public void SetClassAssembly(Assembly assembly)
		{
			this.assembly = assembly;
			// A failed lookup is traced and leaves scriptType null, so later Run calls take their
			// "not set" branch.
			try
			{
				scriptType = assembly.GetType(OS_Global.sTYPE_SCRIPT);  
			}
			catch(Exception e)
			{
				Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: '{0}' getting the type of the assembly failed ({1}).",Name,e.Message));
				scriptType = null;
			}
		}

		/// <summary>
		/// Returns the script's bool result. It returns true when the script type is missing, when
		/// the method returns null, or when the call or the cast throws, so any failure counts as
		/// success here.
		/// </summary>
		public bool RunInsertion(object[] arguments)
		{
			if(scriptType!=null)
			{
				try
				{
					object oResult=scriptType.InvokeMember(OS_Global.sMETHOD_INSERTION, BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,null,null,arguments);
					if(oResult!=null)
						return (bool)oResult;
				}
				catch(Exception e)
				{
					Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: run notification failed for '{0}' ({1}).",Name,e.Message));
				}
			}
			else
				Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: run notification failed for '{0}' (script type is not set).",Name));
			return true;
		}

		/// <summary>
		/// Never returns null. A result that is not a MessageList, or a thrown call, yields a list
		/// holding ER_0001; a missing script type yields ER_0002. Callers can therefore tell a
		/// broken script from one that was never set.
		/// </summary>
		public MessageList RunValidation(object[] arguments)
		{
			if(scriptType!=null)
			{
				try
				{
					object oResult=scriptType.InvokeMember(OS_Global.sMETHOD_VALIDATION, BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,null,null,arguments);
					if(oResult!=null && oResult is MessageList)
						return (MessageList)oResult;
					else
					{
						Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: run validation failed for '{0}' (return value is not valid).",Name));
						MessageList error=new MessageList();
						error.AddMessage(string.Empty,string.Empty,"ER_0001",MessageContext.IDContext);
						return error;
					}
				}
				catch(Exception e)
				{
					Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: run validation failed for '{0}' ({1}).",Name,e.Message));
					MessageList error=new MessageList();
					error.AddMessage(string.Empty,string.Empty,"ER_0001",MessageContext.IDContext);
					return error;
				}
			}
			else
			{
				Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: run validation failed for '{0}' (script type is not set).",Name));
				MessageList error=new MessageList();
				error.AddMessage(string.Empty,string.Empty,"ER_0002",MessageContext.IDContext);
				return error;
			}
		}

		/// <summary>
		/// Unlike RunInsertion, any failure here gives false. This covers a missing type, a
		/// non-bool result and an exception.
		/// </summary>
		public bool RunXmlToIniConversion(object[] arguments)
		{
			if(scriptType!=null)
			{
				try
				{
					object oResult=scriptType.InvokeMember(OS_Global.sMETHOD_XMLTOINICONVERSION, BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,null,null,arguments);
					if(oResult!=null && oResult is bool)
						return (bool)oResult;
					else
					{
						Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: run Xml to Ini conversion failed for '{0}' (return value is not valid).",Name));
						return false;
					}
				}
				catch(Exception e)
				{
					Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: run XML to Ini conversion failed for '{0}' ({1}).",Name,e.Message));
					return false;
				}
			}
			else
			{
				Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: run XML to Ini conversion failed for '{0}' (script type is not set).",Name));
				return false;
			}
		}

		/// <summary>
		/// Follows the same rules as RunXmlToIniConversion: only a real bool from the script is
		/// returned, and every failure gives false.
		/// </summary>
		public bool RunIniToXmlConversion(object[] arguments)
		{
			if(scriptType!=null)
			{
				try
				{
					object oResult=scriptType.InvokeMember(OS_Global.sMETHOD_INITOXMLCONVERSION, BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,null,null,arguments);
					if(oResult!=null && oResult is bool)
						return (bool)oResult;
					else
					{
						Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: run Ini to Xml conversion failed for '{0}' (return value is not valid).",Name));
						return false;
					}
				}
				catch(Exception e)
				{
					Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: run Ini to Xml conversion failed for '{0}' ({1}).",Name,e.Message));
					return false;
				}
			}
			else
			{
				Trace.WriteLineIf(OS_Global.OS_Switch.TraceError,string.Format("Error: run Ini to Xml conversion failed for '{0}' (script type is not set).",Name));
				return false;
			}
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
