/*
 * Finds communication plugins by loading the DLLs in a folder under the application path, and
 * shares one opened plugin per port and device pair among callers. LoadPlugin reuses an entry from
 * the reference-counted list. On a miss it has GetPlugin scan the folder, then opens the port and
 * records the plugin. UnloadPlugin decrements the count and, at zero, closes the port, unloads the
 * plugin and removes the entry, so loads and unloads must be paired. GetPlugin and GetPlugins both
 * use GetInterface to create the plugin instances.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

// Other Project References
using ElveRo.CALLAREL.Core.Util;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBSlaveUtils;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveDrv
{
	public class CSCPluginManager
	{	  
		#region Private Members
		/// <summary>
		/// Reference-counted table keyed by port and device. It is also the lock object that
		/// serialises LoadPlugin and UnloadPlugin.
		/// </summary>
		private CPluginList		 m_pluginList = new CPluginList();
		/// <summary>
		/// Folder name that is appended directly to Environment.AppPath, with no separator added.
		/// </summary>
		private string 				 m_PluginPath;
		private ICommPluginHost		 m_ICommPluginHost;
		#endregion
		
		#region Construction/Destruction
		/// <summary>Constructor.</summary>
		public CSCPluginManager(ICommPluginHost iICommPluginHost, string iPluginPath)
		{
			m_ICommPluginHost = iICommPluginHost;
			m_PluginPath = iPluginPath;
		}
		#endregion
	   
		#region Commands	  
		/// <summary>
		/// On a miss the lock stays held through the folder scan and OpenPort, so two callers
		/// cannot open the same port twice. The entry is added only after OpenPort returns, so if
		/// OpenPort throws nothing is recorded. A null from GetPlugin becomes an exception.
		/// </summary>
		public ICommPlugin LoadPlugin(PcdOpenData iPcdOpenData)
		{
			ICommPlugin pluginInterface = null;

			
			lock(m_pluginList)
			{
				PluginListValue plv = m_pluginList.FindAndIncrement(iPcdOpenData.Port, iPcdOpenData.Device);
				if(plv != null)
				{//Found this port already!
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Verbose, "Port already open, count = {0}", plv.Count);
					pluginInterface = plv.Plugin;
				}
				else
				{//NOT FOUND!
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Verbose, "Loading plugin: {0} {1}", iPcdOpenData.Port, m_PluginPath);
					pluginInterface = GetPlugin(iPcdOpenData.Port, m_PluginPath);
					if(pluginInterface != null)
					{
						pluginInterface.OpenPort(iPcdOpenData);
						
						m_pluginList.Add(iPcdOpenData.Port, iPcdOpenData.Device, pluginInterface);

						Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Verbose, "Plugin loaded: {0} {1}", iPcdOpenData.Port, m_PluginPath);
					}
					else //failed to find this PCD driver.
					{
						throw new Exception("Failed to load plugin");
					}
				}
			}
			return pluginInterface;
		}
		
		/// <summary>
		/// Example: a count of 2 drops to 1 and the plugin stays open. A count of 1 drops to 0, and
		/// then the port is closed, the plugin unloaded and the entry removed.
		/// </summary>
		public void UnloadPlugin(PcdOpenData iPcdOpenData)
		{
			lock(m_pluginList)
			{
				PluginListValue plv = m_pluginList.FindAndDecrement(iPcdOpenData.Port, iPcdOpenData.Device);
				ICommPlugin pluginInterface = plv.Plugin;
				if(plv.Count == 0)
				{
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Verbose, "Closing Port {0}, count = {1}", pluginInterface.Name, plv.Count);  
					pluginInterface.ClosePort(iPcdOpenData);
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Verbose, "Unloading Plugin {0}", pluginInterface.Name);
					pluginInterface.Unload();
					m_pluginList.Remove(iPcdOpenData.Port, iPcdOpenData.Device);
				}
			}
		}
		/// <summary>
		/// Loads each DLL in the plugin folder only to read its plugin ID, unloads it at once and
		/// collects the IDs. If the folder listing throws, the method returns null rather than an
		/// empty array.
		/// </summary>
		public int[] GetPlugins()
		{
			ICommPlugin pluginInterface = null;
			List<int> Ports = new List<int>();
			int[] Results = null;
			
			string sPluginPath = Core.Util.Environment.AppPath + m_PluginPath;
			Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DebugInfo, "CSCPluginManager.GetPluginPorts: Parsing {0}", sPluginPath);

			try
			{
				foreach (string file in Directory.GetFiles(sPluginPath))
				{
					FileInfo f = new FileInfo(file);

					if (f.Extension.ToLower().Equals(".dll"))
					{
						pluginInterface = (ICommPlugin) GetInterface(file, "ElveRo.CALLAREL.SBSlaveUtils.Interfaces.ICommPlugin");
						if (pluginInterface != null)
						{
							Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DebugInfo, "CSCPluginManager.GetPluginPorts: Found Plugin! {0} {1}", f.Name, pluginInterface.ID);
							try
							{
								int id = pluginInterface.ID;
								pluginInterface.Unload();
								pluginInterface = null;
								Ports.Add(id);
							}
							catch
							{
								Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "CSCPluginManager.GetPluginPorts: failed to unload plugin {0} {1}!", f.Name, pluginInterface.ID);
							}
						}
						else
							Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "CSCPluginManager: No Plugin Found! in {0}", f.Name);
					}   
					
				}
				
				Results = Ports.ToArray();
			}
			catch
			{
			}
			
			return Results;
		}
		
		/// <summary>Interrogate the specified plugin, if any, and return its list of plugin ports, if any.</summary>
		public void GetPluginPorts(int iPort, out int[] oPluginPorts, out string[] oPluginPortNames)
		{
			oPluginPorts = null;
			oPluginPortNames = null;

			// Device 0 means the probe shares any existing entry for this port and device 0. In
			// that case the count only goes up and back, for example 1 to 2 to 1, and the port is
			// not closed.
			PcdOpenData pod = new PcdOpenData();
			pod.m_port = (short)iPort;
			pod.Device = 0;

			try
			{
				ICommPlugin pluginInterface = LoadPlugin( pod );

				try
				{
					if (pluginInterface != null)
					{//We loaded the plugin OK
						pluginInterface.GetPluginPorts(out oPluginPorts, out oPluginPortNames);
					}
				}
				finally
				{
					// Runs even if GetPluginPorts throws, so the temporary reference is always
					// released. Failures are logged and leave both outputs null.
					UnloadPlugin(pod);
				}
			}
			catch(Exception )
			{
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "CSCPluginManager.GetPluginPorts: Failed to acquire plugin ports!");
			}
		}
		#endregion

		#region Private methods


		/* **************************************************************************
		 * Function:	CSCPluginManager::GetPlugin()
		 *  Returns: ICommPlugin or NULL 
		 ************************************************************************** */
		protected ICommPlugin GetPlugin(PCDPort aPort, string aPath)
		{
			// DLLs are tried in directory order, and the first plugin whose ID equals the port
			// number gets the host attached and ends the scan. Plugins with other IDs are
			// unloaded. Any exception, such as a missing folder, yields null.
			ICommPlugin interface_ = null;
			string sPluginPath = Core.Util.Environment.AppPath + aPath;
			Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DebugInfo, "CSCPluginManager: Parsing {0}", sPluginPath);

			try
			{
				foreach (string file in Directory.GetFiles(sPluginPath))
				{
					FileInfo f = new FileInfo(file);

					if (f.Extension.ToLower().Equals(".dll"))
					{
						interface_ = (ICommPlugin) GetInterface(file, "ElveRo.CALLAREL.SBSlaveUtils.Interfaces.ICommPlugin");
						if (interface_ != null)
						{
							if(interface_.ID == (int)aPort)
							{//We have found the correct DLL for this port!
								interface_.PluginHost = m_ICommPluginHost;
								Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DebugInfo, "CSCPluginManager: Found Plugin! {0} {1}", f.Name, aPort);
								break;
							}
							else //PORT MISMATCH!
							{
								interface_.Unload();
								interface_ = null;
							}
						}
						else
						{
							Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "CSCPluginManager: No Plugin Found! in {0}", f.Name);
						}
					}   
					
				}
			}
			catch
			{
				interface_ = null;
			}
			
			return interface_;
		}
		
		
		
		/// <summary>
		/// Instantiates each public, non-abstract type that implements an interface with the given
		/// full name, compared as a string. If several types match, the last instance created is
		/// returned. A failed instantiation is logged and skipped, and an assembly load failure
		/// returns null.
		/// </summary>
		protected static object GetInterface(string assemblyPath, string iName)
		{
			object interface_ = null;

			try
			{
				Assembly SampleAssembly = Assembly.LoadFrom(assemblyPath);
				Type [] Types = SampleAssembly.GetTypes();

				foreach(Type type in Types)
				{
					if (type.IsPublic && !type.IsAbstract)
					{
						Type [] interfaces = type.GetInterfaces();
				
						if (interfaces.Length > 0) 
						{
							foreach(Type interface_i in interfaces)
							{  		
								if (interface_i.FullName == iName)
								{
									try
									{
										interface_ = SampleAssembly.CreateInstance(type.FullName);
									}
									catch (Exception ex)
									{
										Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "CSCPluginManager: CreateInstance Failed! Plugin:{0}; Message:{1}", iName, ex.Message);
									}
								}                             
							}
						}
					}
				} 
			}
			catch
			{
			}
			
			return interface_;
		}
		#endregion
	}
}
