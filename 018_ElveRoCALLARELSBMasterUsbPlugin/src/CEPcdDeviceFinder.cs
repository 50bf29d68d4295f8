/*
 * Looks up device-manager entries for one fixed device-class GUID and wraps each one, in order, as
 * a CEDeviceName carrying its full and legacy names. No matches give an empty array.
 */
namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
	public class CEPcdDeviceFinder: IPcdDeviceFinder
	{

		public IDeviceName[] FindPcdDevices()
		{
			GUID guid = new GUID(0x4EFFAAAA, 0x8700, 0x4DE1, 0x82, 0x30, 0xDA, 0x65, 0x71, 0x83, 0xA9, 0xED);
			DevMgrDeviceInformation[] dlist = CEDeviceFinder.FindByGUID(guid);

			IDeviceName[] devs = new IDeviceName[dlist.Length];
			int i=0;
			foreach (DevMgrDeviceInformation dmdi in dlist)
			{
				devs[i++] = new CEDeviceName(dmdi.deviceName, dmdi.legacyName);
			}
			return devs;
		}
	}
}
