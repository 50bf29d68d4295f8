/*
 * Converts between IEEE single floats and the controller's 32-bit format. That format keeps a
 * 24-bit mantissa in the upper bytes with its leading one in bit 31, the sign in bit 7 and a 7-bit
 * exponent offset by 64 in bits 6 to 0, so 1.0 becomes 0x80000041. A zero value is the word 0, and
 * a nonzero word with bit 31 clear counts as invalid.
 */
using System;

namespace ElveRo.CALLAREL.NorviLix
{
	/// <summary>
	/// Summary description for PCDConv.
	/// </summary>
	public class PCDConv
	{
		/// <summary>
		/// Converts an ASCII string into an IEEE 
		/// Floating Point Number as per PCD Lib
		/// </summary>
		/// <param name="nbr">Float value within a string e.g. "123.456"</param>
		/// <param name="status">Result of Function: 0=Ok,1=Overflow,2=Underflow,3=Conversion Error</param>
		public static uint PcdAToFFP(string nbr, out int status)
		{
			double dbl;
			float flt;

			try 
			{
				// Parsing follows the current culture's decimal separator, and a null string
				// parses as 0, which returns 0 with status 0.
				dbl = Convert.ToDouble(nbr);
				flt = (float) dbl;
			}
			catch (OverflowException)		// overflow
			{
				status = 1;
				return 0;					
			}
			catch (FormatException)			// Conversion error
			{
				status = 3;
				return 0;
			}

			if (dbl == 0.0)					// The easy case
			{
				status = 0;
				return 0;					// zero value
			}

			// now check the input value in IEEE format if
			// it is within MIN and MAX PCD Values
			dbl = Math.Abs(dbl);

			// Magnitudes above about 9.22E18 set status 1 and saturate to 0xFFFFFF7F, or to
			// 0xFFFFFFFF for negative input.
			if (dbl > (float)Int64.MaxValue)		// Overflow
			{
				status = 1;
				if (flt < 0.0)			// MIN
					return 0xFFFFFFFF;
				else
					return 0xFFFFFF7F;	// MAX
			}

			// This bound is 2 to the power -65, the smallest magnitude the 7-bit exponent can
			// hold.
			if (dbl < 2.7105055E-20f)	// Underflow
			{
				status = 2;
				return 0;
			}

			status = 0;
			return PcdIEEEToFFP(flt);
		}

		/// <summary>
		/// Convert a PCD FFP integer into a Float in Scientific
		/// Notation as string.
		/// </summary>
		/// <param name="ffp">PCD FFP Integer</param>
		public static string PcdFFPToA(uint ffp)
		{
			// Returns a placeholder string instead of a number when a nonzero word lacks its
			// leading one.
			if (((ffp & 0X80000000) == 0x00000000) && (ffp != 0))
				return " ?.??????E+??";

			float flt = PcdFFPToIEEE(ffp);

			// Positive values get a leading space so they line up with negative ones, e.g. "
			// 1.000000E+00".
			if (flt < 0.0)		// float is in scientific notation
				return String.Format("{0:0.000000E+00}",flt);
			else				// Adding an extract space as sign place holder
				return String.Format("{0: 0.000000E+00}",flt);
		}

		/// <summary>
		/// Convert a PCD FFP Number into an IEEE Floating Point Number
		/// </summary>
		/// <param name="ffp">PCD FFP Integer Format</param>
		/// <returns>IEEE Floating Point Number</returns>
		public static float PcdFFPToIEEE(uint ffp)
		{
			if ((ffp & 0X80000000) == 0x00000000)
				return 0.0f;

			// ffp = 1.mmmmmmmm mmmmmmmm mmmmmmmm emmmmmmmm | ffp << 1
			ffp <<= 1;

			// ffp = 1.mmmmmmmm mmmmmmmm emmmmmmmm 00000000 | ffp = ffp ^ 0x80
			byte expo = (byte) ffp;
			expo ^= 0x80;

			// ffp = 0.1mmmmmmm mmmmmmmm mmmemmmm mmm00000 | ffp >> 1
			expo >>= 1;

			// ffp = 0.1mmmmmmm mmmmmmmm mmmemmmm emmmmmmm | ffp += (ffp & 0x40) << 1 
			if ((expo & 0x40) != 0x00)
				expo += 0x80;
			
			// ffp = 0.1mmmmmmm mmmmmmmm mmmemmmm eemmmmmm | ffp -= 130
			expo -= 130;
			
			// ffp = 0.1mmmmmmm mmmmmmmm mmmemmmm eemmmmmm | ffp &= 0xFFFFFF00 (remove exponent from ffp) 
			ffp = (ffp & 0xFFFFFF00) + expo;

			// ffp = sseeeeee emmmmmmm mmmmmmmm mmmmmmmm | 9 Rotations right
			int i;
			// Nine right rotations move the sign and exponent to the top, with the 23 mantissa
			// bits below them, as IEEE expects.
			for (i = 0; i < 9; i++)
				ffp = ((ffp & 0x00000001) != 0x00000000)?(ffp >> 1)|0x80000000:(ffp >> 1);

			// Floating point to byte array 
			byte[] data = BitConverter.GetBytes(ffp);
			// Converting byte array in floating point IEEE Format
			return BitConverter.ToSingle(data, 0);
		}

		/// <summary>
		/// Convert an IEEE Floating Point Number into a PCD FFP Integer Format
		/// </summary>
		/// <param name="f">IEEE Floating Point</param>
		/// <returns>PCD FFP Integer Format</returns>
		public static uint PcdIEEEToFFP(float f)
		{
			// Floating point to byte array 
			byte[] data = BitConverter.GetBytes(f);
			// Converting byte array to interger number
			uint ffp = BitConverter.ToUInt32(data,0);

			// ffp = sseeeeee emmmmmmm mmmmmmmm mmmmmmmm | 9 Rotations left
			int i;
			for (i = 0; i < 9; i++)
				ffp = ((ffp & 0x80000000) != 0x00000000)?(ffp << 1)|0x00000001:(ffp << 1);
			
			// ffp = 1.mmmmmmmm mmmmmmmm mmmemmmm ssemmmmm | expo = (expo << 1) + 4
			byte expo = (byte) ffp;
			// IEEE exponents below 62 are too small and give 0; those above 189 saturate, with the
			// sign read from bit 8.
			if (expo < 62)
				return 0;
			else if (expo > 189)
			{
				if ((ffp & 0x00000100) == 0x00000000)
					return 0xFFFFFF7F;
				return 0xFFFFFFFF;
			}

			// After the final shift, bits 6 to 0 hold the IEEE exponent minus 62, e.g. 127 for 1.0
			// becomes 0x41, and this odd low bit becomes the leading one in bit 31.
			expo = (byte) ((expo << 1)+ 5 ^ 0x80);

			// ffp = 1.mmmmmmmm mmmmmmmm mmmemmmm emmmmmmm | ffp-= expo
			ffp = (ffp & 0xFFFFFF00) + expo;

			// ffp = 0.1mmmmmmm mmmmmmmm mmmemmmm emmmmmmm | ffp = (ffp >> 1) | 0x80
			return (((ffp & 0x00000001) != 0x00000000)?(ffp >> 1)|0x80000000:(ffp >> 1));
		}
	}
}
