/*
 * Wraps a PropertyGrid and a heading label in a user control and hands all XML property handling
 * to an XMLPropertiesManager built in the constructor. The manager calls back through two
 * delegates: one puts a property object into the grid, the other reports a changed XmlElement,
 * which is raised as PropertyValueChanged and then validated at once. Validation passes the
 * label's text and Tag, as set by SetProperties, to the manager and raises ValidationErrorHandler
 * only when errors come back. The Set Default menu item resets one property or a whole category
 * and reloads the grid from the manager.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.Messages;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;
using static ElveRo.PG5.XmlPropertyGrid.XPG_Global;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>Summary description for XmlPropertyGrid.</summary>
	[ToolboxBitmap(typeof(Bitmap))]
	public class XmlPropertyGrid : System.Windows.Forms.UserControl,ILanguage
	{
		public delegate void DelegateValidationErrorHandler(object sender , PropertyValidationErrorEventArgs e);
		public delegate void DelegatePropertyValueChanged(object sender, XmlPropertyChangedEventArgs e);

		private System.ComponentModel.Container components = null;
		public PropertyGrid property_Grid;
		public Label label_Item;
		private ContextMenu contextMenuPropGrid;
		private MenuItem menuItemSetDefault;
		public XMLPropertiesManager xPropManager;
		private LanguageManager languageManager;
		private HelpManager helpManager;

		public event DelegatePropertyValueChanged PropertyValueChanged;

		/// <summary>
		/// Clean up any resources being used
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>Required method for Designer support </summary>
		private void InitializeComponent()
		{
			this.property_Grid = new System.Windows.Forms.PropertyGrid();
			this.contextMenuPropGrid = new System.Windows.Forms.ContextMenu();
			this.menuItemSetDefault = new System.Windows.Forms.MenuItem();
			this.label_Item = new System.Windows.Forms.Label();
			this.SuspendLayout();
			this.property_Grid.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.property_Grid.ContextMenu = this.contextMenuPropGrid;
			this.property_Grid.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.property_Grid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.property_Grid.Location = new System.Drawing.Point(4, 25);
			this.property_Grid.Name = "property_Grid";
			this.property_Grid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.property_Grid.Size = new System.Drawing.Size(264, 211);
			this.property_Grid.TabIndex = 0;
			this.property_Grid.ToolbarVisible = false;
			this.contextMenuPropGrid.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								 this.menuItemSetDefault});
			this.contextMenuPropGrid.Popup += new System.EventHandler(this.contextMenuPropGrid_Popup);
			this.menuItemSetDefault.Index = 0;
			this.menuItemSetDefault.Text = "&Set Default";
			this.menuItemSetDefault.Click += new System.EventHandler(this.menuItemSetDefault_Click);
			this.label_Item.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.label_Item.BackColor = System.Drawing.SystemColors.Window;
			this.label_Item.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label_Item.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_Item.Location = new System.Drawing.Point(4, 4);
			this.label_Item.Name = "label_Item";
			this.label_Item.Size = new System.Drawing.Size(264, 16);
			this.label_Item.TabIndex = 1;
			this.Controls.Add(this.label_Item);
			this.Controls.Add(this.property_Grid);
			this.Name = "XmlPropertyGrid";
			this.Size = new System.Drawing.Size(272, 240);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.propertyGrid_HelpRequested);
			this.Validating += new System.ComponentModel.CancelEventHandler(this.propertyGrid_Validating);
			this.ResumeLayout(false);

		}
		#endregion

		public event DelegateValidationErrorHandler ValidationErrorHandler;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public XmlPropertyGrid()
		{
			InitializeComponent();
			// This must follow InitializeComponent, because property_Grid is only created there
			// and the manager is built around it.
			this.xPropManager = new XMLPropertiesManager(this.property_Grid);
			xPropManager.gridHandle						 = this;
			// The manager draws through these callbacks, so grid refreshes and change
			// notifications all pass back through this control.
			xPropManager.RefreshGrid					 = new XMLPropertiesManager.RefreshGridDelegate(RefreshGrid);
			xPropManager.PropertyValueUpdate			 = new XMLPropertiesManager.PropertyValueUpdateDelegate(PropertyValueHasBeenChanged);
		}

		public bool CanUndo
		{
			get
			{
				return xPropManager.CanUndo;
			}
		}

		public bool CanRedo
		{
			get
			{
				return xPropManager.CanRedo;
			}
		}

		public HelpManager HelpManager
		{
			get
			{
				return helpManager;
			}
			set
			{
				// The value is kept even when there is no manager yet, so the getter still returns
				// it.
				helpManager  = value;
				if ( xPropManager == null ) return;
				xPropManager.HelpManager = helpManager;
			}
		}

		public void SetProperties(string sObjectName,XmlElement xProperties)
		{
			SetProperties(sObjectName,string.Empty,xProperties,null,string.Empty,false);
		}
		
		public void SetProperties(string sObjectName,XmlElement xProperties,bool bReadOnly)
		{
			SetProperties(sObjectName,string.Empty,xProperties,null,string.Empty,bReadOnly);
		}

		public void SetProperties(string sObjectName,string sObjectLocation,XmlElement xProperties,XmlElement xDevice,string sDeviceFilePath)
		{
			SetProperties(sObjectName,sObjectLocation,xProperties,xDevice,sDeviceFilePath,false);
		}
		
		/// <summary>
		/// The label text keeps the object name and its Tag keeps the slot path;
		/// propertyGrid_Validating reads both back. The shorter overloads pass an empty path, a
		/// null device, an empty file path and, unless given, false for read-only.
		/// </summary>
		public void SetProperties(
			string sObjectName,
			string sCurrentSlotFullPath,
			XmlElement xProperties,
			XmlElement xDevice,
			string sDeviceFilePath,
			bool bReadOnly
			)
		{
			this.label_Item.Text = sObjectName;
			this.label_Item.Tag  = sCurrentSlotFullPath;
			this.xPropManager.SetXMLRootElement(xProperties,bReadOnly,sObjectName,xDevice,sCurrentSlotFullPath,sDeviceFilePath);
		}
		
		public void Undo()
		{
			this.xPropManager.Undo();
			// The grid is handed the manager's ObjectForGrid again so it shows the values that
			// Undo restored.
			this.property_Grid.SelectedObject = this.xPropManager.ObjectForGrid;
		}

		public void Redo()
		{
			this.xPropManager.Redo();
			this.property_Grid.SelectedObject = this.xPropManager.ObjectForGrid;
		}

		public void SetFocus()
		{
			property_Grid.Focus();
		}

		private void RefreshGrid(object objectProperties)
		{
			// the property table filled anew for another object: Mono's grid ignores the same object set again
			if (objectProperties != null && objectProperties == this.property_Grid.SelectedObject)
				this.property_Grid.SelectedObjects = new object[] { objectProperties };
			else
				this.property_Grid.SelectedObject = objectProperties;
		}

		private void PropertyValueHasBeenChanged(XmlElement xProperty)
		{
			if ( this.PropertyValueChanged != null )
			{
				// The event is raised before validation, so handlers see the new value before any
				// errors for it are reported.
				this.PropertyValueChanged(this,new XmlPropertyChangedEventArgs(xProperty));
			}
			// Mono raises no Validating when the focus goes from the grid to a view: the new value is validated at once
			propertyGrid_Validating(this,new System.ComponentModel.CancelEventArgs());
		}

		#region Events
		private void propertyGrid_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			// With no help manager the request is left unhandled, so WinForms passes it on to the
			// parent control.
			if ( this.helpManager == null ) return;
			helpManager.ShowTopic(this,XPG_Global.sHELPTOPIC);
			hlpevent.Handled = true;
		}

		private void propertyGrid_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if ( xPropManager != null )
			{
				// A null list means no errors, and errors are dropped when no handler is attached.
				MessageList errors = xPropManager.ValidationRequest(label_Item.Text,(string) label_Item.Tag);
				if (errors != null && ValidationErrorHandler != null)
				{
					PropertyValidationErrorEventArgs eventArgs = new PropertyValidationErrorEventArgs(errors);
					this.ValidationErrorHandler(this,eventArgs);
				}
			}
		}

		private void menuItemSetDefault_Click(object sender, System.EventArgs e)
		{
			// A click with nothing selected, or with no manager, does nothing.
			GridItem gridItem = this.property_Grid.SelectedGridItem;
			if (gridItem == null || xPropManager == null)
				return;

			// If sel grid item is a Property
			if ( gridItem.GridItemType == GridItemType.Property )
			{
				// The grid item's label is the key the manager uses to find the property or
				// category.
				this.xPropManager.SetDefaultValue(gridItem.Label);
				this.property_Grid.SelectedObject = this.xPropManager.ObjectForGrid;
			}
			// If sel grid item is a category
			else if ( gridItem.GridItemType == GridItemType.Category )
			{
				this.xPropManager.SetDefaultValueToCategory(gridItem.Label);
				this.property_Grid.SelectedObject = this.xPropManager.ObjectForGrid;
			}
		}

		private void contextMenuPropGrid_Popup(object sender, System.EventArgs e)
		{
			// A read-only grid disables the item whatever is selected.
			if ( xPropManager.GeneralReadOnly == true )
			{
				this.menuItemSetDefault.Enabled = false;
				return;
			}
			
			GridItem gridItem = this.property_Grid.SelectedGridItem;
			if (gridItem == null || xPropManager == null)
			{
				this.menuItemSetDefault.Enabled = false;
				return;
			}
			
			// If sel grid item is a Property
			if ( gridItem.GridItemType == GridItemType.Property )
			{
				// The item is enabled only when the selected property or category is not
				// read-only. Other item types leave Enabled as it was at the last popup.
				this.menuItemSetDefault.Enabled = !this.xPropManager.PropertyIsReadOnly(gridItem.Label);
			}
				// If sel grid item is a category
			else if ( gridItem.GridItemType == GridItemType.Category )
			{
				this.menuItemSetDefault.Enabled = !this.xPropManager.CategoryIsReadOnly(gridItem.Label);
			}
		}		

		#endregion

		public void SetLanguage()
		{
			// The LanguageManager is created on the first call and reused afterwards.
			if( languageManager == null )
				languageManager = new LanguageManager(this);
			languageManager.SetControlLanguage(this);
			if( xPropManager != null )
				xPropManager.SetLanguage();
		}
	}
}
