// Stand-in for Syncfusion.Windows.Forms / Syncfusion.Windows.Forms.Tools (commercial control library, not available):
// the docking manager, caption buttons and text/combo boxes that 013, 025 and 027 use, built on plain Windows Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
	public enum VisualStyle { Default, Office2003 }
}

namespace Syncfusion.Windows.Forms.Tools
{
	public enum DockingStyle { Top, Bottom, Left, Right, Fill, Tabbed, None }

	public enum CaptionButtonType { Close, Pin, Maximize, Restore, Menu, Custom }

	public class CaptionButton
	{
		public CaptionButton(CaptionButtonType type, string name)
		{
			Type = type;
			Name = name;
		}
		public CaptionButtonType Type { get; }
		public string Name { get; }
	}

	public class CaptionButtonsCollection : List<CaptionButton>
	{
		/// <summary>Adds the buttons of <paramref name="other"/> not yet in this collection.</summary>
		public void MergeWith(CaptionButtonsCollection other, bool replace)
		{
			foreach (CaptionButton button in other)
			{
				int index = FindIndex(b => b.Type == button.Type);
				if (index < 0) Add(button);
				else if (replace) this[index] = button;
			}
		}
	}

	public class DockAllowEventArgs : CancelEventArgs
	{
		public DockAllowEventArgs(Control dragControl, DockingStyle dockStyle, Control targetControl)
		{
			DragControl = dragControl;
			DockStyle = dockStyle;
			TargetControl = targetControl;
		}
		public Control DragControl { get; }
		public DockingStyle DockStyle { get; }
		public Control TargetControl { get; }
	}

	public delegate void DockAllowEventHandler(object sender, DockAllowEventArgs arg);

	/// <summary>
	/// Docks controls at the right side of the host control in a panel with a caption (the dock label).
	/// </summary>
	public class DockingManager : Component, ISupportInitialize
	{
		private readonly Dictionary<Control, Panel> panels = new Dictionary<Control, Panel>();
		private readonly List<Control> docked = new List<Control>();

		public DockingManager() { }
		public DockingManager(IContainer container) { container?.Add(this); }

		public event DockAllowEventHandler DockAllow;

		public Font ActiveCaptionFont { get; set; } = Control.DefaultFont;
		public Font InActiveCaptionFont { get; set; } = Control.DefaultFont;
		public MemoryStream DockLayoutStream { get; set; }
		public bool EnableContextMenu { get; set; }
		public ContainerControl HostControl { get; set; }
		public bool MenuButtonEnabled { get; set; }
		public bool PersistState { get; set; }
		public bool ShowIconInAutoHideContextMenu { get; set; }
		public VisualStyle VisualStyle { get; set; }
		public CaptionButtonsCollection CaptionButtons { get; } = new CaptionButtonsCollection();

		/// <summary>The docked controls.</summary>
		public IEnumerator Controls => docked.ToArray().GetEnumerator();

		public void BeginInit() { }
		public void EndInit() { }

		private Panel PanelOf(Control control)
		{
			if (!panels.TryGetValue(control, out Panel panel))
			{
				panel = new Panel { Dock = DockStyle.Right, Width = Math.Max(control.Width, 200) };
				panel.Controls.Add(new Label { Dock = DockStyle.Top, Height = 20, Font = ActiveCaptionFont, BorderStyle = BorderStyle.FixedSingle });
				panels[control] = panel;
			}
			return panel;
		}

		// the caption is the panel's label (once docked, the control comes first in the panel's controls)
		private Control CaptionOf(Control control)
		{
			foreach (Control child in PanelOf(control).Controls)
				if (child != control)
					return child;
			return null;
		}

		public void SetDockLabel(Control control, string label) => CaptionOf(control).Text = label;

		public string GetDockLabel(Control control) => CaptionOf(control).Text;

		public void SetCustomCaptionButtons(Control control, CaptionButtonsCollection buttons) { }

		public void SetEnableDocking(Control control, bool enable)
		{
			Panel panel = PanelOf(control);
			if (!enable)
			{
				docked.Remove(control);
				panel.Parent?.Controls.Remove(panel);
				return;
			}
			var args = new DockAllowEventArgs(control, DockingStyle.Right, HostControl);
			DockAllow?.Invoke(this, args);
			if (args.Cancel || docked.Contains(control))
				return;
			control.Dock = DockStyle.Fill;
			panel.Controls.Add(control);
			panel.Controls.SetChildIndex(control, 0);
			HostControl?.Controls.Add(panel);
			docked.Add(control);
		}

		public void SetDockVisibility(Control control, bool visible) => PanelOf(control).Visible = visible;

		public void ActivateControl(Control control) => control.Focus();

		public bool GetAutoHideMode(Control control) => false;

		// --- used by 025's MainForm: docks a control on one side of the host, with its width or height ---
		public void DockControl(Control control, Control host, DockingStyle style, int size)
		{
			Panel panel = PanelOf(control);
			switch (style)
			{
				case DockingStyle.Left: panel.Dock = DockStyle.Left; panel.Width = size; break;
				case DockingStyle.Top: panel.Dock = DockStyle.Top; panel.Height = size; break;
				case DockingStyle.Bottom: panel.Dock = DockStyle.Bottom; panel.Height = size; break;
				default: panel.Dock = DockStyle.Right; panel.Width = size; break;
			}
			if (HostControl == null)
				HostControl = host as ContainerControl;
			SetEnableDocking(control, true);
		}
	}

	public class TextBoxExt : TextBox, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
	}

	/// <summary>A text box that takes whole numbers between MinValue and MaxValue.</summary>
	public class IntegerTextBox : TextBoxExt
	{
		public long MinValue { get; set; } = long.MinValue;
		public long MaxValue { get; set; } = long.MaxValue;
		public bool NegativeInputPendingOnSelectAll { get; set; }
		public string NullString { get; set; } = string.Empty;
		public string NumberGroupSeparator { get; set; } = string.Empty;

		public long IntegerValue
		{
			get
			{
				string text = NumberGroupSeparator.Length > 0 ? Text.Replace(NumberGroupSeparator, "") : Text;
				return long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long value) ? value : 0;
			}
			set { Text = value.ToString(CultureInfo.InvariantCulture); }
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && !(e.KeyChar == '-' && MinValue < 0))
				e.Handled = true;
			base.OnKeyPress(e);
		}
	}

	/// <summary>A combo box listing the installed font families.</summary>
	public class FontComboBox : ComboBox
	{
		public FontComboBox()
		{
			using (var fonts = new InstalledFontCollection())
				foreach (FontFamily family in fonts.Families)
					Items.Add(family.Name);
		}

		public override string Text
		{
			get => base.Text;
			set
			{
				int index = FindStringExact(value);
				if (index >= 0) SelectedIndex = index;
				else base.Text = value;
			}
		}
	}
}
