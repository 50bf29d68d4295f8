/*
 * Hashtable key for a port and device pair; equal pairs give equal hashes, for example port 9,
 * device 2 hashes to 9%7 + (2<<3) = 2 + 16 = 18.
 */
namespace ElveRo.CALLAREL.SBSlaveUtils
{
	public class PluginListKey
	{
    int m_port;
    int m_device;
    public PluginListKey(int port,int device)
		{
      m_port=port;
      m_device=device;
		}
    public override int GetHashCode()
    {
      return m_port%7+((m_device%0x1fffffff)<<3);
    }
    public override bool Equals(object o)
    {
      return m_port==((PluginListKey)o).m_port&&
        m_device==((PluginListKey)o).m_device;
    }
  }
}
