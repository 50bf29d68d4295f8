/*
 * Drives a USB controller device on Windows CE through its stream driver, using CreateFile,
 * ReadFile, WriteFile, DeviceIoControl and CloseHandle from coredll.dll. The single handle field
 * is the shared state. The constructor and ClosePort set it to the INVALID_HANDLE_VALUE sentinel,
 * OpenPort replaces it with a real handle, and IsOpen compares it against the sentinel, so every
 * operation throws InvalidOperationException on a closed port. Timeout and the manufacturer,
 * product and serial getters all go through IoControl. Each native buffer comes from
 * MarshalEx.AllocHLocal and is freed on both the success and the failure path, and failures are
 * logged before an IOException is thrown.
 */
using System;
using System.Runtime.InteropServices;

using ElveRo.CALLAREL.WinCEHelper;
using ElveRo.CALLAREL.NorviLix;

namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
    /// <summary>
    /// PCD port class under Windows CE
    /// </summary>
    public class CEUsbPort : AbstractUsbPort
    {
        #region flags

        // WinAPI constants are defined as uint, long
        // .NET CF, where you need different types for 
        // constants you cannot define them as const. 
        // C# requires all const values to be the same type.
        // So values you provide in the source code could 
        // not be assigned as the constant type would be different
        // than the value provided in the source. 

        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint GENERIC_EXECUTE = 0x20000000;
        private const uint GENERIC_ALL = 0x10000000;

        private const uint CREATE_NEW = 0x00000001;
        private const uint CREATE_ALWAYS = 0x00000002;
        private const uint OPEN_EXISTING = 0x00000003;
        private const uint OPEN_ALWAYS = 0x00000004;
        private const uint TRUNCATE_EXISTING = 0x00000005;
        private const uint OPEN_FOR_LOADER = 0x00000006;

        private const uint FILE_SHARE_READ = 0x00000001;
        private const uint FILE_SHARE_WRITE = 0x00000002;
        private const uint FILE_SHARE_DELETE = 0x00000004;

        private const uint FILE_ATTRIBUTE_READONLY = 0x00000001;
        private const uint FILE_ATTRIBUTE_HIDDEN = 0x00000002;
        private const uint FILE_ATTRIBUTE_SYSTEM = 0x00000004;
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        private const uint FILE_ATTRIBUTE_ARCHIVE = 0x00000020;
        private const uint FILE_ATTRIBUTE_INROM = 0x00000040;
        private const uint FILE_ATTRIBUTE_ENCRYPTED = 0x00000040;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        private const uint FILE_ATTRIBUTE_TEMPORARY = 0x00000100;
        private const uint FILE_ATTRIBUTE_SPARSE_FILE = 0x00000200;

        /// <summary>
        /// Sentinel for a closed port: the constructor and ClosePort store it in handle, CreateFile
        /// returns it on failure, and IsOpen and OpenPort compare handle.ToInt32() against it.
        /// </summary>
        private const Int32 INVALID_HANDLE_VALUE = -1;

        private const ulong WAIT_OBJECT_0 = 0;
        private const ulong WAIT_ABANDONED = 0x00000080;
        private const ulong WAIT_ABANDONED_0 = 0x00000080;
        private const ulong WAIT_FAILED = 0xFFFFFFFF;
        private const ulong WAIT_TIMEOUT = 258;

        /// <summary>
        /// These control codes are passed unchanged to DeviceIoControl; the timeout pair exchanges
        /// one 32-bit value, while the three info codes below fill a string buffer.
        /// </summary>
        private const uint IOCTL_USB_PCD_SET_TIMEOUT = 23531;
        private const uint IOCTL_USB_PCD_GET_TIMEOUT = 23532;

        private const uint IOCTL_USB_PCD_GET_MANUFACTURER = 23533;
        private const uint IOCTL_USB_PCD_GET_PRODUCT = 23534;
        private const uint IOCTL_USB_PCD_GET_SERIAL = 23535;
        /// <summary>
        /// Byte size of the native buffer that GetStringOverIoCtl hands to the driver for the
        /// manufacturer, product and serial strings, so a reply longer than this cannot be returned
        /// whole.
        /// </summary>
        private const uint MAX_INFO_BUF_SIZE = 255;

        #endregion

        // Port handle
        private IntPtr handle;

        /// <summary>
        /// WinAPI import to create a file handle using CreateFile
        /// </summary>
        [DllImport("CoreDll.dll", SetLastError = true)]
        private static extern IntPtr CreateFile(                                                                                                    
            IntPtr lpFileName, uint dwDesiredAccess, 
            uint dwShareMode, IntPtr lpSecurityAttributes,
            uint dwCreationDispostion, uint dwFlagsAndAttributes, 
            IntPtr hTemplateFile);

        /// <summary>
        /// WinAPI import to close a HANDLE using CloseHandle
        /// </summary>
        [DllImport("CoreDll.dll", SetLastError = true)]
        private static extern int CloseHandle(IntPtr hObject);

        /// <summary>
        /// WinAPI import for WriteFile
        /// </summary>
        [DllImport("CoreDll.dll", SetLastError = true)]
        private static extern int WriteFile(
            IntPtr hFile, 
            IntPtr lpBuffer, uint nNumberOfBytesToWrite, 
            out uint lpNumberOfBytesWritten, 
            IntPtr lpOverlapped);

        /// <summary>
        /// WinAPI import for ReadFile
        /// </summary>
        [DllImport("CoreDll.dll", SetLastError = true)]
        private static extern int ReadFile(
            IntPtr hFile, 
            IntPtr lpBuffer, uint nNumberOfBytesToRead, 
            out uint lpNumberOfBytesRead, 
            IntPtr lpOverlapped);

        /// <summary>
        /// WinAPI import to send IoControls
        /// </summary>
        [DllImport("CoreDll.dll", SetLastError = true)]
        private static extern int DeviceIoControl(
            IntPtr hDevice,
            uint IoControlCode,
            IntPtr lpInBuffer, uint InBufferSize,
            IntPtr lpOutBuffer, uint nOutBufferSize,
            out uint lpBytesReturned,
            IntPtr lpOverlapped);

        /// <summary>
        /// custom ctor
        /// </summary>
        /// <param name="dev">Device state information</param>
        public CEUsbPort(IDeviceName dev) : base(dev)
        {
            // Starting from the sentinel makes IsOpen false until OpenPort succeeds, so Read,
            // Write, Timeout and the string getters reject a port that was never opened.
            handle = new IntPtr(INVALID_HANDLE_VALUE);
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~CEUsbPort()
        {
            // the finalizer releases only the native handle
            Dispose(false);
        }

        /// <summary>
        /// See base clas, force Dispose (from abstract base class)
        /// </summary>
        public override void Dispose()
        {
            // Closes an open port through the inherited Close, so an explicit Dispose releases the
            // driver handle.
            Dispose(true);
            // prevent finalizer to be called, because nothing to do then
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose (force close)
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The explicit Dispose path closes the port through Close; when the finalizer calls
            // with disposing false, the native handle is closed directly. Any exception from Close is swallowed, so
            // Dispose never throws even when closing fails.
            if (disposing)
            {
                try
                {
                    // Checking IsOpen first makes repeated Dispose calls do nothing once the port
                    // is already closed.
                    if (IsOpen)
                        Close();
                }
                catch
                {
                    /* Should never be thrown, but suppress if code is evolved later */
                }
            }
            else if (IsOpen)
            {
                CloseHandle(handle);
                handle = new IntPtr(INVALID_HANDLE_VALUE);
            }
        }

        /// <summary>
        /// Returns handle of device (read only)
        /// </summary>
        protected IntPtr Handle
        {
            get
            {
                // free HANDLE will be returned if port not open
                return handle;
            }
        }

        /// <summary>
        /// See base class (abstract class)
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                // The handle is compared as a 32-bit integer, so any value other than -1,
                // including zero, counts as an open port.
                return (Handle.ToInt32() == INVALID_HANDLE_VALUE) ? false : true;
            }
        }

        /// <summary>
        /// See base class (abstract class)
        /// </summary>
        public override uint Timeout
        {
            get
            {
                if (!IsOpen)
                    throw new System.InvalidOperationException(
                            "CEPcdPort.GET_Timeout: Port is not open");

                // len becomes the size of a uint, 4 bytes, and serves both as the allocation size
                // and as the output buffer size given to the driver.
                uint len = 0;
                // get size of 32bit value
                len = (uint)MarshalEx.SizeOf(len);
                IntPtr ptr = MarshalEx.AllocHLocal(len);
                try
                {
                    // Only the output buffer is used here: the driver writes the current timeout
                    // into ptr, and the byte count returned by IoControl is not checked.
                    IoControl(IOCTL_USB_PCD_GET_TIMEOUT, IntPtr.Zero, 0, ptr, len);
                }
                catch (Exception ex)
                {
                    // Freed here before rethrowing so a failed ioctl does not leak the native
                    // block; the success path frees it further down, after the value has been
                    // read.
                    MarshalEx.FreeHLocal(ptr);
                    throw ex;
                }
                // The 32-bit value at offset 0 must be copied out before FreeHLocal releases the
                // block it lives in.
                uint rc = MarshalEx.ReadUInt32(ptr, 0);
                MarshalEx.FreeHLocal(ptr);
                return rc;
            }
            set
            {
                if (!IsOpen)
                    throw new System.InvalidOperationException(
                            "CEPcdPort.SET_Timeout: Port is not open");

                uint len = 0;
                // get size of 32bit value
                len = (uint)MarshalEx.SizeOf(len);
                IntPtr ptr = MarshalEx.AllocHLocal(len);
                // The new value goes into the native block first because DeviceIoControl takes
                // only a pointer; for example, setting 500 places the four bytes of 500 at ptr and
                // sends len 4 as the input size.
                MarshalEx.WriteUInt32(ptr, 0, value);
                try
                {
                    // This is the mirror of the getter: only an input buffer is supplied, and no
                    // output buffer is passed.
                    IoControl(IOCTL_USB_PCD_SET_TIMEOUT, ptr, len, IntPtr.Zero, 0);
                }
                catch (Exception ex)
                {
                    MarshalEx.FreeHLocal(ptr);
                    throw ex;
                }
                MarshalEx.FreeHLocal(ptr);
            }
        }

        /// <summary>
        /// See base class (abstract class)
        /// </summary>
        public override int Read(byte[] buffer, int count)
        {
            if (!IsOpen)
            {
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.ERROR, "UsbPlugin CEPcdPort.Read: Port is not open");
                throw new InvalidOperationException("CEPcdPort.Read: Port is not open");
            }
            Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DEBUG, "UsbPlugin CEPcdPort.Read (buf, count:" + count + ")");

            // The native block is sized from buffer.Length, while ReadFile is told to read count
            // bytes into it, so count is expected to be at most buffer.Length.
            IntPtr ptrToBuffer = MarshalEx.AllocHLocal(buffer.Length);
            uint bytesRead;
            // Passing IntPtr.Zero for lpOverlapped makes this a synchronous call that returns only
            // when the driver completes the read.
            int fRead = ReadFile(
                         Handle,
                         ptrToBuffer,
                         (uint)count,
                         out bytesRead,
                         IntPtr.Zero
                        );
            if (fRead == 0)
            {
                // The error code is fetched right after the failed call, before the block is freed
                // or anything is logged, so it still belongs to ReadFile.
                int errcode = Marshal.GetLastWin32Error();
                MarshalEx.FreeHLocal(ptrToBuffer);
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.ERROR, "UsbPlugin CEPcdPort.Read: Error while reading from PCD device: {0} Error Code: {1}", Device.Name, errcode);
                throw new System.IO.IOException("Error while reading from PCD device: " + Device.Name + " Error Code: " + errcode);
            }
            // Only the bytes actually read are copied to the start of buffer and returned; for
            // example, count 64 with 10 bytes delivered copies 10 bytes, returns 10 and leaves
            // buffer[10] onward unchanged. Callers must handle short reads, including zero.
            MarshalEx.Copy(ptrToBuffer, buffer, 0, (int)bytesRead);
            MarshalEx.FreeHLocal(ptrToBuffer);
            return (int)bytesRead;
        }

        /// <summary>
        /// See base class (abstract class)
        /// </summary>
        public override void Write(byte[] buffer, int count)
        {
            if (!IsOpen)
            {
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.ERROR, "UsbPlugin CEPcdPort.Write: Port is not open");
                throw new InvalidOperationException("CEPcdPort.Write: Port is not open");
            }
            Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DEBUG, "UsbPlugin CEPcdPort.Write (buf, count:" + count + ")");

            uint bytesWritten;
            // The managed bytes are copied into a native block of exactly count bytes because
            // WriteFile takes a raw pointer; count must not exceed buffer.Length.
            IntPtr ptrToBuffer = MarshalEx.AllocHLocal(count);
            MarshalEx.Copy(buffer, 0, ptrToBuffer, count);
            
            int fWrote = WriteFile(
                              Handle, 
                              ptrToBuffer,
                              (uint) count, 
                              out bytesWritten, 
                              IntPtr.Zero);
            // Only a zero return from WriteFile counts as failure; bytesWritten is not compared
            // with count or passed back to the caller.
            if (fWrote == 0)
            {
                int errcode = Marshal.GetLastWin32Error();
                MarshalEx.FreeHLocal(ptrToBuffer);
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.ERROR, "UsbPlugin CEPcdPort.Write: Error while writing to PCD device: {0} Error Code: {1}", Device.Name, errcode);
                throw new System.IO.IOException("Error while writing to PCD device: " + Device.Name + " Error Code: " + errcode);
            }
            MarshalEx.FreeHLocal(ptrToBuffer);
        }

        /// <summary>
        /// Opens the port (earlier DeviceOpen) @ Device
        /// </summary>
        protected override void OpenPort()
        {
            // Refusing a second open keeps the existing handle from being overwritten and lost
            // while it is still held.
            if (IsOpen)
            {
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.ERROR, "UsbPlugin CEPcdPort.OpenPort: Port is already open");
                throw new InvalidOperationException("CEPcdPort.OpenPort: Port is already open");
            }
            Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DEBUG, "UsbPlugin CEPcdPort.OpenPort ()");

            // Device.Name is marshalled as a null-terminated UTF-16 string because this CreateFile
            // import takes a pointer to the wide-character name.
            IntPtr szDev = MarshalEx.StringToHGlobalUni(Device.Name);
            // Share mode 0 opens the device exclusively, so another open of the same name fails
            // while this handle is held.
            handle = CreateFile(
                                 szDev,
                                 // dwDesiredAccess
                                 GENERIC_READ | GENERIC_WRITE,
                                 // dwShareMode
                                 0 /* exclusive */,
                                 // lpSecurityAttributes (ignored)
                                 IntPtr.Zero,
                                 // dwCreationDispostion (PCD ports must be OPEN_EXISTING)
                                 OPEN_EXISTING,
                                 // dwFlagsAndAttributes
                                 FILE_ATTRIBUTE_NORMAL,
                                 // hTemplateFile (ignored)
                                 IntPtr.Zero
                                 );
            // The name buffer is freed right after CreateFile and before the failure check, so it
            // is released whether or not the open succeeded.
            MarshalEx.FreeHLocal(szDev);

            // On failure handle holds the sentinel returned by CreateFile, so IsOpen stays false
            // and OpenPort can be called again.
            if (handle.ToInt32() == INVALID_HANDLE_VALUE)
            {
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.ERROR, "UsbPlugin CEPcdPort.OpenPort: Unable to open PCD device:" + Device.Name);
                throw new System.IO.IOException("Unable to open PCD device " + Device.Name);
            }
        }

        /// <summary>
        /// Closes the port (earlier DeviceClose)
        /// </summary>
        protected override void ClosePort()
        {
            if (!IsOpen)
            {
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.ERROR, "UsbPlugin CEPcdPort.ClosePort: Port is not open");
                throw new InvalidOperationException("CEPcdPort.ClosePort: Port is not open");
            }
            Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DEBUG, "UsbPlugin CEPcdPort.ClosePort ()");

            // handle is reset right after CloseHandle and before the error check, so the port
            // counts as closed even when closing fails and no later call reuses the old handle
            // value.
            int rc = CloseHandle(Handle);
            // set handle to free value
            handle = new IntPtr(INVALID_HANDLE_VALUE);
            if (rc == 0)
            {
                int errcode = Marshal.GetLastWin32Error();
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.ERROR, "UsbPlugin CEPcdPort.ClosePort: Unable to close PCD device:" + Device.Name + " Error Code: " + errcode);
                throw new System.IO.IOException("Error while closing the USB port: " + Device.Name + " Error Code: " + errcode);
            }
        }

        /// <summary>
        /// I/O Control device wrapper
        /// </summary>
        /// <param name="ioCtlCode">io control code</param>
        /// <param name="inBuf">pointer to input buffer</param>
        /// <param name="inBufSize">input buffer size</param>
        /// <param name="outBuf">pointer to output buffer</param>
        /// <param name="outBufSize">output buffer size</param>
        private uint IoControl(uint ioCtlCode, IntPtr inBuf, uint inBufSize, IntPtr outBuf, uint outBufSize)
        {
            if (!IsOpen)
            {
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.ERROR, "UsbPlugin CEPcdPort.IoControl: Port is not open");
                throw new InvalidOperationException("CEPcdPort.IoControl: Port is not open");
            }
            Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DEBUG, "UsbPlugin CEPcdPort.IoControl (code: {0}, inbufSize: {1}, outBufSize: {2})", ioCtlCode, inBufSize, outBufSize);

            uint dwCount;
            // dwCount receives the number of bytes the driver placed in outBuf and is returned;
            // the callers in this class ignore it and read the buffer they supplied.
            int rcIoCtl = DeviceIoControl(
                                         Handle,
                                         ioCtlCode,
                                         inBuf, inBufSize,
                                         outBuf, outBufSize,
                                         out dwCount,
                                         IntPtr.Zero);

            // A zero return is reported as an IOException whose message carries the device name,
            // control code and Win32 error, and the same text is logged first.
            if (rcIoCtl == 0 )
            {
                // get and format error code
                int errorCode = Marshal.GetLastWin32Error();
                String errMsg = String.Format("IO Exception while DeviceIOControl. Dev: " +
                                               Device.Name +
                                               ", IoCtlCode: " +
                                               ioCtlCode +
                                               ", Errcode: " +
                                               errorCode);
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.ERROR, "UsbPlugin CEPcdPort.IoControl: " + errMsg);
                throw new System.IO.IOException(errMsg);
            }
            return dwCount;
        }

        /// <summary>
        /// See base class (abstract class)
        /// </summary>
        protected override string GetManufacturer()
        {
            Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DEBUG, "UsbPlugin CEPcdPort.GetManufacturer ()");

            // Manufacturer, product name and serial number share this helper and differ only in
            // the control code they send.
            return GetStringOverIoCtl(IOCTL_USB_PCD_GET_MANUFACTURER);
        }

        /// <summary>
        /// See base class (abstract class)
        /// </summary>
        protected override string GetProductName()
        {
            Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DEBUG, "UsbPlugin CEPcdPort.GetProductName ()");

            return GetStringOverIoCtl(IOCTL_USB_PCD_GET_PRODUCT);
        }

        /// <summary>
        /// See base class (abstract class)
        /// </summary>
        protected override string GetSerialNumber()
        {
            Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.DEBUG, "UsbPlugin CEPcdPort.GetSerialNumber ()");

            return GetStringOverIoCtl(IOCTL_USB_PCD_GET_SERIAL);
        }

        /// <summary>
        /// Retrieve strings over ioctl command
        /// </summary>
        /// <param name="ioCtlNo">io control for requested value</param>
        /// <returns>string read</returns>
        private string GetStringOverIoCtl(uint ioCtlNo)
        {
            if (!IsOpen)
            {
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.ERROR, "UsbPlugin CEPcdPort.GetStringOverIoCtl: Port is not open");
                throw new InvalidOperationException("CEPcdPort.GetStringOverIoCtl: Port is not open");
            }
            // Every string request offers the same fixed 255-byte output block, with no input
            // buffer.
            uint len = MAX_INFO_BUF_SIZE;
            IntPtr ptr = MarshalEx.AllocHLocal(len);
            try
            {
                IoControl(ioCtlNo, IntPtr.Zero, 0, ptr, len);
            }
            catch (Exception ex)
            {
                // Freeing before the rethrow keeps a failed ioctl from leaking the block; the
                // success path frees it only after the string has been copied.
                MarshalEx.FreeHLocal(ptr);
                throw ex;
            }
            // The string is read up to the first null character, so the driver's reply must be
            // null-terminated within the 255 bytes; the block is freed only after this managed
            // copy exists.
            string s = MarshalEx.PtrToStringAuto(ptr);
            MarshalEx.FreeHLocal(ptr);
            return s;
        }
    }
}
