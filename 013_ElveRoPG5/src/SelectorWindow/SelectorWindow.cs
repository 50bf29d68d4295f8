/*
 * Shows a two-level tree of categories and objects above a read-only rich text box. The box
 * displays the selected node's text in bold, followed by its info text. Callers fill the tree
 * between BeginUpdate and EndUpdate, adding top-level nodes with AddCategory and children with
 * AddObject; each node's Tag holds a LanverexObjectData. Only child nodes count as objects:
 * double-click, Enter, drag, copy and GetSelectedObject all ignore top-level nodes. Double-clicks
 * reach subscribers through DoubleClickEvent, while help requests go either to an assigned
 * HelpManager or to SelectorHelpRequestEvent subscribers.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;
using System.Collections.Generic;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SelectorWindow
{
    public class SelectorWindow : System.Windows.Forms.UserControl, ElveRo.PG5.LanguageManagement.ILanguage
    {
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TreeView treeView1;
		/// <summary>
		/// Bold copy of the text box's initial selection font, used for the heading line in
		/// showInfo; it is created in the constructor and disposed in Dispose.
		/// </summary>
		private System.Drawing.Font largeFont;
		private System.Drawing.Font currentFont;

		/// <summary>
		/// Backing delegates for the custom event accessors; they are invoked directly, which is
		/// why every call site checks them for null.
		/// </summary>
		private SelectorDoubleClickEvent doubleClickHandler;
		private SelectorHelpRequest_Event helpRequestHandler;

		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem contextMenuCopy;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItemCollapse;
        private System.Windows.Forms.MenuItem menuItemExpand;

        private System.ComponentModel.Container components = null;

        public delegate void SelectorDoubleClickEvent(object sender, SelectorEventArgs e);
        public delegate void SelectorHelpRequest_Event(object sender, System.Windows.Forms.HelpEventArgs hlpevent);

        public event SelectorDoubleClickEvent DoubleClickEvent
        {
            add { doubleClickHandler += value; }
            remove { doubleClickHandler -= value; }
        }

        public event SelectorHelpRequest_Event SelectorHelpRequestEvent
        {
            add { helpRequestHandler += value; }
            remove { helpRequestHandler -= value; }
        }

        /// <summary>
        /// When false, the Copy item and its separator are hidden and EditCopy_Click does nothing.
        /// </summary>
        private bool bAllowCopy = true;
        private bool bDragAndDropEnabled = true;
        private LanguageManager languageManager = null;
        
        /// <summary>
        /// True between BeginUpdate and EndUpdate; it is protected, so derived classes can read it.
        /// </summary>
        protected bool beginUpdate;
        private HelpManager helpManager = null;

		/// <summary>
		/// The fonts can only be read after InitializeComponent has created the text box.
		/// </summary>
		public SelectorWindow()
		{
			InitializeComponent();

            currentFont = richTextBox1.SelectionFont;
            largeFont = new Font(currentFont.FontFamily, currentFont.Size, FontStyle.Bold);
		}

        /// <summary>
        /// Draws one dark line along the top edge of the splitter and another 3 pixels above its
        /// bottom edge; for the 7-pixel splitter these fall at y=0 and y=4.
        /// </summary>
        private void splitter1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, splitter1.ClientRectangle.Width, 0);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, (splitter1.ClientRectangle.Height - 3), splitter1.ClientRectangle.Width, (splitter1.ClientRectangle.Height - 3));
        }

        /// <summary>
        /// Draws a frame inside the 5-pixel padding: the rectangle is offset by 4 and shrunk by 9.
        /// E.g. a 248x240 client gives a rectangle at (4,4) of size 239x231, so its right and
        /// bottom edges fall at x=243 and y=235.
        /// </summary>
        private void SelectorWindow_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Rectangle rec = this.ClientRectangle;
            rec.Offset(4, 4);
            rec.Width -= 9;
            rec.Height -= 9;

            e.Graphics.DrawRectangle(SystemPens.ControlDark, rec);
        }

        /// <summary>
        /// Invalidates the whole control so the frame is redrawn at the new size.
        /// </summary>
        private void SelectorWindow_Resize(object sender, System.EventArgs e)
        {
            this.Invalidate();
        }

		/// <summary>
		/// Selects the node under the pointer for any mouse button, so a right-click makes that
		/// node the one the context menu's Popup handler inspects.
		/// </summary>
		private void treeView1_MouseDown(object sender, MouseEventArgs e)
		{
			TreeNode n = treeView1.GetNodeAt(e.X, e.Y);

			if (n != null)
				treeView1.SelectedNode = n;
		}


        /// <summary>
        /// Ignores an empty selection and top-level nodes. It is also called from the Enter key
        /// handler with null arguments, so it must not use sender or e.
        /// </summary>
        private void treeView1_DoubleClick(object sender, EventArgs e)
        {
            TreeNode tn = treeView1.SelectedNode;

            if (tn == null || tn.Parent == null)
                return;

            if (doubleClickHandler != null)
            {
                doubleClickHandler.Invoke(this, new SelectorEventArgs((LanverexObjectData)tn.Tag));
                // Brings focus back to this control after the subscribers have run.
                this.Focus();
            }
        }

        /// <summary>
        /// Starts a copy drag that carries the child node's Tag; category nodes cannot be dragged.
        /// </summary>
        private void treeView1_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNode tn = (TreeNode)e.Item;

            if (tn == null || tn.Parent == null)
                return;

            this.DoDragDrop(tn.Tag, DragDropEffects.Copy);
        }

		private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			showInfo(e.Node);
		}

		/// <summary>
		/// Saving SelectionFont before switching to largeFont lets the info text go back to the
		/// regular font. Tag is cast without a check, so every node, categories included, must
		/// carry a LanverexObjectData.
		/// </summary>
		private void showInfo(TreeNode treeNode)
		{
			richTextBox1.Text = "";
			richTextBox1.SelectionIndent = 5;
			Font aux = richTextBox1.SelectionFont;
			richTextBox1.SelectionFont = largeFont;
			richTextBox1.AppendText(treeNode.Text);
			richTextBox1.AppendText("\n");
			richTextBox1.SelectionFont = aux;
			richTextBox1.AppendText(((LanverexObjectData)treeNode.Tag).Info);
		}

		/// <summary>
		/// Suspends tree painting and empties both the tree and the info box; it must be paired
		/// with EndUpdate.
		/// </summary>
		public void BeginUpdate()
		{
			treeView1.BeginUpdate();
			Clear();
			beginUpdate = true;
		}

		/// <summary>
		/// Resumes painting, then selects and scrolls to the first top-level node, which also fills
		/// the info box through AfterSelect.
		/// </summary>
		public void EndUpdate()
		{
			beginUpdate = false;
			treeView1.EndUpdate();
			
			if (treeView1.Nodes != null && treeView1.Nodes.Count > 0)
			{
				treeView1.SelectedNode = treeView1.Nodes[0];
				treeView1.SelectedNode.EnsureVisible();
			}
		}

        /// <summary>
        /// The node key is objectData.Name and the displayed text is Desc; GetCategory looks nodes
        /// up by that key.
        /// </summary>
        public TreeNode AddCategory(LanverexObjectData objectData)
        {
            TreeNode tn = treeView1.Nodes.Add(objectData.Name, objectData.Desc);
            int idx = treeView1.Nodes.IndexOfKey(objectData.Name);
            tn.Tag = objectData;
            return tn;
        }

		public void AddObject(TreeNode categoryNode, LanverexObjectData objectData)
		{
			// The child's key is objectData.Name, which SelectObject searches for.
			TreeNode tn = categoryNode.Nodes.Add(objectData.Name, objectData.Desc);
			tn.Tag = objectData;
		}

        public void Clear()
        {
            richTextBox1.Clear();
            treeView1.Nodes.Clear();
        }

		/// <summary>
		/// Returns the top-level node keyed by objectData.Name, or null when there is none.
		/// </summary>
		public TreeNode GetCategory(LanverexObjectData objectData)
		{
			int index = treeView1.Nodes.IndexOfKey(objectData.Name);

			if (index < 0)
				return null;

			return treeView1.Nodes[objectData.Name];

		}

        /// <summary>
        /// The first match in category order is selected and the tree takes focus. A category's own
        /// name is never matched, so it returns false.
        /// </summary>
        public bool SelectObject(string sObjectName)
        {
            // Objects are searched one level below the categories
            int idx;
            foreach (TreeNode category in treeView1.Nodes)
            {
                idx = category.Nodes.IndexOfKey(sObjectName);
                if (idx >= 0)
                {
                    treeView1.SelectedNode = category.Nodes[idx];
                    treeView1.Select();
                    return true;
                }

            }
            return false;
        }

		/// <summary>
		/// Returns null when nothing is selected, when a category is selected, or when the Tag has
		/// another type.
		/// </summary>
		public LanverexObjectData GetSelectedObject()
		{
			TreeNode tn = treeView1.SelectedNode;

			if (tn == null)
				return null;

            if (tn.Parent == null)
                return null;

            if (tn.Tag is LanverexObjectData)
                return tn.Tag as LanverexObjectData;
			else
				return null;
		}

		/// <summary>
		/// Colors blue each child whose data Name is in sObjectList, and each category holding at
		/// least one such child; all other nodes in those categories turn black. E.g. the list
		/// {"X"} with X under category A turns X and A blue, while category B and its children
		/// become black. Categories without children keep their current color. An empty array
		/// resets everything, and a null list or an empty tree changes nothing.
		/// </summary>
		public void HighlightObjects(string [] sObjectList)
		{
			if (sObjectList == null || treeView1.Nodes.Count <= 0)
				return;

			if (sObjectList == null || sObjectList.Length == 0)
			{
				ResetHighlight();
				return;
			}

			List<string> list = new List<string>(sObjectList);
			bool categCheck;

            foreach (TreeNode categoryNode in treeView1.Nodes)
            {
                if (categoryNode.Nodes.Count > 0)
                {
                    categCheck = false;

                    foreach (TreeNode childNode in categoryNode.Nodes)
                    {
                        if (childNode.Tag is LanverexObjectData && (list.Contains(((LanverexObjectData)childNode.Tag).Name)))
                        {
                            childNode.ForeColor = Color.Blue;
                            categCheck = true;
                        }
                        else
                            childNode.ForeColor = Color.Black;
                    }
                    categoryNode.ForeColor = (categCheck ? Color.Blue : Color.Black);
                }
            }

            // With no active child control, the tree selection is cleared.
            if (ActiveControl == null)
                treeView1.SelectedNode = null;
		}

		/// <summary>
		/// Sets every category and child node back to black.
		/// </summary>
		private void ResetHighlight()
		{
            foreach (TreeNode categoryNode in treeView1.Nodes)
            {
                categoryNode.ForeColor = Color.Black;
                if (categoryNode.Nodes.Count > 0)
                    foreach (TreeNode childNode in categoryNode.Nodes)
                        childNode.ForeColor = Color.Black;
            }
		}

		private void treeView1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter in the tree acts like a double-click.
			if (e.KeyChar == (char)Keys.Return)
				treeView1_DoubleClick(null, null);
		}


		private void Selector_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// without a help manager the request is passed on to the subscribers
			if (helpManager == null)
			{
				if (helpRequestHandler != null)
					helpRequestHandler(this, hlpevent);
			}
			else
			{
				helpManager.ShowTopic(this, SL_Global.sHELPTOPIC);
				// Marking the request handled keeps it from bubbling up to parent controls.
				hlpevent.Handled = true;
			}
		}

		/// <summary>
		/// Puts the selected child's data object on the clipboard; it does nothing when copying is
		/// off or when a category or nothing is selected.
		/// </summary>
		public void EditCopy_Click (object sender, System.EventArgs e)
		{
			if (!bAllowCopy)
				return;

            TreeNode tn = treeView1.SelectedNode;

            if (tn == null || tn.Parent == null)
                return;

            Clipboard.SetDataObject((LanverexObjectData)tn.Tag);
		}

		private void contextMenu1_Popup(object sender, System.EventArgs e)
		{
			// Menu items are addressed by position, matching the order in InitializeComponent: 0
			// is Copy, 1 the separator, 2 Collapse All and 3 Expand All. Reordering the menu
			// breaks these indices.
			contextMenu1.MenuItems[0].Visible = bAllowCopy;
			contextMenu1.MenuItems[1].Visible = bAllowCopy;

            TreeNode tn = treeView1.SelectedNode;
			bool enable = (tn != null && tn.Parent != null);
            
			contextMenu1.MenuItems[0].Enabled = enable;

			bool expandEnabled, collapseEnabled;
			CollapseExpand_Enabled(out collapseEnabled, out expandEnabled);
			contextMenu1.MenuItems[2].Enabled = collapseEnabled;
			contextMenu1.MenuItems[3].Enabled = expandEnabled;
		}

		/// <summary>
		/// Same test as the one that enables the Copy menu item, offered to outside callers.
		/// </summary>
		public bool EditCopy_Enabled()
		{
            TreeNode tn = treeView1.SelectedNode;

            if (tn == null || tn.Parent == null)
                return false;

			return true;
		}

		/// <summary>
		/// Looks at top-level nodes only. Collapse is enabled when any of them is expanded, and
		/// expand when any is collapsed; e.g. one expanded and one collapsed node enable both. An
		/// empty tree disables both.
		/// </summary>
		public void CollapseExpand_Enabled(out bool bCollapseEnabled, out bool bExpandEnabled)
		{
			bCollapseEnabled = false;
			bExpandEnabled = false;
			if (treeView1.Nodes.Count == 0)
				return;

			bool bAllCollapsed = true;
			bool bAllExpanded = true;
			for (int i = 0; i < treeView1.Nodes.Count; i++)
			{
				if (treeView1.Nodes[i].IsExpanded)
					bAllCollapsed = false;
				else
					bAllExpanded = false;
			}

			bCollapseEnabled = !bAllCollapsed;
			bExpandEnabled = !bAllExpanded;
		}

		public void menuItemCollapse_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < treeView1.Nodes.Count; i++)
			{
				CollapseTree(treeView1.Nodes[i]);
			}
		}

		/// <summary>
		/// Expands each top-level subtree fully with painting suspended; the selection moves
		/// through each node and ends on the first.
		/// </summary>
		public void menuItemExpand_Click(object sender, System.EventArgs e)
		{
			treeView1.BeginUpdate();
			for (int i = 0; i < treeView1.Nodes.Count; i++)
			{
				treeView1.SelectedNode = treeView1.Nodes[i];
				treeView1.SelectedNode.ExpandAll();
			}
			treeView1.EndUpdate();
			treeView1.SelectedNode = treeView1.Nodes[0];
		}

		/// <summary>
		/// Collapses parentNode if it is expanded, then walks its children from last to first. Each
		/// child with children of its own is toggled and then recursed into, and the recursive call
		/// collapses it again if the toggle expanded it. So each such child ends collapsed whatever
		/// state it started in.
		/// </summary>
		private void CollapseTree(TreeNode parentNode)
		{
			if (parentNode.IsExpanded)
				parentNode.Toggle();
			for (int i = parentNode.Nodes.Count - 1; i >= 0; i--)
			{
				if (parentNode.Nodes[i].Nodes.Count > 0)
				{
					parentNode.Nodes[i].Toggle();
					CollapseTree(parentNode.Nodes[i]);
				}
			}
		}

		/// <summary>
		/// Read at use time by the Popup handler and by EditCopy_Click, so a change takes effect
		/// the next time the menu opens.
		/// </summary>
		public bool AllowCopy
		{
			get { return bAllowCopy; }
			set 
			{
				bAllowCopy = value;
			}
		}

		/// <summary>
		/// Write-only; once set, help requests show its topic instead of raising
		/// SelectorHelpRequestEvent.
		/// </summary>
		public HelpManager HelpManager
		{
			set { helpManager = value; }
		}

		public void SetLanguage()
		{
			// The LanguageManager is created on the first call and reused afterwards.
			if (languageManager == null)
				languageManager = new LanguageManager(this);

			languageManager.SetControlLanguage(this, this.contextMenu1);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
						components.Dispose();
				// Only the bold font this control created is disposed here; currentFont came from
				// the text box.
				if(largeFont != null)
						largeFont.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.contextMenuCopy = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemCollapse = new System.Windows.Forms.MenuItem();
			this.menuItemExpand = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// richTextBox1
			// 
			this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.richTextBox1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.richTextBox1.Location = new System.Drawing.Point(5, 171);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Horizontal;
			this.richTextBox1.Size = new System.Drawing.Size(238, 64);
			this.richTextBox1.TabIndex = 0;
			this.richTextBox1.TabStop = false;
			this.richTextBox1.Text = "";
			this.richTextBox1.HelpRequested += new System.Windows.Forms.HelpEventHandler(Selector_HelpRequested);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(5, 164);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(238, 7);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			this.splitter1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitter1_Paint);
			// 
			// treeView1
			// 
			this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView1.ContextMenu = this.contextMenu1;
			this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView1.HideSelection = false;
			this.treeView1.Location = new System.Drawing.Point(5, 5);
			this.treeView1.Name = "treeView1";
			this.treeView1.Size = new System.Drawing.Size(238, 159);
			this.treeView1.TabIndex = 2;
			this.treeView1.DoubleClick += new System.EventHandler(this.treeView1_DoubleClick);
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.treeView1_KeyPress);
			this.treeView1.HelpRequested += new System.Windows.Forms.HelpEventHandler(Selector_HelpRequested);
			this.treeView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeView1_ItemDrag);
			this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.contextMenuCopy,
			this.menuItem1,
			this.menuItemCollapse,
			this.menuItemExpand});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// contextMenuCopy
			// 
			this.contextMenuCopy.Index = 0;
			this.contextMenuCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.contextMenuCopy.Text = "&Copy";
			this.contextMenuCopy.Click += new System.EventHandler(this.EditCopy_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "-";
			// 
			// menuItemCollapse
			// 
			this.menuItemCollapse.Index = 2;
			this.menuItemCollapse.Text = "C&ollapse All";
			this.menuItemCollapse.Click += new System.EventHandler(this.menuItemCollapse_Click);
			// 
			// menuItemExpand
			// 
			this.menuItemExpand.Index = 3;
			this.menuItemExpand.Text = "&Expand All";
			this.menuItemExpand.Click += new System.EventHandler(this.menuItemExpand_Click);
			// 
			// SelectorWindow
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.treeView1,
				this.splitter1,
				this.richTextBox1});
			this.Name = "SelectorWindow";
			this.Padding = new System.Windows.Forms.Padding (5);
			this.Size = new System.Drawing.Size(248, 240);
			this.Resize += new System.EventHandler(this.SelectorWindow_Resize);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.SelectorWindow_Paint);
			this.ResumeLayout(false);
		}

		#endregion
	}
    
    /// <summary>
    /// Carries the double-clicked node's data to DoubleClickEvent subscribers.
    /// </summary>
    public class SelectorEventArgs : System.EventArgs
    {
        protected LanverexObjectData objectData;
        public SelectorEventArgs(LanverexObjectData objectData)
        {
            this.objectData = objectData;
        }
        public LanverexObjectData ObjectData { get { return objectData; } }
    }
}
