/*
 * Normalizes a symbol string of the form name;text. The part before the first ';' is trimmed and
 * must pass LanverexLib.CheckSymbolName, or an exception carrying that check's message is thrown.
 */
using System;

namespace ElveRo.PG5.CustomDataType
{
	public class Symbol
	{
		public static readonly char[] cSEPARATOR={';'};

		public Symbol()
		{
		}

		public static string GetSymbolFromString(string sSymbol)
		{
			string[] sTemp=sSymbol.Split(cSEPARATOR,2);
			if(sTemp.Length>0)
			{
				string sError=string.Empty;
				if(!LanverexLib.CheckSymbolName(sTemp[0].Trim(),ref sError))
					throw new Exception(sError);
				// Text after the separator is kept with one space before the ';'. For example, "
				// Abc;note" gives "Abc ;note", while "Abc;" and "Abc" both give "Abc".
				if(sTemp.Length>1 && !string.IsNullOrEmpty(sTemp[1]))
					return string.Format("{0} {1}{2}",sTemp[0].Trim(),new string(cSEPARATOR),sTemp[1]);
				else
					return sTemp[0].Trim();
			}
			else
				return sSymbol;
		}
				
		public string Default
		{
			get
			{
				return string.Empty;
			}
		}
	}
}
