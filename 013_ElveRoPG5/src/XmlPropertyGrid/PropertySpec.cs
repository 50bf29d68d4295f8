using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Diagnostics;
using ElveRo.PG5.StatusBarControl;
using System.Net;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms;
using System.Globalization;

namespace ElveRo.PG5.XmlPropertyGrid
{
    public abstract class PropertySpec
    {
        protected string sCategory;
        protected string sID;
        protected string sType;
        protected bool bReadOnly;
        protected bool bVisible;
        protected string sName;
        protected string sDescription;
        protected string sDefaultValue;
        protected string sValue;
        protected bool bValueDefined;
        /// <summary>
        /// Stays null until a subclass's RegisterProperty assigns Browsable or ReadOnly attributes.
        /// </summary>
        protected System.Attribute[] attributes;
        protected object defaultValue;
        protected string sDotNetType;
        protected string sEditor;
        protected string sTypeConverter;


        protected PropertySpec()
        {
            // Client program should set each attribute individually.
            sCategory = string.Empty;
            sID = string.Empty;
            sType = string.Empty;
            bReadOnly = false;
            bVisible = true;
            sName = string.Empty;
            sDescription = string.Empty;
            sDefaultValue = string.Empty;
            sValue = string.Empty;
            // Records whether SetValue received valid text; subclasses set it, and while it is
            // false RegisterProperty copies the default into sValue.
            bValueDefined = false;
            sDotNetType = string.Empty;
            attributes = null;
            defaultValue = null;
            sEditor = string.Empty;  // if empty, the default editor is used
            sTypeConverter = string.Empty;
        }

        #region SET VARIABLE FUNCTIONS
        public virtual void SetCategory(string sCategory)
        {
            this.sCategory = sCategory;
        }

        public virtual void SetID(string sID)
        {
            this.sID = sID;
        }

        public virtual void SetType(string sType)
        {
            this.sType = sType;
        }

        /// <summary>
        /// Only "True", "true" or "1" make the property read-only; any other text, including "TRUE"
        /// or null, clears the flag.
        /// </summary>
        public virtual void SetReadOnly(string sReadOnly)
        {
            bReadOnly = false;
            if ((sReadOnly == "True") || (sReadOnly == "true") || (sReadOnly == "1"))
            {
                bReadOnly = true;
            }
        }

        /// <summary>
        /// Only "False", "false" or "0" hide the property; any other text, including null, leaves
        /// it visible.
        /// </summary>
        public virtual void SetVisible(string sVisible)
        {
            bVisible = true;
            if ((sVisible == "False") || (sVisible == "false") || (sVisible == "0"))
            {
                bVisible = false;
            }
        }

        public virtual void SetName(string sName)
        {
            this.sName = sName;
        }

        /// <summary>
        /// Sets the description that is displayed in the description box of the dialog
        /// </summary>
        /// <param name="sInfo"></param>
        public virtual void SetInfo(string sInfo)
        {
            sDescription = sInfo;
        }

        public virtual void SetDefaultValue(string sDefaultValue)
        {
            this.sDefaultValue = sDefaultValue;
        }

        public virtual void SetValue(string sValue)
        {
            this.sValue = sValue;
        }

        public virtual string GetID()
        {
            return sID;
        }

        public string GetTypeName()
        {
            return sType;
        }

        public string GetValue()
        {
            return sValue;
        }
        #endregion

        /// <summary>
        /// Does nothing here; subclasses build the type name, converter and attributes from the
        /// fields set above.
        /// </summary>
        public virtual void RegisterProperty()
        {
        }

        #region PROPERTY GRID ATTRIBUTES FUNCTIONS
        public Attribute[] Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }

        public string Category
        {
            get { return sCategory; }
            set { sCategory = value; }
        }

        public string ConverterTypeName
        {
            get { return sTypeConverter; }
            set { sTypeConverter = value; }
        }

        public string DefaultValue
        {
            get { return sDefaultValue; }
            set { sDefaultValue = value; }
        }

        public string Description
        {
            get { return sDescription; }
            set { sDescription = value; }
        }

        public string EditorTypeName
        {
            get { return sEditor; }
            set { sEditor = value; }
        }

        public string Name
        {
            get { return sName; }
            set { sName = value; }
        }

        public string TypeName
        {
            get { return sDotNetType; }
            set { sDotNetType = value; }
        }

        /// <summary>
        /// Read-only view; the flag changes only through SetReadOnly.
        /// </summary>
        public bool IsReadOnly
        {
            get { return bReadOnly; }
        }
        #endregion


    }

    /// <summary>
    /// IP Address Spec
    /// </summary>
    public class PropertySpecIPAddress : PropertySpec
    {
        public PropertySpecIPAddress()
        {
        }

        /// <summary>
        /// Copies the default into the value if no valid value was set and registers
        /// IPAddressConverter; a hidden property gets only Browsable(No) even when it is also
        /// read-only, and with neither flag set, attributes keeps its previous value.
        /// </summary>
        public override void RegisterProperty()
        {
            sDotNetType = typeof(string).AssemblyQualifiedName;
            defaultValue = sDefaultValue;
            if (bValueDefined == false)
            {
                sValue = sDefaultValue; // Assignment of default value
            }
            this.ConverterTypeName
               = typeof(IPAddressConverter).AssemblyQualifiedName;
            if (bVisible == false)
            {
                attributes = new System.Attribute[1];
                attributes[0] = BrowsableAttribute.No;
            }
            else if (bReadOnly == true)
            {
                attributes = new System.Attribute[1];
                attributes[0] = ReadOnlyAttribute.Yes;
            }
        }

        public override void SetDefaultValue(string sDefaultValue)
        {
            try
            {
                IPAddress testIP = System.Net.IPAddress.Parse(sDefaultValue);
                sDefaultValue = testIP.ToString();
            }
            catch
            {
                if (!bReadOnly)
                {
                    Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, String.Format("Warning: '{0}' default value is not valid.", Name));
                }
                sDefaultValue = "0.0.0.0";
            }
            base.SetDefaultValue(sDefaultValue);
        }

        public override void SetValue(string sValue)
        {
            try
            {
                // Test to see if this is a valid IP address
                IPAddress testIP = System.Net.IPAddress.Parse(sValue);
                // We have a valid IP address, so flag it
                bValueDefined = true;
            }
            catch
            {
                //didn't find a value or it wasn't valid, so give up
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, String.Format("Warning: '{0}' value is not valid.", Name));
                sValue = "0.0.0.0";
            }
            base.SetValue(sValue);
        }
    }

    /// <summary>
    /// TypeConverter to converter between IPAddress and String.
    /// </summary>
    public class IPAddressConverter : StringConverter
    {
        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            base.ConvertFrom(context, culture, value);

            IPAddress convIP;
            try
            {
                if (string.IsNullOrEmpty(value as string))
                {
                    convIP = new IPAddress(0L);
                }
                else
                {
                    convIP = IPAddress.Parse(value as string);
                }
            }
            catch (Exception ex)
            {
                // Rethrows parse failures as a plain Exception that carries only the message,
                // without the original exception as its inner exception.
                throw new Exception(ex.Message);
            }
            // Returns canonical text rather than an IPAddress, so the grid value stays a string,
            // matching the string type registered by PropertySpecIPAddress.
            return convIP.ToString();
        }
    }


}
