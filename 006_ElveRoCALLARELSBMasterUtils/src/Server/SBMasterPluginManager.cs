/*
 * Finds, opens and releases the master's comm plug-ins. A plug-in is a public class implementing
 * ICommPlugin in one of the DLLs of the plug-in folder (below the program's folder); the one whose
 * ID equals the port kind of the open data is taken. One plug-in instance serves every connection
 * of the same port kind and device: a further open only counts it, and the last close closes its
 * port and unloads it.
 */
using System;
using System.IO;
using System.Reflection;

using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;

namespace ElveRo.CALLAREL.SBMasterUtils.Server
{
    public class SBMasterPluginManager
    {
        private const string PLUGIN_INTERFACE = "ElveRo.CALLAREL.SBMasterUtils.Interfaces.ICommPlugin";

        private CPluginList m_PluginList = new CPluginList();
        private string m_PluginPath;
        private ICommPluginHost m_ICommPluginHost;

        public SBMasterPluginManager(ICommPluginHost iICommPluginHost, string iPluginPath)
        {
            m_ICommPluginHost = iICommPluginHost;
            m_PluginPath = iPluginPath;
        }

        public ICommPlugin LoadPlugin(PcdOpenData iPcdOpenData)
        {
            lock (m_PluginList)
            {
                PluginListValue plv = m_PluginList.FindAndIncrement(iPcdOpenData.Port, iPcdOpenData.Device);
                if (plv != null)
                {
                    Globals.Logger.Log(LogMessageType.Info, "Port already open, count = {0}", plv.Count);
                    return plv.Plugin;
                }

                ICommPlugin plugin = GetPlugin(iPcdOpenData.Port);
                if (plugin == null)
                {
                    throw new Exception("Failed to load plugin for port " + iPcdOpenData.Port + " from " + Core.Util.Environment.AppPath + m_PluginPath);
                }
                plugin.OpenPort(iPcdOpenData);
                m_PluginList.Add(iPcdOpenData.Port, iPcdOpenData.Device, plugin);
                Globals.Logger.Log(LogMessageType.Info, "Plugin {0} loaded for port {1}", plugin.Name, iPcdOpenData.Port);
                return plugin;
            }
        }

        public void UnloadPlugin(PcdOpenData iPcdOpenData)
        {
            lock (m_PluginList)
            {
                PluginListValue plv = m_PluginList.FindAndDecrement(iPcdOpenData.Port, iPcdOpenData.Device);
                if (plv != null && plv.Count == 0)
                {
                    m_PluginList.Remove(iPcdOpenData.Port, iPcdOpenData.Device);
                    Globals.Logger.Log(LogMessageType.Info, "Closing port and unloading plugin {0}", plv.Plugin.Name);
                    try
                    {
                        plv.Plugin.ClosePort(iPcdOpenData);
                    }
                    finally
                    {
                        plv.Plugin.Unload();
                    }
                }
            }
        }

        /// <summary>
        /// The ports a plug-in offers (e.g. the serial ports), asked of the plug-in of port kind iPort.
        /// </summary>
        public void GetPluginPorts(int iPort, out int[] oPorts, out string[] oPortNames)
        {
            PcdOpenData pod = new PcdOpenData();
            pod.m_port = (short)iPort;
            ICommPlugin plugin = LoadPlugin(pod);
            try
            {
                plugin.GetPluginPorts(out oPorts, out oPortNames);
            }
            finally
            {
                UnloadPlugin(pod);
            }
        }

        private ICommPlugin GetPlugin(PCDPort iPort)
        {
            string path = Core.Util.Environment.AppPath + m_PluginPath;
            if (!Directory.Exists(path))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(path, "*.dll"))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (Exception ex)
                {
                    Globals.Logger.Log(LogMessageType.Error, "SBMasterPluginManager: cannot load {0}: {1}", file, ex.Message);
                    continue;
                }
                foreach (Type type in types)
                {
                    if (!type.IsPublic || type.IsAbstract || type.GetInterface(PLUGIN_INTERFACE) == null)
                        continue;
                    ICommPlugin plugin = (ICommPlugin)Activator.CreateInstance(type);
                    if (plugin.ID == (int)iPort)
                    {
                        plugin.SetPluginHost = m_ICommPluginHost;
                        return plugin;
                    }
                    plugin.Unload();
                }
            }
            return null;
        }
    }
}
