/*
 * Plugin entry with its use count, which starts at 1 for the creating caller and is then changed
 * by CPluginList.
 */
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
	public class PluginListValue
	{
    ICommPlugin m_plugin;
    int m_count;

    public PluginListValue(ICommPlugin plugin)
		{
      m_plugin=plugin;
      m_count=1;
		}
    public ICommPlugin Plugin
    {
      get{return m_plugin;}
    }
    public int Count
    {
      get{return m_count;}
      set{m_count=value;}
    }
	}
}
