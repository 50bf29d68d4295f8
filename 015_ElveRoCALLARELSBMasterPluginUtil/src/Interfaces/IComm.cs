/*
 * Declares what a plugin's link provides: building request telegrams, sending frames, closing
 * ports, unloading and listing its ports.
 */
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;

namespace ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces
{
	public interface IComm
	{
		byte[] FormatTelegram(PlgRequest aRequest);
		void Send(byte[] aFrame);
		void ClosePort(IPcdOpenData aIPcdOpenData);
		void Unload();
		void GetPluginPorts(out int[] oPorts, out string[] oPortNames);
	}
}
