// Stand-in for the symbol database component of the PG5 tools (COM-based, not available): symbols held in a
// DataTable, read and written as text lines whose layout is given by a format such as "{FullName}\t{Type}\n".
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using ElveRo.PG5.SRMDB;
using ElveRo.PG5.SymbolDBCOM;

namespace ElveRo.PG5.SymbolDB
{
	public class SymbolDataBase
	{
		public const int ERR_NOT_INITIALIZED = -1;
		public const int ERR_BAD_FORMAT = -2;
		public const int ERR_BAD_DEFINITION = -3;
		public const int ERR_READ_ONLY = -4;
		public const int ERR_BAD_EXPRESSION = -5;

		private Symbols symbols;
		private List<string> parserFields;
		private List<string> parserSeparators;
		private string toStringFormat;
		private bool bReadOnly;
		private bool bUpdateEnabled = true;

		/// <summary>Creates the empty database (bInMemory: nothing is stored on disk).</summary>
		public void Init(bool bInMemory)
		{
			symbols = new Symbols();
		}

		/// <summary>Layout of the definitions given to Insert. Returns 0, or an error code.</summary>
		public int SetSymbolParser(string sFormat)
		{
			if (!SplitFormat(sFormat, out parserFields, out parserSeparators))
				return ERR_BAD_FORMAT;
			return 0;
		}

		/// <summary>Layout of each symbol in the text Select returns.</summary>
		public void SetSymbolToStringFormat(string sFormat)
		{
			toStringFormat = sFormat;
		}

		public string GetErrorDesc(int iError)
		{
			switch (iError)
			{
				case ERR_NOT_INITIALIZED: return "The symbol database is not initialized.";
				case ERR_BAD_FORMAT: return "Unknown field in the symbol format.";
				case ERR_BAD_DEFINITION: return "The symbol definition does not match the symbol format.";
				case ERR_READ_ONLY: return "The symbol database is read-only.";
				case ERR_BAD_EXPRESSION: return "Invalid update expression.";
				default: return string.Format("Symbol database error {0}.", iError);
			}
		}

		/// <summary>Adds a symbol read with the parser format. Returns its ID (from 1), or an error code.</summary>
		public int Insert(string sDefinition)
		{
			if (symbols == null || parserFields == null)
				return ERR_NOT_INITIALIZED;
			if (bReadOnly)
				return ERR_READ_ONLY;
			DataRow row = symbols.Symbol.NewRow();
			int iPos = 0;
			for (int i = 0; i < parserFields.Count; i++)
			{
				string sEnd = parserSeparators[i];
				int iEnd = sEnd.Length == 0 ? sDefinition.Length : sDefinition.IndexOf(sEnd, iPos, StringComparison.Ordinal);
				if (iEnd < 0)
				{
					if (i != parserFields.Count - 1)
						return ERR_BAD_DEFINITION;
					iEnd = sDefinition.Length; // the last separator (end of line) may be left out
				}
				row[parserFields[i]] = sDefinition.Substring(iPos, iEnd - iPos);
				iPos = Math.Min(sDefinition.Length, iEnd + sEnd.Length);
			}
			symbols.Symbol.Rows.Add(row);
			return (int)row[Symbols.sID];
		}

		public Symbols GetDataSet()
		{
			return symbols;
		}

		public void SetReadOnly(bool bReadOnly)
		{
			this.bReadOnly = bReadOnly;
		}

		/// <summary>Loading is over: from now on every change is checked.</summary>
		public void SetInitialized()
		{
			symbols.AcceptChanges();
			symbols.CheckSymbols();
			symbols.Symbol.RowChanged += (s, e) => symbols.CheckSymbols();
		}

		/// <summary>Switches the check after each change off (during a group of updates) and on again.</summary>
		public void EnableUpdate(bool bEnable)
		{
			bUpdateEnabled = bEnable;
			if (bEnable && symbols != null)
				symbols.CheckSymbols();
		}

		/// <summary>
		/// The symbols that fit the filter (a DataTable filter expression), in the given order, each written with the
		/// to-string format, one after another.
		/// </summary>
		public string Select(string sFilter, string sSort)
		{
			if (symbols == null || toStringFormat == null)
				return string.Empty;
			StringBuilder sb = new StringBuilder();
			foreach (DataRow row in symbols.Symbol.Select(sFilter, sSort))
				sb.Append(Regex.Replace(toStringFormat, @"\{(\w+)\}", m => symbols.Symbol.Columns.Contains(m.Groups[1].Value) ? row[m.Groups[1].Value].ToString() : m.Value));
			return sb.ToString();
		}

		/// <summary>
		/// Sets "Field = value; Field = value" in the symbols that fit the where clause. Returns the number of symbols
		/// changed, or an error code.
		/// </summary>
		public int Update(string sWhere, string sExpression)
		{
			if (symbols == null)
				return ERR_NOT_INITIALIZED;
			if (bReadOnly)
				return ERR_READ_ONLY;
			var values = new Dictionary<string, string>();
			foreach (string sAssignment in sExpression.Split(';'))
			{
				int iEqual = sAssignment.IndexOf('=');
				if (iEqual < 0)
					return ERR_BAD_EXPRESSION;
				string sField = sAssignment.Substring(0, iEqual).Trim();
				if (!symbols.Symbol.Columns.Contains(sField))
					return ERR_BAD_EXPRESSION;
				values[sField] = sAssignment.Substring(iEqual + 1).Trim();
			}
			DataRow[] rows = symbols.Symbol.Select(sWhere);
			if (!bUpdateEnabled)
				symbols.Symbol.BeginLoadData();
			foreach (DataRow row in rows)
				foreach (var value in values)
					row[value.Key] = value.Value;
			if (!bUpdateEnabled)
				symbols.Symbol.EndLoadData();
			return rows.Length;
		}

		private static bool SplitFormat(string sFormat, out List<string> fields, out List<string> separators)
		{
			fields = new List<string>();
			separators = new List<string>();
			MatchCollection matches = Regex.Matches(sFormat, @"\{(\w+)\}");
			for (int i = 0; i < matches.Count; i++)
			{
				if (Array.IndexOf(Symbols.sFIELDS, matches[i].Groups[1].Value) < 0)
					return false;
				fields.Add(matches[i].Groups[1].Value);
				int iStart = matches[i].Index + matches[i].Length;
				int iEnd = i + 1 < matches.Count ? matches[i + 1].Index : sFormat.Length;
				separators.Add(sFormat.Substring(iStart, iEnd - iStart));
			}
			return fields.Count > 0;
		}
	}
}
