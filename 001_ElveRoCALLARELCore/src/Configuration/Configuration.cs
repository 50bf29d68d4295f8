using System;
using System.Xml;
using System.IO;
using System.Threading;
using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Configuration;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Util;

namespace ElveRo.CALLAREL.Core.Configuration
{
	/// <summary>
	/// Core settings read and write access
	/// </summary>
	public class Configuration : AComponent, IConfiguration
	{
		#region Constants

		private const string ID = "ElveRo.CALLAREL.Configuration";
		private const string NAME = "Configuration";
		private const int PRIO = 1;
		private const bool START_BY_DEFAULT = true;
		private const bool DISABLABLE = false;
		private const string SHORT_LOG_NAME = "CFG";
		private const string SETTINGS_ROOT_NODE = "scssettings";
		private const string SETTINGS_VERSION = "1.0";
		private const string SETTINGS_FILE_NAME_EXT = "settings.xml";

		#endregion

		#region Fields

		private ILoader loader;
		private XmlDocument doc;
		private Mutex docMutex = new Mutex();
		private Timer unloadTimer;
		private bool dirty;
		private string settingsFile;
		private ConfigurationMemento settings;

		#endregion

		/// <summary>
		/// CTor
		/// </summary>
		public Configuration():base(ID, NAME, PRIO, START_BY_DEFAULT, DISABLABLE)
		{
		}

		/// <summary>
		/// This method must be overriden to provide component specific functionality.
		/// </summary>
		/// <param name="loader">The loader this component should run in</param>
		protected override void DoStart(ILoader loader)
		{
			settings = new ConfigurationMemento( this );
			this.loader = loader;
			unloadTimer = new Timer( new TimerCallback( AutoUnloadDoc ), null, Timeout.Infinite, Timeout.Infinite );
			GetSettings( this, settings );
		}

		/// <summary>
		/// This method must be overriden to provide component specific functionality.
		/// </summary>
		protected override void DoStop()
		{
			docMutex.WaitOne();
			unloadTimer.Dispose();
			UnloadDoc();
			settings = null;
			docMutex.ReleaseMutex();
		}

		#region ILogSource Members

		/// <summary>
		/// Short name which is used when sending messages to logger.
		/// </summary>
		public string ShortLogName
		{
			get { return SHORT_LOG_NAME; }
		}

		/// <summary>
		/// A component implementing this method has to define which 
		/// log message types from this source are enabled by
		/// default. 
		/// </summary>
		public LogMessageType DefaultEnabledLogMessageTypes
		{
			get { return LogMessageType.All; }
		}

		/// <summary>
		/// Defines the types of messages which components implementing
		/// this interface could send.
		/// </summary>
		public LogMessageType SendsLogMessageTypes
		{
			get { return LogMessageType.Fatal | LogMessageType.Error | LogMessageType.Warning | LogMessageType.Debug | LogMessageType.Entry; }
		}

		#endregion

		#region IConfiguration method and property implementations

		/// <summary>
		/// Updates the settings for the given component
		/// </summary>
		public void SetSettings(IComponent comp, IMemento memento)
		{
			if (!IsRunning && comp != this)
			{
				string txt = "Configuration is not running. SetSettings called by " + comp.Id;
				loader.Logger.Log(this, LogMessageType.Fatal, txt);
				throw new InvalidOperationException(txt);
			}

			loader.Logger.Log(this, LogMessageType.Debug, "Component saves its settings: {0}", comp);
			docMutex.WaitOne();
			LoadDoc();
			if (doc != null)
			{
				XmlNode compNode = GetComponentNode(comp.Id);
				XmlNode settingsNode = null;
				// keep the current settings to restore them on failure
				if (compNode.HasChildNodes)
				{
					settingsNode = compNode.RemoveChild(compNode.ChildNodes[0]);
				}

				try
				{
					// automatic unloading will most propably happen too early thus
					// the timer is restarted forcing the unloading to happen later
					RestartTimer();
					XmlDocument tempDoc = new XmlDocument();
					// save memento to temporary document
					memento.WriteToXmlDoc(tempDoc);
					// set the content of the components node to the content of the temporary document
					if (tempDoc.DocumentElement != null)
					{
						compNode.InnerXml = tempDoc.DocumentElement.OuterXml;
					}
					dirty = true;
				}
				catch(Exception ex)
				{
					if (settingsNode!=null)
					{ 
						compNode.AppendChild(settingsNode);
					}
					docMutex.ReleaseMutex();
					loader.Logger.Log(this, LogMessageType.Error,
						"Serializing memento of component '{0}' to XML failed. Error: {1}",
						comp.Name, ex.Message);
					throw ex;
				}
			}
			docMutex.ReleaseMutex();
		}

