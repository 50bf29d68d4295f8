// Stand-in for the view settings of the PG5 symbol grid (COM-based, not available): which symbols it lists and
// which columns it shows.
namespace ElveRo.PG5.SymbolDBCOM
{
	/// <summary>Which fields of a symbol the user may edit.</summary>
	public struct stOverride
	{
		public bool EditScope;
		public bool EditType;
		public bool EditAddress;
		public bool EditComment;
		public bool EditName;
		public bool EditTags;
	}
}

namespace ElveRo.PG5.SRMTE
{
	/// <summary>Where the listed symbols come from.</summary>
	public enum UsedDataSource
	{
		None = 0,
		DataBase = 1,
	}

	/// <summary>Which symbols the grid lists: the name filter (empty: all) and the block (-1: all).</summary>
	public class ViewFilter
	{
		public int Block = -1;
		public UsedDataSource DataSource;
		public bool EditOverrides;
		public bool Editable;
		public string Name = string.Empty;
	}

	/// <summary>Columns the grid shows: "Name:width:hidden,..."</summary>
	public class ViewProperties
	{
		public string Cols = string.Empty;
	}
}
