/*
 * A data block element holding a 32-bit integer. It renders as decimal or hexadecimal text, and as
 * L#value with type DINT for the XX7 form. It always reports a size of 4.
 */
using System;

namespace ElveRo.PG5.DBBuilder
{
	/// <summary>LIntElement : Class used to store 'long int' element of the S-bus devices database</summary>
	public class LIntElement : ADBElement
	{
		private int val;
		private bool toHex;

		/// <summary>val accessors</summary>
		public int Value
		{
			get {return val;}
			set {val = value;}
		}

		/// <summary>KEEP for compatibility LIntElement constructor</summary>
		/// <param name="val">int : value</param>
		/// <param name="comment">string : comment</param>
		/// <param name="toHex">bool : flag of conversion to hex</param>
		public LIntElement(int val, string comment, bool toHex)
			: base(comment)
		{
			this.val = val;
			// Only this constructor sets toHex; the others leave it false, so their values always
			// render in decimal.
			this.toHex = toHex;
		}

		/// <summary>LIntElement constructor (faster)</summary>
		/// <param name="val">int : value</param>
		/// <param name="comment">string : comment</param>
		public LIntElement(int val, string comment)
			: base(comment)
		{
			this.val = val;
		}

		/// <summary>LIntElement constructor (faster)</summary>
		/// <param name="val">int : value</param>
		public LIntElement(int val)
		{
			this.val = val;
		}


		/// <summary>implement interface definition</summary>
		public override string GetValueString()
		{
			if (this.toHex)
				return ToHex(this.val);
			return this.val.ToString();
		}
		/// <summary>implement interface definition</summary>
		public override string GetValueStringXX7()
		{
			// For example 10 renders as L#10 and -5 as L#-5.
			return String.Format("L#{0}", this.val);
		}
		/// <summary>implement interface definition</summary>
		public override string GetTypeStringXX7()
		{
			return "DINT";
		}
		/// <summary>implement interface definition</summary>
		public override int GetValueSize()
		{
			return 4;
		}

		private string ToHex(int val)
		{
			// The hex digits are uppercase and framed by a leading 0 and a trailing H: 255 gives
			// 0FFH, and -1 gives 0FFFFFFFFH because X formats the two's complement.
			return "0" +  String.Format("{0:X}", val) + "H";
		}
	}
}