		/// <summary>
		/// Returns the previously saved settings for the component.
		/// </summary>
		/// <remarks>If no settings exist for the component, default settings from
		/// its memento are returned.</remarks>
		public void GetSettings(IComponent comp, IMemento memento)
		{
			if (!IsRunning && comp != this)
			{
				string txt = "Configuration is not running. GetSettings called by " + comp.Id;
				loader.Logger.Log(this, LogMessageType.Fatal, txt);
				throw new InvalidOperationException(txt);
			}

			loader.Logger.Log(this, LogMessageType.Debug, "Component gets its settings: {0}", comp);
			docMutex.WaitOne();
			LoadDoc();
			if (doc != null)
			{
				XmlNode compNode = GetComponentNode(comp.Id);
				try
				{
					XmlDocument tempDoc = new XmlDocument();
					string innerXml = compNode.InnerXml;
					if (innerXml != "")
					{
						tempDoc.LoadXml(innerXml);
					}
					memento.RestoreFormXmlDoc(tempDoc);
					RestartTimer();
				}
				catch (Exception ex)
				{
					docMutex.ReleaseMutex();
					loader.Logger.Log(this, LogMessageType.Error,
						"Restoring memento for component '{0}' failed. Error: {1}",
						comp.Name, ex.Message);
					throw;
				}
			}
			docMutex.ReleaseMutex();
		}

		/// <summary>
		/// True if a settings file is loaded in memory
		/// </summary>
		public bool IsInMemory
		{
			get{ return (doc!=null); }
		}

