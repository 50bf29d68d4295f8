/*
 * Supplies property-grid specs for integer and folder properties. PropertySpecInt turns its string
 * settings into an int grid entry that converts input through Int32LimitedConverter, which rejects
 * numbers outside its static iMinValue to iMaxValue bounds. IntRange stores limits as strings but
 * forces them to valid int text. PropertySpecFolder registers a string entry edited by
 * FolderEditor, which opens a folder dialog set up from the spec's description and
 * FolderBrowserParameters. SetDefaultValue and SetValue must run before RegisterProperty, which
 * copies sDefaultValue and reads bValueDefined.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using System.Diagnostics;
using System.Drawing.Design;
using System.ComponentModel.Design;


namespace ElveRo.PG5.XmlPropertyGrid
{
    public class PropertySpecInt : PropertySpec
    {
        /// <summary>
        /// Holds this property's limits as int-validated strings.
        /// </summary>
        public IntRange range;

        public PropertySpecInt() : base()
        {
            range = new IntRange();
        }

        /// <summary>
        /// Falls back to the default only when no SetValue call parsed a valid int. Hidden wins
        /// over read-only: a hidden, read-only property gets only BrowsableAttribute.No. A visible,
        /// writable property keeps whatever attributes it already had.
        /// </summary>
        public override void RegisterProperty()
        {
            sDotNetType = typeof(int).AssemblyQualifiedName;
            defaultValue = sDefaultValue;
            if (!bValueDefined)
            {
                sValue = sDefaultValue;
            }
            ConverterTypeName = typeof(Int32LimitedConverter).AssemblyQualifiedName;

            if (!bVisible)
            {
                this.attributes = new Attribute[] { BrowsableAttribute.No };
            }
            else if (bReadOnly)
            {
                this.attributes = new Attribute[] { ReadOnlyAttribute.Yes, BrowsableAttribute.Yes };
            }
        }

        /// <summary>
        /// Invalid text such as "abc" is stored as "0". The warning is suppressed for read-only
        /// properties, so bReadOnly must be set before this call for that to apply.
        /// </summary>
        public override void SetDefaultValue(string sDefaultValue)
        {
            int iDefaultValue = 0;
            try
            {
                iDefaultValue = Int32.Parse(sDefaultValue);
            }
            catch
            {
                if (!bReadOnly)
                {
                    Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning,
                                      String.Format("Warning: '{0}' default value is not valid.", this.Name));
                }
            }
            base.SetDefaultValue(iDefaultValue.ToString());
        }
        /// <summary>
        /// Invalid text is stored as "0" but leaves bValueDefined unchanged. Unless an earlier call
        /// succeeded, RegisterProperty then replaces the value with the default.
        /// </summary>
        public override void SetValue(string sValue)
        {
            int iValue = 0;
            try
            {
                iValue = Int32.Parse(sValue);
                // Set only after the parse succeeds.
                bValueDefined = true;
            }       
            catch
            {
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning,
                                  String.Format("Warning: '{0}' value is not valid.", this.Name));
            }
            base.SetValue(iValue.ToString());
        }
    }

    public class IntRange : Range
    {
        public IntRange()
            : base()
        {
            // Defaults to the full int range, written as strings.
            sMin = Int32.MinValue.ToString();
            sMax = Int32.MaxValue.ToString();
        }

        /// <summary>
        /// Returns Int32.MinValue when sMin is not valid int text.
        /// </summary>
        public int GetMin()
        {
            int minValue = Int32.MinValue;
            try
            {
                minValue = Int32.Parse(sMin);
            }
            catch
            {
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo,
                                  "Info: specified min value (string) not valid.");
            }
            return minValue;
        }

        /// <summary>
        /// Returns Int32.MaxValue when sMax is not valid int text.
        /// </summary>
        public int GetMax()
        {
            int maxValue = Int32.MaxValue;
            try
            {
                maxValue = Int32.Parse(sMax);
            }
            catch
            {
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo,
                                  "Info: specified max value (string) not valid.");
            }
            return maxValue;
        }

        /// <summary>
        /// Normalises the stored text: "ten" becomes "-2147483648" and " 5" becomes "5". Only the
        /// setter is overridden; the getter is inherited.
        /// </summary>
        public override string Min
        {
            set
            {
                int iMin = Int32.MinValue;
                try
                {
                    iMin = Int32.Parse(value);
                }
                catch
                {
                    Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo,
                                      "Info: specified min value (string) not valid.");
                }
                base.Min = iMin.ToString();
            }
        }

        /// <summary>
        /// Works like Min, but invalid text becomes Int32.MaxValue.
        /// </summary>
        public override string Max
        {
            set
            {
                int iMax = Int32.MaxValue;
                try
                {
                    iMax = Int32.Parse(value);
                }
                catch
                {
                    Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo,
                                      "Info: specified max value (string) not valid.");
                }
                base.Max = iMax.ToString();
            }
        }
    }

    /// <summary>
    /// The bounds are static, so every property using this converter shares them. Until they are
    /// assigned, both are 0 and only 0 is accepted. With bounds 1 to 10, "12" converts to 12 and is
    /// then rejected.
    /// </summary>
    public class Int32LimitedConverter : Int32Converter
    {
        static public int iMinValue;
        static public int iMaxValue;

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            object result = 0;
            try
            {
                result = base.ConvertFrom(context, culture, value);
            }
            catch (Exception ex)
            {
                // Conversion failures such as non-numeric text are reported with the same range
                // message, with the original exception as the inner exception.
                throw new Exception(String.Format("Value not in the valid range ({0} <= value <= {1}).",
                                                  iMinValue.ToString(), iMaxValue.ToString()), ex);
            }
            if (((int)result < iMinValue) || ((int)result > iMaxValue))
            {
                throw new Exception(String.Format("Value not in the valid range ({0} <= value <= {1}).",
                                                  iMinValue.ToString(), iMaxValue.ToString()));
            }

            return result;
        }

    }

    public class PropertySpecFolder : PropertySpec
    {
        public FolderBrowserParameters browserParameters;

        public PropertySpecFolder() : base()
        {
            browserParameters = new FolderBrowserParameters();
        }

        /// <summary>
        /// A read-only folder gets an empty editor name, so no dialog can be opened. Hidden wins
        /// over read-only, as in the int spec. Unlike the int spec, this does not copy the default
        /// into the value.
        /// </summary>
        public override void RegisterProperty()        
        {
            sDotNetType = typeof(string).AssemblyQualifiedName;
            defaultValue = sDefaultValue;
            EditorTypeName = typeof(FolderEditor).AssemblyQualifiedName;
            if (!bVisible)
            {
                this.attributes = new Attribute[] { BrowsableAttribute.No };
            }
            else if (bReadOnly)
            {
                EditorTypeName = String.Empty;
                this.attributes = new Attribute[] { ReadOnlyAttribute.Yes };
            }
        }
    }

    public class FolderBrowserParameters
    {
        /// <summary>
        /// Starts true, so the dialog shows the new-folder button unless SetAddNew turns it off.
        /// </summary>
        bool bAddNew;

        public FolderBrowserParameters()
        {
            bAddNew = true;
        }

        public bool AddNew
        {
            get { return bAddNew; }
            set { bAddNew = value; }
        }
        /// <summary>
        /// Any text that is neither a recognised true nor a recognised false string is traced and
        /// treated as false. For example, "yes" disables the new-folder button.
        /// </summary>
        public void SetAddNew(string sAddNew)
        {
            if ((sAddNew == "True") || (sAddNew == "true") || (sAddNew == "1"))
            {
                bAddNew = true;
            }
            else if ((sAddNew == "False") || (sAddNew == "false") || (sAddNew == "0"))
            {
                bAddNew = false;
            }
            else
            {
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, "Info: Add new folder parameter is not valid => set to false.");
                bAddNew = false;
            }
        }
    }

    public class FolderEditor : UITypeEditor
    {
        /// <summary>
        /// Static owner window shared by every FolderEditor for the dialog it opens.
        /// </summary>
        public static IWin32Window parent;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }
        /// <summary>
        /// Non-string values come back unchanged. The editor finds its spec by display name in the
        /// PropertyTable being edited and opens the dialog only for a PropertySpecFolder.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context,
                        IServiceProvider provider, object value)
        {
            if (value.GetType() != typeof(string))
            {
                return value;
            }

            // The cast throws InvalidCastException if the grid is showing an object other than a
            // PropertyTable.
            PropertyTable table = (PropertyTable)context.Instance;

            int index = table.Properties.IndexOf(context.PropertyDescriptor.DisplayName);
            PropertySpecFolder folderProperty = table.Properties[index] as PropertySpecFolder;
            if (folderProperty != null)
            {
                using (FolderBrowserDialog folderBrowse = new FolderBrowserDialog())
                {
                folderBrowse.SelectedPath = (string)value;
                folderBrowse.Description = folderProperty.Description;
                folderBrowse.ShowNewFolderButton = folderProperty.browserParameters.AddNew;
                // The ShowDialog result is not checked; the method returns SelectedPath however
                // the dialog was closed.
                folderBrowse.ShowDialog(parent);

                return folderBrowse.SelectedPath;
                }
            }
            return value;
        }
    }
}
