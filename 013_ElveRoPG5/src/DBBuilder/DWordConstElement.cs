/*
 * Represents a double-word constant that keeps its value as text. It returns that text unchanged
 * from both value methods, with type DWORD and a size of 4 bytes.
 */
using System;

namespace ElveRo.PG5.DBBuilder
{
	/// <summary>Double Word Constant</summary>
	public class DWordConstElement : ADBElement
	{
		private string sConstantName;
		bool toHex;
		public string Value
		{
			get {return sConstantName;}
			set {sConstantName = value;}
		}

		public DWordConstElement(string val, string comment, bool toHex) : base(comment)
		{
			sConstantName = val;
			this.toHex = toHex;
		}

		public DWordConstElement(string val, string comment) : base(comment)
		{
			sConstantName = val;
		}
		/// <summary>
		/// This constructor calls the base's parameterless constructor, so no comment is passed on.
		/// </summary>
		public DWordConstElement(string val)
		{
			sConstantName = val;
		}

		public override string GetValueString()
		{
			return sConstantName;
		}
		public override string GetValueStringXX7()
		{
			return sConstantName;
		}
		public override string GetTypeStringXX7()
		{
			return "DWORD";
		}
		public override int GetValueSize()
		{
			// A double word takes four bytes.
			return 4;
		}
	}
}