		/// <summary>
		/// Number of milliseconds that after the settings file
		/// in memory is automatically unloaded. Set to 0 not
		/// to unload the settings file automatically.
		/// </summary>
		public int AutoUnloadTime
		{
			get 
			{ 
				return settings.AutoUnloadTime;
			}
			set 
			{ 
				if (value == settings.AutoUnloadTime)
				{
					return;
				}
				settings.AutoUnloadTime = value;
				docMutex.WaitOne();
				RestartTimer();
				docMutex.ReleaseMutex();
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Returns the XmlNode which stores the settings of the given component
		/// </summary>
		/// <param name="compId">The id of the component whose settings node is returned</param>
		/// <returns>The Xmlnode</returns>
		private XmlNode GetComponentNode( string compId)
		{
			XmlNode compsNode;
			XmlElement root = doc.DocumentElement;
			if( root.ChildNodes.Count == 0 )
			{
				loader.Logger.Log(this, LogMessageType.Debug, 
					"Invalid settings file in memory, components node missing. Adding a new one");
				compsNode = doc.CreateElement("components");
				root.AppendChild(compsNode);
			}else if( root.ChildNodes.Count > 1)
			{
				loader.Logger.Log(this, LogMessageType.Warning, 
					"Invalid settings file in memory, more than one components node detected. Using first one.");
			}
			compsNode = root.ChildNodes[0];

			foreach (XmlNode node in compsNode.ChildNodes)
			{
				if ( node.Name== "component")
				{
					// if component's id is the one we're looking
					XmlAttribute idAttr = node.Attributes["id"];
					if ( idAttr!=null && idAttr.Value == compId)
					{
						return node;
					}
				}
			}

			// no component found for name -> create a new one
			XmlElement compElem = doc.CreateElement("component");
			XmlAttribute attr = doc.CreateAttribute("id");
			attr.Value = compId;
			compElem.Attributes.Append(attr);
			compsNode.AppendChild(compElem);
			return compElem;
		}

		/// <summary>
		/// Restarts the timer used to unload settings Xml file
		/// </summary>
		private void RestartTimer()
		{
			loader.Logger.Log(this, LogMessageType.Debug, "Restarting auto settings DOM unload timer.");
			// set interval to be used next time
			unloadTimer.Change( settings.AutoUnloadTime == 0 ? Timeout.Infinite : settings.AutoUnloadTime, Timeout.Infinite );
		}

		/// <summary>
		/// Used to automatically unload XML file from memory
		/// </summary>
		/// <param name="state">Not used</param>
		private void AutoUnloadDoc(Object state)
		{
			docMutex.WaitOne();
			loader.Logger.Log(this, LogMessageType.Debug, "Automatically unloading settings DOM now..");
			UnloadDoc();
			docMutex.ReleaseMutex();
		}

		/// <summary>
		/// Loads the configuration Xml file into memory as DOM object
		/// </summary>
		private void LoadDoc()
		{
			if (doc != null)
			{
				return;
			}

			doc = new XmlDocument();
			if (settingsFile == null)
			{
				FindSettingsFile();
			}

			// create new settings file in memory if not found
			if (!File.Exists(settingsFile))
			{
				InitializeDoc();
				return;
			}

			try
			{
				using (StreamReader sr = new StreamReader(settingsFile))
				{
					doc.Load(sr);
					sr.Close();
				}
				string docNName = doc.DocumentElement.Name;
				string docVersion = doc.DocumentElement.GetAttribute("version");
				if (doc.DocumentElement != null &&
					(doc.DocumentElement.Name != SETTINGS_ROOT_NODE ||
					doc.DocumentElement.GetAttribute("version") != SETTINGS_VERSION))
				{
					loader.Logger.Log(this, LogMessageType.Error,
						"Loading settings file failed. Document '{0}' or version '{1}' not supported.", 
						docNName, docVersion);
					doc = new XmlDocument();
					InitializeDoc();
				}
				else
				{
					loader.Logger.Log(this, LogMessageType.Entry, 
						"Successfully loaded settingsfile '{0}'", settingsFile);
				}
			}
			catch(Exception ex)
			{
				loader.Logger.Log(this, LogMessageType.Error, 
					"Loading settings file '{0}' failed. Error: {1}", settingsFile, ex.Message);
				doc = new XmlDocument();
				InitializeDoc();
			}
		}

		/// <summary>
		/// Unloads configuration Xml file from memory. Changes, if any, are saved before unloading.
		/// </summary>
		private void UnloadDoc()
		{
			loader.Logger.Log(this, LogMessageType.Debug, "Unloading settings file");
			if ( dirty && settingsFile!=null) 
			{
				try
				{
					using (StreamWriter sw = new StreamWriter(settingsFile))
					{
						doc.Save(sw);
						sw.Flush();
						sw.Close();
					}
					loader.Logger.Log(this, LogMessageType.Entry, 
						"Successfully saved settings to file '{0}'", settingsFile);
				}
				catch(Exception ex)
				{
					loader.Logger.Log(this, LogMessageType.Error, 
						"Failed to save settings to file '{0}'. Error: {1}", settingsFile, ex.Message);
					// keep the changed settings in memory so a later unload can save them
					return;
				}
			}else if( dirty ) 
			{
				loader.Logger.Log(this, LogMessageType.Warning, "Settings file not saved but configuration is dirty.");
			}

			// remove doms
			doc = null;
			dirty = false;
		}

		/// <summary>
		/// Makes a new settings document (in memory)
		/// </summary>
		private void InitializeDoc()
		{
			XmlElement root = doc.CreateElement(SETTINGS_ROOT_NODE);
			XmlAttribute rootVerAttr = doc.CreateAttribute("version");
			rootVerAttr.Value = SETTINGS_VERSION;
			root.Attributes.Append(rootVerAttr);
			doc.AppendChild(root);
			// create nodes for components
			XmlElement components = doc.CreateElement("components");
			root.AppendChild(components);
		}

		/// <summary>
		/// Finds location and name of settings file and updates settingsFile-member.
		/// </summary>
		private void FindSettingsFile()
		{
			string filename;

			// Check if given as parameter
			string argFile = loader.Arguments["configFile"];
			if (argFile != null && argFile.Length>0)
			{
				settingsFile = argFile;
				return;
			}

			filename = System.AppDomain.CurrentDomain.FriendlyName;
			// remove .exe from the end and add settings.xml
			filename = filename.Substring(0, filename.LastIndexOf(".")+1) + SETTINGS_FILE_NAME_EXT;
			// add the locaiton
			settingsFile = Util.Environment.AppPath + filename;
			return;
		}

		#endregion
	}
}
