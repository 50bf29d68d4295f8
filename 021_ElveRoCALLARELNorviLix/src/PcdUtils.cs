/*
 * Helpers for controller replies and packed data. ProcessAckNak reads the first byte of an answer
 * and turns any nonzero code into a PcdException. The Create*Response methods build two-byte
 * AckNak replies in network byte order. The remaining methods pack bits into bytes and convert
 * between binary and two-digit BCD.
 */
using System;
using System.Collections;

using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.NorviLix
{
	/// <summary>
	/// Various Utilities used by Higher Level Interfaces
	/// </summary>
	public class PcdUtils
	{
		// S-Bus command codes of the data telegrams (the SbusNumbers values)
		public const byte PCD_CMD_RDFX = (byte)SbusNumbers.cRF;
		public const byte PCD_CMD_RDIX = (byte)SbusNumbers.cRI;
		public const byte PCD_CMD_RDOX = (byte)SbusNumbers.cRO;
		public const byte PCD_CMD_WRRZ = (byte)SbusNumbers.cWC;
		public const byte PCD_CMD_WRFX = (byte)SbusNumbers.cWF;
		public const byte PCD_CMD_WROX = (byte)SbusNumbers.cWO;
		public const byte PCD_CMD_WRRT = (byte)SbusNumbers.cWR;
		public const byte PCD_CMD_WRRU = (byte)SbusNumbers.cWT;

		/// <summary>
		/// Check the Answer and raise an exception if we received a Nak
		/// </summary>
		public static void ProcessAckNak(string fname, IRequest answer)
		{
			CRequestDecoder rd = new CRequestDecoder(answer);
			byte ack=0;

			// Only the first byte is examined: 0 returns quietly, 1 to 4 give specific messages,
			// and any other code, e.g. 7, yields "Nak 7".
			rd.pop(ref ack);
			switch (ack)
			{
				case 1:
					throw new PcdException(fname, ErrorCode.PCD_NAK, "Nak", "");
				case 2:
					throw new PcdException(fname, ErrorCode.PCD_NAK, "Nak Password protection", "");
				case 3:
					throw new PcdException(fname, ErrorCode.PCD_NAK, "Nak Reduced protocol", "");
				case 4:
					throw new PcdException(fname, ErrorCode.PCD_NAK, "Nak PGU active", "");
				case 0:
					return;
				default:
					throw new PcdException(fname, ErrorCode.PCD_NAK, ("Nak " + ack.ToString()), "");
			}
		}

		/// <summary>
		/// Create a response for an ACK/NAK request
		/// </summary>
		/// <returns>a response to ain ACK/NAK request</returns>
		public static IRequest CreateAckResponse(IRequest iRequest)
		{
			// SwapW puts the code in network order, so GetBytes on a little-endian host emits the
			// high byte first.
			byte[] rsp = BitConverter.GetBytes(Globals.SwapW((ushort)eError.ACK));
			return new CRequest(iRequest, RequestType.AckNak, rsp);
		}

		/// <summary>
		/// Create a response for an ACK/NAK request
		/// </summary>
		/// <returns>a response to ain ACK/NAK request</returns>
		public static IRequest CreateNakResponse(IRequest iRequest)
		{
			byte[] rsp = BitConverter.GetBytes(Globals.SwapW((ushort)eError.NAK));
			return new CRequest(iRequest, RequestType.AckNak, rsp);
		}

		/// <summary>
		/// Create a response for an ACK/NAK request
		/// </summary>
		/// <returns>A NAK REDUCED response to an ACK/NAK request</returns>
		public static IRequest CreateNakReducedResponse(IRequest iRequest)
		{
			byte[] rsp = BitConverter.GetBytes(Globals.SwapW((ushort)eError.NakReduced));
			return new CRequest(iRequest, RequestType.AckNak, rsp);
		}

		/// <summary>
		/// Pack a BitArray into a byte array
		/// </summary>
		/// <param name="values">BitArray of BCal flags (NOT REORDERED 1,0,3,2,...)</param>
		public static byte[] BitArrayToByteArray(BitArray values)
		{
			// Rounds up so a partial last byte is kept, e.g. 10 bits need 2 bytes; CopyTo puts bit
			// 0 into the lowest bit of byte 0.
			int b = (values.Count + 7) / 8;		// Size if bitArray as bytes
			byte[] result = new byte[b];
			values.CopyTo(result, 0);
			return result;
		}


		/// <summary>
		/// Conversion of word value to BCD format
		/// Value should be within 0 -> 99
		/// </summary>
		/// <param name="wData">word number</param>
		/// <returns>BCD byte packed value</returns>
		public static byte WordToBcd(short wData)
		{
			// Values over 99 keep only the last two digits, e.g. 123 becomes 23 and packs as 0x23,
			// with the tens in the high nibble.
			wData %= 100;
			return (byte) (((wData / 10) << 4) | (wData % 10));
		}

		/// <summary>
		/// Conversion of Bcd values in word format
		/// </summary>
		/// <param name="Bcd">byte array of bcd values</param>
		/// <param name="Count">number of bcd values</param>
		/// <returns>word array of bcd values</returns>
		public static short[] BcdToWord(byte[] Bcd, int Count)
		{
			int iWorkLo,iWorkHi;
			byte bBcd;
			int m = 0;
			int n = 0;
			short[] pwData = new short[Count];

			for (int i = 0; i < Count; i++)
			{
				bBcd = Bcd[n++];
				iWorkLo = (int) (bBcd & 0x0F) ;
				iWorkHi = (bBcd >> 4);
				// A byte with a nibble above 9 is not valid BCD and yields 0, e.g. 0x4A gives 0
				// while 0x42 gives 42; Count must not exceed the length of Bcd.
				if (iWorkLo > 9 || iWorkHi > 9)
					pwData[m++] = 0;
				else
					pwData[m++] = (byte) (iWorkHi*10 + iWorkLo);
			}

			return pwData;
		}
	}
}
