// Example for 013 (TalbeNor.dll): the TreeListView control, a list view showing a tree of nodes with columns.
// A window with three columns (Name, Type, Address) and a few nodes with children, the first card expanded.
// Expand or collapse a node with a click on its +/- button, a double click, or Ctrl+Right / Ctrl+Left;
// select a node with a click or the Up/Down keys. The title shows the selected node.
//   TreeListViewExample
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5;

class Program
{
    [STAThread]
    static void Main()
    {
        Form form = new Form { Text = "TreeListView", ClientSize = new Size(480, 260) };
        TreeListView tree = new TreeListView { Dock = DockStyle.Fill };
        tree.Columns.Add("Name", 200);
        tree.Columns.Add("Type", 120);
        tree.Columns.Add("Address", 100);

        TreeListView.Node root = tree.Nodes.Add("PCD2.M5540");
        root.Cells.Add("Controller");
        root.Cells.Add("S-Bus 10");
        TreeListView.Node card = root.AddChildNode("Slot 0");
        card.Cells.Add("PCD2.E110");
        card.Cells.Add("I 0");
        card.AddChildNode("Input 0").Cells.Add("Digital input");
        card.AddChildNode("Input 1").Cells.Add("Digital input");
        card = root.AddChildNode("Slot 1");
        card.Cells.Add("PCD2.A400");
        card.Cells.Add("O 16");
        card.AddChildNode("Output 16").Cells.Add("Digital output");
        card.AddChildNode("Output 17").Cells.Add("Digital output");
        root.Expanded = true;
        root.ChildNodes[0].Expanded = true;
        root.Selected = true;

        tree.SelectedIndexChanged += (s, e) => form.Text = "TreeListView" +
            (tree.SelectedItems.Count > 0 ? ": " + ((TreeListView.Node)tree.SelectedItems[0].Tag).Text : string.Empty);
        form.Controls.Add(tree);
        Application.Run(form);
    }
}
