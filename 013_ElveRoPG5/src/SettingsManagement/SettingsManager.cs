/*
 * Keeps user settings in an XML file named after the calling assembly, under the user's local
 * application data folder. Init must succeed before any Read or Edit call, because those methods
 * use the static xSettings node it loads. On first use the file is created from an embedded
 * resource. Every accessor points the shared PropTool.xPropertiesRoot at xSettings before use, so
 * calls from elsewhere that retarget PropTool do not affect settings access.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.SettingsManagement
{
	/// <summary>
	/// Summary description for SettingsManager.
	/// </summary>
	public static class SettingsManager
	{
		public static bool Init(object Object,string sApplicationRootNamespace)
		{
			return LoadXmlSettingNode(Object,sApplicationRootNamespace);
		}

		public static string Read( string sName )
		{
			PropTool.xPropertiesRoot = xSettings;
			return PropTool.GetPropertyValueString(sName);
		}

		public static Size ReadSize(string sName)
		{
			PropTool.xPropertiesRoot = xSettings;
			// A missing or unparsable pair yields Size(0,0).
			uint[] pair=PropTool.GetPropertyValueUintPair(sName);
			if(pair==null)
				return new Size(0,0);
			else
				return new Size((int)pair[0],(int)pair[1]);
		}

		public static bool ReadBool( string sName )
		{
			PropTool.xPropertiesRoot = xSettings;
			// Only the exact string "1" reads as true; any other value, including "true", reads as
			// false.
			return PropTool.GetPropertyValueString(sName)=="1" ? true : false;
		}

		public static bool Edit(string sName,string sValue)
		{
			return Edit(sName,sValue,true);
		}

		/// <summary>
		/// With bSave false the change stays in memory until a later saving edit writes the whole
		/// document. The method then returns true without touching disk.
		/// </summary>
		public static bool Edit(string sName,string sValue,bool bSave)
		{
			PropTool.xPropertiesRoot = xSettings;
			PropTool.SetPropertyValueString(sName,sValue);
            return (bSave) ? SaveXmlSettingDocument() : true;
		}

		public static bool EditSize(string sName,Size value)
		{
			return EditSize(sName,value,true);
		}

		public static bool EditSize(string sName,Size value,bool bSave)
		{
			PropTool.xPropertiesRoot = xSettings;
			// Stores the size as "width,height". For example, 800x600 becomes "800,600", which
			// ReadSize parses back as a pair.
			string sValue=string.Format("{0},{1}",value.Width,value.Height);
			PropTool.SetPropertyValueString(sName,sValue);
            return (bSave) ? SaveXmlSettingDocument() : true;
		}

		public static bool EditBool(string sName,bool bValue)
		{
			return EditBool(sName,bValue,true);
		}

		public static bool EditBool(string sName,bool bValue,bool bSave)
		{
			PropTool.xPropertiesRoot = xSettings;
			PropTool.SetPropertyValueString(sName,bValue ? "1" : "0");
			return (bSave) ? SaveXmlSettingDocument() : true;
		}

		public static TraceSwitch SettingsManagerSwitch = new TraceSwitch("SettingsManagerSwitch","Settings manager trace switch");
		private static XmlElement xSettings = null;
		private static string sSettingsFilePath;

        private static bool LoadXmlSettingNode(object Object,string sApplicationRootNamespace)
		{
			Assembly a;
			string sAssemblyName,sAssemblyFullName;
			try
			{
                a = Object.GetType().Assembly;
				sAssemblyFullName=a.FullName;
				// The assembly name is the FullName text before the first comma. For example,
				// "Tool, Version=..." gives "Tool".
				sAssemblyName=sAssemblyFullName.Substring(0,sAssemblyFullName.IndexOf(","));
			}
			catch(Exception e)
			{
				Trace.WriteLineIf(SettingsManagerSwitch.TraceError,string.Format("Error: unable to get assembly name ('{0}').",e.Message));
				return false;
			}
			sSettingsFilePath=string.Format(@"{0}\{1}.saiaopt",LanverexLib.GetUserLocalAppDataDir(),sAssemblyName);
			XmlDocument xDocument=new XmlDocument();
			if(!File.Exists(sSettingsFilePath))
			{
				Stream streamSchema;
				DirectoryInfo di;
				try
				{
					// The template resource is looked up as "{root namespace}.{assembly
					// name}.saiaopt", so the resource must be embedded under exactly that name.
					streamSchema=a.GetManifestResourceStream(string.Format("{0}.{1}.saiaopt",sApplicationRootNamespace,sAssemblyName));
				}
				catch(Exception e)
				{
					Trace.WriteLineIf(SettingsManagerSwitch.TraceError,string.Format("Error: unable to get settings file in resource ('{0}').",e.Message));
					return false;
				}
				if(streamSchema==null)
				{
					Trace.WriteLineIf(SettingsManagerSwitch.TraceError,"Error: unable to get settings file in resource.");
					return false;
				}
				try
				{
					xDocument.Load(streamSchema);
					// Creates the parent folder if needed, so the first save into a new
					// local-app-data folder succeeds.
					di=Directory.GetParent(sSettingsFilePath);
					if(!di.Exists)
						Directory.CreateDirectory(di.FullName);
					xDocument.Save(sSettingsFilePath);
				}
				catch(Exception e)
				{
					Trace.WriteLineIf(SettingsManagerSwitch.TraceError,string.Format("Error: unable to store the settings file in '{0}' ('{1}').",sSettingsFilePath,e.Message));
					return false;
				}
				finally
				{
					streamSchema.Dispose();
				}
			}
			else
			{
				try
				{
					xDocument.Load(sSettingsFilePath);
				}
				catch(Exception e)
				{
					Trace.WriteLineIf(SettingsManagerSwitch.TraceError,string.Format("Error: unable to store the settings file in '{0}' ('{1}').",sSettingsFilePath,e.Message));
					return false;
				}
			}
			// The document must have a Settings root holding a PropertyList. Otherwise Init fails
			// even though the file loaded.
			xSettings=(XmlElement)xDocument.SelectSingleNode(@"Settings/PropertyList");
			if(xSettings==null)
			{
				Trace.WriteLineIf(SettingsManagerSwitch.TraceError,"Error: unable to get the Xml settings node.");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes the whole owner document back to the path chosen in Init, so every pending
		/// in-memory edit is saved too.
		/// </summary>
		private static bool SaveXmlSettingDocument()
		{
			XmlDocument xDocument=xSettings.OwnerDocument;
			if(xDocument==null)
			{
				Trace.WriteLineIf(SettingsManagerSwitch.TraceError,"Error: unable to get the Xml settings document from node.");
				return false;
			}
			try
			{
				xDocument.Save(sSettingsFilePath);
			}
			catch(Exception e)
			{
				Trace.WriteLineIf(SettingsManagerSwitch.TraceError,string.Format("Error: unable to save the Xml settings document into '{0} ('{1}').",sSettingsFilePath,e.Message));
				return false;
			}
			return true;
		}
	}
}
