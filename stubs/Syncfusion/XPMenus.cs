// Stand-in for Syncfusion.Windows.Forms.Tools.XPMenus (commercial menu/toolbar library, not available): bars and
// bar items that 013 and 025 use, shown as a MenuStrip (main menu bar) and ToolStrips on the form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools.XPMenus
{
	[Flags]
	public enum BarStyle
	{
		None = 0,
		AllowQuickCustomizing = 1,
		IsMainMenu = 2,
		DrawDragBorder = 4,
		RotateWhenVertical = 8,
		Visible = 16,
	}

	public class BarItem : Component
	{
		private readonly List<ToolStripItem> views = new List<ToolStripItem>();
		private string text = string.Empty;
		private string tooltip;
		private bool enabled = true;
		private bool isChecked;

		public event EventHandler Click;
		public event EventHandler UpdateUI;

		public string ID { get; set; }
		public int CategoryIndex { get; set; }
		public Font CustomTextFont { get; set; }
		public int ImageIndex { get; set; } = -1;
		public Shortcut Shortcut { get; set; }

		public string Text { get => text; set { text = value; Update(v => v.Text = value); } }
		public string Tooltip { get => tooltip; set { tooltip = value; Update(v => v.ToolTipText = value); } }
		public bool Enabled { get => enabled; set { enabled = value; Update(v => v.Enabled = value); } }
		public bool Checked
		{
			get => isChecked;
			set { isChecked = value; Update(v => { if (v is ToolStripMenuItem m) m.Checked = value; else if (v is ToolStripButton b) b.Checked = value; }); }
		}

		private void Update(Action<ToolStripItem> action) => views.ForEach(action);

		public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

		public void PerformUpdateUI() => UpdateUI?.Invoke(this, EventArgs.Empty);

		/// <summary>Makes the menu or toolbar entry that shows this item.</summary>
		internal virtual ToolStripItem CreateView(bool menu, ImageList images)
		{
			ToolStripItem view = menu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
			view.Text = text;
			view.ToolTipText = tooltip;
			view.Enabled = enabled;
			if (CustomTextFont != null) view.Font = CustomTextFont;
			if (images != null && ImageIndex >= 0 && ImageIndex < images.Images.Count)
			{
				view.Image = images.Images[ImageIndex];
				if (!menu) view.DisplayStyle = ToolStripItemDisplayStyle.Image;
			}
			if (view is ToolStripMenuItem menuItem)
			{
				menuItem.Checked = isChecked;
				if (Shortcut != Shortcut.None) menuItem.ShortcutKeys = (Keys)Shortcut;
			}
			view.Click += (s, e) => PerformClick();
			views.Add(view);
			return view;
		}
	}

	public class ParentBarItem : BarItem
	{
		public List<BarItem> Items { get; } = new List<BarItem>();
		public List<int> SeparatorIndices { get; } = new List<int>();
		public bool UpdateUIMFCStyle { get; set; }

		internal override ToolStripItem CreateView(bool menu, ImageList images)
		{
			var view = (ToolStripMenuItem)base.CreateView(true, images);
			for (int i = 0; i < Items.Count; i++)
			{
				if (SeparatorIndices.Contains(i) && i > 0) view.DropDownItems.Add(new ToolStripSeparator());
				view.DropDownItems.Add(Items[i].CreateView(true, images));
			}
			// the entries ask for their state when the menu opens
			view.DropDownOpening += (s, e) => Items.ForEach(item => item.PerformUpdateUI());
			return view;
		}
	}

	public class Bar
	{
		public Bar(MainFrameBarManager manager, string name)
		{
			Manager = manager;
			BarName = name;
			Caption = name;
		}
		public bool AllowCustomizing { get; set; }
		public string BarName { get; set; }
		public BarStyle BarStyle { get; set; } = BarStyle.Visible;
		public string Caption { get; set; }
		public List<BarItem> Items { get; } = new List<BarItem>();
		public MainFrameBarManager Manager { get; set; }
	}

	/// <summary>
	/// Holds the bars of a form. EndInit puts them on the form: the main-menu bar as the form's MenuStrip,
	/// the others as ToolStrips. While the application is idle the toolbar entries get UpdateUI.
	/// </summary>
	public class MainFrameBarManager : Component, ISupportInitialize
	{
		private readonly List<BarItem> toolbarItems = new List<BarItem>();

		public MainFrameBarManager() { }
		public MainFrameBarManager(Form form) { Form = form; }

		public bool AllowUserRenaming { get; set; }
		public MemoryStream BarPositionInfo { get; set; }
		public List<Bar> Bars { get; } = new List<Bar>();
		public StringCollection Categories { get; } = new StringCollection();
		public string CurrentBaseFormType { get; set; }
		public bool EnableCustomizing { get; set; }
		public Font Font { get; set; }
		public Form Form { get; set; }
		public ImageList ImageList { get; set; }
		/// <summary>Every item of every bar (callers read it as an ArrayList).</summary>
		public ArrayList Items { get; } = new ArrayList();
		public bool ResetCustomization { get; set; }
		public bool ShowItemsInCustomizationDialog { get; set; }
		public VisualStyle Style { get; set; }

		public void BeginInit() { }

		public void EndInit()
		{
			if (Form == null) return;
			var strips = new List<ToolStrip>();
			foreach (Bar bar in Bars)
			{
				if ((bar.BarStyle & BarStyle.Visible) == 0) continue;
				bool isMenu = (bar.BarStyle & BarStyle.IsMainMenu) != 0;
				ToolStrip strip = isMenu ? new MenuStrip() : new ToolStrip();
				strip.Name = bar.BarName;
				if (Font != null) strip.Font = Font;
				foreach (BarItem item in bar.Items)
				{
					strip.Items.Add(item.CreateView(isMenu || item is ParentBarItem, ImageList));
					if (!isMenu) toolbarItems.Add(item);
				}
				if (isMenu) Form.MainMenuStrip = (MenuStrip)strip;
				strips.Add(strip);
			}
			// the first bar ends up on top
			for (int i = strips.Count - 1; i >= 0; i--)
			{
				strips[i].Dock = DockStyle.Top;
				Form.Controls.Add(strips[i]);
			}
			if (toolbarItems.Count > 0)
			{
				Application.Idle += OnIdle;
				Form.Disposed += (s, e) => Application.Idle -= OnIdle;
			}
		}

		private void OnIdle(object sender, EventArgs e) => toolbarItems.ForEach(item => item.PerformUpdateUI());
	}
}
