/*
 * Lists the devices of a device class on Windows CE: the device manager's search by class GUID
 * (FindFirstDevice, FindNextDevice, FindClose of coredll.dll), giving each device's name and its
 * legacy name ("PCD1:"), the name its stream driver is opened by.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using ElveRo.CALLAREL.WinCEHelper;

namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
    /// <summary>
    /// A class GUID as the CE calls take it (16 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GUID
    {
        public uint data1;
        public ushort data2;
        public ushort data3;
        public byte data4_0;
        public byte data4_1;
        public byte data4_2;
        public byte data4_3;
        public byte data4_4;
        public byte data4_5;
        public byte data4_6;
        public byte data4_7;

        public GUID(uint d1, ushort d2, ushort d3, byte d4_0, byte d4_1, byte d4_2, byte d4_3, byte d4_4, byte d4_5, byte d4_6, byte d4_7)
        {
            data1 = d1;
            data2 = d2;
            data3 = d3;
            data4_0 = d4_0;
            data4_1 = d4_1;
            data4_2 = d4_2;
            data4_3 = d4_3;
            data4_4 = d4_4;
            data4_5 = d4_5;
            data4_6 = d4_6;
            data4_7 = d4_7;
        }
    }

    public class DevMgrDeviceInformation
    {
        public string deviceName;
        public string legacyName;
    }

    public class CEDeviceFinder
    {
        private const int DeviceSearchByGuid = 3;
        private const int INVALID_HANDLE_VALUE = -1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEVMGR_DEVICE_INFORMATION
        {
            public uint dwSize;
            public IntPtr hDevice;
            public IntPtr hParentDevice;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string szLegacyName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDeviceKey;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szBusName;
        }

        [DllImport("CoreDll.dll", SetLastError = true)]
        private static extern IntPtr FindFirstDevice(int searchType, IntPtr searchParam, ref DEVMGR_DEVICE_INFORMATION pdi);

        [DllImport("CoreDll.dll", SetLastError = true)]
        private static extern bool FindNextDevice(IntPtr handle, ref DEVMGR_DEVICE_INFORMATION pdi);

        [DllImport("CoreDll.dll", SetLastError = true)]
        private static extern bool FindClose(IntPtr handle);

        /// <summary>
        /// The devices of the class guid; none when the device manager knows none.
        /// </summary>
        public static DevMgrDeviceInformation[] FindByGUID(GUID guid)
        {
            ArrayList found = new ArrayList();
            IntPtr pG = MarshalEx.AllocHLocal(Marshal.SizeOf(guid));
            try
            {
                Marshal.StructureToPtr(guid, pG, false);
                DEVMGR_DEVICE_INFORMATION di = new DEVMGR_DEVICE_INFORMATION();
                di.dwSize = (uint)Marshal.SizeOf(typeof(DEVMGR_DEVICE_INFORMATION));
                IntPtr h = FindFirstDevice(DeviceSearchByGuid, pG, ref di);
                if (h.ToInt32() != INVALID_HANDLE_VALUE)
                {
                    try
                    {
                        do
                        {
                            DevMgrDeviceInformation info = new DevMgrDeviceInformation();
                            info.deviceName = di.szDeviceName;
                            info.legacyName = di.szLegacyName;
                            found.Add(info);
                        }
                        while (FindNextDevice(h, ref di));
                    }
                    finally
                    {
                        FindClose(h);
                    }
                }
            }
            finally
            {
                MarshalEx.FreeHLocal(pG);
            }
            return (DevMgrDeviceInformation[])found.ToArray(typeof(DevMgrDeviceInformation));
        }
    }
}
