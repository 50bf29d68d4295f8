using System;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;
using ElveRo.PG5.XmlPropertyGrid;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.Messages;

namespace ElveRo.PG5.PropertyScript
{
	/// <summary>
	/// Summary description for PropertyScriptManager.
	/// </summary>
	public class PropertyScriptManager
	{
		private bool bReadyToRun;
		private PropertyScritpRunner runner;
		private string sName;
	
		public PropertyScriptManager()
		{
			this.runner=new PropertyScritpRunner();
			sName=string.Empty;
		}

		public void CheckScript(XmlElement xPropertyList)
		{
			SetCheckScript(xPropertyList,true);
		}

		public void SetScript(XmlElement xPropertyList)
		{
			SetCheckScript(xPropertyList,false);
		}

		private void SetCheckScript(XmlElement xPropertyList,bool check)
		{
			if(check && xPropertyList.Name!="PropertyList")
				throw new Exception("Tag not a PropertyList");

			PropertyScriptSourceBuilder source=new PropertyScriptSourceBuilder();
			PropertyScriptCompiler compiler=new PropertyScriptCompiler();
			source.Name=sName;
			compiler.Name=sName;
			runner.Name=sName;
			bReadyToRun=false;
			try
			{
				string sCode=source.GetSourceCodeFromXmlProperty(xPropertyList);
				if(!string.IsNullOrEmpty(sCode))
				{
					System.Reflection.Assembly assembly;
					if(check)
						assembly=compiler.Check(sCode);
					else
						assembly=compiler.Compile(sCode);
					if(assembly!=null)
					{
						runner.SetClassAssembly(assembly);
						bReadyToRun=true;
					}
				}
			}
			catch(Exception e)
			{
				if(check)
					throw new Exception(string.Format("Error: assembly setup fail for '{0}' ({1}).",sName,e.Message),e);
				else
					Trace.WriteLineIf(PS_Global.PS_Switch.TraceError,string.Format("Error: assembly setup fail for '{0}' ({1}).",sName,e.Message));
				bReadyToRun=false;
			}
		}

		/// <summary>
		/// Run the validation method for a specific type of property.
		/// </summary>
		/// <param name="xRoot">Root of the xml property list</param>
		/// <param name="sItem">Item represented</param>
		/// <param name="sItemLocation">Valid value is "<b>device</b>", "<b>slotinq</b>", "<b>slot</b>" or "<b>ltable</b>"</param>
		/// <param name="sCurrentSlotFullPath">Full path of the slot (with rack and group elements)</param>
		/// <returns>Message list returned by the script</returns>
		public MessageList RunValidation(XmlElement xRoot,string sItem,string sItemLocation, string sCurrentSlotFullPath)
		{
			if(bReadyToRun)
			{
				object[] arguments=new object[]{
					xRoot,
					sItem,
					sItemLocation,
					sCurrentSlotFullPath};
				return runner.RunValidation(arguments);
			}
			return null;
		}

		/// <summary>
		/// Run the notification method for a specific type of property.
		/// </summary>
		/// <param name="xRoot">Root of the xml property list</param>
		/// <param name="sModifiedPropertyName">Name of the modified property name</param>
		/// <param name="xDevice">Current device</param>
        /// <param name="sCurrentSlotCat">Current catalog slot</param>
		/// <param name="sCurrentSlot">Current physical slot</param>
		/// <param name="sCurrentSlotFullPath">Full path of the slot (with rack and group elements)</param>		
		/// <returns>Boolean indicating if the script was successfuly ran</returns>
		public bool RunNotification(XmlElement xRoot,string sModifiedPropertyName,XmlElement xDevice,string sCurrentSlotCat, string sCurrentSlot,string sCurrentSlotFullPath)
		{
			if(bReadyToRun)
			{
				object[] arguments=new object[]{
					xRoot,
					sModifiedPropertyName,
					xDevice,
					sCurrentSlotCat,
					sCurrentSlot,
					sCurrentSlotFullPath};
				return runner.RunNotification(arguments);
			}
			return false;
		}

		public bool ReadyToRun
		{
			get{return bReadyToRun;}
		}

		public string Name
		{
			set
			{
				sName=value;
			}
			get
			{
				return sName;
			}
		}
	}
}
