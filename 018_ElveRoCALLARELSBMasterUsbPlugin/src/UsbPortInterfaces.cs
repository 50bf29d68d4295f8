/*
 * What the USB plug-in uses of a controller port and where its ports come from: a factory makes a
 * port for each device that a finder lists, and a notification tells when a device comes or goes.
 * UsbPcdManager works on these alone; the CE classes implement them over the device manager and
 * the stream driver of coredll.dll.
 */
using System;

namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
    public interface IUsbPort : IDisposable
    {
        IDeviceName Device { get; }
        bool IsOpen { get; }
        /// <summary>
        /// Read timeout in ms.
        /// </summary>
        uint Timeout { get; set; }
        int Read(byte[] buffer, int count);
        void Write(byte[] buffer, int count);
    }

    /// <summary>
    /// A controller port: opened to claim it and closed to release it. The serial number is read
    /// from the device while the port is open and kept, because the manager still looks a port up
    /// by it after closing the port.
    /// </summary>
    public abstract class AbstractUsbPort : IUsbPort
    {
        private IDeviceName m_Device;
        private string m_SerialNumber;
        private byte m_SBusAddress;

        protected AbstractUsbPort(IDeviceName dev)
        {
            m_Device = dev;
        }

        public IDeviceName Device
        {
            get { return m_Device; }
        }

        public string SerialNumber
        {
            get
            {
                if (IsOpen)
                    m_SerialNumber = GetSerialNumber();
                return m_SerialNumber;
            }
        }

        /// <summary>
        /// The S-Bus address the controller reported.
        /// </summary>
        public byte SBusAddress
        {
            get { return m_SBusAddress; }
            set { m_SBusAddress = value; }
        }

        public void Open()
        {
            OpenPort();
        }

        public void Close()
        {
            ClosePort();
        }

        public abstract bool IsOpen { get; }
        public abstract uint Timeout { get; set; }
        public abstract int Read(byte[] buffer, int count);
        public abstract void Write(byte[] buffer, int count);
        public abstract void Dispose();

        protected abstract void OpenPort();
        protected abstract void ClosePort();
        protected abstract string GetManufacturer();
        protected abstract string GetProductName();
        protected abstract string GetSerialNumber();
    }

    public interface IUsbPortFactory
    {
        AbstractUsbPort CreatePort(IDeviceName dev);
    }

    public interface IPcdDeviceFinder
    {
        IDeviceName[] FindPcdDevices();
    }

    public delegate void DevNotificationHandler(object sender, DevNotificationArgs args);

    public class DevNotificationArgs : EventArgs
    {
        private IDeviceName m_Device;
        private bool m_Attached;

        public DevNotificationArgs(IDeviceName device, bool attached)
        {
            m_Device = device;
            m_Attached = attached;
        }

        public IDeviceName Device
        {
            get { return m_Device; }
        }

        public bool Attached
        {
            get { return m_Attached; }
        }
    }

    public interface IPcdDeviceNotification
    {
        event DevNotificationHandler Notification;
        void StartListening();
        void StopListening();
    }

    public interface IUsbPcdManagerFactory
    {
        UsbPcdManager CreateUsbPcdManager();
    }
}
