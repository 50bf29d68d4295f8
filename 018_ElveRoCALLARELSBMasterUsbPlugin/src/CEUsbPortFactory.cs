/*
 * The CE side of the USB plug-in's port and notification interfaces: ports over the stream driver
 * (CEUsbPort), and the device manager's attach and detach notifications for the controllers'
 * device class, the class CEPcdDeviceFinder searches (CEDeviceNotification).
 */
namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
    public class CEUsbPortFactory : IUsbPortFactory
    {
        public AbstractUsbPort CreatePort(IDeviceName dev)
        {
            return new CEUsbPort(dev);
        }
    }

    public class CEPcdDeviceNotification : IPcdDeviceNotification
    {
        private CEDeviceNotification m_Notification;

        public event DevNotificationHandler Notification;

        public void StartListening()
        {
            if (m_Notification == null)
            {
                GUID guid = new GUID(0x4EFFAAAA, 0x8700, 0x4DE1, 0x82, 0x30, 0xDA, 0x65, 0x71, 0x83, 0xA9, 0xED);
                m_Notification = new CEDeviceNotification(guid, true, new CEDeviceNotification.DeviceNotificationHandler(OnDevice));
            }
        }

        public void StopListening()
        {
            if (m_Notification != null)
            {
                m_Notification.StopListening();
                m_Notification = null;
            }
        }

        private void OnDevice(CEDeviceNotification.DEVDETAILS dd)
        {
            DevNotificationHandler handler = Notification;
            if (handler != null)
                handler(this, new DevNotificationArgs(new CEDeviceName(dd.devName), dd.fAttached));
        }
    }
}
