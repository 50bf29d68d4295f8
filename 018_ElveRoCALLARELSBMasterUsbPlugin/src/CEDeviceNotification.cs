/*
 * Creates a CE message queue, registers it for device notifications of one device-class GUID, and
 * starts a background thread that waits on the queue. That thread decodes each message into a
 * DEVDETAILS value and passes it to the caller's handler. StopListening only sets a flag, and the
 * finalizer calls it too. The listener thread sees the flag within one 500 ms wait, then frees its
 * buffer, stops the notifications and closes the queue. IsListening is true only after the thread
 * has started and before a stop is requested.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;

namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
	public class CEDeviceNotification
	{
		/// <summary>
		/// Sequential layout so the options can be copied into native memory in the field order
		/// CreateMsgQueue reads.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct MSGQUEUEOPTIONS
		{
			public uint dwSize;
			public uint dwFlags;
			public uint dwMaxMessages;
			public uint cbMaxMessage;
			public bool bReadAccess;
		};

		/// <summary>
		/// This struct is never marshalled as a whole. BuildDD fills it field by field from the raw
		/// message bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct DEVDETAILS
		{
			public GUID guidDevClass;
			public uint dwReserved;
			public bool fAttached;
			public int cbName;
			public string devName;
		};

		[DllImport("CoreDll.dll", SetLastError = true)]
		static extern IntPtr CreateMsgQueue(IntPtr name, IntPtr options);

		[DllImport("CoreDll.dll", SetLastError = true)]
		static extern bool CloseMsgQueue(IntPtr handle);

		[DllImport("CoreDll.dll", SetLastError = true)]
		static extern bool ReadMsgQueue(IntPtr handle, IntPtr buffer, uint bufSize, ref uint numberOfBytesRead, uint timeout, ref uint flags);

		[DllImport("CoreDll.dll", SetLastError = true)]
		static extern IntPtr RequestDeviceNotifications(IntPtr guid, IntPtr queue, bool fAll);

		[DllImport("CoreDll.dll", SetLastError = true)]
		static extern uint WaitForSingleObject(IntPtr queue, uint timeout);

		[DllImport("CoreDll.dll", SetLastError = true)]
		static extern bool StopDeviceNotifications(IntPtr handle);

		const uint MSGQUEUE_NOPRECOMMIT			= 0x00000001;

		const uint WAIT_OBJECT_0		= 0x00000000;

		/// <summary>
		/// Used both as the maximum queue message size and as the read buffer size. The fixed
		/// fields take 28 bytes, which leaves at most 32 bytes (16 UTF-16 characters) for the
		/// device name.
		/// </summary>
		const int SIZEOF_DEV_DETAILS	= 60;

		public delegate void DeviceNotificationHandler(DEVDETAILS dd);

		/// <summary>
		/// qH is the message queue handle and rH is the notification registration handle. The
		/// listener thread releases both when it exits.
		/// </summary>
		IntPtr qH;
		IntPtr rH;

		/// <summary>
		/// listening is written only by the listener thread, and stopListening by the constructor
		/// and StopListening.
		/// </summary>
		bool listening;
		bool stopListening;

		DeviceNotificationHandler handler;

		public bool IsListening
		{
			get {return (listening && !stopListening);}
		}

		public CEDeviceNotification(GUID guid, bool all, DeviceNotificationHandler handler)
		{
			// The null check runs before any native queue or registration is created, so a
			// rejected handler leaves nothing to release.
			if (handler == null)
				throw new ArgumentException("handler cannot be null");

			this.handler = handler;

            MSGQUEUEOPTIONS msgOptions = new MSGQUEUEOPTIONS();
			msgOptions.bReadAccess = true;
			msgOptions.cbMaxMessage = (uint)SIZEOF_DEV_DETAILS;
			msgOptions.dwFlags = MSGQUEUE_NOPRECOMMIT;
			msgOptions.dwMaxMessages = 0;
			msgOptions.dwSize = 1024;
		
			// The options are copied into locally allocated native memory, and that memory is
			// freed as soon as CreateMsgQueue has returned.
			IntPtr pMO = ElveRo.CALLAREL.WinCEHelper.MarshalEx.AllocHLocal(Marshal.SizeOf(msgOptions));
			ElveRo.CALLAREL.WinCEHelper.MarshalEx.StructureToPtr(msgOptions, pMO, false);
			qH = CreateMsgQueue(IntPtr.Zero, pMO);
            ElveRo.CALLAREL.WinCEHelper.MarshalEx.FreeHLocal(pMO);
			
			// The GUID gets its own native copy for the duration of the RequestDeviceNotifications
			// call only.
			IntPtr pG = ElveRo.CALLAREL.WinCEHelper.MarshalEx.AllocHLocal(Marshal.SizeOf(guid));
            Marshal.StructureToPtr(guid, pG, false);
			rH = RequestDeviceNotifications(pG, qH, all);
            ElveRo.CALLAREL.WinCEHelper.MarshalEx.FreeHLocal(pG);

			// The flag is cleared before the thread starts so that the loop runs at least once.
			stopListening = false;
			Thread thread = new Thread(new ThreadStart(Listener));
			thread.Start();
		}

		~CEDeviceNotification()
		{
			StopListening();
		}

		/// <summary>
		/// Runs on its own thread for the life of the registration. It owns the read buffer and is
		/// the only code that closes the queue and stops the notifications.
		/// </summary>
		private void Listener()
		{
			listening = true;

			IntPtr buffer = ElveRo.CALLAREL.WinCEHelper.MarshalEx.AllocHLocal(SIZEOF_DEV_DETAILS);

			while (!stopListening)
			{
				ElveRo.CALLAREL.NorviLix.Globals.Logger.Log( ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Debug, 
					"UsbPlugin CEDeviceNotification.Listener: Waiting for next event");
				// The 500 ms timeout makes the loop recheck stopListening at least twice a second,
				// even when no device events arrive.
				if (WaitForSingleObject(qH, 500) == WAIT_OBJECT_0)
				{
					ElveRo.CALLAREL.NorviLix.Globals.Logger.Log( ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Debug, 
						"UsbPlugin CEDeviceNotification.Listener: Return from wait");
					uint read = 0, flags = 0;
					if (ReadMsgQueue(qH, buffer, SIZEOF_DEV_DETAILS, ref read, MSGQUEUE_NOPRECOMMIT, ref flags))
					{
						ElveRo.CALLAREL.NorviLix.Globals.Logger.Log( ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Debug, 
							"UsbPlugin CEDeviceNotification.Listener: ReadMsg got " + read + " bytes. Flags: " + flags);

						DEVDETAILS dd;
						// The outer catch logs decoding errors and the inner catch logs handler
						// errors. In both cases the loop keeps running.
						try
						{
							dd = BuildDD(buffer, read);
							try
							{
								// Rechecked here so that no handler call is made after a stop was
								// requested during the wait or the read.
								if (!stopListening)
									handler(dd);
							}
							catch (Exception ex) 
							{
								ElveRo.CALLAREL.NorviLix.Globals.Logger.Log( ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Error, 
									"UsbPlugin CEDeviceNotification.Listener: Error while calling handler delegate: "+ex.Message);
							}
						} 
						catch (Exception ex)
						{
							ElveRo.CALLAREL.NorviLix.Globals.Logger.Log( ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Error, 
								"UsbPlugin CEDeviceNotification.Listener: Error while building DEVDETAILS structure from pointer: "+ex.Message);
						}
					}
					else
					{
						ElveRo.CALLAREL.NorviLix.Globals.Logger.Log( ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Debug, 
							"UsbPlugin CEDeviceNotification.Listener: ReadMsg returned false");
					}

				}
			}

			ElveRo.CALLAREL.WinCEHelper.MarshalEx.FreeHLocal(buffer);

			ElveRo.CALLAREL.NorviLix.Globals.Logger.Log( ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Debug, 
				"UsbPlugin CEDeviceNotification.Listener: Terminating listener");

			// Notifications are stopped before the queue they write into is closed.
			StopDeviceNotifications(rH);
			CloseMsgQueue(qH);

			listening = false;

			ElveRo.CALLAREL.NorviLix.Globals.Logger.Log( ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Debug, 
				"UsbPlugin CEDeviceNotification.Listener: Listener terminated");
		}

		public void StopListening()
		{
			ElveRo.CALLAREL.NorviLix.Globals.Logger.Log( ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Debug, 
				"UsbPlugin CEDeviceNotification.StopListening ()");
			stopListening = true;
		}

		/// <summary>
		/// Decodes the message at fixed offsets: GUID at 0 (4+2+2+8 bytes), dwReserved at 16,
		/// fAttached at 20, cbName at 24, and the name from 28. Fewer than 28 bytes returns an
		/// all-default struct.
		/// </summary>
		private DEVDETAILS BuildDD(IntPtr buf, uint size)
		{
			int ptr = 0;

			DEVDETAILS dd = new DEVDETAILS();

			// If we didn't read enough bytes, return without filling the structure.
			// At least, that is the best thing we can do, as we don't know how many bytes
			// we can expect from this structure...
			if (size < 28) 
				return dd;
		
			dd.guidDevClass.data1 = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadUInt32(buf, ptr);
			ptr += sizeof(UInt32);
			dd.guidDevClass.data2 = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadUInt16(buf, ptr);
			ptr += sizeof(UInt16);
			dd.guidDevClass.data3 = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadUInt16(buf, ptr);
			ptr += sizeof(UInt16);
			dd.guidDevClass.data4_0 = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadByte(buf, ptr);
			ptr+= sizeof(byte);
			dd.guidDevClass.data4_1 = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadByte(buf, ptr);
			ptr+= sizeof(byte);
			dd.guidDevClass.data4_2 = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadByte(buf, ptr);
			ptr+= sizeof(byte);
			dd.guidDevClass.data4_3 = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadByte(buf, ptr);
			ptr+= sizeof(byte);
			dd.guidDevClass.data4_4 = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadByte(buf, ptr);
			ptr+= sizeof(byte);
			dd.guidDevClass.data4_5 = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadByte(buf, ptr);
			ptr+= sizeof(byte);
			dd.guidDevClass.data4_6 = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadByte(buf, ptr);
			ptr+= sizeof(byte);
			dd.guidDevClass.data4_7 = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadByte(buf, ptr);
			ptr+= sizeof(byte);
		
			dd.dwReserved = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadUInt32(buf, ptr);
			ptr+= sizeof(UInt32);
			UInt32 t = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadUInt32(buf, ptr);
			// Any non-zero value counts as attached.
			dd.fAttached = (t == 0) ? false : true;
			ptr+= sizeof(UInt32);
			dd.cbName = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadInt32(buf, ptr);
			ptr+= sizeof(Int32);

			// The name length is limited both by the bytes actually read and by cbName. For
			// example, 60 bytes read with cbName 40 gives min(32, 40) = 32 bytes, i.e. 16
			// characters. A zero or negative cbName yields an empty name.
			int strlen = Math.Min((int)size - ptr, dd.cbName);

			if (strlen > 0)
			{
				Byte[] tempString = new Byte[strlen];
				tempString = ElveRo.CALLAREL.WinCEHelper.MarshalEx.ReadByteArray(buf, ptr, strlen);
				dd.devName = Encoding.Unicode.GetString(tempString, 0, strlen);
				// NUL characters are trimmed from both ends of the decoded UTF-16 text.
				dd.devName = dd.devName.Trim(new Char[1]{'\0'});
			}
			else
				dd.devName = "";

			return dd;
		}
	}
}
