/*
 * A data block element holding text. It renders the value in double quotes, or for the XX7 form in
 * single quotes with a STRING [length] type, and reports its size as the text length plus one.
 */
using System;

namespace ElveRo.PG5.DBBuilder
{
	/// <summary>StringElement : Class used to store string element of the S-bus devices database</summary>
	public class StringElement : ADBElement
	{		
		private string sValue;

		/// <summary>sValue accessors</summary>
		public string Value
		{
			get {return sValue;}
			set {sValue = value;}
		}

		/// <summary>DBElement constructor</summary>
		/// <param name="sValue">string : value</param>
		/// <param name="sComment">string : comment</param>
		public StringElement(string sValue, string sComment)
			: base(sComment)
		{
			this.sValue = sValue;
		}

		/// <summary>DBElement constructor</summary>
		/// <param name="sValue">string : value</param>
		public StringElement(string sValue)
		{
			this.sValue = sValue;
		}

		/// <summary>implement interface definition</summary>
		public override string GetValueString()
		{
			return String.Format("\"{0}\"", sValue);
		}
		/// <summary>implement interface definition</summary>
		public override string GetValueStringXX7()
		{
			return String.Format("'{0}'", sValue);
		}
		/// <summary>implement interface definition</summary>
		public override string GetTypeStringXX7()
		{
			// The declared length is the current text length, so "abc" gives STRING [3]; a null
			// value throws here and in GetValueSize.
			return String.Format("STRING [{0}]", sValue.Length);
		}
		/// <summary>implement interface definition</summary>
		public override int GetValueSize()
		{
			// iSize is never assigned in this class, so the size is always length plus one, e.g.
			// "abc" gives 4.
			if(iSize == -1) return sValue.Length + 1;
			else			return iSize;
		}
		private int iSize = -1;
	}
}
