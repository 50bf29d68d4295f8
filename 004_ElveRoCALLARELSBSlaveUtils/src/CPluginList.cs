/*
 * Keeps one shared entry per port and device pair, each holding a plugin and a use count. Add
 * creates the entry with a count of 1, FindAndIncrement and FindAndDecrement adjust that count,
 * and Remove deletes the entry. Decrementing never removes anything, so the caller decides when to
 * call Remove. Every method locks the table, so calls from several threads do not interleave.
 */
using System.Collections;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;


namespace ElveRo.CALLAREL.SBSlaveUtils
{
	public class CPluginList
	{
    private Hashtable m_pluginList;
    #region ctor & dtor

    public CPluginList()
		{
      m_pluginList=new Hashtable();
		}
    ~CPluginList()
    {

    }
    #endregion ctor& dtor
    /// <summary>
    /// Hashtable.Add throws ArgumentException if the pair is already present, so a pair must be
    /// absent before Add is called.
    /// </summary>
    public void Add(PCDPort port, int device, ICommPlugin plugin)
    {
      lock(m_pluginList)
      {
        m_pluginList.Add(new PluginListKey((int)port, device), new PluginListValue(plugin));
      }
    }

    public PluginListValue FindAndIncrement(PCDPort port, int device)
    {
      lock(m_pluginList)
      {
        PluginListKey key =new PluginListKey((int)port,device);
        if(true==m_pluginList.ContainsKey(key))
        {
          PluginListValue plugin = (PluginListValue)m_pluginList[key];
          ++plugin.Count;
          return plugin;
        }
        else
        {
          return null;
        }
      }
    }
    public PluginListValue FindAndDecrement(PCDPort port,int device)
    {
      lock(m_pluginList)
      {
        PluginListKey key = new PluginListKey((int)port,device);
        if(true==m_pluginList.ContainsKey(key))
        {
          PluginListValue plugin = (PluginListValue)m_pluginList[key];
          --plugin.Count;
          return plugin;
        }
        else
        {
          return null;
        }
      }
    }
    public void Remove(PCDPort port, int device)
    {
      lock(m_pluginList)
      {
        PluginListKey key=new PluginListKey((int)port,device);
        if(true==m_pluginList.ContainsKey(key))
        {
          m_pluginList.Remove(key);
        }
      }
    }
  }
}
