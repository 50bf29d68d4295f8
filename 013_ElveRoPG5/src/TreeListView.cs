/*
 * Turns an owner-drawn details ListView into a tree grid in which a tree of Node objects, each
 * holding a CellCollection, is the model. Only nodes whose ancestors are all expanded own a
 * ListViewItem, and each item's Tag points back to its Node; expand inserts child rows right after
 * the parent row, and collapse removes them. The DrawItem and DrawSubItem handlers paint every
 * cell, indent, plus/minus image and tree line from node state. A single selectedCellIndex tracks
 * the current column for the focused row, and the mouse and keyboard handlers move it. They also
 * start in-place editing through one shared TextBox or ComboBox, and EndEditing validates the
 * edited value and writes it back to the cell. Column 0 is a fixed-width button column; saved
 * widths are restored when the first node is added and saved again on dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Media;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using System.Drawing.Drawing2D;
using ElveRo.PG5.Properties;
using System.Windows.Forms.VisualStyles;

namespace ElveRo.PG5
{
/// <summary>
/// Column 0 is reserved for the button column, and cell index equals column index throughout, so
/// Cells[1] is always drawn in column 1 with the tree indentation.
/// </summary>
public class TreeListView : ListView
	{
		// key and mouse events

		private const Int32 WM_HSCROLL = 276; // Horizontal scroll
		private const Int32 WM_VSCROLL = 277; // Vertical scroll
		private const Int32 WM_SIZE = 5;
		private const Int32 WM_NOTIFY = 78;
		private const int WM_KEYDOWN = 256;
		private const int WM_MOUSEWHEEL = 522;
		/// <summary>
		/// Header notification codes count down from HDN_FIRST; the A and W item-changing codes are
		/// the ANSI and Unicode forms of the same notification, so WndProc reacts to both.
		/// </summary>
		private const int HDN_FIRST = -300;
		private const int HDN_BEGINDRAG = (HDN_FIRST - 10);
		private const int HDN_ITEMCHANGINGA = (HDN_FIRST - 0);
		private const int HDN_ITEMCHANGINGW = (HDN_FIRST - 20);
		private const int LVN_FIRST = -100;

		/// <summary>
		/// Mirrors the Win32 notification header at the start of a WM_NOTIFY LParam; WndProc reads
		/// only its code field to recognise header resize and drag notifications.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)] 
		private struct NMHDR
		{
			 public IntPtr hwndFrom;
			 public IntPtr idFrom;
			 public Int32 code;
		}

		/// <summary>
		/// Used by EnsureCellVisible to send WM_HSCROLL to its own handle, scrolling the list one
		/// page sideways.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		protected static extern IntPtr SendMessage(IntPtr hWnd, UInt32 uiMsg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// wParam values for WM_HSCROLL that scroll one page left or right.
		/// </summary>
		private UInt32 SB_PAGELEFT = 2;
		private UInt32 SB_PAGERIGHT = 3;

		// ====================================================================== Editor

		public enum Editor { None, TextBox, ComboBox };

		// ====================================================================== Constants

		protected int selectedCellIndex = 1;

		/// <summary>
		/// Pixel width of column 0; the width handlers and RestoreColumnWidths force column 0 back
		/// to this value (or to 0 with NoButtonColumn), and the hit tests add it to find the tree
		/// area of column 1.
		/// </summary>
		protected int buttonColumnWidth = 30;

		protected int minimumColumnWidth = 100;

		/// <summary>
		/// Tree geometry for column 1: text starts at offsetA + offsetB * NestingLevel + offsetC,
		/// e.g. level 2 gives 8 + 24 + 20 = 52 pixels, and offsetB is also the horizontal step
		/// between tree-line columns in DrawTree.
		/// </summary>
		protected int offsetA = 8;
		protected int offsetB = 12;
		protected int offsetC = 20;

		/// <summary>
		/// Size of the plus/minus bitmap; halfButtonSize centres it on the tree line, and
		/// ExpandCollapseButtonClicked builds its hit box from both values.
		/// </summary>
		protected int buttonSize = 9;
		protected int halfButtonSize = 4; // buttonSize/2

		protected Bitmap bmButtonMinus = Resources.ButtonMinus;
		protected Bitmap bmButtonPlus = Resources.ButtonPlus;

		[Description("Set true for an editable ListView, false for a TreeListView.")]
		public bool ListMode
		{
			get { return bListMode; }
			// In list mode every tree offset and the button size become 0, so column 1 text is not
			// indented and no plus/minus hit box exists. Indents are computed at draw and hit-test
			// time from these fields, so the mode must be set before nodes exist; the setter
			// reports through Bug() if nodes are present.
			set
			{
				if (nodes != null && nodes.Count > 0) Bug();
				bListMode = value;
				if (bListMode)
				{
					offsetA = 0;
					offsetB = 0;
					offsetC = 0;
					buttonSize = 0;
					halfButtonSize = 0;
				}
				else
				{
					offsetA = 8;
					offsetB = 12;
					offsetC = 20;
					buttonSize = 9;
					halfButtonSize = buttonSize / 2;
				}
			}
		}
		private bool bListMode = false;

		[Description("Set true to hide the left-hand button column.")]
		public bool NoButtonColumn
		{
			get { return bNoButtonColumn; }
			// Hiding the button column sets its width to 0; SelectNextPrevCell skips zero-width
			// columns, and the width handlers keep it at 0. The setter expects an empty tree that
			// has only column 0 and reports through Bug() otherwise.
			set
			{
				if (nodes != null) 
				{
					if (nodes.Count > 0 || Columns.Count != 1) 
					{
						Bug();
					}
				}
				bNoButtonColumn = value; 
				if (bNoButtonColumn) Columns[0].Width = 0;
			}
		}
		private bool bNoButtonColumn = false;

		[Description("If True, the tab key exits the treelist, for tabbing between controls in a dialog box. If False, tab moves within the treelist.")]
		public bool TabExits
		{
			// When true, ProcessCmdKey returns false for Tab and Shift+Tab so the form moves focus
			// to the next control instead of moving between cells.
			get { return tabExits; }
			set { tabExits = value; }
		}
		protected bool tabExits = false;

		[Description("Enables Ctrl+A to do Select All. NOTE! This may not make sense for a tree containing different items.")]
		public bool SelectAllEnabled
		{
			// Read by OnKeyDown on Ctrl+A, which calls SelectAll when set and reports "Invalid key
			// pressed" otherwise.
			get { return bSelectAllEnabled; }
			set { bSelectAllEnabled = value; }
		}
		protected bool bSelectAllEnabled = false;

		// ====================================================================== Properties

		[Browsable(false)]
		public NodeCollection Nodes
		{
			get { return nodes; }
		}

		[Browsable(false)]
		public Node FocusedNode
		{
			// Maps the ListView's focused row to its Node through the item's Tag; returns null
			// when no row has focus.
			get 
			{
				if (FocusedItem == null) return null;
				return FocusedItem.Tag as Node; 
			}
		}

		[Browsable(false)]
		public Node.Cell FocusedCell
		{
			// Goes through SelectedCellIndex, which already clamps to the row's last cell, so the
			// Bug branch is reached only if the cell count changed between the two reads.
			get
			{
				Node node = FocusedNode;
				if (node == null) return null;
				int cellIndex = SelectedCellIndex;
				if (cellIndex < 0) return null;
				if (cellIndex >= node.Cells.Count)
				{
					Bug();
					return null;
				}
				return node.Cells[cellIndex];
			}
		}

		[Browsable(false)]
		public int SelectedCellIndex
		{
			// selectedCellIndex is shared by all rows, so a row with fewer cells reports its own
			// last cell instead: a stored 4 on a row with cells 0..2 returns 2. The stored field
			// is left unchanged, so moving back to a wider row restores column 4.
			get
			{
				if (FocusedItem == null) return -1;
				Node node = FocusedItem.Tag as Node;
				if (node == null)
				{
					Bug();
					return -1;
				}
				if (selectedCellIndex >= node.Cells.Count) return node.Cells.Count - 1;
				return selectedCellIndex;
			}
		}

		public Color GridColor
		{
			// Stored only as a Pen, which OnDrawItem, OnDrawSubItem, DrawButton use for row
			// bottoms and cell separators.
			get { return gridPen.Color; }
			set { gridPen = new Pen(value); }
		}

		/// <summary>
		/// Order matters here: InitializeComponent builds imageList1 and wires the event handlers,
		/// the colour setters create the pens and brushes the paint code needs, TextFont must be
		/// set before InitializeInPlaceEditors copies it into the editors, and column 0 is added
		/// before the root NodeCollection so later host columns follow the button column.
		/// </summary>
		public TreeListView() 
		{
			InitializeComponent();

			appName = Path.GetFileNameWithoutExtension(Application.ExecutablePath);

			SuspendLayout();

			DoubleBuffered = true;
			ResizeRedraw = true;
			OwnerDraw = true;
			FullRowSelect = true;
			ShowItemToolTips = true;
			HeaderStyle = ColumnHeaderStyle.Clickable;
			View = View.Details;
			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;
			GridColor = SystemColors.ButtonShadow;
			TreeColor = Color.Black;
			SelectionBackColor = Color.DodgerBlue;
			SelectionForeColor = Color.White;
			FocusRectangleColor = Color.Black;
			SelectedCellFocusedBackColor = Color.White;
			SelectedCellNotFocusedBackColor = Color.LightBlue;
			SelectedEditableCellBackColor = Color.White;
			DropHighlightBackBrush = Color.MistyRose;

			stringFormat = new StringFormat();
			stringFormat.FormatFlags = StringFormatFlags.NoWrap;
			stringFormat.Trimming = StringTrimming.EllipsisCharacter;
			stringFormat.Alignment = StringAlignment.Near;

			TextFont = new Font("Microsoft Sans Serif",8.25F,FontStyle.Regular,GraphicsUnit.Point,((Byte)(0)));

			ResumeLayout();

			InitializeInPlaceEditors();

			Columns.Add("",buttonColumnWidth); // put the button column first, so the user cannot reorder anything prior to the Text column

			// A null parentNode marks the top-level collection, whose nodes are always shown
			// because NodeCollection.Add inserts rows when the parent is null.
			nodes = new NodeCollection(this,null);
		}

		// ====================================================================== standard ListView vars/properties repeated for base compatibility

		public override Color BackColor
		{
			// These colour properties keep their value only in the brushes and pens the owner-draw
			// code uses; the setters do not call the base ListView properties.
			get { return backBrush.Color; }
			set { backBrush = new SolidBrush(value); }
		}

		public override Color ForeColor
		{
			get { return foreBrush.Color; }
			set { foreBrush = new SolidBrush(value); }
		}

		public Color TreeColor
		{
			get { return treePen.Color; }
			set { treePen = new Pen(value); }
		}

		public Color SelectionForeColor
		{
			get { return selectionForeBrush.Color; }
			set { selectionForeBrush = new SolidBrush(value); }
		}

		public Color SelectionBackColor
		{
			get { return selectionBackBrush.Color; }
			set { selectionBackBrush = new SolidBrush(value); }
		}

		public Color SelectedCellFocusedBackColor
		{
			get { return selectedCellFocusedBackBrush.Color; }
			set { selectedCellFocusedBackBrush = new SolidBrush(value); }
		}

		public Color SelectedCellNotFocusedBackColor
		{
			get { return selectedCellNotFocusedBackBrush.Color; }
			set { selectedCellNotFocusedBackBrush = new SolidBrush(value); }
		}

		public Color SelectedEditableCellBackColor
		{
			get { return selectedEditableCellBackBrush.Color; }
			set { selectedEditableCellBackBrush = new SolidBrush(value); }
		}

		public Color DropHighlightBackBrush
		{
			get { return dropHighlightBackBrush.Color; }
			set { dropHighlightBackBrush = new SolidBrush(value); }
		}

		public Color FocusRectangleColor
		{
			get { return focusRectanglePen.Color; }
			set { focusRectanglePen = new Pen(value); }
		}

		/// <summary>
		/// Initialised at declaration and replaced by the constructor's BackColor and ForeColor
		/// assignments, so the brushes exist before any paint.
		/// </summary>
		protected SolidBrush backBrush = new SolidBrush(SystemColors.Window);
		protected SolidBrush foreBrush = new SolidBrush(SystemColors.WindowText);
		protected Pen gridPen;
		protected Pen treePen;
		protected SolidBrush selectionForeBrush;
		protected SolidBrush selectionBackBrush;
		protected SolidBrush selectedCellFocusedBackBrush;
		protected SolidBrush selectedCellNotFocusedBackBrush;
		protected SolidBrush selectedEditableCellBackBrush;
		protected SolidBrush dropHighlightBackBrush;
		protected Pen focusRectanglePen;
		/// <summary>
		/// When a cell's ImageIndex is within this list, OnDrawSubItem draws that image instead of
		/// the cell's text.
		/// </summary>
		public ImageList CellImageList;
		/// <summary>
		/// EndEditing sets this to true when accepted text differs from the cell's old text;
		/// nothing in this class resets it.
		/// </summary>
		public bool Modified;
		protected StringFormat stringFormat;
		protected Font textFont;
		public Font TextFont
		{
			get { return textFont; }
			// Also derives boldFont from the new font, so the two stay in step.
			set { textFont = value; boldFont = new Font(value,FontStyle.Bold); }
		}
		protected Font boldFont;

		// ====================================================================== instance vars

		protected NodeCollection nodes;
		/// <summary>
		/// The cell painted with dropHighlightBackBrush, taking precedence over selection colours
		/// in OnDrawSubItem.
		/// </summary>
		protected Node.Cell dropHighlightCell;
		[Browsable(false)]
		public Node.Cell DropHighlightCell
		{
			get { return dropHighlightCell; }
			// Invalidates the old row before switching and the new row after, so the highlight
			// disappears from one row and appears on the other; rows of hidden nodes (Item null)
			// need no repaint.
			set
			{
				if (dropHighlightCell != null && dropHighlightCell.OwnerNode.Item != null) 
				{
					Invalidate(dropHighlightCell.OwnerNode.Item.Bounds);
				}
				dropHighlightCell = value;
				if (dropHighlightCell != null && dropHighlightCell.OwnerNode.Item != null) 
				{
					Invalidate(dropHighlightCell.OwnerNode.Item.Bounds);
				}
			}
		}

		// ====================================================================== Node utilities

		public Node GetNextVisibleSiblingNode(Node node)
		{
			if (node.Item == null || node.LastChild) return null;
			int index = node.Item.Index + 1;
			while (index < node.OwnerView.Items.Count && node.OwnerView.Items[index].Tag is Node descendant && descendant.NestingLevel > node.NestingLevel) index++;
			if (index >= node.OwnerView.Items.Count) return null;
			ListViewItem sibItem = node.OwnerView.Items[index];
			if (sibItem == null) return null;
			return sibItem.Tag as Node;
		}

		// ====================================================================== error handling

		public delegate void StatusBarMessageDelegate(string sMessage, bool bError);
		/// <summary>
		/// Host callback for status text; the control calls it with a null message to clear the
		/// status at the start of each click and key command, and with bError true for validation
		/// and key errors.
		/// </summary>
		public StatusBarMessageDelegate StatusBarMessageMethod;
		protected void StatusBarMessage(string sMessage, bool bError)
		{
			if (StatusBarMessageMethod != null) StatusBarMessageMethod(sMessage,bError);
		}

		public delegate void BugHandlerDelegate(string sMessage);
		/// <summary>
		/// Host callback for internal inconsistencies; with no handler Bug() does nothing and the
		/// caller goes on with its fallback return value.
		/// </summary>
		public BugHandlerDelegate BugHandlerMethod;
		protected void Bug() { if (BugHandlerMethod != null) BugHandlerMethod(null); }
		protected void Bug(string sMessage) { if (BugHandlerMethod != null) BugHandlerMethod(sMessage); }

		// ====================================================================== column widths and minimum widths

		protected string appName;
		/// <summary>
		/// Set by the first NodeCollection.Add, so widths are restored once, after the host has
		/// added its columns and before the first row appears.
		/// </summary>
		protected bool columnWidthsRestored = false;
		
		/// <summary>
		/// Scrolling, resizing and header resize or drag move focus to the list, which makes an
		/// open editor lose focus and commit through edControlLeave; the editor's bounds are fixed
		/// when editing starts and would otherwise no longer line up with the cell. The mouse wheel
		/// is swallowed while editing for the same reason.
		/// </summary>
		protected override void WndProc(ref Message msg)
		{
			switch (msg.Msg)
			{
				case WM_HSCROLL:
				case WM_VSCROLL:
				case WM_SIZE:
					Focus();
					break;

				case WM_MOUSEWHEEL:
					if (IsEditing()) return;
					break;

				case WM_NOTIFY:
					NMHDR nm = (NMHDR) Marshal.PtrToStructure(msg.LParam, typeof(NMHDR));
					switch(nm.code)
					{
						case HDN_ITEMCHANGINGW:
						case HDN_BEGINDRAG:
						case HDN_ITEMCHANGINGA:
							Focus();
							break;
					}
					break;
			}

		    base.WndProc(ref msg);
		}

		/// <summary>
		/// Writes the widths as one comma-separated string such as "30,150,80", keyed by the
		/// control's Name; an unnamed control saves nothing because it has no key.
		/// </summary>
		protected void SaveColumnWidths()
		{
			if (string.IsNullOrEmpty(Name))
			{
				return;
			}
			StringBuilder sb = new StringBuilder(32);
			foreach (ColumnHeader col in Columns)
			{
				sb.Append(col.Width.ToString());
				if (col.Index < Columns.Count - 1) sb.Append(',');
			}
			WelriLia.WriteSettingsString(appName,"Columns",Name,sb.ToString());
		}

		/// <summary>
		/// The saved list is applied only when its count matches the current columns. Column 0 is
		/// always reset to the button width, and each other value is used when it lies between 0
		/// and 999. A parse failure stops the loop, keeping the columns already applied:
		/// "30,150,abc" sets column 1 to 150 and leaves column 2 as it is.
		/// </summary>
		protected void RestoreColumnWidths()
		{
			string s = WelriLia.ReadSettingsString(appName,"Columns",Name);
			if (string.IsNullOrEmpty(s)) return;
			string[] sWidths = s.Split(',');
			if (sWidths.Length != Columns.Count) return;
			Columns[0].Width = (bNoButtonColumn ? 0 : buttonColumnWidth);
			for (int i=1; i<sWidths.Length; i++)
			{
				int w;
				if (!int.TryParse(sWidths[i],out w))
				{
					// bad numeric format in sWidths[i]
					return;
				}
				else if (w >= 0 && w < 1000) // sanity check
				{
					Columns[i].Width = w;
				}
			}
		}

		/// <summary>
		/// Width rules for one column: a fixed column is held at MinWidth, a negative MinWidth
		/// disables the minimum, and a MaxWidth of 0 or less disables the maximum.
		/// </summary>
		private class ColumnProperties
		{
			public bool bFixedWidth;
			public int MinWidth;
			public int MaxWidth;
		}

		/// <summary>
		/// Column 0 can never be resized. For other columns a configured rule is checked first and
		/// returns on its first match, and each match cancels the change while passing the clamped
		/// width in NewWidth. Only when no rule applies does tree mode keep column 1 at least 100
		/// pixels, so the indented text stays readable.
		/// </summary>
		private void OnColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
		{
			if (e.ColumnIndex == 0)
			{
				Cursor = Cursors.Default;
				e.NewWidth = (bNoButtonColumn ? 0 : buttonColumnWidth);
				e.Cancel = true;
			}
			else
			{
				if (columnProperties != null && e.ColumnIndex < columnProperties.Count)
				{
					ColumnProperties colProps = columnProperties[e.ColumnIndex];
					if (colProps != null)
					{
						if (colProps.bFixedWidth)
						{
							Cursor = Cursors.Default;
							e.NewWidth = colProps.MinWidth;
							e.Cancel = true;
							return;
						}
						else if (colProps.MinWidth >= 0 && e.NewWidth < colProps.MinWidth)
						{
							e.NewWidth = colProps.MinWidth;
							e.Cancel = true;
							return;
						}
						else if (colProps.MaxWidth > 0 && e.NewWidth > colProps.MaxWidth)
						{
							e.NewWidth = colProps.MaxWidth;
							e.Cancel = true;
							return;
						}
					}
				}
				if (!ListMode && e.ColumnIndex == 1 && e.NewWidth < 100)
				{
					e.NewWidth = 100;
					e.Cancel = true;
				}
			}
		}

		private void OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			if (e.ColumnIndex == 0)
			{
				Columns[e.ColumnIndex].Width = (bNoButtonColumn ? 0 : buttonColumnWidth);
			}
			else
			{
				if (columnProperties != null && e.ColumnIndex < columnProperties.Count)
				{
					ColumnProperties colProps = columnProperties[e.ColumnIndex];
					int w = Columns[e.ColumnIndex].Width;
					// && binds tighter than ||, so this reads as fixed, or (minimum enabled and
					// below minimum); either case snaps the column to MinWidth.
					if (colProps.bFixedWidth || colProps.MinWidth >= 0 && w < colProps.MinWidth)
					{
						Columns[e.ColumnIndex].Width = colProps.MinWidth;
					}
					else if (colProps.MaxWidth > 0 && w > colProps.MaxWidth)
					{
						Columns[e.ColumnIndex].Width = colProps.MaxWidth;
					}
				}
			}
		}

		/// <summary>
		/// Any move into or out of display position 0 is cancelled, so the button column stays
		/// first on screen.
		/// </summary>
		private void OnColumnReordered(object sender, ColumnReorderedEventArgs e)
		{
			if (e.OldDisplayIndex == 0 || e.NewDisplayIndex == 0)
			{
				e.Cancel = true;
			}
		}

		private List<ColumnProperties> columnProperties;

		/// <summary>
		/// The list is padded with null entries up to columnIndex, so rules can be set for columns
		/// in any order: setting column 3 on an empty list adds four nulls and fills slot 3. A
		/// fixed column given a negative minimum keeps its current width as the fixed width.
		/// </summary>
		public void SetColumnProperties(int columnIndex, bool bFixedWidth, int minWidth, int maxWidth)
		{
			if (columnIndex >= Columns.Count)
			{
				Bug();
				return;
			}
			ColumnProperties colProps = new ColumnProperties();
			colProps.bFixedWidth = bFixedWidth;
			if (bFixedWidth && minWidth < 0) minWidth = Columns[columnIndex].Width;
			colProps.MinWidth = minWidth;
			colProps.MaxWidth = maxWidth;
			if (columnProperties == null) columnProperties = new List<ColumnProperties>();
			for (int i=columnProperties.Count; i<=columnIndex; i++)
			{
				columnProperties.Add(null);
			}
			columnProperties[columnIndex] = colProps;
		}

		// ====================================================================== DrawColumnHeader

		protected void OnDrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			// Headers are left to the ListView's default drawing; only items and cells are
			// owner-drawn.
			e.DrawDefault = true;
		}

		// ====================================================================== DrawItem
		// A "ListViewItem" may also be called a "row" or "horizontal band", especially in the case of a "details" listview.

		// Our DrawItem just draw the bottom boder of the item.

		protected void OnDrawItem(object sender, DrawListViewItemEventArgs e)
		{
			// Draws only the grid line on the last pixel row of the item; all cell content comes
			// from OnDrawSubItem, which runs for each column.
			int y = e.Bounds.Y + e.Bounds.Height - 1;
			e.Graphics.DrawLine(gridPen,e.Bounds.X,y,e.Bounds.X+e.Bounds.Width,y);
		}

		// ====================================================================== DrawSubItem

		// A "ListViewItem.ListViewSubItem" (i.e. class "SubItem") may also be called a "subrow", or just "cell".

		private void OnDrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			// Paints one cell. Rows whose Tag is not a Node are skipped, column 0 goes to
			// DrawButton, and columns beyond the node's cells get only the focus rectangle.
			Node node = e.Item.Tag as Node;
			if (node == null) return;

			// Column 0 is the button column
			if (e.ColumnIndex == 0)
			{
				DrawButton(sender,e);
				return;
			}

			if (node.Cells == null) return;

			// The node's last cell is stretched to the row's right edge: with cells 0..2 in five
			// columns, cell 2 covers columns 2 to 4, and columns 3 and 4 draw nothing of their
			// own.
			bool bLastItem = e.ColumnIndex == node.Cells.Count - 1;

			if (e.ColumnIndex < node.Cells.Count)
			{
				Node.Cell cell = node.Cells[e.ColumnIndex];

				// Determine the text color for this cell
				bool bCurrentCell = e.ColumnIndex == SelectedCellIndex;
				bool bCellBeingEdited = cell.Editor != Editor.None;
				Brush cellForeBrush = null;
				// Text colour precedence: in a selected row of a focused list, the selection
				// colour is used, except for the current editable cell of the focused row, which
				// keeps its own brush. A selected row in an unfocused list uses the plain fore
				// colour. Otherwise the cell's brush is used, then the node's (cell 1's, so other
				// columns inherit cell 1's colour), then the view's.
				if (e.Item.Selected) 
				{
					if (Focused) 
					{
						if (bCurrentCell && bCellBeingEdited && e.Item.Focused) 
						{
							cellForeBrush = cell.ForeBrush;
						}
						else 
						{
							cellForeBrush = node.OwnerView.selectionForeBrush;
						}
					}
					else 
					{
						cellForeBrush = node.OwnerView.foreBrush;
					}
				}
				else if (cell.ForeBrush != null) cellForeBrush = cell.ForeBrush;
				else if (node.ForeBrush != null) cellForeBrush = node.ForeBrush;
				if (cellForeBrush == null) cellForeBrush = node.OwnerView.foreBrush;

				// Determine the back color for this cell, indicating a drop highlight

				Brush cellBackBrush;
				// Background precedence follows the same order as the text colour, but a drop
				// highlight comes before selection, and the current editable cell gets its own
				// editable background.
				if (cell == dropHighlightCell) 
				{
					cellBackBrush = node.OwnerView.dropHighlightBackBrush;
				}
				else if (e.Item.Selected) 
				{
					if (Focused) 
					{
						if (bCurrentCell && bCellBeingEdited && e.Item.Focused) 
						{
							cellBackBrush = node.OwnerView.selectedEditableCellBackBrush;
						}
						else 
						{
							cellBackBrush = node.OwnerView.selectionBackBrush;
						}
					}
					else 
					{
						cellBackBrush = node.OwnerView.selectedCellNotFocusedBackBrush;
					}
				}
				else if (cell.BackBrush != null) cellBackBrush = cell.BackBrush;
				else if (node.BackBrush != null) cellBackBrush = node.BackBrush;
				else cellBackBrush = node.OwnerView.backBrush;

				// Fill the cell with the background color

				Rectangle bkgndRect = new Rectangle(
					e.SubItem.Bounds.X + 1, 
					e.SubItem.Bounds.Y, 
					e.SubItem.Bounds.Width - 1, 
					e.SubItem.Bounds.Height - 1);
				// Makes the last cell's fill reach the row's right edge: with row width 600 and
				// cell X 400 the fill starts at 401 and is 199 pixels wide.
				if (bLastItem) bkgndRect.Width = e.Item.Bounds.Width - bkgndRect.X;
				e.Graphics.FillRectangle(cellBackBrush,bkgndRect);

				// If the cell is the second cell then indent it from the left

				int indent = 0;
				if (e.ColumnIndex == 1) 
				{
					// Moves column 1 content past the tree area; at level 1 the indent is 8 + 12 +
					// 20 = 40 pixels, and in list mode it is 0.
					indent = offsetA + offsetB * node.NestingLevel + offsetC;
				}

				// If the cell has an image, draw that

				if (cell.ImageIndex >= 0 &&
					CellImageList != null && 
					cell.ImageIndex < CellImageList.Images.Count) 
				{
					// An image replaces the text entirely; it is drawn 5 pixels past the indent
					// and no text is drawn for this cell.
					indent += 5;
					CellImageList.Draw(e.Graphics,e.SubItem.Bounds.X+indent,e.SubItem.Bounds.Y,cell.ImageIndex);
				}
				else 
				{
					// Otherwise draw the node text, extending the last cell to the right edge

					Font font = cell.Font;
					// Font precedence is the cell's font, then the node's (cell 1's) font, then
					// the view's TextFont.
					if (font == null) font = node.Font;
					if (font == null) font = node.OwnerView.textFont;

					Rectangle textRect;
					if (bLastItem) 
					{
						// The last cell's text may run to the row's right edge, less the 3 pixel
						// left padding.
						int w = e.Item.Bounds.Width - e.SubItem.Bounds.X - 3;
						textRect = new Rectangle(
							e.SubItem.Bounds.X + 3,
							e.SubItem.Bounds.Y + 2,
							w,
							e.SubItem.Bounds.Height - 2);
					}
					else 
					{
						textRect = new Rectangle(
							e.SubItem.Bounds.X + 3,
							e.SubItem.Bounds.Y + 2,
							e.SubItem.Bounds.Width - 3,
							e.SubItem.Bounds.Height - 2);
					}
					textRect.X += indent;
					textRect.Width -= indent;

					// Draw the checkbox or button if required

					if (cell.ButtBox != null) 
					{
						// The box rectangle is taken from the raw cell bounds. The check box's hot
						// state compares it with the current mouse position in client coordinates,
						// so each repaint that OnMouseMove triggers shows whether the pointer is
						// over it.
						Rectangle buttBoxRect = GetButtBoxRectangle(cell.ButtBox,e.SubItem.Bounds);
						if (cell.ButtBox.Type == Node.ButtBox.ButtBoxType.CheckBox) 
						{
							Point point = MousePosition;
							point = PointToClient(point);
							CheckBoxState state;
							if (cell.ButtBox.Enabled) 
							{
								if (buttBoxRect.Contains(point)) state =
										(cell.ButtBox.Checked ? CheckBoxState.CheckedHot : CheckBoxState.UncheckedHot);
								else state =
										(cell.ButtBox.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
							}
							else state =
									(cell.ButtBox.Checked ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled);
							// A left-hand check box is drawn 4 pixels in from the cell's left
							// edge, a right-hand one 2 pixels into its square; the text loses the
							// square's width, and for a left box it also starts after it.
							int x = (cell.ButtBox.Left ? buttBoxRect.X + 4 : buttBoxRect.X + buttBoxRect.Width - buttBoxRect.Height + 2);
							Point cpt = new Point(x,buttBoxRect.Y + 2);
							if (cell.ButtBox.Left) textRect.X += buttBoxRect.Width;
							textRect.Width -= buttBoxRect.Width;
							CheckBoxRenderer.DrawCheckBox(e.Graphics,cpt,state);
						}
						else if (cell.ButtBox.Type == Node.ButtBox.ButtBoxType.Button && cell.ButtBox.ShowAlways) 
						{
							Point point = MousePosition;
							point = PointToClient(point);
							PushButtonState state;
							if (cell.ButtBox.Checked) state = PushButtonState.Pressed;
							else if (cell.ButtBox.Enabled) state = buttBoxRect.Contains(point) ?
									state = PushButtonState.Hot : state = PushButtonState.Normal;
							else state = state = PushButtonState.Disabled;
							ButtonRenderer.DrawButton(e.Graphics,buttBoxRect,"...",TextFont,false,state);
						}
					}

					// Draw the text

					e.Graphics.DrawString(cell.Text,font,cellForeBrush,textRect,node.OwnerView.stringFormat);
				}

				// Draw a vertical line separating this cell from the cell to the right.

				if (bLastItem == false) 
				{
					// Separator on the cell's right edge; the last cell instead gets its line on
					// the row's right edge, because it spans the remaining columns.
					int x = e.SubItem.Bounds.X + e.SubItem.Bounds.Width;
					e.Graphics.DrawLine(gridPen,x,e.SubItem.Bounds.Y,x,e.SubItem.Bounds.Y + e.SubItem.Bounds.Height - 1);
				}
				else 
				{
					// Draw a vertical line separating this cell from the edge of the listview

					int x = e.Item.Bounds.X + e.Item.Bounds.Width;
					e.Graphics.DrawLine(gridPen,x,e.Item.Bounds.Y,x,e.Item.Bounds.Y + e.Item.Bounds.Height - 1);
				}
			}

			// If the item has the focus, draw an edge around it.

			if (e.Item.Focused && e.ColumnIndex >= SelectedCellIndex) 
			{
				// Drawn while painting the selected column and every column after it, because a
				// stretched last cell can overlap later columns whose own paint would otherwise
				// cover the frame. The frame is skipped while an editor covers the cell.
				Rectangle focusRect = GetFocusRectangle();
				if (!IsEditing()) 
				{
					e.Graphics.DrawRectangle(node.OwnerView.focusRectanglePen,focusRect);
				}

				// The focused cell's "..." button is drawn with Pressed while Checked, Hot under
				// the mouse, Normal when enabled, Disabled otherwise.
				if (e.ColumnIndex == SelectedCellIndex) 
				{
					Node.Cell cell = node.Cells[e.ColumnIndex];
					if (cell != null &&
						cell.ButtBox != null &&
						cell.ButtBox.Type == Node.ButtBox.ButtBoxType.Button) 
					{
						Rectangle buttBoxRect = GetFocusedButtBoxRectangle();
						Point point = MousePosition;
						point = PointToClient(point);
						PushButtonState state;
						if (cell.ButtBox.Checked) state = PushButtonState.Pressed;
						else if (cell.ButtBox.Enabled) state = buttBoxRect.Contains(point) ?
								state = PushButtonState.Hot : state = PushButtonState.Normal;
						else state = state = PushButtonState.Disabled;
						ButtonRenderer.DrawButton(e.Graphics,buttBoxRect,"...",TextFont,false,state);
					}
				}
			}

			// If column 1 of a TreeMode ListView, draw the tree lines.

		    if (!bListMode && e.ColumnIndex == 1) DrawTree(e.Graphics,e.SubItem.Bounds,node);
		}

		/// <summary>
		/// Paints column 0: a flat hover fill when the mouse is over this row's first sub-item,
		/// otherwise a vertical gradient from white to the selection colour or light grey. The
		/// focused row gets image 0 of imageList1 as a marker. The gradient brush is created per
		/// paint and disposed right after use.
		/// </summary>
		protected void DrawButton(object sender, DrawListViewSubItemEventArgs e)
		{
			Node node = (Node)e.Item.Tag;
			bool bHover = subItemUnderMouse != null &&
				object.ReferenceEquals(e.Item.SubItems[0],subItemUnderMouse);
			Rectangle itemBounds = e.Item.Bounds;
			if (bHover)
			{
				Rectangle rect = new Rectangle(itemBounds.X,itemBounds.Y,buttonColumnWidth,itemBounds.Height - 1);
				e.Graphics.FillRectangle(selectedCellNotFocusedBackBrush,rect);
			}
			else
			{
				Rectangle rect = new Rectangle(itemBounds.X,itemBounds.Y + 1,buttonColumnWidth,itemBounds.Height - 2);
				Color color;
				if (e.Item.Selected) color = SelectionBackColor;
				else color = Color.LightGray;
				LinearGradientBrush brush = new LinearGradientBrush(rect,Color.White,color,LinearGradientMode.Vertical);
				e.Graphics.FillRectangle(brush,rect);
				brush.Dispose();
			}
			if (e.Item.Focused && imageList1.Images.Count > 0)
			{
				imageList1.Draw(e.Graphics,new Point(itemBounds.X + 3,itemBounds.Y),0);
			}
			e.Graphics.DrawLine(gridPen,itemBounds.X,itemBounds.Y,itemBounds.X,itemBounds.Y+itemBounds.Height-1);
			int x = itemBounds.X+buttonColumnWidth;
			e.Graphics.DrawLine(gridPen,x,itemBounds.Y,x,itemBounds.Y+itemBounds.Height-1);
		}

		/// <summary>
		/// Coordinates for a row at Y 100, height 17, level 1, with default offsets: x = X + 20 is
		/// the box's left edge, y = 104 its top, x2 = X + 24 the vertical line's column, and y2 =
		/// 108 the row's middle. A parent's down line is drawn at its x2 + offsetB, which is
		/// exactly the child's x2, so the lines join from row to row.
		/// </summary>
		protected void DrawTree(Graphics g, Rectangle r, Node node)
		{
			int x  = r.X + offsetA + offsetB * node.NestingLevel;
			int y = r.Y + r.Height/2 - halfButtonSize;
			int x2 = x + halfButtonSize;
			int y2 = r.Y + r.Height/2;
			// True whenever ChildNodes has entries, whatever Expanded is; the line down to the
			// first child additionally requires Expanded.
			bool bNodeExpandedAndHasChildren = node.ChildNodes != null && node.ChildNodes.Count > 0;

			if (node.Expandable) 
			{
				// If we're expandable draw the +- button
				// +-
				g.DrawImage(node.Expanded ? bmButtonMinus : bmButtonPlus,new Point(x,y));

				// Draw the line up from the tree base, if we're not at the first level
				if (node.NestingLevel != 0) 
				{
					g.DrawLine(treePen,x2,r.Y,x2,y-1);
				}

				// Draw the line down from below the +- to the bottom of the cell, if we're not the last item
				if (!node.LastChild) 
				{
					// The vertical line continues below the box to the row's bottom only when a
					// later sibling follows, joining that sibling's line.
					g.DrawLine(treePen,x2,y+buttonSize,x2,r.Y+r.Height);
				}

				if (bNodeExpandedAndHasChildren) 
				{
					// If we have child nodes and we're expanded:
					// 1. Draw a line to the right from the midpoint of the cell
					// - from under the +-
					g.DrawLine(treePen,x2 + halfButtonSize,y2,x2 + offsetB,y2);

					// 2. Draw a Y-axis line down from under the +- to the bottom of the cell
					if (node.Expanded) 
					{
						int j = x2 + offsetB;
						g.DrawLine(treePen,j,y2,j,r.Y + r.Height);
					}
				}
			}
			else 
			{
				// If we're not expandable
				// 1. Draw a vertical line from the cell top to the cell midpoint, or the cell bottom if we're not the last child.
				int bottom = node.LastChild ? y2 : r.Y + r.Height;
				// A leaf's vertical line stops at the middle for the last child, giving an L
				// shape, and runs through for others, giving a T shape with the horizontal stub.
				g.DrawLine(treePen,x2,r.Y,x2,bottom);

				// 2. Draw a line to the right from the midpoint of the cell
				g.DrawLine(treePen,x2,y2,x2 + offsetB,y2);
			}

			// Complete the tree down the left-hand edge
			int pix = x2 - offsetB;
			// pix starts at the parent's line column and moves left by offsetB per ancestor; at
			// each ancestor that has later siblings, a full-height line continues that ancestor's
			// branch past this row.
			for (Node parentNode = node.ParentNode; parentNode != null; parentNode = parentNode.ParentNode)
			{
				// If we're not the last member of the parent collection, draw a vertical line along the left edge from top to bottom
				if (!parentNode.LastChild) g.DrawLine(treePen,pix,r.Y,pix,r.Y + r.Height);
				pix -= offsetB;
			}
		}

		/// <summary>
		/// Uses the raw selectedCellIndex and clamps it to the row's last cell; the last cell's
		/// frame runs to the row's right edge. Errors return an empty rectangle, which
		/// GetFocusedButtBoxRectangle detects by its zero width.
		/// </summary>
		protected Rectangle GetFocusRectangle()
		{
			Rectangle focusRect;
			if (FocusedItem == null)
			{
				Bug();
				return new Rectangle(0,0,0,0);
			}
			Node node = FocusedItem.Tag as Node;
			if (node == null)
			{
				Bug();
				return new Rectangle(0,0,0,0);
			}
			ListViewItem.ListViewSubItem subItem = null;
			if (selectedCellIndex >= node.Cells.Count)
			{
				int i = node.Cells.Count - 1;
				subItem = FocusedItem.SubItems[i];
				Rectangle subitemBounds = subItem.Bounds;
				focusRect = new Rectangle(
					subitemBounds.X + 1,
					subItem.Bounds.Y,
					FocusedItem.Bounds.Width - subItem.Bounds.X - 2,
					subItem.Bounds.Height - 2);
				return focusRect;
			}
			subItem = FocusedItem.SubItems[selectedCellIndex];
			Rectangle subitemBounds2 = subItem.Bounds;
			int width = subitemBounds2.Width;
			if (selectedCellIndex == node.Cells.Count - 1)
			{
				Rectangle focusedItemBounds = FocusedItem.Bounds;
				width = focusedItemBounds.Width - subItem.Bounds.X;
			}
			Rectangle subitemBounds3 = subItem.Bounds;
			focusRect = new Rectangle(
				subitemBounds3.X + 1,
				subItem.Bounds.Y,
				width - 2,
				subItem.Bounds.Height - 2);
			return focusRect;
		}

		protected Rectangle GetEditRectangle()
		{
			if (FocusedItem == null)
			{
				Bug();
				return new Rectangle(0,0,0,0);
			}
			Node node = FocusedItem.Tag as Node;
			if (node == null)
			{
				Bug();
				return new Rectangle(0,0,0,0);
			}
			return GetEditRectangle(node,selectedCellIndex);
		}

		/// <summary>
		/// The editor rectangle overlaps the grid lines by one pixel up and right. For column 1 it
		/// starts 2 pixels past the text indent so the tree stays visible. A ButtBox reserves a
		/// square of height + 1: a cell 17 high loses 18 pixels of width, taken from the left for a
		/// left-hand check box and from the right otherwise. The node must be shown, because
		/// node.Item is dereferenced.
		/// </summary>
		public Rectangle GetEditRectangle(Node node, int cellIndex)
		{
			Rectangle editRect;
			ListViewItem item = node.Item;
			ListViewItem.ListViewSubItem subItem = null;
			int indent = 0;
			if (cellIndex == 1) indent = offsetA + offsetB * node.NestingLevel + offsetC + 2;
			if (cellIndex >= node.Cells.Count)
			{
				int i = node.Cells.Count - 1;
				subItem = item.SubItems[i];
				Rectangle subitemBounds = subItem.Bounds;
				editRect = new Rectangle(
					subitemBounds.X + indent,
					subItem.Bounds.Y - 1,
					item.Bounds.Width - subItem.Bounds.X - indent + 1,
					subItem.Bounds.Height);
				return editRect;
			}
			Node.Cell cell = node.Cells[cellIndex];
			subItem = item.SubItems[cellIndex];
			Rectangle subitemBounds2 = subItem.Bounds;
			int width = subitemBounds2.Width;
			if (cellIndex == node.Cells.Count - 1)
			{
				Rectangle itemBounds = item.Bounds;
				width = itemBounds.Width - subItem.Bounds.X;
			}
			Rectangle subitemBounds3 = subItem.Bounds;
			editRect = new Rectangle(
				subitemBounds3.X + indent,
				subItem.Bounds.Y - 1,
				width - indent + 1,
				subItem.Bounds.Height);
			if (cell.ButtBox != null)
			{
				int h = editRect.Height + 1;
				if (cell.ButtBox.Type == Node.ButtBox.ButtBoxType.Button)
				{
					editRect.Width -= h;
				}
				else if (cell.ButtBox.Type == Node.ButtBox.ButtBoxType.CheckBox)
				{
					if (cell.ButtBox.Left) editRect.X += h;
					editRect.Width -= h;
				}
			}
			return editRect;
		}

		/// <summary>
		/// Returns the button square within the focused cell's frame, or the frame itself after
		/// reporting through Bug() when the focused cell has no ButtBox.
		/// </summary>
		protected Rectangle GetFocusedButtBoxRectangle()
		{
			Rectangle focusRect = GetFocusRectangle();
			if (focusRect.Width == 0) return focusRect;
			if (!(FocusedItem.Tag is Node node) || node.Cells == null || selectedCellIndex >= node.Cells.Count)
			{
				Bug();
				return focusRect;
			}
			Node.Cell cell = node.Cells[selectedCellIndex];
			if (cell.ButtBox == null)
			{
				Bug();
				return focusRect;
			}
			return GetButtBoxRectangle(cell.ButtBox,focusRect);
		}

		/// <summary>
		/// Cuts a square of side r.Height from r: a button goes at the right edge, 1 pixel lower
		/// and 1 shorter, so r = (100,50,120,17) gives (203,51,17,16). A left check box takes the
		/// left square at full height, and a right one takes the right square without the downward
		/// shift.
		/// </summary>
		protected Rectangle GetButtBoxRectangle(Node.ButtBox buttBox,Rectangle r)
		{
			if (buttBox.Type == Node.ButtBox.ButtBoxType.Button)
			{
				r.Y += 1;
				r.X += r.Width - r.Height;
				r.Width = r.Height;
				r.Height -= 1;
			}
			else if (buttBox.Type == Node.ButtBox.ButtBoxType.CheckBox)
			{
				if (buttBox.Left)
				{
					r.Width = r.Height;
				}
				else
				{
					r.Y = r.Y;
					r.X += r.Width - r.Height;
					r.Width = r.Height;
					r.Height -= 1;
				}
			}
			return r;
		}

		/// <summary>
		/// If the preceding mouse down armed bStartEdit on the already selected cell, a
		/// double-click opens the editor. Otherwise a double-click on the plus/minus box does
		/// nothing more, because OnMouseClick has already toggled it. On a root node it expands or
		/// collapses the whole tree depending on the first child; on any other expandable node it
		/// toggles that node.
		/// </summary>
		private void OnDoubleClick(object sender, EventArgs e)
		{
			if (FocusedItem == null) return;
			Node node = (Node)FocusedItem.Tag;
			if (bStartEdit)
			{
				bStartEdit = false;
				BeginEditing(null);
			}
			else
			{
				Point point = MousePosition;
				point = PointToClient(point);
				if (ExpandCollapseButtonClicked(node,point)) return;
				if (node.Expandable)
				{
					if (node.ParentNode == null)
					{
						if (node.ChildNodes != null && node.ChildNodes.Count > 0 && node.ChildNodes[0].Expanded == true)
						{
							CollapseAll();
						}
						else
						{
							ExpandAll();
						}
					}
					else
					{
						node.Expanded = !node.Expanded;
					}
				}
			}
		}

		// ====================================================================== Mouse click and selected cell

		// Record the mouse click and set the selected cell. A second click on the
		// selected cell of the focused item starts editing.

		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			// Resolves the click to a row and cell; clicks outside a cell or in column 0 (index 0,
			// or -1 when not found) are left to the ListView.
			ListViewHitTestInfo info = HitTest(e.Location);
			if (info == null || info.Item == null || info.SubItem == null) return;
			int cellIndex = info.Item.SubItems.IndexOf(info.SubItem);
			if (cellIndex <= 0) return;
			if (!(info.Item.Tag is Node node)) return;
			if (cellIndex >= node.Cells.Count) cellIndex = node.Cells.Count - 1;
			// A right click only moves the current column, so a context menu applies to the
			// clicked cell; it never toggles boxes or arms editing.
			if (e.Button == MouseButtons.Right)
			{
				selectedCellIndex = cellIndex;
				Invalidate(info.Item.Bounds);
				return;
			}
			Node.Cell cell = node.Cells[cellIndex];
			// A click inside an enabled check box toggles it at once, even in an unfocused row.
			// The PressedMethod may replace the value, which is written back. Its result is null
			// for success, an empty string for a beep, or otherwise a message for the status bar.
			// The click never arms editing.
			if (cell != null && cell.ButtBox != null && cell.ButtBox.Enabled &&
				cell.ButtBox.Type == Node.ButtBox.ButtBoxType.CheckBox)
			{
				Rectangle buttBoxRect = GetButtBoxRectangle(cell.ButtBox,info.SubItem.Bounds);
				Point point = e.Location;
				if (buttBoxRect.Contains(point))
				{
					cell.ButtBox.Checked = !cell.ButtBox.Checked;
					selectedCellIndex = cellIndex;
					Invalidate(info.Item.Bounds);
					if (cell.ButtBox.PressedMethod != null)
					{
						object Value = cell.ButtBox.Checked;
						string sError = cell.ButtBox.PressedMethod(ref Value,node.Tag,cellIndex);
						cell.ButtBox.Checked = (bool) Value;
						Invalidate(buttBoxRect);
						if (sError != null)
						{
							if (sError.Length > 0)
							{
								StatusBarMessage(sError,true);
							}
							else
							{
								SystemSounds.Hand.Play();
							}
						}
					}
					return;
				}
			}
			// The "..." button reacts only in the focused row's current cell, where it is drawn.
			// Checked is held true during the callback so the button paints as pressed, then reset
			// to false.
			if (info.Item.Focused && cellIndex == SelectedCellIndex && cell != null && cell.ButtBox != null)
			{
				Rectangle focusedRect = GetFocusRectangle();
				if (cell.ButtBox.Type == Node.ButtBox.ButtBoxType.Button && cell.ButtBox.Enabled)
				{
					Rectangle buttBoxRect = GetFocusedButtBoxRectangle();
					Point point = e.Location;
					if (buttBoxRect.Contains(point))
					{
						cell.ButtBox.Checked = true;
						Invalidate(buttBoxRect);
						if (cell.ButtBox.PressedMethod != null)
						{
							object Value = cell.ButtBox.Checked;
							string sError = cell.ButtBox.PressedMethod(ref Value,node.Tag,cell.Index);
							if (sError != null)
							{
								if (sError.Length > 0)
								{
									StatusBarMessage(sError,true);
								}
								else
								{
									SystemSounds.Hand.Play();
								}
							}
						}
						cell.ButtBox.Checked = false;
						Invalidate(buttBoxRect);
						return;
					}
				}
			}

			// Leave multiple selection with Shift or Ctrl to the ListView
			if ((ModifierKeys & (Keys.Shift | Keys.Control)) != 0) return;

			// If the same cell and the same item is selected we can start editing
			bool bCanStartEditing = selectedCellIndex == cellIndex && info.Item == FocusedItem;

			// Always change the cell we select, so the dropdown will work properly
			selectedCellIndex = cellIndex;

			// We always have to repaint, so we know what cell to highlight
			Invalidate(info.Item.Bounds);

			// Clicks left of the text start fall in the tree area and do not arm editing; at level
			// 1 with defaults that is anything left of 30 + 8 + 12 + 20 = 70 pixels from the row's
			// left.
			if (cellIndex == 1) // Test if clicking on plus minus, if so abort
			{
				int pix = buttonColumnWidth + offsetA + offsetB * node.NestingLevel + offsetC;
				if (e.X < info.Item.Bounds.X + pix) return;
			}

			// Only arms editing: OnMouseClick or OnDoubleClick opens the editor, and OnMouseUp and
			// OnMouseLeave disarm it.
			if (bCanStartEditing && IsEditableItem(info.Item,cellIndex))
			{
				bStartEdit = true;
			}
		}

		/// <summary>
		/// The hit box is the plus/minus square grown by 3 pixels each side: at level 0 with a 30
		/// pixel button column and the row at X 0, x = 38 and the box spans 35 to 48 horizontally.
		/// It is always false for non-expandable nodes.
		/// </summary>
		private bool ExpandCollapseButtonClicked(Node node, Point location)
		{
			if (!node.Expandable) return false;
			ListViewItem item = node.Item;
			int x  = (bNoButtonColumn ? 0 : buttonColumnWidth) + item.Bounds.X + offsetA + offsetB * node.NestingLevel;
			int y = item.Bounds.Y + item.Bounds.Height/2 - halfButtonSize;
			Rectangle r = new Rectangle(x-3,y-3,buttonSize+5,buttonSize+5);
			return r.Contains(location);
		}

		/// <summary>
		/// A release over empty space reselects the focused row, so the list keeps a selection
		/// after clicking below the last row.
		/// </summary>
		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			bStartEdit = false;
			ListViewHitTestInfo info = HitTest(e.Location);
			if (info == null || info.Item == null || info.SubItem == null)
			{
				if (FocusedItem != null) FocusedItem.Selected = true;
			}
		}

		/// <summary>
		/// Clears the status text, toggles a node when its plus/minus box is hit with the left
		/// button, and otherwise opens the editor if OnMouseDown armed it.
		/// </summary>
		private void OnMouseClick(object sender, MouseEventArgs e)
		{
			StatusBarMessage(null,false);
			ListViewHitTestInfo info = HitTest(e.Location);
			if (info == null || info.Item == null || info.SubItem == null) return;
			if (e.Button == MouseButtons.Left)
			{
				Node node = (Node) info.Item.Tag;
				if (ExpandCollapseButtonClicked(node,e.Location))
				{
					node.Expanded = !node.Expanded;
					return;
				}
			}
			if (bStartEdit)
			{
				bStartEdit = false;
				BeginEditing(null);
			}
		}

		// ====================================================================== Mouse move

		private bool bStartEdit;
		/// <summary>
		/// The sub-item under the pointer; DrawButton and the check box and button paint code read
		/// it. Each change invalidates both the old and the new bounds, so the hover look moves
		/// with the pointer.
		/// </summary>
		protected ListViewItem.ListViewSubItem subItemUnderMouse;
		protected ToolTip toolTip;

		/// <summary>
		/// Staying on the same sub-item repaints only cells that hold a ButtBox, so its hot state
		/// follows the pointer within the cell. Moving to another sub-item repaints both cells, and
		/// leaving all cells also hides the tooltip.
		/// </summary>
		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			ListViewHitTestInfo info = HitTest(e.Location);
			bool bCellUnderMouse = false;
			if (info != null && info.SubItem != null)
			{
				if (object.ReferenceEquals(subItemUnderMouse,info.SubItem))
                {
					int cellIndex = info.Item.SubItems.IndexOf(info.SubItem);
					if (cellIndex >= 0)
					{
						Node node = info.Item.Tag as Node;
						if (node != null && cellIndex < node.Cells.Count && node.Cells[cellIndex].ButtBox != null)
						{
							Invalidate(subItemUnderMouse.Bounds);
						}
					}
					return;
				}
				if (subItemUnderMouse != null) Invalidate(subItemUnderMouse.Bounds);
				subItemUnderMouse = info.SubItem;
				Invalidate(subItemUnderMouse.Bounds);
			}
			else
			{
				if (subItemUnderMouse != null) Invalidate(subItemUnderMouse.Bounds);
				subItemUnderMouse = null;
				if (toolTip != null)
				{
					toolTip.Tag = null;
					toolTip.Hide(this);
				}
			}
			Cursor = bCellUnderMouse ? Cursors.Hand : Cursors.Default;
		}

		// Cancel a pending edit
		private void OnMouseLeave(object sender, EventArgs e)
		{
            bStartEdit = false;
			// Also clears the hover state so no cell stays drawn as hot after the pointer leaves.
			if (subItemUnderMouse != null) Invalidate(subItemUnderMouse.Bounds);
			subItemUnderMouse = null;
		}

		// ====================================================================== Mouse hover

		private void OnItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e)
		{
			// Recomputes the hovered cell from a fresh hit test at the current pointer position,
			// since the hover event reports only the row.
			ListViewItem item = e.Item;
			Node node = (Node)item.Tag;
			Point pt = MousePosition;
			pt = PointToClient(pt);
			ListViewHitTestInfo info = HitTest(pt);
			if (info != null && info.SubItem != null)
			{
				if (subItemUnderMouse != null) Invalidate(subItemUnderMouse.Bounds);
				subItemUnderMouse = info.SubItem;
				Invalidate(subItemUnderMouse.Bounds);
			}
			else
			{
				if (subItemUnderMouse != null) Invalidate(subItemUnderMouse.Bounds);
				subItemUnderMouse = null;
			}
		}

		// ====================================================================== keyboard

		// Mono's ListView moves the selection on End, Home and the arrow keys before KeyDown, and gives them to the
		// form as dialog keys when Ctrl is held: OnKeyDown alone handles them, as on Windows
		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			// Keys.End through Keys.Down covers End, Home, Left, Up, Right and Down; combinations
			// with Alt or Shift keep their default handling.
			if (!e.Alt && !e.Shift && e.KeyCode >= Keys.End && e.KeyCode <= Keys.Down) e.IsInputKey = true;
			base.OnPreviewKeyDown(e);
		}

        /// <summary>
        /// Runs before the focused in-place editor processes the key, because the editor is a child
        /// of this control. That lets the Delete key in the TextBox, Space in the ComboBox, and
        /// Tab, Enter and Escape be handled here while editing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            StatusBarMessage(null,false);

            if (IsEditing())
            {
                if (ReferenceEquals(edControl,edTextBox))
                {
                    if (OnTextBoxProcessCmdKey(keyData)) return true;
                }
                else if (ReferenceEquals(edControl,edComboBox))
                {
                    if (OnComboBoxProcessCmdKey(keyData)) return true;
                }
            }

            switch (keyData)
            {
                case Keys.Tab:
					if (tabExits) return false;
					// EndEditing(true) returns true when nothing is being edited or the value
					// passed validation; a rejected value keeps the editor open and the current
					// cell unchanged.
					if (EndEditing(true) && FocusedItem != null) SelectNextPrevCell(FocusedItem,1);
                    return true;

                case Keys.Tab | Keys.Shift:
					if (tabExits) return false;
					if (EndEditing(true) && FocusedItem != null) SelectNextPrevCell(FocusedItem,-1);
					return true;

                case Keys.Return:
                    if (IsEditing())
                    {
                        // Enter commits and moves one row down through this class's own OnKeyDown.
                        // Without an editor it also moves down but returns false, so the base
                        // processing still runs.
                        if (EndEditing(true)) OnKeyDown(this,new KeyEventArgs(Keys.Down));
						return true;
                    }
					OnKeyDown(this,new KeyEventArgs(Keys.Down));
					return false;

                case Keys.Return | Keys.Control:
					if (!IsEditing())
					{
						Node.Cell cell = FocusedCell;
						// Ctrl+Enter opens the editor on the current cell when that cell has one.
						if (cell != null && cell.Editor != Editor.None) BeginEditing(null);
					}
					return true;

                case Keys.Escape:
                    // Escape closes the editor without writing its text back to the cell.
                    EndEditing(false);
					return true;

			}
            return base.ProcessCmdKey(ref msg,keyData);
		}

		/// <summary>
		/// Ctrl combinations act on the tree or the whole list; unmodified keys move between cells
		/// and rows. With no focused node only Ctrl+Add is marked handled.
		/// </summary>
		protected void OnKeyDown(object sender, KeyEventArgs e)
		{
			Node node = FocusedNode;
			if (node == null)
			{
				if (e.Control && e.KeyCode == Keys.Add) e.Handled = true;
				return;
			}
			if (e.Control && !e.Shift && !e.Alt)
			{
				switch (e.KeyCode)
				{
					case Keys.Space:
						e.Handled = true;
						// Ctrl+Space presses an enabled button or toggles a check box. Update
						// paints the new state before the callback runs; afterwards a check box
						// takes the callback's value and a button is released.
						if (FocusedCell != null && FocusedCell.ButtBox != null && FocusedCell.ButtBox.Enabled)
						{
							if (FocusedCell.ButtBox.Type == Node.ButtBox.ButtBoxType.Button)
							{
								FocusedCell.ButtBox.Checked = true;
							}
							else if (FocusedCell.ButtBox.Type == Node.ButtBox.ButtBoxType.CheckBox)
							{
								FocusedCell.ButtBox.Checked = !FocusedCell.ButtBox.Checked;
							}
							else return;
							Invalidate(FocusedCell.OwnerNode.Item.SubItems[FocusedCell.Index].Bounds);
							Update();
							if (FocusedCell.ButtBox.PressedMethod != null)
							{
								object Value = FocusedCell.ButtBox.Checked;
								FocusedCell.ButtBox.PressedMethod(ref Value,node.Tag,FocusedCell.Index);
								if (FocusedCell.ButtBox.Type == Node.ButtBox.ButtBoxType.CheckBox)
								{
									FocusedCell.ButtBox.Checked = (bool) Value;
								}
							}
							if (FocusedCell.ButtBox.Type == Node.ButtBox.ButtBoxType.Button)
							{
								FocusedCell.ButtBox.Checked = false;
								Invalidate(FocusedCell.OwnerNode.Item.SubItems[FocusedCell.Index].Bounds);
							}
						}
						return;

                    // Ctrl+Home and Ctrl+End clear the selection, then select, focus and scroll to
                    // the first or last row, inside BeginUpdate to avoid flicker.
                    case Keys.Home:
						if (Items.Count > 0)
						{
							BeginUpdate();
							if (!e.Shift) ClearSelectedNodes();
							ListViewItem itemH = Items[0];
							itemH.Selected = true;
							itemH.Focused = true;
							itemH.EnsureVisible();
							EndUpdate();
						}
						e.Handled = true;
						break;

                    case Keys.End:
						if (Items.Count > 0)
						{
							BeginUpdate();
							if (!e.Shift) ClearSelectedNodes();
							ListViewItem itemL = Items[Items.Count - 1];
							itemL.Selected = true;
							itemL.Focused = true;
							itemL.EnsureVisible();
							EndUpdate();
						}
						e.Handled = true;
						break;

					case Keys.Right:
						// On a root node Ctrl+Right and Ctrl+Left expand or collapse the whole
						// tree; on other nodes they expand or collapse one level.
						if (node.ParentNode == null)
						{
							ExpandAll();
						}
						else if (node.Expandable && !node.Expanded)
						{
							node.Expanded = true;
						}
						e.Handled = true;
						break;

					case Keys.Left:
						if (node.ParentNode == null)
						{
							CollapseAll();
						}
						else if (node.Expandable && node.Expanded)
						{
							node.Expanded = false;
						}
						e.Handled = true;
						break;

					case Keys.Up:
					case Keys.Down:
						// Replayed as the plain key, so Ctrl+Up and Ctrl+Down move one row like Up
						// and Down.
						OnKeyDown(sender,new KeyEventArgs(e.KeyCode));
						e.Handled = true;
						break;

					case Keys.A:
						if (bSelectAllEnabled) SelectAll();
						else StatusBarMessage("Invalid key pressed",true);
						e.Handled = true;
						break;

					case Keys.OemMinus:
					case Keys.Subtract:
						CollapseAll();
						e.Handled = true;
						break;

					case Keys.Add:
					case Keys.Oemplus:
						ExpandAll();
						e.Handled = true;
						break;

					case Keys.Separator:
					case Keys.Oemcomma:
						e.Handled = false;
						break;

					default:
						e.Handled = false;
						break;
				}
				return;
			}
			if (!e.Control && !e.Alt && !e.Shift)
			{
				switch (e.KeyCode)
				{
                    case Keys.Home:
						// Cell 1 is the first selectable cell, because column 0 holds the buttons.
						selectedCellIndex = 1;
						Invalidate(FocusedItem.Bounds);
						e.Handled = true;
						break;

                    case Keys.End:
						if (node.Cells.Count > 0)
						{
							selectedCellIndex = node.Cells.Count - 1;
							Invalidate(FocusedItem.Bounds);
						}
						e.Handled = true;
						break;

					case Keys.Left:
						SelectNextPrevCell(FocusedItem,-1);
						e.Handled = true;
						break;

					case Keys.Right:
						SelectNextPrevCell(FocusedItem,1);
						e.Handled = true;
						break;

					case Keys.Down:
						// Moves one row, replacing the selection and scrolling the new row into
						// view; nothing happens on the last or first row.
						if (FocusedItem.Index < Items.Count - 1)
						{
							ListViewItem item = Items[FocusedItem.Index + 1];
							if (!e.Shift) ClearSelectedNodes();
							item.Selected = true;
							item.Focused = true;
							EnsureVisible(item.Index);
						}
						e.Handled = true;
						break;

					case Keys.Up:
						if (FocusedItem.Index > 0)
						{
							ListViewItem item = Items[FocusedItem.Index - 1];
							if (!e.Shift) ClearSelectedNodes();
							item.Selected = true;
							item.Focused = true;
							EnsureVisible(item.Index);
						}
						e.Handled = true;
						break;

                    case Keys.Enter:
						break;
				}
			}
		}

		/// <summary>
		/// Steps one column at a time and repeats while the column has zero width, so hidden
		/// columns are skipped. Stepping past either end wraps once to the previous row's last cell
		/// or the next row's cell 1. Example: with cells 0..3 and column 3 selected, Right moves to
		/// column 1 of the next row. At the first or last row's edge the current column stays
		/// unchanged.
		/// </summary>
		protected void SelectNextPrevCell(ListViewItem item, int columnChange)
		{
			Node node = (Node) item.Tag;
			int newColumnIndex = Math.Min(selectedCellIndex,node.Cells.Count - 1);
			int newItemIndex = item.Index;
			bool bCrossedRows = false;
			bool bAtEdge = false;
			do
			{
				newColumnIndex += columnChange;
				if (newColumnIndex == 0) // too far to the left
				{
					if (newItemIndex == 0) // no higher item, so we can't go into the text column
					{
						bAtEdge = true;
						break;
					}
					if (bCrossedRows) return;
					bCrossedRows = true;
					newItemIndex --;
					item = Items[newItemIndex];
					node = (Node) item.Tag;
					newColumnIndex = node.Cells.Count - 1;
				}
				else if (newColumnIndex >= node.Cells.Count) // too far to the right
				{
					if (newItemIndex == Items.Count - 1) // no lower item
					{
						bAtEdge = true;
						break;
					}
					if (bCrossedRows) return;
					bCrossedRows = true;
					if (columnChange < 0)
					{
						if (newItemIndex > 0) newItemIndex --;
					}
					else
					{
						newItemIndex ++;
					}
					item = Items[newItemIndex];
					node = (Node) item.Tag;
					newColumnIndex = 1; // 0 is 'visible' button column
				}
				if (newColumnIndex >= Columns.Count)
				{
					Bug();
					return;
				}
			}
			while (Columns[newColumnIndex].Width <= 0);
			if (!bAtEdge) selectedCellIndex = newColumnIndex;
			if (newColumnIndex >= node.Cells.Count) return; // assume column is to hold blanks, this may not work
			// Within the same row only the horizontal scroll and the repaint are needed; moving to
			// another row also moves selection and focus.
			if (newItemIndex == FocusedItem.Index)
			{
				EnsureCellVisible(node.Cells[newColumnIndex]);
				Invalidate(FocusedItem.Bounds);
				return;
			}
			FocusedItem.Selected = false;
			item.Selected = true;
			item.Focused = true;
			EnsureVisible(item.Index);
			EnsureCellVisible(node.Cells[newColumnIndex]);
		}

		/// <summary>
		/// Typing a printable character while no editor is open starts editing with that character
		/// as the initial text. The cell's validator is called with bModified false and may veto
		/// the key by returning non-null, or replace it: a validator that turns 'a' into 'A' opens
		/// the editor showing "A".
		/// </summary>
		private void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			if (IsEditing())
			{
				return;
			}

			if (e.KeyChar == '\r') // Return key pressed; don't print it
			{
				return;
			}

			if ((Control.ModifierKeys & Keys.Control) != 0) // ignore Ctrl+key
			{
				return;
			}

			ListViewItem item = FocusedItem;
			if (item == null) return;

			int cellIndex = SelectedCellIndex;
			if (cellIndex < 0) return;
			Node node = (Node) item.Tag;
			Node.Cell cell = node.Cells[cellIndex];
			if (cell.Editor == Editor.None)
			{
				StatusBarMessage("Error: Field is not editable",true);
				e.Handled = true;
				return;
			}
			char keyChar = e.KeyChar;
			if (cell.ValidateMethod != null)
			{
				object Value = keyChar;
				string s = cell.ValidateMethod(ref Value,node.Tag,cell.Index,false);
				if (s != null)
				{
					if (s.Length > 0)
					{
						StatusBarMessage(s,true);
					}
					else
					{
						SystemSounds.Hand.Play();
					}
					e.Handled = true;
					return;
				}
				keyChar = (char) Value;
			}
			BeginEditing(keyChar.ToString());
			e.Handled = true;
		}

		// ====================================================================== Expand/collapse

		public void ExpandAll()
		{
			// Expands from nodes[0] downward only, so other top-level nodes keep their state. The
			// focused row is scrolled back into view afterwards.
			if (nodes == null || nodes.Count == 0) return;
			Cursor = Cursors.WaitCursor;
			BeginUpdate();
			ListViewItem oldItem = FocusedItem;
			ExpandNode(nodes[0]);
			if (oldItem != null) EnsureVisible(oldItem.Index);
			EndUpdate();
			if (oldItem != null) oldItem.Focused = true; // Mono's ListView keeps the focus by index, not by item
			Cursor = Cursors.Default;
		}

		public void CollapseAll()
		{
			// Keeps nodes[0] expanded and collapses each of its direct children; collapse closes
			// deeper levels recursively, leaving the root's children as the only rows below it.
			if (nodes == null || nodes.Count == 0) return;
			Cursor = Cursors.WaitCursor;
			ListViewItem focusedItem = FocusedItem; // Mono's ListView keeps the focus by index, not by item
			BeginUpdate();
			Node parent = Nodes[0];
			parent.Expanded = true;
			if (parent.ChildNodes != null)
			{
				for (int i=0; i<parent.ChildNodes.Count; i++)
				{
					Node n = parent.ChildNodes[i];
					if (n.Expanded == true) n.Expanded = false;
				}
			}
			EndUpdate();
			if (focusedItem != null) focusedItem.Focused = true;
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Inserts one row per child directly after this node's row, in order, with one empty
		/// sub-item per column after column 0. Grandchildren get no rows, because collapse leaves
		/// hidden children collapsed. The parent must be expanded, so that this node has a row.
		/// </summary>
		public void expand(Node node)
		{
			if (node.ChildNodes == null || node.ChildNodes.Count == 0) return;
			if (node.ParentNode != null && !node.ParentNode.Expanded)
			{
				Bug();
				return;
			}
			ListViewItem focusedItem = FocusedItem; // Mono's ListView keeps the focus by index, not by item
			BeginUpdate();
			int index = node.Item.Index + 1; // after the parent node
			for (int i=0; i<node.ChildNodes.Count; i++)
			{
				Node childNode = node.ChildNodes[i];
				childNode.Item = Items.Insert(index + i,"");
				childNode.Item.Tag = childNode;
				for (int col=1; col<Columns.Count; col++) childNode.Item.SubItems.Add("");
			}
			// Restores a selection if row insertion left none, so a row stays highlighted.
			if (SelectedItems.Count == 0 && FocusedItem != null) FocusedItem.Selected = true;
			EndUpdate();
			if (focusedItem != null) focusedItem.Focused = true;
		}

		/// <summary>
		/// Expanded children are collapsed first through their Expanded setter, so deeper rows are
		/// removed before their parent row. Each child's Item is then set to null, which the draw,
		/// edit and insert code treat as hidden.
		/// </summary>
		public void collapse(Node node)
		{
			if (node.ChildNodes == null) return;
			ListViewItem focusedItem = FocusedItem; // Mono's ListView keeps the focus by index, not by item
			BeginUpdate();
			for (int i=0; i<node.ChildNodes.Count; i++)
			{
				Node childNode = node.ChildNodes[i];
				if (childNode.ChildNodes != null)
				{
					if (childNode.Expanded == true) childNode.Expanded = false;
				}
				Items.Remove(childNode.Item);
				childNode.Item = null;
			}
			if (SelectedItems.Count == 0 && FocusedItem != null) FocusedItem.Selected = true;
			EndUpdate();
			if (focusedItem != null) focusedItem.Focused = true;
		}

		/// <summary>
		/// Expands depth first with the parent before its children, which matters because expand
		/// refuses a node whose parent is not yet expanded.
		/// </summary>
		public void ExpandNode(Node node)
		{
			if (!node.Expandable) return;
			node.Expanded = true;
			for (int i=0; i<node.ChildNodes.Count; i++)
			{
				Node child = node.ChildNodes[i];
				if (child.Expandable) ExpandNode(child);
			}
		}

		// ====================================================================== Selection

		public void SelectAll()
		{
			// ExpandAll runs first so every node has a row to select. Node.Selected also moves
			// focus, so focus ends on the last node, and reselecting the saved node moves it back.
			BeginUpdate();
			Node savedFocusedNode = FocusedNode;
			ExpandAll();
			for (int i=0; i<Nodes.Count; i++) selectNodes(Nodes[i]);
			if (savedFocusedNode != null) savedFocusedNode.Selected = true; // so the focus won't shift to Nodes[0]
			EndUpdate();
		}

		protected void selectNodes(Node node)
		{
			node.Selected = true;
			if (node.ChildNodes != null)
			{
				for (int i=0; i<node.ChildNodes.Count; i++) 
				{
					selectNodes(node.ChildNodes[i]);
				}
			}
		}

		public void ClearSelectedNodes()
		{
			// Clearing Node.Selected also clears the row's focus flag, and the final Clear removes
			// any selection left over.
			foreach (ListViewItem item in SelectedItems)
			{
				Node node = item.Tag as Node;
				if (node == null)
				{
					Bug();
					return;
				}
				node.Selected = false;
			}
			SelectedItems.Clear();
		}

		public delegate bool IterateCellsCallbackDelegate(Node.Cell cell);
		protected IterateCellsCallbackDelegate IterateCellsCallbackHandler;

		/// <summary>
		/// The handler is kept in a field so the recursive walk can call it. Returns false for an
		/// empty tree or when the callback stops the walk, and true when every cell was visited.
		/// </summary>
		public bool IterateCells(IterateCellsCallbackDelegate iterateCellsCallbackHandler)
		{
			bool res = false;
			if (nodes != null && nodes.Count > 0)
			{
				IterateCellsCallbackHandler = iterateCellsCallbackHandler;
				res = iterateCells(nodes[0]);
			}
			IterateCellsCallbackHandler = null;
			return res;
		}

		protected bool iterateCells(Node node)
		{
			// Nodes with at most one cell are skipped; otherwise every cell, including the empty
			// cell 0, goes to the callback, before the node's children are walked.
			if (node.Cells != null && node.Cells.Count > 1) 
			{
				for (int i=0; i<node.Cells.Count; i++) 
				{
					if (!IterateCellsCallbackHandler(node.Cells[i])) return false;
				}
			}
			if (node.ChildNodes != null) 
			{
				for (int i=0; i<node.ChildNodes.Count; i++) 
				{
					if (!iterateCells(node.ChildNodes[i])) return false;
				}
			}
			return true;
		}

		public delegate bool IterateNodesCallbackDelegate(Node node);
		protected IterateNodesCallbackDelegate IterateNodesCallbackHandler;

		/// <summary>
		/// Pre-order walk from nodes[0]; unlike IterateCells, an empty tree returns true.
		/// </summary>
		public bool IterateNodes(IterateNodesCallbackDelegate iterateNodesCallbackHandler)
		{
			bool res = true;
			if (nodes != null && nodes.Count > 0)
			{
				IterateNodesCallbackHandler = iterateNodesCallbackHandler;
				res = iterateNodes(nodes[0]);
			}
			IterateNodesCallbackHandler = null;
			return res;
		}

		protected bool iterateNodes(Node node)
		{
			if (!IterateNodesCallbackHandler(node)) return false;
			if (node.ChildNodes != null) 
			{
				for (int i=0; i<node.ChildNodes.Count; i++) 
				{
					if (!iterateNodes(node.ChildNodes[i])) return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the next cell in the row. Past the row's end it returns the first child's cell
		/// 1, whether or not the node is expanded. Otherwise it climbs until an ancestor has a
		/// later sibling and returns that sibling's cell 1, and past the tree's end it returns
		/// null.
		/// </summary>
		public Node.Cell GetNextCell(Node.Cell cell) 
		{
			Node node = cell.OwnerNode;
			if (cell.Index < node.Cells.Count - 1) return node.Cells[cell.Index + 1];
			if (node.ChildNodes != null && node.ChildNodes.Count > 0) 
			{
				node = node.ChildNodes[0];
				if (node.Cells != null && node.Cells.Count > 1) return node.Cells[1];
			}
			Node parent;
			Node nextNode;
			do 
			{
				parent = null;
				while (true) 
				{
					parent = node.ParentNode;
					if (parent == null) return null;
					if (node.LastChild) node = parent;
					else break;
				}
				nextNode = null;
				NodeCollection siblings = parent.ChildNodes;
				for (int i=0; i<siblings.Count; i++) 
				{
					if (ReferenceEquals(node,siblings[i])) 
					{
						if (node.LastChild || i == siblings.Count - 1) 
						{
							Bug();
							return null;
						}
						nextNode = siblings[i+1];
						break;
					}
				}
				if (nextNode == null) 
				{
					Bug();
					return null;
				}
			}
			while (nextNode.Cells != null && nextNode.Cells.Count <= 1);
			return nextNode.Cells[1];
		}

		// ====================================================================== in-place editing

		protected void InitializeInPlaceEditors()
		{
			edTextBox = new EdTextBox();
			edTextBox.BorderStyle = BorderStyle.FixedSingle;
			edTextBox.ForeColor = Color.Black;
			edTextBox.AllowDrop = true;
			edTextBox.Visible = false;
			edTextBox.Font = this.textFont;
			edTextBox.KeyPress += new KeyPressEventHandler(OnTextBoxKeyPress);
			Controls.Add(edTextBox);

			edComboBox = new ComboBox();
			edComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			edComboBox.FlatStyle = FlatStyle.Standard;
			edComboBox.Visible = false;
			edComboBox.Font = this.textFont;
			Controls.Add(edComboBox);
		}

		/// <summary>
		/// Delete is done by hand: it removes the selection, or the one character after the caret,
		/// so "abcd" with the caret at 1 and no selection becomes "acd" with the caret still at 1.
		/// Ctrl+Z is consumed with a beep.
		/// </summary>
		protected bool OnTextBoxProcessCmdKey(Keys keyData)
		{
			if (keyData == Keys.Delete)
			{
				int itemIndex = edTextBox.SelectionStart;
				if (itemIndex < edTextBox.Text.Length)
				{
					int itemLength = edTextBox.SelectionLength;
					if (itemLength < 1) itemLength = 1;
					edTextBox.Text = edTextBox.Text.Remove(itemIndex,itemLength);
					edTextBox.SelectionStart = itemIndex;
				}
				return true;
			}
			if (keyData == (Keys.Control | Keys.Z))
			{
				SystemSounds.Beep.Play();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Validates each printable character as it is typed, with bModified false; control
		/// characters such as Backspace are never sent to the validator.
		/// </summary>
		protected void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
		{
			StatusBarMessage(null,false);
			if (char.IsControl(e.KeyChar)) return;
			if (edCell.ValidateMethod != null)
			{
				object val = e.KeyChar;
				string s = edCell.ValidateMethod(ref val,edNode.Tag,edCell.Index,false);
				if (s != null)
				{
					if (s.Length > 0)
					{
						StatusBarMessage(s,true);
					}
					else
					{
						SystemSounds.Hand.Play();
					}
					e.Handled = true;
				}
			}
		}

		protected bool OnComboBoxProcessCmdKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Space:
				case Keys.Control | Keys.Space:
				case Keys.Control | Keys.Enter:
					// Space, Ctrl+Space and Ctrl+Enter open or close the drop-down list.
					edComboBox.DroppedDown = !edComboBox.DroppedDown;
					return true;
			}
			return false;
		}

		/// <summary>
		/// Requires no active edit and a focused row whose top edge is visible. A ComboBox is
		/// filled from the ';'-separated ComboBoxText: with "Low;Medium;High" and cell text
		/// "Medium" it starts at index 1. A typed key chooses the first item starting with it, and
		/// no match falls back to index 0.
		/// </summary>
		protected void BeginEditing(string sText)
		{
			if (IsEditing() || FocusedItem == null)
			{
				Bug();
				return;
			}
			if (!IsItemVisible(FocusedItem))
			{
				StatusBarMessage("Error: Selected cell is not visible and cannot be edited, ignoring key press",true);
				return;
			}
			FocusedItem.EnsureVisible();
			Node node = (Node) FocusedItem.Tag;
			int cellIndex = SelectedCellIndex;
			if (cellIndex < 0) return;
			Node.Cell cell = node.Cells[cellIndex];
			switch (cell.Editor)
			{
				case Editor.TextBox:
					edTextBox.Text = (sText != null) ? sText : cell.Text;
					edTextBox.Font = this.textFont;
					edTextBox.Select(edTextBox.Text.Length,0);
					edControl = edTextBox;
					break;

				case Editor.ComboBox:
					edComboBox.Font = this.textFont;
					edComboBox.Items.Clear();
					if (string.IsNullOrEmpty(cell.ComboBoxText))
					{
						edComboBox.Items.Add("<Missing ComboBoxText>");
					}
					else
					{
						string[] items = cell.ComboBoxText.Split(';');
						foreach (string item in items) edComboBox.Items.Add(item);
					}
					int index = 0;
					if (!string.IsNullOrEmpty(sText) && sText != " ")
					{
						index = edComboBox.FindString(sText);
					}
					else
					{
						index = edComboBox.FindStringExact(cell.Text);
					}
					if (index < 0) index = 0;
					edComboBox.SelectedIndex = index;
					edControl = edComboBox;
					break;

				default:
					return;
			}
			// Losing focus commits through edControlLeave. The editor's position is computed once
			// here and does not follow later scrolling.
			edControl.Leave += new EventHandler(edControlLeave);
			edItem = FocusedItem;
			edNode = node;
			edCell = cell;
			Rectangle editRect = GetEditRectangle();
			if (cell.Editor == Editor.ComboBox) editRect.Y -= 1;
			edControl.Bounds = editRect;
			edControl.Enabled = true;
			edControl.Visible = true;
			edControl.BringToFront();
			edControl.Focus();
			if (cell.Editor == Editor.ComboBox) edComboBox.DroppedDown = true;
		}

		/// <summary>
		/// bEndingEditing and removing the Leave handler stop the Focus() call and hiding the
		/// editor from re-entering here. The validator gets the new text and the node's Modified
		/// flag and may rewrite the text. An error keeps the editor open, re-subscribes Leave and
		/// returns false. Returns true when no edit is active.
		/// </summary>
		public bool EndEditing(bool bAcceptChanges)
		{
			StatusBarMessage(null,false);
			if (bEndingEditing)
			{
				Bug();
				return true;
			}
			if (edControl == null) return true;
			bEndingEditing = true;
			// Removing a new delegate works because delegates compare equal by target and method,
			// so this detaches the one added in BeginEditing.
			edControl.Leave -= new EventHandler(edControlLeave); // this avoids infinite looping
			bool res = true;
			if (bAcceptChanges)
			{
				string oldTextCell = edCell.Text;
				string newTextControl = edControl.Text;
				if (oldTextCell != newTextControl)
				{
					// edNode.Modified marks a change not yet accepted: set when the text differs,
					// and cleared once the validator accepts it.
					Modified = true;
					edNode.Modified = true;
				}
				if (edCell.ValidateMethod != null)
				{
					object Value = newTextControl;
					string sError = edCell.ValidateMethod(ref Value,edNode.Tag,edCell.Index,edNode.Modified);
					newTextControl = (string) Value;
					if (sError != null)
					{
						res = false;
						if (sError.Length > 0)
						{
							StatusBarMessage(sError,true);
						}
						else
						{
							SystemSounds.Hand.Play();
						}
						edControl.Leave += new EventHandler(edControlLeave);
						bEndingEditing = false;
						return false;
					}
					else
					{
						edNode.Modified = false;
					}
				}
				// Assigning Text invalidates the cell, so the accepted value repaints.
				edCell.Text = newTextControl;
			}
			edControl.Enabled = false;
			edControl.Visible = false;
			edControl.Text = "";
			// edNode and edCell keep their last values after editing, but edControl being null
			// marks the edit as finished.
			Invalidate(edItem.Bounds);
			edControl = null;
			edItem = null;
			Focus();
			bEndingEditing = false;
			return res;
		}

		[Browsable(false)]
		public bool Editing
		{
			get { return edControl != null; }
		}

		/// <summary>
		/// Same test as the Editing property; both read edControl.
		/// </summary>
		public bool IsEditing()
		{
			return edControl != null;
		}

		/// <summary>
		/// Reports through Bug() for a column beyond the node's cells, where OnMouseDown has
		/// already clamped the index.
		/// </summary>
		protected bool IsEditableItem(ListViewItem item, int cellIndex)
		{
			Node node = (Node) item.Tag;
			if (cellIndex >= node.Cells.Count) 
			{
				Bug();
				return false;
			}
			Node.Cell cell = node.Cells[cellIndex];
			return cell.Editor != Editor.None;
		}

		protected Control edControl;
		protected Node edNode;
		protected Node.Cell edCell;
		protected ListViewItem edItem;
		protected EdTextBox edTextBox;
		protected ComboBox edComboBox;
		protected bool bEndingEditing = false;

		private void edControlLeave(object sender, EventArgs e)
		{
			EndEditing(true);
		}

		/// <summary>
		/// Tests only the row's top edge at x = 0 against the client area, so a row cut off at the
		/// bottom still counts as visible.
		/// </summary>
		protected bool IsItemVisible(ListViewItem item)
		{
			Rectangle rect = ClientRectangle;
			return rect.Contains(0,item.Bounds.Y);
		}

		/// <summary>
		/// For a TextBox this returns only the selected text, for a ComboBox the whole shown text,
		/// and null when not editing.
		/// </summary>
		public string GetEditText()
		{
			if (edControl == null) return null;
			if (edCell.Editor == Editor.TextBox) return edTextBox.SelectedText;
			return edControl.Text;
		}

		/// <summary>
		/// A TextBox pastes over its selection; a ComboBox accepts only an exact item match.
		/// Returns false when not editing or when no item matches.
		/// </summary>
		public bool SetEditText(string sText)
		{
			if (edControl != null)
			{
				if (edCell.Editor == Editor.TextBox)
				{
					edTextBox.Paste(sText);
					return true;
				}
				if (edCell.Editor == Editor.ComboBox)
				{
					int index = edComboBox.FindStringExact(sText);
					if (index >= 0)
					{
						edComboBox.SelectedIndex = index;
						return true;
					}
				}
			}
			return false;
		}

		public Control GetEditControl()
		{
			return edControl;
		}

		/// <summary>
		/// Expands ancestors and scrolls vertically first. Then, if the cell's editor rectangle
		/// lies outside the client area, it sends one page scroll left or right. Rows with at most
		/// the button and text cells never scroll sideways, and a single page may not bring a far
		/// cell fully into view.
		/// </summary>
		public void EnsureCellVisible(Node.Cell cell)
		{
			EnsureNodeVisible(cell.OwnerNode);
			Rectangle rect = GetEditRectangle(cell.OwnerNode,cell.Index);
			Rectangle listBounds = ClientRectangle;
			if (listBounds.Contains(rect)) return;
			if (cell.OwnerNode.Cells.Count <= 2) return;
			bool bMovedLargelyOffLeftOfTreeListView = rect.X < listBounds.X;
			IntPtr wParam = (IntPtr) (bMovedLargelyOffLeftOfTreeListView ? SB_PAGELEFT : SB_PAGERIGHT);

			IntPtr lParam = IntPtr.Zero;
			SendMessage(this.Handle,WM_HSCROLL,wParam,lParam);
		}

		/// <summary>
		/// Ancestors are expanded from the topmost down, because expand refuses a node whose parent
		/// is still collapsed.
		/// </summary>
		public void EnsureNodeVisible(Node node)
		{
			List<Node> parents = new List<Node>(node.NestingLevel);
			Node parent = node.ParentNode;
			while (parent != null)
			{
				parents.Add(parent);
				parent = parent.ParentNode;
			}
			for (int i=parents.Count-1; i>=0; i--)
			{
				parent = parents[i];
				if (parent.Expandable) parent.Expanded = true;
			}
			if (node.Item == null)
			{
				Bug();
				return;
			}
			EnsureVisible(node.Item.Index);
		}

		/// <summary>
		/// Saves the widths only when the host has added columns beyond the button column; the
		/// IsDisposed check keeps a second Dispose call from saving or disposing again.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			if (!IsDisposed) 
			{
				if (Columns != null && Columns.Count > 1) 
				{
					SaveColumnWidths();
				}
				if (toolTip != null) 
				{
					toolTip.Dispose();
				}
				if (disposing) 
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				base.Dispose(disposing);
			}
		}

		// ====================================================================== Node, NodeCollection

		public class Node 
		{
			/// <summary>
			/// Passed to ValidateMethod and PressedMethod as their Tag argument, linking a row to
			/// the host's data.
			/// </summary>
			public object Tag;
			public TreeListView OwnerView;
			/// <summary>
			/// Null while the node is hidden under a collapsed ancestor; expand, collapse and
			/// NodeCollection keep it in step with the list rows.
			/// </summary>
			public ListViewItem Item;
			public Node ParentNode;
			/// <summary>
			/// 0 for top-level nodes; SetOwnerView_NestingLevel sets it to the parent's level + 1,
			/// and it drives the indent and the tree-line columns.
			/// </summary>
			public int NestingLevel;
			public bool Modified;
			/// <summary>
			/// Maintained by NodeCollection as nodes are added and removed; DrawTree uses it to
			/// decide whether vertical lines continue below the row.
			/// </summary>
			public bool LastChild;
			/// <summary>
			/// Set by AddChildNode; it controls whether the plus/minus box is drawn and clickable.
			/// </summary>
			public bool Expandable;

			// Cell 0 belongs to the button column, cell 1 holds the node text,
			// the other cells go into the following columns.

			protected CellCollection cells;
			public CellCollection Cells { get { return cells; } }

			private EventHandler expandCollapseHandler;

			/// <summary>
			/// Synchronized accessors lock while handlers are added or removed; the event fires
			/// from the Expanded setter only when the flag actually changes.
			/// </summary>
			public event EventHandler OnExpandCollapse
			{
				[System.Runtime.CompilerServices.MethodImplAttribute
					(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add { expandCollapseHandler += value; }
				[System.Runtime.CompilerServices.MethodImplAttribute
					(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove { expandCollapseHandler -= value; }
			}

			protected bool expanded;
			public bool Expanded
			{
				get { return expanded; }
				set
				{
					// Insert or remove the ListViewItems of the child nodes
					if (OwnerView != null)
					{
						// The view inserts or removes rows before the flag changes, and only on a
						// real state change. Without an OwnerView only the flag changes.
						if (value)
						{
							if (!expanded) OwnerView.expand(this);
						}
						else
						{
							if (expanded == true) OwnerView.collapse(this);
						}
					}

					if (expanded != value)
					{
						expanded = value;
						expandCollapseHandler?.Invoke(this,new EventArgs());
					}
				}
			}

			private NodeCollection childNodes;
			public NodeCollection ChildNodes { get { return childNodes; } }

			/// <summary>
			/// The child collection inherits this node's view. If this node is expanded and shown,
			/// NodeCollection.Add gives the new child a row at once.
			/// </summary>
			public Node AddChildNode(Node node) 
			{
				if (childNodes == null) childNodes = new NodeCollection(OwnerView,this);
				Expandable = true;
				return childNodes.Add(node);
			}

			public Node AddChildNode(string sText) 
			{
				if (childNodes == null) childNodes = new NodeCollection(OwnerView,this);
				Expandable = true;
				return childNodes.Add(new Node(sText));
			}

			public string Text
			{
				// The node-level text and style properties all read and write cell 1, the text
				// column.
				get { return cells[1].Text; }
				set { cells[1].Text = value; }
			}

			public int ImageIndex
			{
				get { return cells[1].ImageIndex; }
				set { cells[1].ImageIndex = value; }
			}

			public Brush BackBrush
			{
				get { return cells[1].BackBrush; }
				set { cells[1].BackBrush = value; }
			}

			public Brush ForeBrush
			{
				get { return cells[1].ForeBrush; }
				set { cells[1].ForeBrush = value; }
			}

			public Font Font
			{
				get { return cells[1].Font; }
				set { cells[1].Font = value; }
			}

			public Editor Editor
			{
				get { return cells[1].Editor; }
				set { cells[1].Editor = value; }
			}

			public string ComboBoxText
			{
				get { return cells[1].ComboBoxText; }
				set { cells[1].ComboBoxText = value; }
			}

			public Node.Cell.ValidateDelegate ValidateMethod
			{
				get { return cells[1].ValidateMethod; }
				set { cells[1].ValidateMethod = value; }
			}

			public bool Selected
			{
				get { return (Item != null) ? Item.Selected : false; }
				// Setting also moves focus to the row; a hidden node ignores the change and reads
				// as not selected.
				set 
				{ 
					if (Item != null)
					{
						Item.Selected = value;
						Item.Focused = value;
					}
				}
			}

			/// <summary>
			/// Every node starts with an empty cell 0 for the button column and its text in cell 1;
			/// further cells come from Cells.Add.
			/// </summary>
			public Node(string text) 
			{
				cells = new CellCollection(this);
				cells.Add("");
				cells.Add(text);
			}

			/// <summary>
			/// Recomputes the level and recurses into the children only when the view changes, so
			/// re-adding a node to the same view keeps its old level.
			/// </summary>
			public void SetOwnerView_NestingLevel(TreeListView ownerView)
			{
				if (!ReferenceEquals(OwnerView,ownerView)) 
				{
					OwnerView = ownerView;
					if (ParentNode != null) NestingLevel = ParentNode.NestingLevel + 1;
					if (childNodes != null) childNodes.SetOwnerView(ownerView);
				}
			}

			public class Cell 
			{
				protected string text = "";
				protected int imageIndex = -1;
				protected Brush backBrush;
				protected Brush foreBrush;
				protected Font font;
				protected Editor editor;
				protected string comboBoxText;
				protected bool editing = false;

				public delegate string ValidateDelegate(ref object Value, object Tag, int Index, bool bModified);
				public ValidateDelegate ValidateMethod;
				public ButtBox ButtBox;
				/// <summary>
				/// Set by CellCollection.Add to the cell's position, which is also its column
				/// index.
				/// </summary>
				public int Index;
				public Object Tag;

				public Node OwnerNode;

				public Cell(string text) 
				{
					this.text = text;
				}

				public string Text
				{
					get { return text; }
					set 
					{
						text = value;
						Invalidate();
					}
				}

				public int ImageIndex
				{
					get { return imageIndex; }
					set 
					{
						imageIndex = value;
						Invalidate();
					}
				}

				public Brush BackBrush
				{
					get { return backBrush; }
					set 
					{
						backBrush = value;
						Invalidate();
					}
				}

				public Brush ForeBrush
				{
					get { return foreBrush; }
					set 
					{
						foreBrush = value;
						Invalidate();
					}
				}

				public Font Font
				{
					get { return font; }
					set 
					{
						font = value;
						Invalidate();
					}
				}

				public Editor Editor
				{
					get { return editor; }
					set { editor = value; }
				}

				public string ComboBoxText
				{
					get { return comboBoxText; }
					set { comboBoxText = value; }
				}

				public bool Editing
				{
					get { return editing; }
				}

				/// <summary>
				/// Repaints only this cell's sub-item, and only while the node has a row.
				/// </summary>
				public void Invalidate()
				{
					ListViewItem item = OwnerNode.Item;
					if (item == null) return;
					if (Index < item.SubItems.Count) item.ListView.Invalidate(item.SubItems[Index].Bounds);
				}

				public bool Focused
				{
					get
					{
						TreeListView tlv = OwnerNode.OwnerView;
						return ReferenceEquals(tlv.FocusedCell,this);
					}
					// Moves focus to this cell: the row is scrolled into view, becomes the focused
					// item, and the shared current column becomes this cell's Index.
					set
					{
						// Steal the focus.
						TreeListView tlv = OwnerNode.OwnerView;
						if (tlv.FocusedItem != null) tlv.FocusedItem.Focused = false;
						tlv.EnsureCellVisible(this);
						ListViewItem item = OwnerNode.Item;
						if (item != null)
						{
							tlv.FocusedItem = item;
							item.Focused = true;
							tlv.selectedCellIndex = Index;
							item.ListView.Invalidate(item.SubItems[Index].Bounds);
						}
					}
				}
			}

			/// <summary>
			/// For a Button, Checked means pressed; for a CheckBox it is the check state, and Left
			/// puts the box on the cell's left. PressedMethod returns null for success, an empty
			/// string for a beep, or otherwise a status message.
			/// </summary>
			public class ButtBox 
			{
				public enum ButtBoxType { None, Button, CheckBox };
				public ButtBoxType Type;

				public delegate string PressedDelegate(ref object Value, object Tag, int Index);
				public PressedDelegate PressedMethod;

				public bool Enabled = true;
				public bool Checked;
				public bool Left;
				public bool ShowAlways;

				public ButtBox() 
				{
					Type = ButtBoxType.None;
				}
			}

			public class CellCollection 
			{
				protected Node ownerNode;
				protected List<Cell> list;

				public int Count
				{
					get { return list.Count; }
				}

				public CellCollection(Node ownerNode)
				{
					this.ownerNode = ownerNode;
					list = new List<Cell>();
				}

				/// <summary>
				/// Appends with Index set to the cell's position, so cells always occupy
				/// consecutive columns.
				/// </summary>
				public Cell Add(Cell cell) 
				{
					cell.Index = list.Count;
					cell.OwnerNode = ownerNode;
					list.Add(cell);
					return cell;
				}

				// Ignores a cell addition if the node already has a cell for every column of the owner view
				public Cell Add(string text) 
				{
					// Returns null when the node already has one cell per column.
					if (ownerNode.OwnerView != null && list.Count == ownerNode.OwnerView.Columns.Count) return null;
					return Add(new Cell(text));
				}

				public Cell Add(int imageIndex) 
				{
					Cell cell = Add("");
					cell.ImageIndex = imageIndex;
					return cell;
				}

				public Cell this[int index] 
				{
					get 
					{
						// Returns null past the end; a negative index throws from the list.
						if (index >= Count) return null;
						return (list[index] as Cell);
					}
				}
			}
		}

		public class NodeCollection
		{
			protected Node parentNode;
			protected TreeListView ownerView;
			protected List<Node> list;

			/// <summary>
			/// parentNode null marks the top-level collection; ownerView may be null until the node
			/// joins a view.
			/// </summary>
			public NodeCollection(TreeListView ownerView, Node parentNode) 
			{
				this.parentNode = parentNode;
				SetOwnerView(ownerView);
			}

			public void SetOwnerView(TreeListView ownerView)
			{
				if (!ReferenceEquals(this.ownerView,ownerView)) 
				{
					this.ownerView = ownerView;
					if (list != null) 
					{
						foreach (Node node in list) node.SetOwnerView_NestingLevel(ownerView);
					}
				}
			}

			/// <summary>
			/// The first Add on a view restores the saved column widths. The new node becomes
			/// LastChild and the previous last loses the flag. A row is created only when the
			/// parent is null or expanded.
			/// </summary>
			public Node Add(Node node) 
			{
				if (list == null) list = new List<Node>();
				if (ownerView != null && !ownerView.columnWidthsRestored) 
				{
					ownerView.columnWidthsRestored = true;
					ownerView.RestoreColumnWidths();
				}
				node.ParentNode = parentNode;
				node.SetOwnerView_NestingLevel(ownerView);
				node.LastChild = true;
				if (list.Count > 0) 
				{
					Node n = list[list.Count - 1];
					n.LastChild = false;
				}
				list.Add(node);
				if (parentNode == null || parentNode.Expanded) 
				{
					// The new row goes after the deepest visible last descendant of the previous
					// sibling: if that sibling is expanded and its last child's row is 9, the new
					// row is 10. A first child follows its parent's row.
					Node prevSoFar = (list.Count > 1) ? list[list.Count - 2] : parentNode;
					while (list.Count > 1 && prevSoFar.Expanded && prevSoFar.ChildNodes != null && prevSoFar.ChildNodes.Count > 0)
					{
						prevSoFar = prevSoFar.ChildNodes[prevSoFar.ChildNodes.Count - 1];
					}
					ListViewItem focusedItem = ownerView.FocusedItem; // Mono's ListView keeps the focus by index, not by item
					// With no previous row, as for the first top-level node, the row is appended
					// to the end of the list.
					node.Item = (prevSoFar != null && prevSoFar.Item != null) ? ownerView.Items.Insert(prevSoFar.Item.Index + 1,"") : ownerView.Items.Add("");
					node.Item.Tag = node;
					for (int i=1; i<ownerView.Columns.Count; i++) 
					{
						node.Item.SubItems.Add("");
					}
					if (focusedItem != null && focusedItem != node.Item) focusedItem.Focused = true;
				}
				return node;
			}

			public Node Add(string text) 
			{
				return Add(new Node(text));
			}

			public Node Insert(int index,string sText)
			{
				return Insert(index,new Node(sText));
			}

			/// <summary>
			/// Returns null when index is past the end. A top-level append goes through Add. A
			/// child append goes after the previous sibling's last visible descendant. An insert in
			/// the middle takes over the current node's row position, pushing that row down. Under
			/// a collapsed parent the node is stored without a row.
			/// </summary>
			public Node Insert(int index,Node node) 
			{
				if (list == null || index > list.Count) return null;
				if (parentNode == null && index == list.Count) return Add(node);
				node.ParentNode = parentNode;
				node.SetOwnerView_NestingLevel(ownerView);
				int viewIndex = -1;
				if (index == list.Count) // Append
				{
					node.LastChild = true;
					if (list.Count > 0) 
					{
						Node lastNode = list[list.Count-1];
						lastNode.LastChild = false;
					}
					if (parentNode.Expanded) 
					{
						Node prevSoFar = (index > 0) ? list[index-1] : parentNode;
						while (prevSoFar.Expanded == true && prevSoFar.ChildNodes != null && prevSoFar.ChildNodes.Count > 0) 
						{
							prevSoFar = prevSoFar.ChildNodes[prevSoFar.ChildNodes.Count - 1];
						}
						if (prevSoFar.Item == null) return node;
						viewIndex = prevSoFar.Item.Index + 1;
					}
				}
				else // Insert
				{
					ListViewItem cellItem = list[index].Item;
					if (cellItem != null) viewIndex = cellItem.Index;
				}
				list.Insert(index,node);
				if (parentNode != null && !parentNode.Expanded) return node;
				// viewIndex may equal Items.Count, which appends at the end.
				if (viewIndex < 0 || viewIndex >= ownerView.Items.Count + 1) return node;
				node.Item = ownerView.Items.Insert(viewIndex,"");
				node.Item.Tag = node;
				for (int i=1; i<ownerView.Columns.Count; i++) 
				{
					node.Item.SubItems.Add("");
				}
				return node;
			}

			/// <summary>
			/// Removes the node's row, then its descendants one by one from the front, then marks
			/// the new last node as LastChild.
			/// </summary>
			public bool Remove(Node node) 
			{
				if (list == null || !list.Contains(node)) return false;
				if (node.Item != null) ownerView.Items.Remove(node.Item);
				if (node.ChildNodes != null) 
				{
					while (node.ChildNodes.Count > 0) 
					{
						node.ChildNodes.Remove(node.ChildNodes[0]);
					}
				}
				list.Remove(node);
				if (list.Count > 0) 
				{
					Node n = list[list.Count-1];
					n.LastChild = true;
				}
				return true;
			}

			/// <summary>
			/// Same as Remove but by position; an index past the end returns false.
			/// </summary>
			public bool RemoveAt(int index) 
			{
				if (list == null || index >= list.Count) return false;
				Node node = list[index];
				if (node.Item != null) ownerView.Items.Remove(node.Item);
				if (node.ChildNodes != null) 
				{
					while (node.ChildNodes.Count > 0) 
					{
						node.ChildNodes.Remove(node.ChildNodes[0]);
					}
				}
				list.RemoveAt(index);
				if (list.Count > 0) 
				{
					Node n = list[list.Count-1];
					n.LastChild = true;
				}
				return true;
			}

			public Node this[int index] 
			{
				get 
				{
					// Returns null past the end of the list.
					if (index >= list.Count) return null;
					return (list[index] as Node);
				}
			}

			public int Count 
			{
				get 
				{
					if (list == null) return 0;
					return list.Count;
				}
			}

			/// <summary>
			/// Removes every row and descendant inside one BeginUpdate/EndUpdate pair, so the list
			/// repaints once.
			/// </summary>
			public bool RemoveAll() 
			{
				if (list == null) return false;
				ownerView.BeginUpdate();
				for (int i=0; i<list.Count; i++) 
				{
					Node node = list[i];
					if (node.Item != null) ownerView.Items.Remove(node.Item);
					if (node.ChildNodes != null) 
					{
						while (node.ChildNodes.Count > 0) 
						{
							node.ChildNodes.Remove(node.ChildNodes[0]);
						}
					}
				}
				list.Clear();
				ownerView.EndUpdate();
				return true;
			}

			public void Clear() 
			{
				// Without a view there are no rows to remove, so only the list is emptied.
				if (ownerView != null) RemoveAll();
				else if (list != null) list.Clear();
			}
		}

		// ====================================================================== EditBox that catches cursor commands

		protected class EdTextBox : TextBoxExt 
		{
			public EdTextBox()
			{
			}
		}

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Image 0 is the marker DrawButton draws in the focused row's button column.
		/// </summary>
		private ImageList imageList1;

		/// <summary>
		/// Sets the base ListView font, while cell text uses TextFont, and wires the mouse, key and
		/// draw events to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeListView));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0,"Icon1.ico");
			// 
			// TreeListView
			// 
			this.AllowDrop = true;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif",9F,System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Point,((byte)(0)));
			this.ShowItemToolTips = true;
			this.View = System.Windows.Forms.View.Details;
			this.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.OnDrawColumnHeader);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseClick);
			this.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.OnDrawItem);
			this.ItemMouseHover += new System.Windows.Forms.ListViewItemMouseHoverEventHandler(this.OnItemMouseHover);
			this.DoubleClick += new System.EventHandler(this.OnDoubleClick);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
			this.ColumnReordered += new System.Windows.Forms.ColumnReorderedEventHandler(this.OnColumnReordered);
			this.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.OnColumnWidthChanging);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
			this.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.OnDrawSubItem);
			this.MouseLeave += new System.EventHandler(this.OnMouseLeave);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
