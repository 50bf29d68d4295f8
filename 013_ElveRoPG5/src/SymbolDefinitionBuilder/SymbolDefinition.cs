/*
 * Describes one symbol of a controller program: name, kind, address, size, constant value,
 * comment, public flag and tags. GetSymbolDeclaration turns it into a line with the name, a tab,
 * EQU and a tab. Flags, inputs, outputs and registers then get the type text and address;
 * constants get the value. A non-empty comment is appended after two tabs and a semicolon. The
 * type text is the enum member's Description attribute, or the member's name if it has none.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ElveRo.PG5.SymbolDefinitionBuilder
{
	/// <summary>SymbolDefinition</summary>
	public struct SymbolDefinition
	{
		private string sName;
		private SymbolType type;
		private int iAddress,iSize,iValue;
		private string sComment;
		private bool bPublic;
		private string sTags;

		/// <summary>SymbolDefinition constructor</summary>
		public SymbolDefinition(string sName, SymbolType type, int iAddress, int iSize, int iValue, string sComment, bool bPublic)
		{
			this.sName = sName;
			this.type = type;
			this.iAddress = iAddress;
			this.iSize = iSize;
			this.sComment = sComment;
			this.iValue = iValue;
			this.bPublic = bPublic;
			this.sTags = null;
		}

		/// <summary>SymbolDefinition constructor</summary>
		public SymbolDefinition(string sName, SymbolType type, int iAddress, int iSize, int iValue, string sComment, bool bPublic, string sTags)
		{
			this.sName = sName;
			this.type = type;
			this.iAddress = iAddress;
			this.iSize = iSize;
			this.sComment = sComment;
			this.iValue = iValue;
			this.bPublic = bPublic;
			this.sTags = sTags;
		}

		/// <summary>SymbolDefinition constructor</summary>
		public SymbolDefinition(string sName, SymbolType type, int iAddress, int iSize, int iValue, string sComment)
		{
			this.sName = sName;
			this.type = type;
			this.iAddress = iAddress;
			this.iSize = iSize;
			this.sComment = sComment;
			this.iValue = iValue;
			// Constructors without a public flag make the symbol non-public, and those without
			// tags leave Tags null.
			this.bPublic = false;
			this.sTags = null;
		}

		/// <summary>SymbolDefinition constructor</summary>
		public SymbolDefinition(string sName, SymbolType type, int iAddress, int iSize, int iValue, string sComment, string sTags)
		{
			this.sName = sName;
			this.type = type;
			this.iAddress = iAddress;
			this.iSize = iSize;
			this.sComment = sComment;
			this.iValue = iValue;
			this.bPublic = false;
			this.sTags = sTags;
		}

		/// <summary>Get complete symbol definition</summary>
		/// <returns>string</returns>
		public string GetSymbolDeclaration()
		{
			string sText = String.Empty;
			switch(type)
			{
				case SymbolType.Flag:
				case SymbolType.Input:
				case SymbolType.Output:
				case SymbolType.Register:
					// A size above 1 adds it in brackets after the address, so a register at 100
					// with size 4 ends in "100[4]"; size 0 or 1 leaves the address bare.
					if(iSize > 1) sText = String.Format("{0}\tEQU\t{1} {2}[{3}]",sName,GetSymbolTypeString(type),iAddress.ToString(),iSize.ToString());
					else sText = String.Format("{0}\tEQU\t{1} {2}",sName,GetSymbolTypeString(type),iAddress.ToString());
					break;
				// A constant gets only its value after EQU, e.g. 5; kinds not listed leave the
				// text empty.
				case SymbolType.Constant: sText = String.Format("{0}\tEQU\t{1}",sName,iValue.ToString()); break;
			}
			// With an unlisted kind, a commented symbol yields only the tabs, semicolon and
			// comment.
			if(sComment == null || sComment == String.Empty) return sText;
			else return String.Format("{0}\t\t;{1}",sText,sComment);
		}

		/// <summary>Get symbol type string</summary>
		public static string GetSymbolTypeString(SymbolType symbolType)
		{
            // The field is looked up by the member's name, so symbolType must be a named member; a
            // numeric value with no member finds no field and the next line throws.
            FieldInfo field = symbolType.GetType().GetField(symbolType.ToString());
			DescriptionAttribute[] desc = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if(desc.Length > 0) return desc[0].Description;
            else return symbolType.ToString();
		}

		/// <summary>type accessor</summary>
		public SymbolType Type {get {return type;}}

		/// <summary>get the flag indicating if the symbols is public</summary>
		public bool Public {get {return bPublic;}}

		/// <summary>get the name of the symbol</summary>
		public string Name {get {return sName;}}

		/// <summary>get the tags of the symbol</summary>
		public string Tags {get {return sTags;}}
	}
}
