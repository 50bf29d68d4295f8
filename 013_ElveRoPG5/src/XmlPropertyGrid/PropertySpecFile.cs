/*
 * Adds a file name property kind to the XML property grid. PropertySpecFile registers the property
 * as a string edited by FileNameEditor. When the editor runs, it finds the spec in the
 * PropertyTable by the property's display name and shows an OpenFileDialog built from that spec's
 * FileDialogParameters. FileDialogParameters holds the dialog title, filter and existence check;
 * it refuses empty text and reads the check flag from text. The dialog owner is a static field
 * shared by all editors.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>PropertySpec class used for file name property type</summary>
	public class PropertySpecFile : PropertySpec
	{
		/// <summary>File dialog box parameters</summary>
		public FileDialogParameters dialogParameters;

		/// <summary>PropertySpecFile constructor</summary>
		public PropertySpecFile()
		{
			dialogParameters = new FileDialogParameters();
		}

		/// <summary>Register a string type property</summary>
		public override void RegisterProperty()
		{
			sDotNetType = typeof(string).AssemblyQualifiedName;
			defaultValue = sDefaultValue;

			EditorTypeName = typeof(FileNameEditor).AssemblyQualifiedName;

			// A hidden property returns with only Browsable(No) and keeps its editor name.
			if(!bVisible) {attributes = new Attribute[]{BrowsableAttribute.No}; return;}
			// A read-only property has its editor name cleared as well as being marked ReadOnly.
			if(bReadOnly) {EditorTypeName = string.Empty;attributes = new Attribute[]{ReadOnlyAttribute.Yes};}
		}
	}

	///<summary>FileDialogParameter Class used to setup a file dialog box parameters</summary>
	public class FileDialogParameters
	{
		///<summary>Window title</summary>
		private string sWindowTitle;

		///<summary>Dialog box composition filter</summary>
		private string sFilter;

		///<summary>Test File exist</summary>
		private bool bCheckFileExists;

		///<summary>Constructor</summary>
		public FileDialogParameters()
		{
			sWindowTitle = XPG_Global.sOPENFILE_TITLE;
			sFilter = XPG_Global.sOPENFILE_FILTER;
			// Defaults: a generic title, a filter that lists all files, and the existence check
			// on.
			bCheckFileExists = true;
		}

		/// <summary>WindowTitle accessor</summary>
		public string WindowTitle
		{
			get {return sWindowTitle;}
			set
			{
				// Null or empty text is ignored and the previous title kept, so the title is never
				// empty.
				if(value != null && value != String.Empty)sWindowTitle = value;
				else Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, "Info: title may not be an empty string.");
			}
		}

		/// <summary>Filter accessor</summary>
		public string Filter
		{
			get {return sFilter;}
			set
			{
				// The same rule applies to the filter, so it always holds a non-empty value.
				if(value != null && value != String.Empty)sFilter = value;
				else Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, "Warning: filter may not be an empty string.");
			}
		}

		/// <summary>CheckFileExists accessor</summary>
		public bool CheckFileExists
		{
			get {return bCheckFileExists;}
			set {bCheckFileExists = value;}
		}

		/// <summary>SetCheckFileExists</summary>
		public void SetCheckFileExists(string sFileExists)
		{
			// Only these exact spellings are accepted; "TRUE", "yes" or null fall through to the
			// last branch.
			if(sFileExists == "True" || sFileExists == "true" || sFileExists == "1")
			{
				bCheckFileExists = true;
			} else if(sFileExists == "False" || sFileExists == "false" || sFileExists == "0")
			{
				bCheckFileExists = false;
			} else
			{
				Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, "Info: file exist check flag is not valid => set by default to false");
				// Unrecognised text turns the check off rather than keeping the previous setting.
				bCheckFileExists = false;
			}
		}
	}

	/// <summary>Editor for file name</summary>
	public class FileNameEditor : UITypeEditor
	{
		/// <summary>parent window</summary>
		public static IWin32Window parent;

		/// <summary>Return editing style</summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{ 
			// Modal editing makes the grid offer a button that calls EditValue.
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>Return if is Paint supported (enable/disable Paint button)</summary>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}

		/// <summary>Edit value</summary>
		public override object EditValue(ITypeDescriptorContext context,System.IServiceProvider provider, object value)
		{
			// check if we use a string
			if (value.GetType() != typeof(string)) return value;

			// context.Instance must be a PropertyTable, or this cast throws. The spec is then
			// looked up by the property's display name, and a spec of another kind makes EditValue
			// return the value unchanged.
			PropertyTable table = (PropertyTable)context.Instance;

			// get the propertyspec for this property
			string sPropertyName = context.PropertyDescriptor.DisplayName;
			// get the index of this property
			int i = table.Properties.IndexOf(sPropertyName);
			// get the propertyspec for this property
			PropertySpecFile spec = table.Properties[i] as PropertySpecFile;

			// if we have found the property spec
			if (spec != null)
			{
				// create an open file dialog box
				using (OpenFileDialog dlg = new OpenFileDialog())
				{
				// set window title
				dlg.Title = spec.dialogParameters.WindowTitle;
				// set the default filename
				dlg.FileName = (string)value;
				// set dialog box filter
				dlg.Filter = spec.dialogParameters.Filter;
				// check if file exist
				dlg.CheckFileExists = spec.dialogParameters.CheckFileExists;
				// show dialog
				dlg.ShowDialog(parent);
				// return the file name
				return dlg.FileName;
				}
			} else
			{
				// return the orignal value
				return value;
			}
		}
	}
}
