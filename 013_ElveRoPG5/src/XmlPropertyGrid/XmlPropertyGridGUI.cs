using System;
using System.ComponentModel;
using System.Drawing.Text;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Globalization;
using System.Diagnostics;
using System.Reflection;

using System.Xml;

using ElveRo.PG5;
using ElveRo.PG5.HelpManagement;

#region PropertySpecCallback
namespace ElveRo.PG5.XmlPropertyGrid
{
    /// <summary>
    /// Callback property.
    /// </summary>
    public class PropertySpecCallback : PropertySpec
    {
        public CallbackParameters callbackParameters;
        public HelpManager helpManager;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertySpecCallback()
        {
            callbackParameters = new CallbackParameters();
        }

        public override void RegisterProperty()
        {
            // String
            sDotNetType = typeof(string).AssemblyQualifiedName;

            //
            // Default Value (if default value not set, use the actual as default)
            //
            if (callbackParameters.ShowFixedTextInGrid)
            {
                // If the current value is the default fixed text, we set the real world default value
                // if not, the current value should be considered as a customer value, let it this way.
                if (GetValue() == sDefaultValue)
                    SetValue(callbackParameters.DefaultFixedTextToShowInGrid);
                else
                    SetValue(callbackParameters.CustomFixedTextToShowInGrid);

                callbackParameters.DefaultPropertyValue = DefaultValue;
                defaultValue = callbackParameters.DefaultFixedTextToShowInGrid;
                this.DefaultValue = callbackParameters.DefaultFixedTextToShowInGrid;
            }
            else
            {
                if (!string.IsNullOrEmpty(sDefaultValue))
                    defaultValue = sDefaultValue;
                else
                {
                    if (!bReadOnly)
                        System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: '{0}' default value not set => default value is set to the actual value.", Name));

                    defaultValue = GetValue();
                }
            }

            //
            // Advanced property configuration
            //
            EditorTypeName = typeof(CallbackEditor).AssemblyQualifiedName;
            ConverterTypeName = typeof(CallbackConverter).AssemblyQualifiedName; // Set "set value" rules


            // Wich attribute does the property has ?
            if (!bVisible)
                attributes = new Attribute[] { BrowsableAttribute.No };
            else
                attributes = new Attribute[] { BrowsableAttribute.Yes };

            // Set if read only
            bReadOnly = false;
            if (callbackParameters.ReadOnly == CallBackReadOnlyType.CategoryOrProperty)
            {
                Array.Resize(ref attributes, attributes.Length + 1);
                attributes[attributes.Length - 1] = ReadOnlyAttribute.Yes;
                EditorTypeName = string.Empty;
                bReadOnly = true;
            }

            return;
        }
    }
    #endregion PropertySpecCallback

    #region CallbackParameters
    /// <summary>
    /// Callback parameters.
    /// </summary>
    public class CallbackParameters
    {
        // Method parameters
        private string sMethodName;
        private readonly string sDIALOGEXTENSION = "Dialog";
        private readonly string sCHECKEXTENSION = "Check";

        // Editor parameters
        private string sAssemblyNameOfEditor;
        private string sEditorType;
        private bool bAllowModificationWithoutDialog;

        // Grid parameters
        private bool bShowFixedTextInGrid;
        private string sDefaultFixedText;
        private string sCustomFixedText;
        private object defaultPropertyValue;
        private string sPropertyValue;
        CallBackReadOnlyType readOnly;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CallbackParameters()
        {
            sMethodName = string.Empty;
            sDefaultFixedText = string.Empty;
            sCustomFixedText = string.Empty;
            sPropertyValue = string.Empty;
            readOnly = CallBackReadOnlyType.No;
        }

        /// <summary>
        /// Store the method name of callback editor.
        /// </summary>
        public string MethodName
        {
            set
            {
                sMethodName = value;
            }
        }

