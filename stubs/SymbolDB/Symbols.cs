// Stand-in for the symbol data set of the PG5 symbol database (COM-based, not available): the symbol table, the
// table of symbols in error, and which fields of each symbol may be edited.
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using ElveRo.PG5.SymbolDBCOM;

namespace ElveRo.PG5.SRMDB
{
	public class Symbols : DataSet
	{
		public const string sID = "ID";
		/// <summary>Fields of a symbol, as named in the formats.</summary>
		public static readonly string[] sFIELDS = { "FullName", "Type", "Expression", "Comment", "ScopeID", "Tags", "Address", "Source", "BlockID" };

		private readonly Dictionary<int, stOverride> overrides = new Dictionary<int, stOverride>();

		public Symbols()
		{
			Symbol = Tables.Add("Symbol");
			DataColumn id = Symbol.Columns.Add(sID, typeof(int));
			id.AutoIncrement = true;
			id.AutoIncrementSeed = 1;
			foreach (string sField in sFIELDS)
				Symbol.Columns.Add(sField, typeof(string)).DefaultValue = string.Empty;
			Symbol.PrimaryKey = new[] { id };
			SymbolErrorTable = Tables.Add("SymbolError");
			SymbolErrorTable.Columns.Add(sID, typeof(int));
			SymbolErrorTable.Columns.Add("Error", typeof(string));
		}

		public DataTable Symbol { get; }

		/// <summary>One row per symbol in error; filled by CheckSymbols.</summary>
		public DataTable SymbolErrorTable { get; }

		/// <summary>Sets which fields of the symbol with this ID may be edited.</summary>
		public void AddOverrideInfoI(int iID, stOverride info)
		{
			overrides[iID] = info;
		}

		/// <summary>True if the field of the symbol may be edited (no override info: every field).</summary>
		public bool IsEditable(int iID, string sField)
		{
			if (!overrides.TryGetValue(iID, out stOverride info))
				return true;
			switch (sField)
			{
				case "FullName": return info.EditName;
				case "Comment": return info.EditComment;
				case "Tags": return info.EditTags;
				case "Type": return info.EditType;
				case "ScopeID": return info.EditScope;
				case "Expression":
				case "Address": return info.EditAddress;
				default: return false;
			}
		}

		/// <summary>A symbol is in error when its name is not a valid symbol name or is used twice.</summary>
		public void CheckSymbols()
		{
			SymbolErrorTable.Clear();
			var names = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
			foreach (DataRow row in Symbol.Rows)
			{
				string sName = row["FullName"].ToString();
				string sError = null;
				if (!Regex.IsMatch(sName, @"^[A-Za-z_][A-Za-z0-9_.]*$"))
					sError = string.Format("Invalid symbol name '{0}'.", sName);
				else if (!names.Add(sName))
					sError = string.Format("Symbol '{0}' defined twice.", sName);
				if (sError != null)
					SymbolErrorTable.Rows.Add(row[sID], sError);
			}
		}
	}
}
