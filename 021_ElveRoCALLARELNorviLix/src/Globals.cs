/*
 * Holds shared constants for the drivers and protocol frames, one process-wide logger, and helpers
 * that put 16- and 32-bit values or arrays into network byte order. The fields are static and not
 * readonly, so a change made anywhere applies to the whole process.
 */
using System;
using System.Net;
using System.Reflection;
using System.IO;

using ElveRo.CALLAREL.NorviLix.Logging;

namespace ElveRo.CALLAREL.NorviLix
{
	public class Globals
	{
		// Constants
		// Driver Versions from Version.h
		public static byte		PCD_SOCKET_VERSION					= 1;
		public static byte		PCD_FDL_VERSION						= 1;

		// Simple Driver status
		public static string	DRV_STARTED							= "DrvStarted";
		public static string	DRV_RUNNING							= "DrvRunning";
		public static int		ERROR_ALREADY_EXISTS				= 183;

		// Driver Timeout
		public static uint		DRV_STARTED_TIMEOUT					= 20000;		// 20s Started/Stopped polling time

		//Driver Errors From Driver.h
		internal static int		DRV_RETRY			= 100;
		/// <summary>
		/// Driver error codes are consecutive offsets from DRV_RETRY, so DRV_IOPENDING is 101 and
		/// DRV_SEQNUM is 107.
		/// </summary>
		public static int 		DRV_IOPENDING	= DRV_RETRY+1;
		internal static int 	DRV_CALLBACK		= DRV_RETRY+2;
		internal static int 	DRV_NOIMP			= DRV_RETRY+3;
		internal static int 	DRV_PASSWORD		= DRV_RETRY+4;
		internal static int 	DRV_DISCONNECT	= DRV_RETRY+5;
		internal static int		DRV_ENQUERY			= DRV_RETRY+6;
		internal static int		DRV_SEQNUM			= DRV_RETRY+7;

		/// <summary>
		/// Sizes come from C# type sizes, so a byte plus an int is 5 bytes and two ints are 8.
		/// </summary>
		public static int		FDL_DATA_REPLY_REQ_SIZE			= sizeof(byte) + sizeof(int);
		public static int		PCDSOCKETHEADER_SIZE			= 2 * sizeof(int);
		public static int		FDL_DATA_REPLY_IND_SIZE			= 2 * sizeof(int);
		public static int		MESSAGEHEADER_SIZE				= 2 * sizeof(int);

		public static int		FDL_EmptyMessage					= 0;
		/// <summary>
		/// Request codes run from 0x80 to 0x83, and each matching indication adds 0x40, e.g. 0x80
		/// and 0xC0.
		/// </summary>
		public static int		FDL_Send_Data_Ack_Req				= 0x80;
		public static int		FDL_Send_Data_Ack_Ind				= 0xC0;
		public static int		FDL_Send_Data_No_Ack_Req			= 0x81;
		public static int		FDL_Send_Data_No_Ack_Ind			= 0xC1;
		public static int		FDL_Send_Data_Reply					= 0x82;
		public static int		FDL_Send_Data_Reply_Ind				= 0xC2;
		public static int		FDL_Reply_Update_Req				= 0x83;
		public static int		FDL_Sap_Activate					= 0x97;
		public static int		FDL_Bus_Param						= 0xF2;

		// Various Global Parameters
		public static int PCD_SOCKET_DRV_PORT_NUMBER = 7000;

		public static int PCD_SOCKET_UDP_PORT_NUMBER = 5050;

		public static int PCD_SOCKET_NETLINK_PORT_NUMBER = 1099;

		public static int PCD_BROADCAST = 0xFF;

		public static int PCD_NETLINK_DST_SAP = 0x0A;

		public static int PCD_NETLINK_DST_B_SAP = 0x0B;

		public static int PCD_NETLINK_SRC_SAP = 0x0C;

		public static int PCD_FDL_SAP = 0x47;

		public static int PCD_MAXFDLADD = 126; // was 0x7E

		public static RequestFlags m_RF = RequestFlags.F_NONE;

		/// <summary>
		/// A single LoggerProxy is created on first use of the class and is shared by every caller
		/// through Logger.
		/// </summary>
		private static LoggerProxy mLogger = new LoggerProxy();

        public static LoggerProxy Logger
        {
            get { return mLogger; }
        }
				
		public static int[] GetSerialPorts()
		{
			int[] portNumbers = null;
			return portNumbers;
		}

		/// <summary>
		/// IpAddress/Socket
		/// </summary>
		/// <param name="Drv_IpAddress">IP Address</param>
		/// <param name="Drv_Port">Port</param>
		/// <returns>IPAddress:Port</returns>
		public static string DrvIpPort(string Drv_IpAddress, ushort Drv_Port)
		{
			return String.Format("{0}:{1}",Drv_IpAddress,Drv_Port);
		}

		// Basic short to network byte conversion routines
		public static ushort SwapW(ushort w)
		{
			// The ushort is reinterpreted as a short, swapped and cast back, keeping the bit
			// pattern, e.g. 0x1234 becomes 0x3412 on a little-endian host; on a big-endian host
			// the value is unchanged.
			return (ushort) System.Net.IPAddress.HostToNetworkOrder((short)w);
		}

		public static uint SwapDw(uint dw)
		{
			// NetworkToHostOrder reverses bytes just as HostToNetworkOrder does, so this works in
			// either direction.
			return (uint) System.Net.IPAddress.NetworkToHostOrder((int)dw);
		}

		public static byte[] SwapW(byte[] d, int count)
		{
			// Reads count words from the start of d, which needs at least count*2 bytes, and
			// returns a new array with each word's bytes reversed on a little-endian host.
			byte[] dst = new byte[count * 2];
			
			for (int i = 0; i < count; i++)
			{
				short s1 = BitConverter.ToInt16(d, i * 2);
				short s2 = System.Net.IPAddress.HostToNetworkOrder(s1);
				byte[] b = BitConverter.GetBytes(s2);
				Array.Copy(b, 0, dst, i * 2, 2);
			}
			return dst;
		}

		public static byte[] SwapDw(byte[] d, int count)
		{
			// Like the word version but in 4-byte groups, e.g. 01 02 03 04 becomes 04 03 02 01.
			byte[] dst = new byte[count * 4];

			for (int i = 0; i < count; i++)
			{
				int i1 = BitConverter.ToInt32(d, i * 4);
				int i2 = System.Net.IPAddress.HostToNetworkOrder(i1);
				byte[] b = BitConverter.GetBytes(i2);
				Array.Copy(b, 0, dst, i * 4, 4);
			}
			return dst;
		}

		public static int[] SwapDw(int[] d)
		{
			int count = d.Length;
			int[] dst = new int[count];

			for (int i = 0; i < count; i++)
			{
				dst[i] = System.Net.IPAddress.HostToNetworkOrder(d[i]);
			}
			return dst;
		}	

		public static string GetStartupPath()
		{
			// Uses the folder of the assembly holding this code, which may differ from the
			// application's folder.
			string fullFileName = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
			return Path.GetDirectoryName(fullFileName);
		}
	}
}