        /// <summary>
        /// Store the name of the editor assembly.
        /// </summary>
        public string AssemblyNameOfEditor
        {
            get
            {
                return sAssemblyNameOfEditor;
            }
            set
            {
                sAssemblyNameOfEditor = value;
            }
        }

        /// <summary>
        /// Store the type of the editor.
        /// </summary>
        public string EditorType
        {
            get
            {
                return sEditorType;
            }
            set
            {
                sEditorType = value;
            }
        }

        /// <summary>
        /// Give the dialog method name for reflection call.
        /// </summary>
        public string DialogMethodName
        {
            get
            {
                return sMethodName + sDIALOGEXTENSION;
            }
        }

        /// <summary>
        /// Give the check method name for reflection call.
        /// </summary>
        public string CheckMethodName
        {
            get
            {
                return sMethodName + sCHECKEXTENSION;
            }
        }

        /// <summary>
        /// Allow to know if the property can be modified in the grid without calling the dialog.
        /// </summary>
        public bool AllowModificationWithoutDialog
        {
            get
            {
                return bAllowModificationWithoutDialog;
            }
            set
            {
                bAllowModificationWithoutDialog = value;
            }
        }

        /// <summary>
        /// Allow to know if fixed text should be shown in the property grid set it to true and use the DefaultFixedTextToShowInGrid property (default false).
        /// </summary>
        public bool ShowFixedTextInGrid
        {
            get
            {
                return bShowFixedTextInGrid;
            }
            set
            {
                bShowFixedTextInGrid = value;
            }
        }

        /// <summary>
        /// The fixed text to show in grid (change in case of customer value).
        /// </summary>
        public string CustomFixedTextToShowInGrid
        {
            get
            {
                return sCustomFixedText;
            }
            set
            {
                sCustomFixedText = value;
            }
        }

        /// <summary>
        /// The fixed text to show in grid (default value).
        /// </summary>
        public string DefaultFixedTextToShowInGrid
        {
            get
            {
                return sDefaultFixedText;
            }
            set
            {
                sDefaultFixedText = value;
            }
        }

        /// <summary>
        /// Value of the default property.
        /// </summary>
        public object DefaultPropertyValue
        {
            get
            {
                return defaultPropertyValue;
            }
            set
            {
                defaultPropertyValue = value;
            }
        }

        /// <summary>
        /// Value of the property.
        /// </summary>
        public string PropertyValue
        {
            get
            {
                return sPropertyValue;
            }
            set
            {
                sPropertyValue = value;
            }
        }

