/*
 * Keeps one process-wide manager of controller ports reached through USB-to-serial adapters. The
 * constructor scans once and then subscribes to device notifications, and each notification
 * triggers a full rescan. A rescan creates a port for each newly reported device name and opens it
 * briefly to read its serial number and ask the device for its bus address. It then files the port
 * in three tables guarded by tableMutex, and removes and disposes devices missing from the fresh
 * list. Callers claim a port by opening a closed one, either any port or one chosen by serial,
 * retrying every 20 ms until a timeout; an open port counts as taken, and releasing closes it.
 * Dispose stops notifications, disposes every port and clears the static instance so a new manager
 * can be built.
 */
using Microsoft.Win32;

using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SB_PluginUtils;

using System;
using System.Collections;
using System.Net.Sockets;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
    /// <summary>
    /// Managed the connections to the available Usb to Serial converter - PCD devices
    /// </summary>
    public class UsbPcdManager : IDisposable
    {
        #region - Constants -
        /// <summary>
        /// Time to wait for the port to be released until we retry. It is possible that 
        /// in a burst of events the desired PCD become unavailable and availabe again
        /// in a short amount of time. If we sleep a bit then we might get it.
        /// </summary>
        private const int RETRY_SLEEP_TIME = 20;
        #endregion - Constants -

        #region - Members -
        /// <summary>
        /// UsbPcdManager is a singleton
        /// </summary>
        private static UsbPcdManager instance = null;

        /// <summary>
        /// Factory for usb ports
        /// </summary>
        private IUsbPortFactory portFactory;

        /// <summary>
        /// Device finder that enumerates the devices
        /// </summary>
        private IPcdDeviceFinder devFinder;

        /// <summary>
        /// Device notification
        /// </summary>
        private IPcdDeviceNotification devNotification;

        /// <summary>
        /// Lock for the port table.
        /// </summary>
        private object tableMutex;

        /// <summary>
        /// Table with reported device names
        /// </summary>
        private Hashtable nameDeviceTable;

        /// <summary>
        /// Table  with devices for which ports have been created.
        /// </summary>
        private Hashtable devicePortTable;

        /// <summary>
        /// Serial numbers and ports
        /// </summary>
        private Hashtable serialPortTable;

        /// <summary>
        /// Static mutex object for controlling instance initialization in ctor
        /// </summary>
        private static object instanceLock = new object();

        /// <summary>
        /// Has the mananger been disposed?
        /// </summary>
        private bool disposed = false;
        #endregion - Members -

        #region - CTor and DTor -
        /// <summary>
        /// Constructor.
        /// </summary>
        public UsbPcdManager(
            IUsbPortFactory portFactory,
            IPcdDeviceFinder devFinder,
            IPcdDeviceNotification devNotification)
        {
            // Taking the static lock makes the check and the assignment of the static instance
            // atomic, so two threads constructing at once cannot both pass the null check.
            lock ( instanceLock )
            {
                Globals.Logger.Log( LogMessageType.Debug, "UsbPlugin UsbPcdManager.ctor ()" );

                // Only one live manager is allowed; a second construction while one exists and is
                // not disposed throws before any state is touched.
                if ( instance != null )
                {
                    Globals.Logger.Log( LogMessageType.Error, "UsbPlugin UsbPcdManager.ctor: Manager exists already" );
                    throw new InvalidOperationException( 
                        "Only one instance of the UsbManager can be created. Use the Instance property to get the existing instance.");
                }

                try
                {
                    // instance is set before the tables are filled because UpdateAvailablePorts
                    // returns at once while instance is null; assigning it afterwards would leave
                    // the initial scan empty.
                    instance = this;

                    this.portFactory = portFactory;
                    this.devFinder = devFinder;
                    this.devNotification = devNotification;
                    // tableMutex belongs to this manager and guards all three tables, plus the
                    // open and close steps done by claim and release.
                    tableMutex = new object();
                    nameDeviceTable = new Hashtable();
                    devicePortTable = new Hashtable();
                    serialPortTable = new Hashtable();

                    // The initial scan runs before the notification handler is attached, so the
                    // tables already hold every device found at startup.
                    UpdateAvailablePorts();

                    // Register notification and start listening.
                    devNotification.Notification += new DevNotificationHandler( OnDevNotification );
                    // From here on, every attach or detach notification leads to a full rescan
                    // through OnDevNotification.
                    devNotification.StartListening();
                }
                catch ( Exception e )
                {
                    // We clean up and rethrow. The instance is set to null so that another
                    // instance can attempt to initialize the manager.
                    if ( devNotification != null )
                    {
                        devNotification.Notification -= new DevNotificationHandler( OnDevNotification );
                    }
                    if ( devicePortTable != null )
                    {
                        foreach ( AbstractUsbPort port in devicePortTable.Values )
                        {
                            try
                            {
                                port.Dispose();
                            }
                            catch ( Exception )
                            {
                                // Ignore
                            }
                        }
                    }
                    disposed = true;
                    instance = null;
                    throw e;
                }

                Globals.Logger.Log( LogMessageType.Debug, "UsbPlugin UsbPcdManager.ctor: UsbManager initialized" );
            }
        }

        /// <summary>
        /// Destructor for UsbPcdManager
        /// </summary>
        ~UsbPcdManager()
        {
            // The finalizer takes the disposing=false path, but Dispose(bool) does not branch on
            // the flag, so it still stops listening and disposes the ports.
            Dispose( false );
        }
        #endregion CTor and DTor

        #region - IDisposable Members -
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Holding instanceLock here keeps disposal from interleaving with a constructor that
            // is checking or setting the static instance.
            lock ( instanceLock )
            {
                Globals.Logger.Log( LogMessageType.Debug, "UsbPlugin UsbPcdManager.Dispose ()" );

                Dispose( true );

                // We never expect finalize to be called
                GC.SuppressFinalize( this );
            }
        }

        /// <summary>
        /// Dispose pattern implementation.
        /// </summary>
        /// <param name="disposing">Dispose or Finalize path</param>
        protected virtual void Dispose( bool disposing )
        {
            // The same cleanup runs whether called from Dispose or from the finalizer; disposing
            // is only logged.
            Globals.Logger.Log( LogMessageType.Debug,
                "UsbPlugin UsbPcdManager.Dispose ({0}). Disposed is: {1}",
                disposing,
                disposed );

            if ( tableMutex == null )
            {
                return;
            }

            lock ( tableMutex )
            {
                // The disposed flag, read and set under tableMutex, turns a second call into a
                // no-op, so ports are disposed only once.
                if ( !disposed )
                {
                    disposed = true;
                    // Listening stops first so no new notification starts a rescan while the
                    // tables are emptied; a rescan already blocked on tableMutex later finds
                    // instance cleared and returns.
                    devNotification.StopListening();
                    devNotification = null;

                    // Only devicePortTable is walked because every port in serialPortTable was
                    // also added there, so each port is disposed once.
                    foreach ( AbstractUsbPort port in devicePortTable.Values )
                    {
                        // A failing Dispose on one port is swallowed so the remaining ports are
                        // still disposed and the tables still cleared.
                        try
                        {
                            port.Dispose();
                        }
                        catch ( Exception )
                        {
                            // Ignore
                        }
                    }

                    nameDeviceTable.Clear();
                    devicePortTable.Clear();
                    serialPortTable.Clear();

                    // Clearing the static instance when it refers to this manager lets a new manager
                    // be constructed, and makes both claim methods and UpdateAvailablePorts treat this
                    // one as disposed.
                    if ( instance == this )
                    {
                        instance = null;
                    }
                }
            }
        }
        #endregion

        #region - Properties -
        /// <summary>
        /// Instance
        /// </summary>
        public UsbPcdManager Instance
        {
            // Returns the static instance, so any manager object yields the current one; throws
            // when none was built or after disposal.
            get
            {
                if ( instance == null )
                {
                    throw new InvalidOperationException(
                        "The UsbPcdMananger was not instantiated, use the constructor to create the instance.");
                }
                return instance;
            }
        }
        #endregion - Properties -

        /// <summary>
        /// Attempts to retrieve the next available usb port.
        /// </summary>
        /// <param name="timeout">Time to wait</param>
        /// <param name="waiting">Time passed</param>
        /// <returns>The usb port or null if time out.</returns>
        public IUsbPort ClaimPort( int timeout, out int waiting )
        {
            Globals.Logger.Log( LogMessageType.Debug,
                "UsbPlugin UsbPcdManager.ClaimPort (timeout: {0})", timeout );

            string msg;
            int sleep;
            waiting = 0;
            // Each pass scans the ports while holding the lock, then sleeps outside it so releases
            // and rescans can run during the wait.
            do
            {
                lock ( tableMutex )
                {
                    if ( instance == null )
                    {
                        throw new InvalidOperationException(
                            "This object is disposed!");
                    }

                    // An empty table returns null at once without waiting, so the timeout only
                    // matters when devices exist but all are taken.
                    if ( devicePortTable.Count == 0 )
                    {
                        Globals.Logger.Log( LogMessageType.Debug,
                            "UsbPlugin UsbPcdManager.ClaimPort: No PCD connected. Return null" );
                        return null;
                    }
                    else
                    {
                        foreach ( AbstractUsbPort port in devicePortTable.Values )
                        {
                            // An open port counts as claimed by someone else. Claiming means
                            // opening it, and ReleasePort closing it makes it claimable again.
                            if ( !port.IsOpen )
                            {
                                try
                                {
                                    port.Open();
                                    // Open can return without the port being open; that port is
                                    // then skipped and the scan moves on to the next one.
                                    if ( port.IsOpen )
                                    {
                                        Globals.Logger.Log( LogMessageType.Debug, 
                                            "UsbPlugin UsbPcdManager.ClaimPort: Returning port {0}, wait time: {1}",
                                            port.Device.Name, waiting);
                                        return port;
                                    }
                                }
                                catch ( Exception x )
                                {
                                    // An exception from one port is logged and the scan continues
                                    // with the remaining ports in the same pass.
                                    msg = "UsbPlugin UsbPcdManager.ClaimPort: Error: " + x.Message;
                                    Globals.Logger.Log( LogMessageType.Error, msg );
                                }
                            }
                        }
                    }
                }

                if ( waiting < timeout )
                {
                    // Sleeps in steps of at most RETRY_SLEEP_TIME ms, with the last step trimmed
                    // to land on the timeout. For timeout 50 it scans at 0, 20, 40 and 50 ms and
                    // then gives up. A timeout of 0 or less
                    // gives one pass and no sleep.
                    sleep = Math.Min( timeout - waiting, RETRY_SLEEP_TIME );
                    Thread.Sleep( sleep );
                    // waiting counts only sleep time, not the time spent opening ports, so real
                    // elapsed time can be longer than timeout.
                    waiting += sleep;
                }
                else
                {
                    break;
                }
            } while ( true );

            // Reached after the last pass; out waiting then equals timeout, or 0 when timeout was
            // 0 or less.
            Globals.Logger.Log( LogMessageType.Debug, "UsbPlugin UsbPcdManager.ClaimPort: Timed out.. Return null" );
            return null;
        }


        /// <summary>
        /// Attempts to find and claim a usb port by serial number
        /// </summary>
        /// <param name="serial">Serial number</param>
        /// <param name="timeout">Maximum milliseconds to try to find the port</param>
        /// <param name="waiting">Time that passed since the search started</param>
        public IUsbPort ClaimPortBySerialNumber( string serial, int timeout, out int waiting )
        {
            Globals.Logger.Log( LogMessageType.Debug,
                "UsbPlugin UsbPcdManager.ClaimPortBySerial (serial: {0}, timeout: {1})", serial, timeout );

            AbstractUsbPort port;
            string msg;
            int sleep;

            waiting = 0;
            do
            {
                lock ( tableMutex )
                {
                    if ( instance == null )
                    {
                        throw new InvalidOperationException(
                            "This object is disposed!");
                    }

                    port = serialPortTable[ serial ] as AbstractUsbPort;

                    // A serial not in the table returns null at once without waiting; the retry
                    // loop only waits for a known port that is currently open.
                    if ( port == null )
                    {
                        return null;
                    }

                    // If the port is already open, nothing is tried this pass and the loop sleeps
                    // and checks again, so the port is obtained once its holder releases it.
                    if ( !port.IsOpen )
                    {
                        try
                        {
                            port.Open();
                            if ( port.IsOpen )
                            {
                                Globals.Logger.Log( LogMessageType.Debug,
                                    "UsbPlugin UsbPcdManager.ClaimPortBySerial: Returning port {0}, wait time: {1}",
                                    port.Device.Name, waiting );
                                return port;
                            }
                        }
                        catch ( Exception x )
                        {
                            msg = "UsbPlugin UsbPcdManager.ClaimPortBySerial: Error: " + x.Message;
                            Globals.Logger.Log( LogMessageType.Error, msg );
                        }
                    }
                }

                // If the port is not available right now then let us wait for a bit in hope
                // that it might become available and retry.
                if ( waiting < timeout )
                {
                    // Same step schedule as ClaimPort. The serial lookup is redone on every pass,
                    // so a port that a rescan replaced under the same serial is still found.
                    sleep = Math.Min( timeout - waiting, RETRY_SLEEP_TIME );
                    Thread.Sleep( sleep );
                    waiting += sleep;
                }
                else
                {
                    break;
                }

            } while ( true );

            Globals.Logger.Log( LogMessageType.Debug,
                "UsbPlugin UsbPcdManager.ClaimPortBySerial: Timed out.. Return null" );
            return null;
        }


        /// <summary>
        /// Releases the supplied port
        /// </summary>
        /// <param name="port">Port to release</param>
        public void ReleasePort( IUsbPort port )
        {
            Globals.Logger.Log( LogMessageType.Debug,
                "UsbPlugin UsbPcdManager.ReleasePort ({0}", port.Device.Name );

            // Only ports of the concrete type the factory builds can be released; any other
            // IUsbPort is rejected with ArgumentException.
            if ( !(port is AbstractUsbPort) )
            {
                string msg = "Port is not of the right type.";
                Globals.Logger.Log( LogMessageType.Error, "UsbPlugin UsbPcdManager.ReleasePort: " + msg );
                throw new ArgumentException( msg );
            }

            AbstractUsbPort usbport = (AbstractUsbPort)port;

            try
            {
                // Closing under tableMutex keeps the close from interleaving with a claim pass
                // that is testing IsOpen on the same port.
                lock ( tableMutex )
                {
                    // Releasing a port that is already closed does nothing.
                    if ( usbport.IsOpen )
                    {
                        usbport.Close();
                    }
                }
            }
            catch ( Exception ex )
            {
                // Errors from Close are logged and not rethrown, so once the type check passes the
                // call returns normally.
                Globals.Logger.Log( LogMessageType.Error,
                    "UsbPlugin UsbPcdManager.ReleasePort: Error while releasing USB port: {0}", ex.Message );
            }
        }

        #region - UpdateAvailablePorts -

        /// <summary>
        /// Handle notification from device notification
        /// </summary>
        /// <param name="args">Notification event args</param>
        protected void OnDevNotification( object sender, DevNotificationArgs args )
        {
            Globals.Logger.Log( LogMessageType.Debug,
                "UsbPlugin UsbPcdManager.OnDevNotification ({0} att: {1})", 
                args.Device.Name,
                args.Attached );

            // The event arguments are used only for logging. Every notification, attach or detach,
            // triggers a full rescan that finds both kinds of change by comparing the tables with
            // the fresh device list.
            UpdateAvailablePorts();
        }

		/// <summary>
		/// Requests the SBUS address via USB protocol
		/// </summary>
		/// <param name="iPort">Port</param>
		/// <param name="iSerialNumber">Scanned Serial Number</param>
		/// <returns>Read SBUS Address</returns>
        protected byte RequestSBUSAddress( AbstractUsbPort iPort, string iSerialNumber )
        {
            byte oSBUSAddress = 0;
            PlgTxBuffer lpTxBuf = null;

            //Request SBUS address telegram
            byte [] lLanverexTelegram = new byte []{ (byte) 29 };
            // Length of the one-byte request telegram, which is 1, used in the frame size below.
            uint lLanverexTelegramSize = (uint) lLanverexTelegram.Length;
			byte[] laTxBuf = null;

			try
			{
				// headerlen + telegramlen + sizeof crc16
				PCDSocketHeader stPCDSocketHeader = new PCDSocketHeader();
				// dwSize is the byte count of the whole frame: header struct size plus 2 plus
				// telegram length plus 2 for the ushort CRC, so header size + 5 here. It goes
				// through SwapDw, as Sequence goes through SwapW.
				stPCDSocketHeader.dwSize = Globals.SwapDw( 
					(uint) (Marshal.SizeOf( stPCDSocketHeader ) + 2 + lLanverexTelegramSize + (uint) Marshal.SizeOf( (ushort) 0xFFFF )) );
				stPCDSocketHeader.Version  = Globals.PCD_SOCKET_VERSION;
				stPCDSocketHeader.Protocol = (byte) 0;
				// The reply must echo this sequence value; it is compared at byte offset 6 below.
				stPCDSocketHeader.Sequence = Globals.SwapW(0x0000);

				lpTxBuf = new PlgTxBuffer();
				// Fields are pushed one at a time, so the frame layout follows this push order
				// rather than the struct's own layout.
				lpTxBuf.Push( stPCDSocketHeader.dwSize );
				lpTxBuf.Push( stPCDSocketHeader.Version );
				lpTxBuf.Push( stPCDSocketHeader.Protocol );
				lpTxBuf.Push( stPCDSocketHeader.Sequence );
				lpTxBuf.Push( (byte) 0x00 ); //Source
				lpTxBuf.Push( (byte) 0xFF ); //Source
				lpTxBuf.Push( lLanverexTelegram );
				lpTxBuf.CRC();

				laTxBuf = lpTxBuf.GetBytes();

                // The port must already be open; UpdateAvailablePorts opens it before this call
                // and closes it afterwards.
                iPort.Write( laTxBuf, laTxBuf.Length );

                byte[] lBuffer = new byte[512];
                // A single Read of up to 512 bytes is taken as the whole reply, and only the bytes
                // actually read are fed into the CRC check.
                int lBytesRead = iPort.Read( lBuffer, 512 );
                PlgTxBuffer lRxBuf = new PlgTxBuffer();
                for ( int i = 0; i < lBytesRead; i++ )
                {
                    lRxBuf.Push( lBuffer[ i ] );
                }

                // The reply is accepted only when GetCRC over every received byte gives 0.
                if ( lRxBuf.GetCRC() != 0 )
                {
                    Globals.Logger.Log( LogMessageType.Error, "UsbPlugin CSCUsbCom.RequestSBUSAddress: invalid crc" );
                    //Invalid crc
                    throw new Exception( "" );
                }

                // The first four bytes, passed through SwapDw, must state a frame size of 12.
                if ( Globals.SwapDw( BitConverter.ToUInt32( lBuffer, 0 ) ) != 12 )
                {
                    Globals.Logger.Log( LogMessageType.Error, "UsbPlugin CSCUsbCom.RequestSBUSAddress: invalid size" );
                    //Invalid size
                    throw new Exception( "" );
                }

                // Bytes 6 and 7 of the reply must equal those of the request, which the log names
                // the sequence check.
                if ( BitConverter.ToUInt16( laTxBuf, 6 ) != BitConverter.ToUInt16( lBuffer, 6 ) )
                {
                    Globals.Logger.Log( LogMessageType.Error, "UsbPlugin CSCUsbCom.RequestSBUSAddress: invalid sequence" );
                    //Invalid sequence
                    throw new Exception( "" );
                }

                // Byte 8 must be 1, otherwise the log reports no data telegram; byte 9 then holds
                // the returned address.
                if ( lBuffer[ 8 ] != (byte) 1 )
                {
                    Globals.Logger.Log( LogMessageType.Error, "UsbPlugin CSCUsbCom.RequestSBUSAddress: no data telegram" );
                    //no data telegram
                    throw new Exception( "" );
                }

                oSBUSAddress = lBuffer[ 9 ];
            }
            catch ( Exception e )
            {
                // Every failure, including the checks above, is logged and rethrown, so the caller
                // never receives a default address; UpdateAvailablePorts catches it and drops the
                // port.
                Globals.Logger.Log( LogMessageType.Error, "UsbPlugin CSCUsbCom.RequestSBUSAddress: Error: {0}", e.Message );
                throw e;
            }
            return oSBUSAddress;
        }

        /// <summary>
        /// Update the table and list of available ports.
        /// </summary>
        protected void UpdateAvailablePorts()
        {
            Globals.Logger.Log( LogMessageType.Debug, "UsbPlugin UsbPcdManager.UpdateAvailablePorts()" );

            // The device list is fetched before tableMutex is taken, so a slow enumeration does
            // not block claims and releases.
            IDeviceName [] devices = devFinder.FindPcdDevices();

            lock ( tableMutex )
            {
                // A disposed manager has cleared instance, so a late notification returns without
                // touching the cleared tables.
                if ( instance == null )
                {
                    return;
                }

                // Update our name device table with new devices
                foreach ( IDeviceName reported in devices )
                {
                    // New devices are detected by name. A name already in nameDeviceTable is
                    // skipped, so a known device is never probed again.
                    if ( !nameDeviceTable.ContainsKey( reported.Name ) )
                    {
                        // This is a new device that we have not seen before.

                        AbstractUsbPort newPort = null;
                        try
                        {
                            // Add to name device table
                            nameDeviceTable.Add( reported.Name, reported );

                            // Create port and add to device<->port map
                            newPort = portFactory.CreatePort( reported );
                            devicePortTable.Add( reported, newPort );

                            // The port is opened only for the probe and closed in the finally
                            // below, so it is closed, and therefore claimable, once setup ends.
                            newPort.Open();
                            // Get SBUS address for the device/port record
                            string serial;
                            try
                            {
                                serial = newPort.SerialNumber;
                                // RequestSBUSAddress throws on any bad or missing reply, which
                                // skips the serial table entry and jumps to the catch.
                                newPort.SBusAddress = RequestSBUSAddress( newPort, serial );
                            }
                            finally
                            {
                                newPort.Close();
                            }

                            Globals.Logger.Log( LogMessageType.Info, 
                                "UsbPlugin UsbPcdManager.UpdateAvailablePorts: device found {0} {1}",
                                serial, newPort.SBusAddress );
                            // A port enters serialPortTable only after a successful probe.
                            // Hashtable.Add throws when the serial is already present, which also
                            // sends this port to the catch.
                            serialPortTable.Add( serial, newPort );
                        }
                        catch ( Exception x )
                        {
                            // This could be due to factory's Createport to insufficient system resources
                            // so now we try to tie up the loose ends.
                            Globals.Logger.Log( LogMessageType.Error,
                                "UsbPlugin UsbPcdManager.UpdateAvailablePorts: An error occurred while adding a new port ({0}). Error: {1}", 
                                reported.Name, x.Message );
                            // On failure the created port is disposed and dropped from
                            // devicePortTable, so a half-set-up port can never be claimed.
                            // serialPortTable needs no cleanup because its Add is the last step.
                            if ( newPort != null )
                            {
                                newPort.Dispose();
                                devicePortTable.Remove( reported );
                            }
                            nameDeviceTable.Remove( reported.Name );
                        }
                    }
                }

                // Watch out for disconnected devices. See first if they exist in the devicePortTable
                // and remove disconnected ones.
                ArrayList disconnected = new ArrayList();
                // Disconnects are found by name: an established device whose name is missing from
                // the fresh list is queued for removal.
                foreach ( IDeviceName established in devicePortTable.Keys )
                {
                    bool found = false;
                    for ( int i = 0; i < devices.Length; i++ )
                    {
                        if ( established.Name == devices[i].Name )
                        {
                            found = true;
                            break;
                        }
                    }

                    // This device is on the established list but is not on the new device list
                    // queue it for removal.
                    if ( !found )
                    {
                        disconnected.Add( established );
                    }
                }

                // Now remove the queued devices. Can't do it directly in the previous loop as it
                // would result in "collection modified while enumerating" error.
                foreach ( IDeviceName dev in disconnected )
                {
                    // The port is looked up first because its serial number is the key into
                    // serialPortTable. It is disposed only after all three tables drop it, even if
                    // a caller currently holds it open.
                    AbstractUsbPort port = devicePortTable[ dev ] as AbstractUsbPort;
                    serialPortTable.Remove( port.SerialNumber );
                    devicePortTable.Remove( dev );
                    nameDeviceTable.Remove( dev.Name );
                    port.Dispose();
                }

                // Print the tables (for debug purposes)
                StringBuilder sb = new StringBuilder();
                sb.Append( "UsbPlugin UsbPcdManager.UpdateAvailablePorts: Dev.Tables after update\n" );
                sb.Append( "-----------BEGIN-------------\n" );

                // The dump lists the keys of devicePortTable and serialPortTable only;
                // nameDeviceTable is not shown.
                foreach ( IDeviceName dev in devicePortTable.Keys )
                {
                    sb.Append( "devTable: " + dev + "\n" );
                }

                foreach ( string v in serialPortTable.Keys )
                {
                    sb.Append( "serialTable: " + v + "\n" );
                }
                sb.Append( "------------END--------------" );
                Globals.Logger.Log( LogMessageType.Debug, sb.ToString() );
            }
        }
        #endregion - UpdateAvailablePorts -

        /// <summary>
        /// Fills two parallel arrays from a snapshot taken under tableMutex: serial numbers, and
        /// bus addresses at the same index, in Hashtable enumeration order. Both arrays are empty
        /// when no device has been probed successfully.
        /// </summary>
        public void GetPluginPorts(out int[] oPorts, out string[] oPortNames )
        {
            int[] lPorts = null;
            string[] lPortNames = null;

            lock ( tableMutex )
            {
                lPorts = new int[ serialPortTable.Count ];
                lPortNames = new string[ serialPortTable.Count ];
                int i = 0;
                foreach ( string v in serialPortTable.Keys )
                {
                    AbstractUsbPort port = serialPortTable[v] as AbstractUsbPort;

                    lPortNames[ i ] = v;
                    // The byte SBusAddress is widened to int for the output array.
                    lPorts[ i ] = port.SBusAddress;

                    i++;
                }
            }

            oPorts = lPorts;
            oPortNames = lPortNames;
        }
    }
}
