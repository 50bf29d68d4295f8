// Stand-in for the symbol grid control of the PG5 tools (COM-based, not available): a DataGridView over the
// symbols of a SymbolDataBase, with the columns and filter of its settings.
using System;
using System.Data;
using System.Windows.Forms;
using ElveRo.PG5.SRMDB;
using ElveRo.PG5.SRMTE;
using ElveRo.PG5.SymbolDB;

namespace ElveRo.PG5.SymbolManager
{
	public class SymbolGrid : UserControl
	{
		private readonly DataGridView grid = new DataGridView();
		private SymbolDataBase dataBase;
		private ViewFilter filter;
		private ViewProperties settings;

		public SymbolGrid()
		{
			grid.Dock = DockStyle.Fill;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.AutoGenerateColumns = true;
			grid.DataBindingComplete += (s, e) => ApplySettings();
			grid.CellBeginEdit += Grid_CellBeginEdit;
			Controls.Add(grid);
		}

		public int BlockID { get; set; } = -1;
		public bool GroupRefresh { get; set; }
		public bool ListMode { get; set; }
		public bool ReadOnly { get => grid.ReadOnly; set => grid.ReadOnly = value; }
		public bool ShowToolBar { get; set; }
		public bool ShowTreeIcon { get; set; }
		public bool TreeState { get; set; }

		public ViewFilter Filter
		{
			get => filter;
			set { filter = value; ApplyFilter(); }
		}

		public ViewProperties Settings
		{
			get => settings;
			set { settings = value; ApplySettings(); }
		}

		public void SetDataSet(SymbolDataBase dataBase)
		{
			this.dataBase = dataBase;
			grid.DataSource = new DataView(dataBase.GetDataSet().Symbol);
			ApplyFilter();
		}

		private void ApplyFilter()
		{
			if (grid.DataSource is DataView view)
				view.RowFilter = filter == null || string.IsNullOrEmpty(filter.Name) ? string.Empty :
					string.Format("FullName LIKE '{0}*'", filter.Name.Replace("'", "''"));
			if (filter != null)
				grid.ReadOnly = !filter.Editable;
		}

		/// <summary>Shows the columns of the settings ("Name:width:hidden"), in that order; the others are hidden.</summary>
		private void ApplySettings()
		{
			if (settings == null || grid.Columns.Count == 0)
				return;
			foreach (DataGridViewColumn column in grid.Columns)
				column.Visible = false;
			int iIndex = 0;
			foreach (string sCol in settings.Cols.Split(','))
			{
				string[] sParts = sCol.Split(':');
				string sName = sParts[0] == "Name" ? "FullName" : sParts[0];
				DataGridViewColumn column = grid.Columns[sName];
				if (column == null)
					continue;
				if (sParts.Length > 1 && int.TryParse(sParts[1], out int iWidth))
					column.Width = iWidth;
				column.Visible = !(sParts.Length > 2 && bool.TryParse(sParts[2], out bool bHidden) && bHidden);
				column.DisplayIndex = iIndex++;
			}
		}

		private void Grid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			var row = ((DataRowView)grid.Rows[e.RowIndex].DataBoundItem).Row;
			bool bEditOverrides = filter == null || filter.EditOverrides;
			e.Cancel = bEditOverrides && !dataBase.GetDataSet().IsEditable((int)row[Symbols.sID], grid.Columns[e.ColumnIndex].Name);
		}
	}
}