        /// <summary>
        /// Read only property.
        /// </summary>
        public CallBackReadOnlyType ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                readOnly = value;
            }
        }

        /// <summary>
        /// Allow or not the file modification without calling the dialog.
        /// </summary>
        /// <param name="sAllowModif">0 or 1 or false or true definition.</param>
        public void SetAllowModificationWithoutDialog(string sAllowModif)
        {
            if ((sAllowModif == "True") || (sAllowModif == "true") || (sAllowModif == "1"))
                bAllowModificationWithoutDialog = true;
            else if ((sAllowModif == "False") || (sAllowModif == "false") || (sAllowModif == "0"))
                bAllowModificationWithoutDialog = false;
            else
            {
                System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' allow Modification Without Dialog parameter is not valid => set to false.", sMethodName));
                bAllowModificationWithoutDialog = false;
            }
        }
    }
    #endregion CallbackParameters

    #region CallbackEditor
    /// <summary>
    /// Callback editor.
    /// </summary>
    public class CallbackEditor : UITypeEditor
    {
        // The parent form
		public static System.Windows.Forms.IWin32Window parentForm = null;
        public static ElveRo.PG5.HelpManagement.HelpManager helpManager = null;
        public static System.Xml.XmlNode xPropertyNode = null;
        public static object DefaultPropertyValue = null;
        public static object PropertyValue = null;
        public static string sDeviceFilePath = string.Empty;
        public static ElveRo.PG5.XmlPropertyGrid.CallBackReadOnlyType ReadOnly = CallBackReadOnlyType.No;

        /// <summary>
        /// Return the edit style the editor.
        /// </summary>
        /// <param name="context">ditor context.</param>
        /// <returns>The edit style.</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Return if the paint value is supported.
        /// </summary>
        /// <param name="context">Editor context.</param>
        /// <returns>True if the paint value is supported.</returns>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        /// <summary>
        /// Edit the value. Show the editor dialog.
        /// </summary>
        /// <param name="context">Editor context.</param>
        /// <param name="provider">Service provider of the editor dialog.</param>
        /// <param name="value">The value to edit.</param>
        /// <returns>The edited value.</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Only edit the value if it's a string
			if (value is System.String)
			{
                // get the PropertyTable instance
                PropertyTable property = (PropertyTable)context.Instance;

                // get the property spec structure
                int nIndex = property.Properties.IndexOf(context.PropertyDescriptor.DisplayName);
                PropertySpecCallback propertySpecCallback = property.Properties[nIndex] as PropertySpecCallback;

                // Set the file name of the editor
                if (propertySpecCallback != null)
                {
                    // Retrieve editor type in localEditorType.
                    Type localEditorType = GetEditorType(propertySpecCallback.callbackParameters.AssemblyNameOfEditor, propertySpecCallback.callbackParameters.EditorType, propertySpecCallback.Name);
                    if (localEditorType == null)
                        return value;

                    //
                    // We have the type.
                    //
                    if (propertySpecCallback.callbackParameters.ShowFixedTextInGrid)
                    {
                        // Set a callback class, to get an indicator in case of callback property updated.
                        // This is used to know when we need to supress the string because 2 items are the same in the same category
                        XmlPropertiesUpdateIndicator xmlPropertyUpdateIndicator = new XmlPropertiesUpdateIndicator();
                        xmlPropertyUpdateIndicator.PropertyUpdated = false;

                        object[] parameters =
						{
							parentForm,
                            propertySpecCallback.helpManager,
							(string)PropertyValue,
                            DefaultPropertyValue,
                            propertySpecCallback.Name,
                            xPropertyNode,
                            sDeviceFilePath,
                            propertySpecCallback.callbackParameters.ReadOnly == CallBackReadOnlyType.General,
                            xmlPropertyUpdateIndicator
						};

                        // Let's call the method and get the string
                        string sValue;
                        try
                        {
                            sValue = (string)localEditorType.InvokeMember(propertySpecCallback.callbackParameters.DialogMethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, parameters);
                            if (sValue != null)
                            {
                                //
                                // Update only if value changed
                                //
                                if ((propertySpecCallback.callbackParameters.PropertyValue != sValue) || xmlPropertyUpdateIndicator.PropertyUpdated)
                                {
                                    propertySpecCallback.callbackParameters.PropertyValue = sValue;
                                    if ((string)propertySpecCallback.callbackParameters.DefaultPropertyValue == sValue)
                                        return propertySpecCallback.callbackParameters.DefaultFixedTextToShowInGrid + " ";
                                    else
                                        return propertySpecCallback.callbackParameters.CustomFixedTextToShowInGrid + " ";
                                }
                                else // Property do not changed, return the fixed text to reset label
                                {
                                    if ((string)propertySpecCallback.callbackParameters.DefaultPropertyValue == sValue)
                                        return propertySpecCallback.callbackParameters.DefaultFixedTextToShowInGrid;
                                    else
                                        return propertySpecCallback.callbackParameters.CustomFixedTextToShowInGrid;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: '{0}' unable to show the type editor dialog ({1}).", propertySpecCallback.Name, e.Message));
                        }
                    }
                    else
                    {
                        // Set a callback class, to get an indicator in case of callback property updated.
                        // This is used to know when we need to supress the string because 2 items are the same in the same category
                        XmlPropertiesUpdateIndicator xmlPropertyUpdateIndicator = new XmlPropertiesUpdateIndicator();
                        xmlPropertyUpdateIndicator.PropertyUpdated = false;

                        object[] parameters =
                        {
                            parentForm,
                            propertySpecCallback.helpManager,
                            value.ToString(),
                            DefaultPropertyValue,
                            propertySpecCallback.Name,
                            xPropertyNode,
                            sDeviceFilePath,
                            propertySpecCallback.callbackParameters.ReadOnly == CallBackReadOnlyType.General,
                            xmlPropertyUpdateIndicator
                        };

                        // Let's call the method and get the string
                        try
                        {
                            string sValue = (string)localEditorType.InvokeMember(propertySpecCallback.callbackParameters.DialogMethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, parameters);
                            if (sValue == null)
                                return value;

                            //
                            // Update only if value changed
                            //
                            if (propertySpecCallback.callbackParameters.PropertyValue != sValue)
                            {
                                propertySpecCallback.callbackParameters.PropertyValue = sValue;
                            }
                            else if (xmlPropertyUpdateIndicator.PropertyUpdated)
                            {
                                propertySpecCallback.callbackParameters.PropertyValue = sValue;
                                sValue += " ";
                            }

                            return sValue;
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: '{0}' unable to show the type editor dialog ({1}).", propertySpecCallback.Name, e.Message));
                        }
                    }
                }
			}

			return value;
		}

        /// <summary>
        /// Return the editor type used to get to callback method.
        /// </summary>
        /// <param name="sAssemblyNameofEditor">Name of the editor assembly.</param>
        /// <param name="sEditorType">Name of the editor type.</param>
        /// <param name="sPropertyName">Name of the property (only for trace purpose).</param>
        /// <returns>Return the editor type reference.</returns>
        private Type GetEditorType(string sAssemblyNameofEditor, string sEditorType, string sPropertyName)
        {
            Type localEditorType = null;

            string localFileName;
            string localType;

            // search for editor file and editor type used
            if (String.IsNullOrEmpty(sAssemblyNameofEditor) || String.IsNullOrEmpty(sEditorType))
            {
                localFileName = LanverexLib.GetLanverexPG5ApplicationDirectory() + "\\" + XPG_Global.sPROPEDITOR_ASSEMBLYNAME;
                localType = XPG_Global.sPROPEDITOR_TYPENAME;
            }
            else
            {
                string sCurDir = System.Reflection.Assembly.GetExecutingAssembly().Location;
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(sCurDir);
                try
                {
                    localFileName = fileInfo.DirectoryName + "\\" + sAssemblyNameofEditor;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: '{0}' unable to show the type editor dialog ({1}).", sPropertyName, e.Message));
                    return null;
                }
                localType = sEditorType;
            }

            // Load assembly
            Assembly externalAssembly;
            try
            {
                externalAssembly = Assembly.LoadFile(localFileName);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: '{0}' unable to show the type editor dialog ({1}).", sPropertyName, e.Message));
                return null;
            }

            // Extract type
            try
            {
                localEditorType = externalAssembly.GetType(localType);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: '{0}' unable to show the type editor dialog ({1}).", sPropertyName, e.Message));
                return null;
            }

            return localEditorType;
        }
    }
    #endregion CallbackEditor

    #region CallbackConverter
    /// <summary>
    /// Callback type converter.
    /// </summary>
    public class CallbackConverter : StringConverter
    {
        public static string sPropertyName = string.Empty;
        public static bool bAllowModificationWithoutDialog;
        public static string sMethodCheckName = string.Empty;
        public static bool bReadOnly;
        public static string sAssemblyNameOfEditor = string.Empty;
        public static string sEditorType = string.Empty;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CallbackConverter()
        {
        }

        /// <summary>
        /// Specific standard values support.
        /// </summary>
        /// <param name="context">Converter context.</param>
        /// <returns>No standard values.</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        /// <summary>
        /// Specific standard values support.
        /// </summary>
        /// <param name="context">Converter context.</param>
        /// <returns>Standard value if modification allowed.</returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return (!bAllowModificationWithoutDialog || bReadOnly);
        }

        /// <summary>
        /// Convert from from.
        /// </summary>
        /// <param name="context">Converter context.</param>
        /// <param name="culture">CultureInfo context.</param>
        /// <param name="value">The value to convert.</param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // if no check method name defined or empty exit
			if (!String.IsNullOrEmpty(sMethodCheckName))
			{
				// method parameter
				object[] parameters = { value.ToString() };

                // Retrieve editor type in localEditorType.
                Type localEditorType = GetEditorType(sAssemblyNameOfEditor, sEditorType, sPropertyName);
                if (localEditorType == null)
                    return base.ConvertFrom(context, culture, value);

                //
				// We have the type.
				//
				if ( localEditorType.GetMethod( sMethodCheckName ) != null )
				{
					bool bValid = true;
					try
					{
						// Let's call the method and get the bool
						bValid = (bool) localEditorType.InvokeMember( sMethodCheckName, BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, parameters );
					}
					catch (Exception e)
					{
						System.Diagnostics.Trace.WriteLineIf( XPG_Global.XPG_Switch.TraceError, "Error: check method error (" + e.Message + ")." );
                    }
					if ( !bValid )
						throw new Exception( "Value not valid" );
                }
				else
				{
					System.Diagnostics.Trace.WriteLineIf( XPG_Global.XPG_Switch.TraceError, string.Format( "Error: '{0}' check method not found.", sMethodCheckName ) );
				}
			}

			// Return the base conversion
			return base.ConvertFrom( context, culture, value );
        }

        /// <summary>
        /// Return the editor type used to get to callback method.
        /// </summary>
        /// <param name="sAssemblyNameofEditor">Name of the editor assembly.</param>
        /// <param name="sEditorType">Name of the editor type.</param>
        /// <param name="sPropertyName">Name of the property (only for trace purpose).</param>
        /// <returns>Return the editor type reference.</returns>
        private Type GetEditorType(string sAssemblyNameofEditor, string sEditorType, string sPropertyName)
        {
            Type localEditorType = null;

            string localFileName;
            string localType;

            // search for editor file and editor type used
            if (String.IsNullOrEmpty(sAssemblyNameofEditor) || String.IsNullOrEmpty(sEditorType))
            {
                localFileName = LanverexLib.GetLanverexPG5ApplicationDirectory() + "\\" + XPG_Global.sPROPEDITOR_ASSEMBLYNAME;
                localType = XPG_Global.sPROPEDITOR_TYPENAME;
            }
            else
            {
                string sCurDir = System.Reflection.Assembly.GetExecutingAssembly().Location;
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(sCurDir);
                try
                {
                    localFileName = fileInfo.DirectoryName + "\\" + sAssemblyNameofEditor;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: '{0}' unable to show the type editor dialog ({1}).", sPropertyName, e.Message));
                    return null;
                }
                localType = sEditorType;
            }

            // Load assembly
            Assembly externalAssembly;
            try
            {
                externalAssembly = Assembly.LoadFile(localFileName);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: '{0}' unable to show the type editor dialog ({1}).", sPropertyName, e.Message));
                return null;
            }

            // Extract type
            try
            {
                localEditorType = externalAssembly.GetType(localType);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: '{0}' unable to show the type editor dialog ({1}).", sPropertyName, e.Message));
                return null;
            }

            return localEditorType;
        }
    }
    #endregion CallbackConverter

    #region XmlPropertiesUpdateIndicator
    /// <summary>
    /// Allow to know if the Callback properties have been updated.
    /// </summary>
    public class XmlPropertiesUpdateIndicator
    {
        private bool bPropertyUpdated;

        /// <summary>
        /// Constructor.
        /// </summary>
        public XmlPropertiesUpdateIndicator()
        {
        }

        public bool PropertyUpdated
        {
            get
            {
                return bPropertyUpdated;
            }
            set
            {
                bPropertyUpdated = value;
            }
        }
    }
    #endregion XmlPropertiesUpdateIndicator
}
