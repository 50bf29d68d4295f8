using System;
using System.Collections.Generic;
using ElveRo.CALLAREL.NorviLix;
using System.Collections;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;

namespace ElveRo.CALLAREL.SBMasterUtils
{
    /// <summary>
    /// This maintains the same plugin for each port/device combination,
    /// so that the same instance of plugin is used for a single physical device.
    /// Each entry counts the references to its plugin.
    /// </summary>
    public class CPluginList
    {
        /// <summary>
        /// Holds key value pairs
        /// </summary>
        private Hashtable m_pluginList;

        /// <summary>
        /// Constructor
        /// </summary>
        public CPluginList()
        {
            m_pluginList = new Hashtable();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~CPluginList()
        {
        }

        /// <summary>
        /// Add a Plugin into the list
        /// </summary>
        /// <param name="port">Plugin port number</param>
        /// <param name="device">Device number for Plugin</param>
        /// <param name="plugin">Plugin instance</param>
        public void Add(PCDPort port, int device, ICommPlugin plugin)
        {
            lock (m_pluginList)
            {
                m_pluginList.Add(new PluginListKey((int)port, device), new PluginListValue(plugin));
            }
        }

        /// <summary>
        /// FindAndIncrement
        /// </summary>
        /// <param name="port">Port number</param>
        /// <param name="device">Device</param>
        /// <returns></returns>
        public PluginListValue FindAndIncrement(PCDPort port, int device)
        {
            PluginListValue returnValue;

            lock (m_pluginList)
            {
                PluginListKey key;
                key = new PluginListKey((int)port, device);
                if (m_pluginList.ContainsKey(key))
                {
                    PluginListValue plugin = (PluginListValue)m_pluginList[key];
                    plugin.Count += 1;
                    returnValue = plugin;
                }
                else
                {
                    returnValue = null;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// FindAndDecrement
        /// </summary>
        /// <param name="port">Port</param>
        /// <param name="device">Device</param>
        /// <returns></returns>
        public PluginListValue FindAndDecrement(PCDPort port, int device)
        {
            PluginListValue returnValue;

            lock (m_pluginList)
            {
                PluginListKey key;
                key = new PluginListKey((int)port, device);
                if (m_pluginList.ContainsKey(key))
                {
                    PluginListValue plugin = (PluginListValue)m_pluginList[key];
                    plugin.Count -= 1;
                    returnValue = plugin;
                }
                else
                {
                    returnValue = null;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Remove a Plugin from the list
        /// </summary>
        /// <param name="port">Plugin port number</param>
        /// <param name="device">Device number for Plugin</param>
        public void Remove(PCDPort port, int device)
        {
            lock (m_pluginList)
            {
                PluginListKey key;
                key = new PluginListKey((int)port, device);
                if (m_pluginList.ContainsKey(key))
                {
                    m_pluginList.Remove(key);
                }
            }
        }
    }

    /// <summary>
    /// PluginListKey is the key value in the PluginList
    /// </summary>
    public class PluginListKey
    {
        /// <summary>
        /// Private member m_port
        /// </summary>
        private int m_port;

        /// <summary>
        /// Private member m_device
        /// </summary>
        private int m_device;

        /// <summary>
        /// Construct the PluginListKey
        /// </summary>
        /// <param name="port">Port Number</param>
        /// <param name="device">Device</param>
        public PluginListKey(int port, int device)
        {
            m_port = port;
            m_device = device;
        }

        /// <summary>
        /// Return the HashCode from the Port and Device by:-
        /// (Port % 7) in the low 3 bits, (Device) in the upper 29 bits
        /// </summary>
        /// <returns>Hash Code</returns>
        public override int GetHashCode()
        {
            return m_port % 7 + ((m_device % 0x1FFFFFFF) << 3);
        }

        /// <summary>
        /// An Equals
        /// </summary>
        /// <param name="o">Compare Object</param>
        /// <returns>True is equals</returns>
        public override bool Equals(object o)
        {
            return (m_port == ((PluginListKey)o).m_port && m_device == ((PluginListKey)o).m_device);
        }
    }

    /// <summary>
    /// PluginListValue is the value in the PluginList
    /// </summary>
    public class PluginListValue
    {
        /// <summary>
        /// Private member m_plugin.
        /// Plugin value
        /// </summary>
        private ICommPlugin m_plugin;

        /// <summary>
        /// Private member m_count.
        /// Number of reference to this plugin
        /// When count is 0, the plugin can be deleted
        /// </summary>
        private int m_count;

        /// <summary>
        /// Return the Plugin
        /// </summary>
        /// <returns></returns>
        public ICommPlugin Plugin
        {
            get { return m_plugin; }
        }

        /// <summary>
        /// Count of number of references to the plugin
        /// </summary>
        /// <returns></returns>
        public int Count
        {
            get { return m_count; }
            set { m_count = value; }
        }

        /// <summary>
        /// Construct the PluginListValue for a plugin, with one reference
        /// </summary>
        /// <param name="plugin">Plugin to hold</param>
        public PluginListValue(ICommPlugin plugin)
        {
            m_plugin = plugin;
            m_count = 1;
        }
    }
}
