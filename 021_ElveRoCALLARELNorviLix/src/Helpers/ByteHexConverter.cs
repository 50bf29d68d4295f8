/*
 * Converts byte arrays to uppercase hexadecimal text, two characters per byte, and parses such
 * text back. Parsing accepts either letter case and reads each pair high nibble first, so "A5"
 * gives 0xA0 and then OR 0x05, which is 0xA5.
 */
using System;
using System.Text;

namespace ElveRo.CALLAREL.NorviLix.Helpers
{
	public static class ByteHexConverter
	{
	    /// <summary>
	    /// Maps one hex digit to its value 0 to 15. Any other character throws FormatException,
	    /// which aborts the whole HexToBytes call.
	    /// </summary>
	    private static byte GetNibble(char b)
	    {
	        if ((b >= '0') && (b <= '9'))
	            return (byte)(b - '0');
	        else if ((b >= 'A') && (b <= 'F'))
	            return (byte)(b - 'A' + 10);
	        else if ((b >= 'a') && (b <= 'f'))
	            return (byte)(b - 'a' + 10);
	        else
	            throw new FormatException();
	    }

	    public static string BytesToHex(byte[] bytes)
	    {
	        StringBuilder sb = new StringBuilder(bytes.Length * 2);
	        foreach (byte b in bytes)
	            sb.Append(b.ToString("X2"));
	        return sb.ToString();
	    }

	    public static byte[] HexToBytes(string hex)
	    {
	        if (hex.Length % 2 != 0)
	            throw new ArgumentException("String must have an even length", "hex");
	        byte[] ret = new byte[hex.Length / 2];

	        for (int i = 0; i < ret.Length; i++)
	        {
	            ret[i] = (byte)(GetNibble(hex[i * 2]) << 4);
	            ret[i] |= GetNibble(hex[i * 2 + 1]);
	        }

	        return ret;
	    }
	}
}
