using System.Linq;
using System.Windows.Forms;
using ElveRo.PG5;
using Xunit;

namespace ElveRo.Tests.PG5Lib
{
    /// <summary>The TreeListView control of 013 as a program uses it: built, filled with nodes, expanded and collapsed.</summary>
    public class TreeListViewTests
    {
        private static string[] Rows(TreeListView tree) =>
            tree.Items.Cast<ListViewItem>().Select(i => ((TreeListView.Node)i.Tag).Text).ToArray();

        [Fact]
        public void ExpandingAndCollapsingANodeShowsAndHidesTheRowsOfItsChildren()
        {
            using (Form form = new Form())
            {
                TreeListView tree = new TreeListView { Dock = DockStyle.Fill };
                tree.Columns.Add("Name", 150);
                tree.Columns.Add("Type", 100);
                form.Controls.Add(tree);
                form.Show();

                TreeListView.Node root = tree.Nodes.Add("PCD2.M5540");
                TreeListView.Node slot0 = root.AddChildNode("Slot 0");
                slot0.AddChildNode("Input 0").Cells.Add("Digital input");
                slot0.AddChildNode("Input 1").Cells.Add("Digital input");
                TreeListView.Node slot1 = root.AddChildNode("Slot 1");
                slot1.AddChildNode("Output 16").Cells.Add("Digital output");
                Assert.Equal(new[] { "PCD2.M5540" }, Rows(tree));

                root.Expanded = true;
                slot1.Selected = true;
                Assert.Equal(new[] { "PCD2.M5540", "Slot 0", "Slot 1" }, Rows(tree));

                // the rows of the children come after their node; the focus stays on its node
                slot0.Expanded = true;
                Assert.Equal(new[] { "PCD2.M5540", "Slot 0", "Input 0", "Input 1", "Slot 1" }, Rows(tree));
                Assert.Equal("Digital input", ((TreeListView.Node)tree.Items[3].Tag).Cells[2].Text);
                Assert.Same(slot1, tree.FocusedNode);

                slot0.Expanded = false;
                Assert.Equal(new[] { "PCD2.M5540", "Slot 0", "Slot 1" }, Rows(tree));
                Assert.Null(slot0.ChildNodes[0].Item);
                Assert.Same(slot1, tree.FocusedNode);

                // a child added to an expanded node gets its row under that node, before the node's next sibling
                slot0.Expanded = true;
                slot0.AddChildNode("Input 2");
                Assert.Equal(new[] { "PCD2.M5540", "Slot 0", "Input 0", "Input 1", "Input 2", "Slot 1" }, Rows(tree));
                Assert.Same(slot1, tree.GetNextVisibleSiblingNode(slot0));
            }
        }
    }
}
