/*
 * Builds a UsbPcdManager wired to new CE-prefixed port factory, device finder and device
 * notification instances. Each call creates fresh instances.
 */
using ElveRo.CALLAREL.NorviLix;

namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
	public class CEUsbPcdManagerFactory : IUsbPcdManagerFactory
	{
		public UsbPcdManager CreateUsbPcdManager()
		{
			IUsbPortFactory usbPf = new CEUsbPortFactory();
			IPcdDeviceFinder deviceFinder = new CEPcdDeviceFinder();
			IPcdDeviceNotification deviceNotification = new CEPcdDeviceNotification();
			return new UsbPcdManager(usbPf, deviceFinder, deviceNotification);
		}
	}
}
