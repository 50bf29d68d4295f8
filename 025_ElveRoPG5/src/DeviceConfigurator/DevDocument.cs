using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Diagnostics;

using ElveRo.PG5.XMLTools;
using ElveRo.PG5.Printing;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.SourceCodeCreater;
using ElveRo.PG5.PropertyScript;

namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// Basic document class which contains the internal structure of the device saved in xml format.
	/// The general structure of the xml document is at top into LanverexTemplateObject node.
	/// The xml device document is separated into :
	///		- PropertyScript
	///		- ObjectNode : device node represents the top level of the slots
	/// </summary>
	public class DevDocument
	{
		#region Trace
		public static TraceSwitch DevDocTraceSwitch = new TraceSwitch("DevDocTraceSwitch", "Device document trace switch");
		#endregion

		#region Constantes
		/// <summary>
		/// This constant define the name of the device slot name in the SLC file.
		/// </summary>
		private const string sDEVICE_SLOT		= "this.this";

		/// <summary>
		/// This constant define the name of the expansion slot.
		/// </summary>
		private const string sSLOT_EXPANSION	= "expansion";

		/// <summary>
		/// This constant define the name of the reserved slot.
		/// </summary>
		private const string sSLOT_RESERVED		= "reserved";

		/// <summary>
		/// This constant define the slot category name that contains the expansion slot inside.
		/// </summary>
		private const string sSLOTCAT_EXPANSION	= "slots";

		/// <summary>
		/// This constant define the slot category name that contains the onboard slots inside.
		/// </summary>
		private const string sSLOTCAT_ONBOARD	= "onboardslots";
		#endregion

		#region Member Variables
		/// <summary>
		/// File path of the currently opened document
		/// </summary>
		public	string							filePath;

		/// <summary>
		/// XML document that contains the SLC file.
		/// </summary>
		protected	XmlDocument					xmlDoc		= new XmlDocument();

		/// <summary>
		/// Object manager class that contains all template file for each objects.
		/// </summary>
		protected	LanverexObjectManager			objectManager;

		/// <summary>
		/// Template data of the current device.
		/// </summary>
		protected	LanverexObjectData				objectData;

		/// <summary>
		/// Name of the device.
		/// </summary>
		private		string						sDeviceName;

		/// <summary>
		/// True if device is modified since last save.
		/// </summary>
		protected	bool						isModified;

		/// <summary>
		/// Event raises if device is modified from enable to disable
		/// </summary>
		public		SendFileStatusDelegate		SendFileSaved;

		/// <summary>
		/// Event raises if device is modified from disable to enable
		/// </summary>
		public		SendFileStatusDelegate		SendFileModified;

		/// <summary>
		/// True if device is already opened
		/// </summary>
		protected 	bool						isOpen;

		/// <summary>
		/// Properties view.
		/// </summary>
		private		ViewForm					view;

		/// <summary>
		/// Maximum IO size allow by the current device
		/// </summary>
		protected	int							maxIOs;

		/// <summary>
		/// True if the current device is flagged "Read Only".
		/// </summary>
		private		bool						bReadOnly	= false;
		#endregion

		#region Class
		/// <summary>
		/// Class that contain and allow to transmit argument between each device that all ready register for inserting or deleting card method calling.
		/// </summary>
		public class CardActionEventArgs : EventArgs
		{
			/// <summary>
			/// Slot to transmit.
			/// </summary>
			public XmlNode xSlot;

			/// <summary>
			/// Constructor that create the event with specific slot.
			/// </summary>
			/// <param name="xSlot">Slot node to set.</param>
			public CardActionEventArgs(XmlNode xSlot)
			{
				this.xSlot	= xSlot;
			}
		}

		/// <summary>
		/// Delegate to define the method that is call from each device that inserting or deleting a card.
		/// </summary>
		/// <param name="sender">Device that make the event calling.</param>
		/// <param name="e">Arguments to transmit from a device to another.</param>
		public delegate void CardActionEventHandler(object sender, CardActionEventArgs e);
		#endregion

		#region Events
		/// <summary>
		/// Event delegate to notify that the file has been saved
		/// </summary>
		public delegate void SendFileStatusDelegate	(string sFilePath);

		/// <summary>
		/// Event that will be send when inserting or deleting card in slot, register to be informed.
		/// </summary>
		public event CardActionEventHandler OnCardDeleted;

		/// <summary>
		/// Event that will be send when inserting or deleting card in slot, register to be informed.
		/// </summary>
		public event CardActionEventHandler OnCardAdded;

        /// <summary>
		/// This event will be transmit to all device registered from C5x software when IO handling enable changed.
		/// </summary>
		public event EventHandler IOHandlingEnableChange;

		/// <summary>
		/// This event will be transmit to all device registered from C5x software when media type changed.
		/// </summary>
		public event EventHandler MediaTypeChange;

		/// <summary>
		/// This event will be transmit to all C5x software when media mapping device registered from enable changed.
		/// </summary>
		public	event		EventHandler				MediaMappingEnableChange;
		#endregion

		#region Constructor / Destructor
		/// <summary>
		/// Constructor of the DevDocument class.
		/// Default settings
		/// </summary>
		public DevDocument(LanverexObjectManager objectManager)
		{
			this.objectManager			= objectManager;

			// register event
			PropTool.MediaTypeChange			+= new EventHandler(OnMediaTypeChange);
			PropTool.MediaMappingEnableChange	+= new EventHandler(OnMediaMappingEnableChange);
            PropTool.IOHandlingEnableChange		+= new EventHandler(OnIOHandlingEnableChange);
        }
		#endregion

		#region Properties
		/// <summary>
		/// Get the filename of the opened document
		/// </summary>
		public string FileName
		{
			get 
			{
				return Path.GetFileName(this.filePath);
			}
		}

		/// <summary>
		/// Return the file complete path
		/// </summary>
		public string FilePath
		{
			get 
			{
				return this.filePath;
			}
		}

		/// <summary>
		/// Property used to set the current XmlDoc in the document
		/// </summary>
		public XmlDocument XmlDoc
		{
			set 
			{
				this.xmlDoc = value;
			}
			get 
			{
				return this.xmlDoc;
			}
		}

		/// <summary>
		/// Get the object manager.
		/// </summary>
		public LanverexObjectManager ObjectManager
		{
			get 
			{
				return this.objectManager;
			}
		}

		/// <summary>
		/// Get internal structure for the device.
		/// </summary>
		public LanverexObjectData ObjectData
		{
			get 
			{
				return this.objectData;
			}
		}
		
		/// <summary>
		/// Get the device name.
		/// </summary>
		public string DeviceName
		{
			get { return this.sDeviceName; }
		}

		/// <summary>
		/// Get the device description.
		/// </summary>
		public string DeviceDescription
		{
			get { return this.objectData.Desc;;}
		}

		/// <summary>
		/// Get the device type.
		/// There are three types : controller, card in this project and more for other devices.
		/// </summary>
		public string DeviceCategory
		{
			get { return GetDeviceCategoryFromDeviceName(this.sDeviceName); }
		}

		/// <summary>
		/// Retreive the device category from device name.
		/// And return the topmost device category that contain the specified device type.
		/// </summary>
		/// <param name="sDeviceName">Device name to extract the device category.</param>
		/// <returns>The device category of the device.</returns>
		private string GetDeviceCategoryFromDeviceName(string sDeviceName)
		{
			string[] sTable	= sDeviceName.Split('.');
			if (sTable.Length == 3)
			{
				return sTable[1];
			}
			
			return string.Empty;
		}
		/// <summary>
		/// Returns or set if the document is modified since last saving.
		/// Raise SendFileSaved event when the device has already be saved.
		/// Raise SendFileModified event when the device has be modified from previous saved state.
		/// </summary>
		public bool IsModified
		{
			get
			{
				return isModified;
			}
			set
			{
				if (isModified && !value && SendFileSaved != null)
				{
					SendFileSaved(this.filePath);
				}
				if (!isModified)
				{
					if (value)
					{
						if (bReadOnly)
						{
							Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : try to modified the read-only file '{0}'.", filePath));
							return;
						}

						if (SendFileModified != null)
						{
							SendFileModified(this.filePath);
						}
					}
				}
				isModified	= value;
				if (view != null)
				{
					view.UpdateTitle();
				}
			}
		}

		/// <summary>
		/// Returns or set if the document is already opened.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return isOpen;
			}
		}

		/// <summary>
		/// Set the properties view that must be refresh when file is modified since last saved.
		/// </summary>
		public ViewForm View
		{
			set
			{
				this.view	= value;
			}
		}

		/// <summary>
		/// Maximum allowed IO size in the device.
		/// </summary>
		public int MaxIOs
		{
			get 
			{
				return maxIOs;
			}
		}

		/// <summary>
		/// Is device read-only
		/// </summary>
		public bool ReadOnly
		{
			get { return bReadOnly; }
		}
		#endregion

		#region IO Operations : Open / New / Save
		/// <summary>
		/// Open the specified file in editor.
		/// And load xml document, set properties and object manager.
		/// </summary>
		/// <param name="sDataFilePath">Data file to open.</param>
		/// <param name="sErrorID">Message identifier of the error if the file cannot be opened.</param>
		/// <returns>Is file opened correctly.</returns>
		public bool Open(string sDataFilePath, out string sErrorID)
		{
			sErrorID	= string.Empty;

			// load xml document
			try
			{
				xmlDoc.XmlResolver	= null;
				xmlDoc.Load(sDataFilePath);
			}
			catch (Exception err)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceError, string.Format("Error: load Xml document '{0}' failed ({1}).", sDataFilePath, err.Message));
				xmlDoc		= null;
				sErrorID	= "@Device_XmlDocLoad";
				return false;
			}
			// --> here xml document is ok

			// get object node in device document related to the object type
			XmlNode node	= (XmlNode)(xmlDoc.DocumentElement.SelectSingleNode("Object"));
			if (node == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceError, string.Format("Error: missing object node in '{0}' device file.", sDataFilePath));
				sErrorID	= "@Device_ObjectMissingInXml";
				return false;
			}
			// --> here xml document has Object node

			// get object type in device node
			string objectName	= GetNameAttribute(node);
			if (objectName == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceError, string.Format("Error: missing object name attribute in '{0}' device file.", sDataFilePath));
				sErrorID	= "@Device_ObjectNameNotFound";
				return false;
			}
			// --> here xml document has object node with name attribute

			// load object manager with template file that match with the object type
			if (!getDeviceData(objectName))
			{
				sErrorID	= "@Device_TemplateFileNotFound";
				return false;
			}
			// --> here xml document and template file loaded.

			filePath		= sDataFilePath;
			isOpen			= true;
			bReadOnly		= LanverexLib.IsReadOnly(this.filePath);
			// --> here new device opened with xml document and template file.
			return true;
		}

		/// <summary>
		/// Create a new device node in the CPU tree view.
		/// Insert complete xml document for the new device.
		/// </summary>
		/// <param name="deviceName">Name of the device to create.</param>
		/// <returns>Is device created successfully.</returns>
		public bool New(string deviceName)
		{
			if (!getDeviceData(deviceName))
				return false;
			// --> here warranty that device has been created correctly in ready-to-use object manager.

			// generate the default xml document
			xmlDoc.RemoveAll();
			xmlDoc				= new XmlDocument();
			XmlDeclaration dec	= xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
			xmlDoc.InsertBefore(dec, xmlDoc.DocumentElement);
			XmlElement root		= xmlDoc.CreateElement("LanverexObjectData");
			objectManager.SetLanverexObjectDataNodeVersions(deviceName, root);
			xmlDoc.AppendChild(root);

			// Add copyright in comment
			root.AppendChild(xmlDoc.CreateComment(GetAssemblyCopyright()));

			objectManager.CreateObjectNode(deviceName, root);
			UpdateBaseAddresses(GetDeviceElement(), 0);
			isOpen	= true;
			return true;
		}

		/// <summary>
		/// Get copyright information from current process assembly.
		/// Only the first copyright field is extracted from the permanent copyright information assembly attributes.
		/// </summary>
		/// <returns>Copyright information.</returns>
		private static string GetAssemblyCopyright()
		{
			AssemblyAttributes assemblyAttributes	= new AssemblyAttributes(Assembly.GetExecutingAssembly());
			string sCopyright						= assemblyAttributes.Copyright;
			return sCopyright != null ? sCopyright : string.Empty;
		}
		/// <summary>
		/// Set the current device structure into the editor by reading the object manager structure.
		/// </summary>
		/// <param name="deviceName">Name of the device.</param>
		/// <returns>True if the template data of the device is available.</returns>
		protected bool getDeviceData(string deviceName)
		{
			objectData		= objectManager.GetObjectData(deviceName);
			if (objectData == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning: template file missing for the device '{0}'.", deviceName));
				return false;
			}
			this.sDeviceName= objectData.Name;

			string sMaximumIO = objectManager.GetObjectAttribute(deviceName, "maxios");
			this.maxIOs  = Convert.ToInt32(sMaximumIO);

			return true;
		}

		/// <summary>
		/// Save data file
		/// </summary>
		/// <returns>Is file saved correctly.</returns>
		public bool Save()
		{
			return SaveAs(filePath);
		}

		/// <summary>
		/// Save current data file into the specified path.
		/// </summary>
		/// <param name="sDataFilePath">File path to use to save the data file</param>
		/// <returns>Is file saved correctly.</returns>
		public bool SaveAs(string sDataFilePath)
		{
			return SaveAs(sDataFilePath, true, true, true);
		}

		/// <summary>
		/// Save the current file over the default device.
		/// </summary>
		/// <returns>Is file saved correctly.</returns>
		public bool SaveAsDefault()
		{
			string sDefaultDeviceFile = LanverexLib.GetDefaultDeviceConfigurationFilePath();
			return SaveAs(sDefaultDeviceFile, true, false, false);
		}

		/// <summary>
		/// Save the current document into the specified data file.
		/// </summary>
		/// <param name="sDataFilePath">Path of the data file to store the device configuration.</param>
		/// <param name="bGeneratesIni">Must generate ini file or not.</param>
		/// <param name="bGeneratesSourceFiles">Must generate source code files or not.</param>
		/// <param name="bStorePathProperty">Must store device file path property or not.</param>
		/// <returns>Return true if the device has been saved successfuly.</returns>
		public bool SaveAs(string sDataFilePath, bool bGeneratesIni, bool bGeneratesSourceFiles, bool bStorePathProperty)
		{ 
			// save xml document
			try
			{
				xmlDoc.Save(sDataFilePath);
			}
			catch (Exception err)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceError, string.Format("Error: save Xml document '{0}' failed ({1}).", sDataFilePath, err.Message));
				return false;
			}
			
			if (bStorePathProperty)
			{
				// save filepath
				if (filePath == null || sDataFilePath != filePath)
				{
					filePath		= sDataFilePath;
				}
			}

			XmlElement xDeviceNode = GetDeviceElement();
			CpuFilesGenerator.ControllerCategory cc = CpuFilesGenerator.GetControllerCategory(xDeviceNode);
			try
			{
				switch(cc)
				{
					case CpuFilesGenerator.ControllerCategory.Classic:
					case CpuFilesGenerator.ControllerCategory.BuES:
						if (bGeneratesIni)
						{
							// Generate ini file
							string s5hwFilePath						= LanverexLib.ChangeFileExtension(sDataFilePath, ".5hw");
							ConfigurationConversion.LanverexXmlToSPM5hw xmlConvert	= new ConfigurationConversion.LanverexXmlToSPM5hw(objectManager);
							xmlConvert.XmlToIni						(sDataFilePath, s5hwFilePath);
						}
						if (bGeneratesSourceFiles)
						{
							// Generate SC Source code
							SourceCodeCreater.ClassicCpuFilesGenerator cg	= new SourceCodeCreater.ClassicCpuFilesGenerator();
							cg.GenerateFiles								(sDataFilePath, GetDeviceElement(), objectManager);

							// re generate all init blocks used some /DEFINE key directive, depends on the plugged modules.
							SourceCodeCreater.INIFilesGenerator ingen		= new SourceCodeCreater.INIFilesGenerator();
							ingen.GenerateFiles							(sDataFilePath, GetDeviceElement(), objectManager);
						}
						break;
					case CpuFilesGenerator.ControllerCategory.EthernetRIO:
						if (bGeneratesIni)
						{
							// Generate ini file
							string s5hwFilePath						= LanverexLib.ChangeFileExtension(sDataFilePath, ".5hw");
							ConfigurationConversion.LanverexXmlToSPM5hw xmlConvert	= new ConfigurationConversion.LanverexXmlToSPM5hw(objectManager);
							xmlConvert.XmlToIni						(sDataFilePath, s5hwFilePath);
						}
						if (bGeneratesSourceFiles)
						{
							// Generate SC Source code
							SourceCodeCreater.EthernetRIOCpuFilesGenerator cg	= new SourceCodeCreater.EthernetRIOCpuFilesGenerator();
							cg.GenerateFiles									(sDataFilePath, GetDeviceElement(), objectManager);
						}
						break;
					case CpuFilesGenerator.ControllerCategory.XX7:
						if (bGeneratesSourceFiles)
						{
							// Generate SC Source code
							SourceCodeCreater.XX7CpuFilesGenerator cg	= new SourceCodeCreater.XX7CpuFilesGenerator();
							cg.GenerateFiles							(sDataFilePath, GetDeviceElement(), objectManager);

							// re generate all init blocks used some /DEFINE key directive, depends on the plugged modules.
							SourceCodeCreater.INIFilesGenerator ingen	= new SourceCodeCreater.INIFilesGenerator();
							ingen.GenerateFiles							(sDataFilePath, GetDeviceElement(), objectManager);
						}
						break;
					default:
						return false;
				}
			}
			catch (Exception err)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceError, string.Format("Error: generating the files of '{0}' failed ({1}).", sDataFilePath, err.Message));
				return false;
			}

			if (bStorePathProperty)
			{
				// saved file : properties is not modified
				IsModified				= false;
			}
			return true;
		}

		/// <summary>
		/// Save a previously generated file, that will be read only.
		/// </summary>
		/// <param name="sDataFilePath">File to store.</param>
		/// <param name="bReadOnly">True to flag the stored file as read-only.</param>
		/// <returns>True if file saved will successfully.</returns>
		public bool SaveGeneratedDeviceAs(string sDataFilePath, bool bReadOnly)
		{
			// save xml document
			try
			{
				xmlDoc.Save(sDataFilePath);
				if (bReadOnly)
				{
					File.SetAttributes(sDataFilePath, File.GetAttributes(sDataFilePath) | FileAttributes.ReadOnly);
					this.bReadOnly = true;
				}
			}
			catch (Exception err)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceError, string.Format("Error: save Xml document '{0}' failed ({1}).", sDataFilePath, err.Message));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Close current document.
		/// </summary>
		public void Close()
		{
			// deregister event
			PropTool.MediaTypeChange			-= new EventHandler(OnMediaTypeChange);
			PropTool.MediaMappingEnableChange	-= new EventHandler(OnMediaMappingEnableChange);
            PropTool.IOHandlingEnableChange		-= new EventHandler(OnIOHandlingEnableChange);

            // document
            xmlDoc.RemoveAll();
			isOpen	= false;
		}
		
		/// <summary>
		/// Return if editor device can be closed.
		/// There is no modification since last save operation.
		/// </summary>
		/// <returns>Is device can be closed.</returns>
		public bool CanClose()
		{
			return !(isModified);
		}
		#endregion

		#region Printing 
		/// <summary>
		/// Retrieves the first attribute value concatenated with the following 
		/// children's text if any
		/// Used to format the printout strings.
		/// </summary>
		/// <param name="node">the node to interpret</param>
		/// <returns>a string </returns>
		private string FormatNamedNode(XmlNode node)
		{
			string nodeString	= string.Empty;
			XmlNode attrNode	= node.Attributes.GetNamedItem("name");
			if (attrNode != null)
			{
				nodeString = string.Format("{0} : {1}", attrNode.Name, attrNode.Value);
				if (node.HasChildNodes)
				{
					foreach (XmlNode nd in node.ChildNodes)
					{
						if (nd.NodeType == XmlNodeType.Text)
						{
							nodeString += string.Format(" = {0}", nd.Value.Trim());
							break;
						}
					}
				}
			}
			return nodeString;
		}

		/// <summary>
		/// Format the print out element list
		/// </summary>
		/// <param name="pElements">the print element list</param>
		/// <param name="pManager">the print manager</param>
		public bool FormatPrintout(List<CTwoColPrintElement> pElements, TEPrintManager pManager)
		{
			// traverse the xml document to format the printout
			PrintFormatter prf = new PrintFormatter(pElements, this, pManager);
			prf.Run(XmlDoc.DocumentElement.SelectSingleNode("Object"));
			return true;
		}
		#endregion

		#region GetNode
		/// <summary>
		/// Selects the device node when it exists within a LanverexObjectData node. Otherwise return the document root
		/// node. Used mainly to start parsing of the object tree.
		/// </summary>
		/// <returns>The device node</returns>
		public XmlElement GetDeviceElement()
		{
			XmlNode deviceNode = xmlDoc.SelectSingleNode("/LanverexObjectData/Object");
			if (deviceNode == null)
				return xmlDoc.CreateElement(null);
			return deviceNode as XmlElement;
		}

		/// <summary>
		/// Get the content of the name attribute of the specified node.
		/// </summary>
		public string GetNameAttribute(XmlNode node)
		{
			if (!((XmlElement)node).HasAttribute("name"))
				return null;
			return node.Attributes["name"].Value;
		} 

		/// <summary>
		/// Get the list of slot categories.
		/// </summary>
		/// <param name="objectNode">device node to use.</param>
		/// <returns>List of slot categories.</returns>
		public static XmlNodeList GetSlotCategories(XmlNode objectNode)
		{
			string sQuery	= "SlotList/Category";
			return objectNode.SelectNodes(sQuery);
		}

		/// <summary>
		/// Get the slot category node that match the specified slot category name.
		/// </summary>
		/// <param name="objectNode">device node to use.</param>
		/// <param name="slotCategoryName">slot category name to find in.</param>
		/// <returns>Slot category node.</returns>
		public static XmlNode GetSlotCategoryNode(XmlNode objectNode, string slotCategoryName)
		{
			string sQuery	= string.Format("SlotList/Category[@name='{0}']", slotCategoryName);
			return objectNode.SelectSingleNode(sQuery);
		}

		/// <summary>
		/// Get the slot node that match the specified slot category node and name.
		/// The slot name contain the slot category name and the slot name separated by a dot character.
		/// </summary>
		/// <param name="slotCategoryNode">Slot category node to find in</param>
		/// <param name="slotName">Name to find</param>
		/// <returns>Slot node</returns>
		public static XmlNode GetSlotNode(XmlNode slotCategoryNode, string slotName)
		{
			string[] names	= slotName.Split('.');
			string sQuery	= string.Format("Slot[@name='{0}']", names[1]);
			return slotCategoryNode.SelectSingleNode(sQuery);
		}

		/// <summary>
		/// Extract the required information from slot category and name and return the appropriate informations to 
		/// set on the different column of the tree.
		/// </summary>
		/// <param name="objectName">Edited device name</param>
		/// <param name="slotNode">Slot node to use.</param>
		/// <param name="slotData">Template data of the slot.</param>
		/// <param name="contents">The column content to extract, e.g. Object.Desc or Slot.Name</param>
		/// <param name="sLanguage">Language to use</param>
		/// <returns>Return the text for the specified column</returns>
		public string GetSlotColumnText(string objectName, XmlNode slotNode, LanverexObjectData slotData, string contents, string sLanguage)
		{
			string objectNameInSlot;
			XmlNode dataPropNode, dataSlotNode, dataLabelNode;
			bool bEmpty		= !GetSlotContents(slotNode, out objectNameInSlot, out dataPropNode, out dataSlotNode, out dataLabelNode);
			string query	= null;
			XmlNode desdesNode	= null;		// description node to display
			if (contents.IndexOf('.') == -1)
				return string.Empty;

			// extract at once the category and the item
			string[] nodeNames;
			nodeNames = contents.Split('.');

			// displays the object type dependent label.
			if (nodeNames.Length == 2 &&
				contents.StartsWith("Object."))
			{
				if (bEmpty)
					return string.Empty;
				else if (objectNameInSlot == sSLOT_RESERVED)
				{
					if (nodeNames[1] == "Desc")
					{
						return "<reserved>";
					}
					else
					{
						return "";
					}
				}
				else
				{
                    desdesNode = objectManager.GetTemplateNode(objectNameInSlot, nodeNames[1] + string.Format("[@lang='{0}']", sLanguage));
					if (desdesNode == null)
						desdesNode = objectManager.GetTemplateNode(objectNameInSlot, nodeNames[1]);

					if (desdesNode == null)
						return string.Empty;
					if (nodeNames[1] == "Desc")
					{
						int n = desdesNode.InnerText.IndexOf(',');
						if (n > 0)
							return desdesNode.InnerText.Substring(0, n);
					}
					return desdesNode.InnerText;
				}
			}
			// displays the inserted object instance dependent label
			else if (nodeNames.Length == 2 &&
					 contents.StartsWith("Slot."))
			{
				string[] titleNames = slotData.Name.Split('.');
                query = string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']/{2}[@lang='{3}']", titleNames[0], titleNames[1], nodeNames[1], sLanguage);
                desdesNode = objectManager.GetTemplateNode(objectName, query);
                if (desdesNode == null)
                {
                    query = string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']/{2}", titleNames[0], titleNames[1], nodeNames[1]);
                    desdesNode = objectManager.GetTemplateNode(objectName, query);
                    if (desdesNode == null)
                        return string.Empty;
                }
				return desdesNode.InnerText;
			}
			else if (nodeNames.Length == 4)
			{
				if (bEmpty)
					return string.Empty;

				// get property data instance text
				if (dataPropNode != null)
				{
					query = string.Format("Category[@name='{0}']/Item[@name='{1}']", nodeNames[2], nodeNames[3]);
					desdesNode = dataPropNode.SelectSingleNode(query);
				}

				// get property schema node
				query = string.Format("PropertyList/Category[@name='{0}']/Item[@name='{1}']", nodeNames[2], nodeNames[3]);
				XmlNode schemaPropItemNode = objectManager.GetTemplateNode(objectName, query);

				if (schemaPropItemNode == null)
				{
					if (desdesNode != null)
						return desdesNode.InnerText;
					return string.Empty;
				}
				
				// get property type
				string typeAttr = null;
				if (!((XmlElement)schemaPropItemNode).HasAttribute("type")) 
					return string.Empty;
				typeAttr = schemaPropItemNode.Attributes["type"].Value;

				if (typeAttr == "stringlist" && desdesNode != null)
				{
					query = string.Format("StringItem[@value='{0}']", desdesNode.InnerText);
					desdesNode = schemaPropItemNode.SelectSingleNode(query);
					if (desdesNode == null)
						return string.Empty;
				}
				if (desdesNode == null)
					desdesNode = schemaPropItemNode.SelectSingleNode("Default");
	
				if (desdesNode != null)
					return desdesNode.InnerText;
				else 
					return string.Empty;
			}
			Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning: column text invalid ({0}).", contents));
			return string.Empty;
		}

		/// <summary>
		/// Can update download and upload settings from/to CPU.
		/// </summary>
		/// <returns>set of option for upload and download from/to the CPU.</returns>
		public UpDownloadOptions CanUpDownloadSettings()
		{
			DevTool.xDeviceRoot		= GetDeviceElement();
			if (DevTool.IsPropertyDefined("this", "this", "system", "downloadsettingsenabled"))
			{
				string sEnabled = DevTool.GetStringProperty("this", "this", "system", "downloadsettingsenabled");
				switch(sEnabled)
				{
					case "no":
					case "0":
						return UpDownloadOptions.NoAccess;

					case "1":
					case "upanddown":
						return UpDownloadOptions.UploadAndDownload;

					case "up":
						return UpDownloadOptions.UploadOnly;

					case "down":
						return UpDownloadOptions.DownloadOnly;
				}
			}
			return UpDownloadOptions.UploadAndDownload;
		}
		#endregion

		#region Objects and Slots
		/// <summary>
		/// Extract the slot node and the related object node from the specified full slot name.
		/// Examples :
		/// * "myrootslot.myslot"
		/// * "onboardslots.slot1"
		/// * "slots.expansion.slots.slot1"
		/// * "myparentslotofparentslot.parentslotname.slots.myslot"
		/// 
		/// First of all, the device document is a recursive tree.
		/// The bottom element in the tree is an expansion module.
		/// The depth tree of the configured modules depends only of the logical availability of its slots.
		/// In must be :
		///		- '(module with slots * 1) + (1 expansion module)' in classic CPU
		///		- '(1 module with slots and one expansion module) + (1 expansion module with slots and one expansion module) or n' in XX7 CPU
		///		- no restriction on RIO module, S-Bus ETC is unlimited.
		/// 
		/// The following argument use two strings that describe a slot, the first one is the "category" name when the slot is defined
		/// in XML file, the second one is name of the slot itself.
		/// For example : the CPU device has in its structure a "onboardslots" category and contains slots. In that category, you see
		/// slot named "slot1", "slot2" etc.
		/// In XX7 only, the expansion module has its own structure that it is a device with slots.
		/// 
		/// This approach was required to be the fastest and the simplest enough to localize the slot node and its parent object and its parent
		/// object's slot and its parent object etc... until the top is reached.
		/// </summary>
		/// <param name="sFullSlotPath">Full slot name.</param>
		/// <param name="xObjectContainerNode">Object node that contain the slot node.</param>
		/// <param name="xSlotNode">Slot node that match with the specified path.</param>
		/// <param name="sObjectContainerName">Name of the object node that container the slot node.</param>
		/// <param name="sSlotCategory">Name of the slot category that contain the specified slot or empty string if it is not available.</param>
		/// <param name="sSlot">Name of the slot itself.</param>
		/// <returns>True if the specified full path is available.</returns>
		public bool ExtractContainerObjectAndSlotNodes(string sFullSlotPath, out XmlNode xObjectContainerNode, out XmlNode xSlotNode, out string sObjectContainerName, out string sSlotCategory, out string sSlot)
		{
			xObjectContainerNode= null;
			xSlotNode			= null;
			sObjectContainerName= string.Empty;
			sSlotCategory		= string.Empty;
			sSlot				= string.Empty;

			XmlElement xDevice		= GetDeviceElement();
			string[] sPath			= sFullSlotPath.Split('.');
			int iCount				= sPath.Length;

			// at the parent device level of CPU, you must have at least two informations : slot category and slot.
			if (iCount < 2)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : complete slot path not valid : the minimum path is 'onboardslots.slotx.");
				return false;
			}
			// this is the CPU level.
			else if (iCount == 2)
			{
				xObjectContainerNode= xDevice;
				sSlotCategory		= sPath[0];
				sSlot				= sPath[1];
				DevTool.xDeviceRoot	= xDevice;
				xSlotNode			= DevTool.GetSlotObject(sSlotCategory, sSlot);

				if (xSlotNode == null)
				{
					Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, string.Format("Info : slot node '{0}' not found.", sFullSlotPath));
					return false;
				}
				
				sObjectContainerName= DevTool.GetFullDeviceName();
				if (string.IsNullOrEmpty(sObjectContainerName))
				{
					Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : device name not found.");
					return false;
				}
			}
			// end expansion recursion.
			else
			{
				// owerwrite parameters
				if (iCount % 2 != 0)
				{
					Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : complete slot path not valid : the path has always 'slotcategory.slot' combinations.");
					return false;
				}
				sSlotCategory		= sPath[iCount - 2];
				sSlot				= sPath[iCount - 1];

				string sQuerySlot	= string.Empty;
				string sQueryObject	= string.Empty;
				for (int i = 0; i < iCount; i += 2)
				{
					if (i == 0)
					{
						sQuerySlot	= string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']", sPath[i], sPath[i + 1]);
					}
					else
					{
						sQuerySlot	+= "/Object";
						sQueryObject = sQuerySlot;
						sQuerySlot	+= string.Format("/SlotList/Category[@name='{0}']/Slot[@name='{1}']", sPath[i], sPath[i + 1]);
					}
				}

				// extract the slot node.
				xSlotNode		=  xDevice.SelectSingleNode(sQuerySlot);
				if (xSlotNode == null)
				{
					Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, string.Format("Info : unable to find the specified slot node '{0}'.", sFullSlotPath));
					return false;
				}

				xObjectContainerNode	= xDevice.SelectSingleNode(sQueryObject);
				if (xObjectContainerNode == null)
				{
					Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, string.Format("Info : unable to find object node that contain the slot node '{0}'.", sFullSlotPath));
					return false;
				}
				
				sObjectContainerName = string.Empty;
				if (!((XmlElement)xObjectContainerNode).HasAttribute("name"))
				{
					Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, string.Format("Info : unable to find object name that contain the slot node '{0}'.", sFullSlotPath));
					return false;
				}
				sObjectContainerName = xObjectContainerNode.Attributes["name"].Value;
			}
			return true;
		}

		/// <summary>
		/// Get the object node that match with the specified slot category and slot.
		/// </summary>
		/// <param name="xDevice">Target node to search into.</param>
		/// <param name="sCategoryName">Slot category name.</param>
		/// <param name="sSlotName">Slot name.</param>
		/// <returns>Object node that match with the specified slot category and slot.</returns>
		public static XmlNode GetObjectInSlot(XmlNode xDevice, string sCategoryName, string sSlotName)
		{
			string sQuery		= string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']/Object", sCategoryName, sSlotName);
			return (XmlNode)(xDevice.SelectSingleNode(sQuery));
		}

		/// <summary>
		/// Get the property, sub slot and label node from a given slot node.
		/// </summary>
		/// <param name="slotNode">Slot node to use.</param>
		/// <param name="objectName">Object node name that is inside of slot node.</param>
		/// <param name="dataPropNode">Property of the object.</param>
		/// <param name="dataSlotNode">Sub slot node of the object.</param>
		/// <param name="dataLabelNode">Label of the object.</param>
		/// <returns>Is property, sub slot or label available with specified slot name.</returns>
		public bool GetSlotContents(XmlNode slotNode, out string objectName, out XmlNode dataPropNode, out XmlNode dataSlotNode, out XmlNode dataLabelNode)
		{
			objectName		= null;
			dataPropNode	= null;
			dataSlotNode	= null;
			dataLabelNode	= null;

			XmlNode xObjectNode	= slotNode.SelectSingleNode("Object");
			if (xObjectNode == null)
			{
				return false;
			}
			objectName			= GetNameAttribute(xObjectNode);
			if (objectName == null || objectName.Length == 0)
			{
				return false;
			}
			if (objectManager.GetObjectData(objectName) == null)
			{
				return false;
			}
			dataPropNode	= xObjectNode.SelectSingleNode("PropertyList");
			dataSlotNode	= xObjectNode.SelectSingleNode("SlotList");
			dataLabelNode	= xObjectNode.SelectSingleNode("Label");
			return true;
		}

		/// <summary>
		/// Add object in the specified path.
		/// </summary>
		/// <param name="sSlotFullPath">Full slot path where the object must be added : xx77.slota.slotb.slotc.</param>
		/// <param name="objectToInsert">Object structure to insert.</param>
		/// <param name="sDataPropNodeText">Data property node text of the copied object.</param>
		/// <param name="sDataSlotNodeText">Data sub slot node text of the copied object.</param>
		/// <param name="sDataLabelNodeText">Data label node text of the copied object.</param>
		/// <param name="bUpdateBaseAddress">Must be called UpdateBaseAddresses method or not.</param>
		/// <param name="ObjectID">Optionnaly define an object id for the node that represent the object.</param>
		/// <returns>Object node overwritted with the new resource.</returns>
		public XmlNode SetSlotContents(LanverexObjectData objectToInsert, string sSlotFullPath, string sDataPropNodeText, string sDataSlotNodeText, string sDataLabelNodeText, bool bUpdateBaseAddress, string ObjectID)
		{
			// get the slot node in the tree
			DevTool.xDeviceRoot	= GetDeviceElement();
			XmlNode xSlotNode = DevTool.GetSlotObject(sSlotFullPath);

			return SetSlotContents(xSlotNode, objectToInsert, sDataPropNodeText, sDataSlotNodeText, sDataLabelNodeText, bUpdateBaseAddress, ObjectID);
		}

		/// <summary>
		/// Add specified object structure in the cpu slot node.
		/// </summary>
		/// <param name="slotNode">Slot node to use.</param>
		/// <param name="objectData">Object structure to insert.</param>
		/// <param name="sDataPropNodeText">Data property node text of the copied object.</param>
		/// <param name="sDataSlotNodeText">Data sub slot node text of the copied object.</param>
		/// <param name="sDataLabelNodeText">Data label node text of the copied object.</param>
		/// <param name="bUpdateBaseAddress">Must be called UpdateBaseAddresses method or not.</param>
		/// <param name="ObjectID">Optionnaly define an object id for the node that represent the object.</param>
		/// <returns>Object node overwritted with the new resource.</returns>
		public XmlNode SetSlotContents(XmlNode slotNode, LanverexObjectData objectData, string sDataPropNodeText, string sDataSlotNodeText, string sDataLabelNodeText, bool bUpdateBaseAddress, string ObjectID)
		{
			XmlNode xObjectNode	= slotNode.SelectSingleNode("Object");
			xObjectNode.RemoveAll();
			(xObjectNode as XmlElement).SetAttribute("name", objectData.Name);

			// insert the Property node
			XmlNode propNode	= null;
			if (sDataPropNodeText != null)
			{
				propNode				= slotNode.OwnerDocument.CreateElement("PropertyList");
				propNode.InnerXml		= sDataPropNodeText;
				xObjectNode.AppendChild	(propNode);
			}
			else
			{
				propNode				= objectManager.CreatePropertyListNode(objectData.Name, xObjectNode);
			}

			// insert the Label node
			if (sDataLabelNodeText != null)
			{
				XmlNode xLabelNode		= xObjectNode.OwnerDocument.CreateElement("Label");
				xLabelNode.InnerXml		= sDataLabelNodeText;
				xObjectNode.AppendChild	(xLabelNode);
			}
			else if (objectManager.HasLabel(objectData.Name))
			{
				XmlElement xLabelNode	=  xObjectNode.OwnerDocument.CreateElement("Label");
				xObjectNode.AppendChild(xLabelNode);
				objectManager.CreateLabelPropertyListNode(objectData.Name, xObjectNode);
			}

			// insert the SlotList node
			if (sDataSlotNodeText != null)
			{
				XmlNode slotListNode		= slotNode.OwnerDocument.CreateElement("SlotList");
				slotListNode.InnerXml	= sDataSlotNodeText;
				// Installs new ObjectIDs in the inserted slots.
				XmlNodeList objects		= slotListNode.SelectNodes(".//Object[@idobject]");
				XmlNode LanverexObjectData	= xObjectNode.OwnerDocument["LanverexObjectData"];
                foreach (XmlNode obj in objects)
                {
                    // Perform a lookup for the Object ID
                    XmlNode foundNode = DevTool.GetObjectFromObjectId(LanverexObjectData, obj.Attributes["idobject"].Value);
                    // If we have found a matching ObjectID, we assign the next available ID
                    if (foundNode != null)
                        DevTool.SetObjectId(null, obj, DevTool.GetNextObjectID(LanverexObjectData));
                }
				xObjectNode.AppendChild	(slotListNode);
			}
			else
			{
				objectManager.CreateSlotListNode(objectData.Name, xObjectNode);
			}

			if (bUpdateBaseAddress)
				UpdateBaseAddresses(xmlDoc.DocumentElement.SelectSingleNode("Object"), 0);
			if (!string.IsNullOrEmpty(ObjectID))
			{
				DevTool.SetObjectId(null, slotNode.FirstChild, ObjectID);
				DoAddCard(slotNode);
			}

			return xObjectNode;
		}

		/// <summary>
		/// Browse and recalculate IO size for each IO generator object and update base address each I.O. object.
		/// </summary>
		/// <param name="objectNode">Node to update and parse.</param>
		/// <param name="baseAdds">All ready managed base addresses.</param>
		/// <returns>The next free base address.</returns>
		public int UpdateBaseAddresses(XmlNode objectNode, int baseAdds)
		{
			string objectName		= GetNameAttribute(objectNode);
			XmlNodeList slotCats	= objectNode.SelectNodes("SlotList/Category");

			foreach (XmlNode xSlotCatNode in slotCats)
			{
				string sSlotCategoryName = GetNameAttribute(xSlotCatNode);
				if (sSlotCategoryName == "this")
				{
					continue;
				}
				XmlNodeList slotNodes	= xSlotCatNode.SelectNodes("Slot");
				foreach (XmlNode xSlotNode in slotNodes)
				{
					string sSlotName	= sSlotCategoryName + "." + GetNameAttribute(xSlotNode);
					int numIOs			= objectManager.GetNumberOfIOs(objectName, sSlotName);

					XmlAttribute ba		= xSlotNode.Attributes["baseaddress"];
					if (ba != null)
					{
						ba.Value		= baseAdds.ToString();
					}
					XmlNode xObjectNode	= xSlotNode.SelectSingleNode("Object");
					if (xObjectNode != null)
					{
						string instanceName	= GetNameAttribute(xObjectNode);
						XmlNode xPropNode	= xObjectNode.SelectSingleNode("PropertyList/Category/Item[@name='baseaddress']");
						if (xPropNode != null)
						{
							xPropNode.InnerText = baseAdds.ToString();;
						}

						// Update the base address of IOHandling SymbolNames
						UpdateIOHandlingSymbolName(xSlotNode, baseAdds);

						// Update base address of labels.
						UpdateLabelsTexts(xObjectNode, baseAdds);

						if (objectManager.HasSlots(instanceName))
						{
							baseAdds		= UpdateBaseAddresses(xObjectNode, baseAdds);
						}
					}
					baseAdds				+= numIOs;
				}
			}
			return baseAdds;
		}

		/// <summary>
		/// Update the base address of IOHandling SymbolNames
		/// </summary>
		private void UpdateIOHandlingSymbolName(XmlNode xSlotNode, int iBaseAddress)
		{
			if (!DevTool.IsPropertyDefinedInSlot(xSlotNode, "registersymbols0") && !DevTool.IsPropertyDefinedInSlot(xSlotNode, "flagsymbols0"))
				return;

			DevTool.UpdateIOSymbolNames(xSlotNode, iBaseAddress / 16);
		}

		/// <summary>
		/// Update base address of labels.
		/// </summary>
		/// <param name="objectNode">Object node that contains the label.</param>
		/// <param name="iBaseAddress">Base address to set.</param>
		private void UpdateLabelsTexts(XmlNode objectNode, int iBaseAddress)
		{
			const string sQueryLabel	= "Label";
			XmlNode xLabelNode			= objectNode.SelectSingleNode(sQueryLabel);
			if (xLabelNode == null)
				return;

			LabelTool.xLabel			= (XmlElement)xLabelNode;
			LabelTool.UpdateLabelText(iBaseAddress);
		}
		
		/// <summary>
		/// Save the currently selected properties for the selected slot, i.e. cpu, expansions.
		/// </summary>
		/// <param name="slotNode">Slot node to use.</param>
		/// <param name="objectName">Name of the object that is inside the slot node.</param>
		/// <param name="fullPropNode">Property node of the selected object.</param>
		public XmlNode SaveSlotProperties(XmlNode slotNode, string objectName, XmlNode fullPropNode)
		{
			string query			= string.Format("Object[@name='{0}']", objectName);
			XmlNode objectNode		= slotNode.SelectSingleNode(query);
			if (objectNode == null)
			{
				return null;
			}
			XmlNode propNode		= objectNode.SelectSingleNode("PropertyList");
			if (propNode == null)
			{
				return null;
			}

			XmlNode splitNode		= objectManager.SplitPropertiesAndData(this.xmlDoc, objectName, fullPropNode);

			// do a replace only if the different object parts belongs to the same document
			// the 'import' does not work in the opposite
			if (splitNode.OwnerDocument == propNode.OwnerDocument)
			{
				objectNode.ReplaceChild(splitNode, propNode);
			}
			return splitNode;
		}

		/// <summary>
		/// Remove the object contained in the specified slot and update the base addresses.
		/// </summary>
		/// <param name="slotNode">Slot node to clear.</param>
		public void DeleteSlotContents(XmlNode slotNode)
		{
			XmlNode objectNode			= slotNode.SelectSingleNode("Object");

			(objectNode as XmlElement).SetAttribute("name", "");
			objectNode.Attributes.RemoveNamedItem("idobject");

			// Raise the OnCardDeleted event only if the element is an active one, i.e. the slot as an Object node
			// with at least a PropertyList node in it
			XmlNode ActiveSlot			= slotNode.SelectSingleNode("Object[PropertyList]");
			if (ActiveSlot != null)
				DoDeleteCard(slotNode);
			
			XmlNode propertyNode		= objectNode.SelectSingleNode("PropertyList");

			if (propertyNode != null)
				objectNode.RemoveChild(propertyNode);

			XmlNode labelNode			= objectNode.SelectSingleNode("Label");
			if (labelNode != null)
				objectNode.RemoveChild(labelNode);

			XmlNode slotListNode		= objectNode.SelectSingleNode("SlotList");
			if (slotListNode != null)
				objectNode.RemoveChild(slotListNode);

			// update base addresses
			UpdateBaseAddresses(xmlDoc.DocumentElement.SelectSingleNode("Object"), 0);
		}

		/// <summary>
		/// Localize the expansion slot and check the related object node is filled or not.
		/// Used only with the XX7 device that allows to insert one expansion module into the system.
		/// </summary>
		/// <param name="xSlotNode">Slot node that must contain the expansion object node.</param>
		/// <param name="xExpansionObjectNode">Expansion object node or null if the expansion slot is empty.</param>
		/// <returns>Is Expansion slot has an expansion module related.</returns>
		public bool IsExpansionSlotFilled(XmlNode xSlotNode, out XmlNode xExpansionObjectNode)
		{
			string sQuery			= "Category[@name='slots']/Slot[@name='expansion']/Object";
			xExpansionObjectNode	= xSlotNode.SelectSingleNode(sQuery);
			if (xExpansionObjectNode == null)
				return false;
			string sData;
			try
			{
				// Get the expansion module type
				sData = xExpansionObjectNode.Attributes["name"].Value;
			}
			catch
			{
				xExpansionObjectNode = null;
				return false;
			}
			if (string.IsNullOrEmpty(sData))
			{
				xExpansionObjectNode = null;
				return false;
			}
 			return true;
		}
		/// <summary>
		/// Update old loaded device with new data structure depends on the current selected CPU type.
		/// The new data are also extracted from old device does not removed.
		/// For example : the switch from XX77 to XX771, the new device must be created keeping the old modules already plugged.
		/// The old xml structure come from an other version of data structure and not useable, the only way is to create a new one
		/// and import the module structure plugged in this old CPU.
		/// </summary>
		/// <param name="oldDeviceDocument">Old CPU type to use.</param>
		public void UpdateNewDeviceType(DevDocument oldDeviceDocument)
		{
			Trace.WriteLineIf(DevDocTraceSwitch.TraceVerbose, "Verbose : UpdateNewDeviceType : =>");

			// Get the device node.
			XmlElement xDevice		= GetDeviceElement();
			XmlNodeList sCategories	= GetSlotCategories(xDevice);
			if (sCategories == null)
				return;
			
			// Scan all slot category of the new CPU.
			foreach (XmlNode xCat in sCategories)
			{
				string sCatName		= GetNameAttribute(xCat);
				if (string.IsNullOrEmpty(sCatName))
					continue;

				// Scan all slot that is inside this category.
				string sQuerySlot	= "Slot";
				XmlNodeList xSlots	= xCat.SelectNodes(sQuerySlot);
				if (xSlots == null)
					continue;

				foreach (XmlNode xSlot in xSlots)
				{
					// Get the current slot name
					string sSlotName= GetNameAttribute(xSlot);
					if (string.IsNullOrEmpty(sSlotName))
						continue;

					// Here the two information composed the slot that is scanned.
					if (sSlotName == "this")
					{
						// this slot is the device slot that is not an expansion slot, but a fixed slot in the CPU with always same type.
						UpdateDeviceSlotSettings(xSlot, oldDeviceDocument);
						continue;
					}

					// Get the object node from the scanned slot.
					XmlNode xObjectSlot = xSlot.SelectSingleNode("Object");
					if (xObjectSlot == null)
						continue;

					// Get the object name from the object node with the specified slot category and slot name.
					string sNewObjectName = GetNameAttribute(xObjectSlot);
					string sOldObjectName;
					
					if (objectManager.IsFixedSlot(DeviceName, sCatName + "." + sSlotName))
					{
						XmlNode xOldObjectNode = GetObjectInSlot(oldDeviceDocument.GetDeviceElement(), sCatName, sSlotName);
						if (xOldObjectNode == null)
							continue;

						sOldObjectName = GetNameAttribute(xOldObjectNode);
						if (string.IsNullOrEmpty(sOldObjectName))
							continue;

						if (sNewObjectName != sOldObjectName)
						{
							if (sNewObjectName.EndsWith("ethernet") && sOldObjectName.EndsWith("ethernet"))
							{
								UpdateEthernetSettings(xSlot, oldDeviceDocument);
							}
							continue;
						}
					}
					else
					{
						if (!string.IsNullOrEmpty(sNewObjectName))
						{
							// The slot already contains an object node, we can continue.
							continue;
						}
						
						// Get the old object node with the same slot already plugged.
						XmlNode xOldObjectNode = GetObjectInSlot(oldDeviceDocument.GetDeviceElement(), sCatName, sSlotName);
						if (xOldObjectNode == null)
							continue;

						// Get the object type name plugged in the old device.
						sOldObjectName = GetNameAttribute(xOldObjectNode);
						if (string.IsNullOrEmpty(sOldObjectName))
							continue;
						if (sOldObjectName == sSLOT_RESERVED || !ObjectManager.IsAllowedInSlot(DeviceName, sCatName + "." + sSlotName, sCatName + "." + sSlotName, sOldObjectName, xDevice, (XmlElement)xOldObjectNode))
						{
							continue;
						}
					}

					// This object can be plugged to the new device.
					// Get the new object to import in the slot.
					XmlNode xObjectToImport	= ImportObject(oldDeviceDocument.xmlDoc, sCatName, sSlotName, sOldObjectName);

					// Replace it.
					XmlNode xNextSlot		= xSlot;
					int iNumSlots			= objectManager.GetNumberOfSlots(sOldObjectName);
					bool bMultiSlot			= iNumSlots > 1;
					bool bSlots				= objectManager.HasSlots(sOldObjectName);
					if (bMultiSlot)
					{
						// Test if there is enough slot available to allow this object plugging.
						bool bAvailable		= true;
						for (int i = iNumSlots - 1; i > 0; i--)
						{
							xNextSlot		= xNextSlot.NextSibling;
							if (xNextSlot == null)
							{
								Trace.WriteLineIf(DevDocTraceSwitch.TraceError, "Error : Next slot is not defined.");
								bAvailable	= false;
								break;
							}
							XmlNode xNextObjectSlot = xNextSlot.SelectSingleNode("Object");
							if (xNextObjectSlot == null)
							{
								continue;
							}
							sNewObjectName			= GetNameAttribute(xNextObjectSlot);
							if (string.IsNullOrEmpty(sNewObjectName) || sNewObjectName == sSLOT_RESERVED)
							{
								continue;
							}
							bAvailable				= false;
							break;
						}
						if (!bAvailable)
						{
							continue;
						}
					}

					xSlot.ReplaceChild(xObjectToImport, xObjectSlot);
					if (bMultiSlot)
					{
						// set slot that is used by the inserted card.
						XmlNode xNext	= xSlot;
						for (int i = iNumSlots; i > 1; i--)
						{
							xNext		= xNext.NextSibling;
							XmlNode xObjectReserved = xNext.SelectSingleNode("Object");
							(xObjectReserved as XmlElement).SetAttribute("name", sSLOT_RESERVED);
						}
					}
					if (bSlots)
					{
						UpdateBaseAddresses(xDevice, 0);
					}
				}
			}

			// Update all properties.
			UpdateAllPropertiesOfDevice(xDevice);
			Trace.WriteLineIf(DevDocTraceSwitch.TraceVerbose, "Verbose : UpdateNewDeviceType : <=");
		}

		/// <summary>
		/// Helper method for copying object structure from old device data structure.
		/// This structure is re-editing to be corrrectly formated for the new device and inserted as new one.
		/// Otherwise, in many case two module has the same kind of data structure but not conceived in the context of being inserted
		/// in a new structured device.
		/// </summary>
		/// <param name="xOldDoc">Device xml document from whom module will be retrieve</param>
		/// <param name="sSlotCat">The slot category to search for.</param>
		/// <param name="sSlot">The slot to search for.</param>
		/// <param name="sObjectName">The object to duplicate.</param>
		/// <returns>Return the duplicated object node.</returns>
		private XmlNode ImportObject(XmlDocument xOldDoc, string sSlotCat, string sSlot, string sObjectName)
		{
			string sQuery		= string.Format(
				"LanverexObjectData/Object/SlotList/Category[@name='{0}']/Slot[@name='{1}']/Object[@name='{2}']",
				sSlotCat,
				sSlot,
				sObjectName);
			XmlNode xObject		= xOldDoc.SelectSingleNode(sQuery);
			return 				xmlDoc.ImportNode(xObject, true);
		}

		/// <summary>
		/// Helper method that copy properties of one slot into an other.
		/// </summary>
		/// <param name="xSlot">Slot to feed.</param>
		/// <param name="oldDoc">Old device document.</param>
		private void UpdateDeviceSlotSettings(XmlNode xSlot, DevDocument oldDoc)
		{
			DevTool.SetPropertyValueStringOfSlot(xSlot, "sbusenabled", DevTool.GetStringProperty("this", "this", "sbus", "sbusenabled"));
			DevTool.SetPropertyValueStringOfSlot(xSlot, "sbusstation", DevTool.GetStringProperty("this", "this", "sbus", "sbusstation"));
			DevTool.SetPropertyValueStringOfSlot(xSlot, "passwordenabled", DevTool.GetStringProperty("this", "this", "password", "passwordenabled"));
			DevTool.SetPropertyValueStringOfSlot(xSlot, "password", DevTool.GetStringProperty("this", "this", "password", "password"));
			DevTool.SetPropertyValueStringOfSlot(xSlot, "passwordtimeout", DevTool.GetStringProperty("this", "this", "password", "passwordtimeout"));
		}

		/// <summary>
		/// Helper method that duplicate the ethernet settings from old device to new one.
		/// </summary>
		/// <param name="xSlot">Slot to feed.</param>
		/// <param name="oldDoc">Old device document.</param>
		private void UpdateEthernetSettings(XmlNode xSlot, DevDocument oldDoc)
		{
			if (DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "enabledtcpip") == "1")
			{
				DevTool.SetPropertyValueStringOfSlot(xSlot, "enabledtcpip", "1");
				DevTool.SetPropertyValueStringOfSlot(xSlot, "ipnode", DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "ipnode"));
				DevTool.SetPropertyValueStringOfSlot(xSlot, "ipaddress", DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "ipaddress"));
				DevTool.SetPropertyValueStringOfSlot(xSlot, "subnetmask", DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "subnetmask"));
				DevTool.SetPropertyValueStringOfSlot(xSlot, "defaultrouter", DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "defaultrouter"));
				DevTool.SetPropertyValueStringOfSlot(xSlot, "ethernetrionetwork", DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "ethernetrionetwork"));
				DevTool.SetPropertyValueStringOfSlot(xSlot, "networkgroups", DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "networkgroups"));
				if (DevTool.GetStringProperty("onboardcomms", "ethernet", "gatewaytcpip", "enabledgatewaytcpip") == "1")
				{
					DevTool.SetPropertyValueStringOfSlot(xSlot, "enabledgatewaytcpip", "1");
					DevTool.SetPropertyValueStringOfSlot(xSlot, "firststntcpip", DevTool.GetStringProperty("onboardcomms", "ethernet", "gatewaytcpip", "firststntcpip"));
					DevTool.SetPropertyValueStringOfSlot(xSlot, "laststntcpip", DevTool.GetStringProperty("onboardcomms", "ethernet", "gatewaytcpip", "laststntcpip"));
					DevTool.SetPropertyValueStringOfSlot(xSlot, "timeouttcpip", DevTool.GetStringProperty("onboardcomms", "ethernet", "gatewaytcpip", "timeouttcpip"));
				}
			}
		}

		/// <summary>
		/// Helper method that update all the properties of device after updating data structure.
		/// </summary>
		/// <param name="xDevice">Device node</param>
		private void UpdateAllPropertiesOfDevice(XmlElement xDevice)
		{
			DevTool.xDeviceRoot			= xDevice;
			XmlNodeList sCategories		= GetSlotCategories(xDevice);
			if (sCategories == null)
				return;

			foreach (XmlNode xCat in sCategories)
			{
				string sCatName			= GetNameAttribute(xCat);
				if (string.IsNullOrEmpty(sCatName))
					continue;

				// Scan all slot that is inside this category.
				string sQuerySlot		= "Slot";
				XmlNodeList xSlots		= xCat.SelectNodes(sQuerySlot);
				if (xSlots == null)
					continue;

				foreach (XmlNode xSlot in xSlots)
				{
					// Get the current slot name
					string sSlotName= GetNameAttribute(xSlot);
					if (string.IsNullOrEmpty(sSlotName))
						continue;

					string sObjectName		= DevTool.GetObjectNameFromSlot(xSlot);
					if (string.IsNullOrEmpty(sObjectName))
						continue;
					string sSlotFullPath	= string.Format("{0}.{1}", sCatName, sSlotName);

					UpdateObjectProperties(xDevice, sObjectName, sSlotFullPath, xSlot);

					// Expansions slot has extra operations.
					if (sSlotFullPath != sDEVICE_SLOT)
					{
						if (objectManager.HasSlots(sObjectName))
						{
							UpdateAllPropertiesInExpansion(xDevice, sSlotFullPath);
						}
					}
				}
			}
		}
		/// <summary>
		/// Update version of memory structure and content from saved slc file.
		/// </summary>
		public string UpdateProjectVersion(bool force)
		{
			// Get version node.
			Version verDevStruct	= new Version(2, 0, 0);
			Version verDevCont		= new Version(2, 0, 0);
			Version verObStruct		= new Version(2, 0, 0);
			Version verObCont		= new Version(2, 0, 0);
			XmlNode RootNode		= xmlDoc.DocumentElement;
			XmlAttribute attribute;

			attribute				= RootNode.Attributes["VersionStruct"];
			if (attribute == null)
			{
				attribute			= xmlDoc.CreateAttribute("VersionStruct");
				attribute.Value		= verDevStruct.ToString();
				RootNode.Attributes.Append(attribute);
				IsModified			= true;
			}
			else
			{
				if (string.IsNullOrEmpty(attribute.Value))
				{
					attribute.Value	= verDevStruct.ToString();
					IsModified		= true;
				}
				else
				{
					verDevStruct	= new Version(attribute.Value);
				}
			}

			attribute				= RootNode.Attributes["VersionContent"];
			if (attribute == null)
			{
				attribute			= xmlDoc.CreateAttribute("VersionContent");
				attribute.Value		= verDevCont.ToString();
				RootNode.Attributes.Append(attribute);
				IsModified			= true;
			}
			else
			{
				if (string.IsNullOrEmpty(attribute.Value))
				{
					attribute.Value	= verDevCont.ToString();
					IsModified		= true;
				}
				else
				{
					verDevCont		= new Version(attribute.Value);
				}
			}

			// Get corresponding template versions.
			string sVersion			= objectManager.GetObjectVersionStructure(sDeviceName);
			verObStruct				= new Version(sVersion);

			sVersion					= objectManager.GetObjectVersionContent(sDeviceName);
			verObCont				= new Version(sVersion);

			// Force cloning data.
			Version verObjStruct		= verObStruct.Clone() as Version;
			Version verDevStructC	= verDevStruct.Clone() as Version;
			Version verObjCont		= verObCont.Clone() as Version;
			Version verDevContC		= verDevCont.Clone() as Version;

			// Reset useless information.
			verObjStruct.Build		= -1;
			verDevStructC.Build		= -1;
			verObjCont.Revision		= -1;
			verDevContC.Revision		= -1;

			string sStructMessage	=
				DevDocumentUpdate.UpdateStruct.UpdateStructVersion(verDevStructC, verObjStruct, this);

			if (!string.IsNullOrEmpty(sStructMessage))
			{
				return sStructMessage;
			}

			attribute					= RootNode.Attributes["VersionStruct"];
			attribute.Value				= verObStruct.ToString();

			//
			// Update content file
			//
			sStructMessage				= DevDocumentUpdate.UpdateContent.UpdateContentVersion(verDevContC, verObjCont, this, force);
			if (string.IsNullOrEmpty(sStructMessage) || sStructMessage != "@File_MinorUpdate" || sStructMessage != "@File_MajorUpdate")
			{
				attribute				= RootNode.Attributes["VersionContent"];
				attribute.Value			= verObCont.ToString();
			}

			return sStructMessage;
		}



		/// <summary>
		/// Update expansion slot module properties.
		/// </summary>
		/// <param name="xDevice">Device structure.</param>
		/// <param name="sSlotFullPath">Current slot to use.</param>
		private void UpdateAllPropertiesInExpansion(XmlElement xDevice, string sSlotFullPath)
		{
			// Slot categories of the expansion module.
			DevTool.xDeviceRoot					= xDevice;
			string sExpansionCat = string.Format("{0}.{1}", sSlotFullPath, sSLOTCAT_EXPANSION);
			XmlNodeList xSubSlots				= DevTool.GetSlotList(sExpansionCat);
			foreach (XmlNode xSlot in xSubSlots)
			{
				string sSlotName				= GetNameAttribute(xSlot);
				if (string.IsNullOrEmpty(sSlotName))
					continue;
				
				string sObjectName				= DevTool.GetObjectNameFromSlot(xSlot);
				if (string.IsNullOrEmpty(sObjectName))
					continue;
				
				string sNextSlotPath			= string.Format("{0}.{1}", sExpansionCat, sSlotName);
				UpdateObjectProperties(xDevice, sObjectName, sNextSlotPath, xSlot);

				// recursive call.
				if (objectManager.HasSlots(sObjectName))
				{
					UpdateAllPropertiesInExpansion(xDevice, sNextSlotPath);
				}
			}
		}

		/// <summary>
		/// This method is used when a CPU is uploaded from PLC and this document has already IO modules
		/// inside its structure.
		/// </summary>
		/// <param name="oldDeviceDocument">CPU device content slots filled.</param>
		/// <param name="bIOHandlingUpdated">True if the IO handling has been adjusted.</param>
		/// <returns>Is modules can be updated.</returns>
		public bool UploadedDeviceCanBeUpdatedWithIOModules(DevDocument oldDeviceDocument, bool bIOHandlingUpdated)
		{
			// device cannot be updated when IO handling has been adjusted.
			if (bIOHandlingUpdated)
				return false;
			
			DevTool.xDeviceRoot		= oldDeviceDocument.GetDeviceElement();

			// device cannot be updated when it is empty
			if (!DevTool.DeviceHasIOModuleDefinedOnboard() &&
				!DevTool.DeviceHasExpansionModuleDefined())
			{
				return false;
			}

			// all OK
			return true;
		}

		/// <summary>
		/// Update new loaded device with IO modules defined in current document
		/// </summary>
		/// <param name="oldDeviceDocument">Current document</param>
		public void UpdateWithCurrentIOConfig(DevDocument oldDeviceDocument)
		{
			Trace.WriteLineIf(DevDocTraceSwitch.TraceVerbose, "Verbose : UpdateWithCurrentIOConfig : =>");

			// Get the device node.
			XmlElement xDevice		= GetDeviceElement();
			XmlNodeList sCategories	= GetSlotCategories(xDevice);

            if (sCategories == null)
				return;
			
			// Scan all slot category of the new CPU.
			foreach (XmlNode xCat in sCategories)
			{
				string sCatName		= GetNameAttribute(xCat);
				if (string.IsNullOrEmpty(sCatName))
					continue;

                if (sCatName != sSLOTCAT_ONBOARD)
                    continue;

                // Scan all slot that is inside this category.
				string sQuerySlot	= "Slot";
				XmlNodeList xSlots	= xCat.SelectNodes(sQuerySlot);
				if (xSlots == null)
					continue;

				foreach (XmlNode xSlot in xSlots)
				{
					// Get the current slot name
					string sSlotName= GetNameAttribute(xSlot);
					if (string.IsNullOrEmpty(sSlotName))
						continue;

					// Get the object node from the scanned slot.
					XmlNode xObjectSlot = xSlot.SelectSingleNode("Object");
					if (xObjectSlot == null)
						continue;

					// Get the object name from the object node with the specified slot category and slot name.
					string sObjectName = GetNameAttribute(xObjectSlot);
					string sOldObjectName;
					
					if (objectManager.IsFixedSlot(DeviceName, sCatName + "." + sSlotName))
					{
						XmlNode xOldObjectNode = GetObjectInSlot(oldDeviceDocument.GetDeviceElement(), sCatName, sSlotName);
						if (xOldObjectNode == null)
							continue;

						sOldObjectName = GetNameAttribute(xOldObjectNode);
						if (string.IsNullOrEmpty(sOldObjectName))
							continue;

						if ((sObjectName != sOldObjectName))
						{
							continue;
						}
					}
					else
					{
						if (!string.IsNullOrEmpty(sObjectName))
						{
							// The slot already contains an object node, we can continue.
							continue;
						}
						
						// Get the old object node with the same slot already plugged.
						XmlNode xOldObjectNode = GetObjectInSlot(oldDeviceDocument.GetDeviceElement(), sCatName, sSlotName);
						if (xOldObjectNode == null)
							continue;

						// Get the object type name plugged in the old device.
						sOldObjectName = GetNameAttribute(xOldObjectNode);
						if (string.IsNullOrEmpty(sOldObjectName))
							continue;
						if (sOldObjectName == sSLOT_RESERVED || !ObjectManager.IsAllowedInSlot(DeviceName, sCatName + "." + sSlotName, sCatName + "." + sSlotName, sOldObjectName, xDevice, (XmlElement)xOldObjectNode))
						{
							continue;
						}
					}

					// This object can be plugged to the new device.
					// Get the new object to import in the slot.
					Trace.WriteLineIf(DevDocTraceSwitch.TraceVerbose, string.Format("Verbose : Import object : '{0}'", sOldObjectName));
					XmlNode xObjectToImport	= ImportObject(oldDeviceDocument.xmlDoc, sCatName, sSlotName, sOldObjectName);

					// Replace it.
					XmlNode xNextSlot		= xSlot;
					int iNumSlots			= objectManager.GetNumberOfSlots(sOldObjectName);
					bool bMultiSlot			= iNumSlots > 1;
					if (bMultiSlot)
					{
						// Test if there is enough slot available to allow this object plugging.
						bool bAvailable		= true;
						for (int i = iNumSlots - 1; i > 0; i--)
						{
							xNextSlot		= xNextSlot.NextSibling;
							if (xNextSlot == null)
							{
								Trace.WriteLineIf(DevDocTraceSwitch.TraceError, "Error : Next slot is not defined.");
								bAvailable	= false;
								break;
							}
							XmlNode xNextObjectSlot = xNextSlot.SelectSingleNode("Object");
							if (xNextObjectSlot == null)
							{
								continue;
							}
							sObjectName			= GetNameAttribute(xNextObjectSlot);
							if (string.IsNullOrEmpty(sObjectName) || sObjectName == sSLOT_RESERVED)
							{
								continue;
							}
							bAvailable				= false;
							break;
						}
						if (!bAvailable)
						{
							continue;
						}
					}

					xSlot.ReplaceChild(xObjectToImport, xObjectSlot);
					if (bMultiSlot)
					{
						// set slot that is used by the inserted card.
						XmlNode xNext	= xSlot;
						for (int i = iNumSlots; i > 1; i--)
						{
							xNext		= xNext.NextSibling;
							XmlNode xObjectReserved = xNext.SelectSingleNode("Object");
							(xObjectReserved as XmlElement).SetAttribute("name", sSLOT_RESERVED);
						}
					}
				}
			}
			Trace.WriteLineIf(DevDocTraceSwitch.TraceVerbose, "Verbose : UpdateNewDeviceType : <=");
		}

		/// <summary>
		/// Get xml object structure from object name, property node values and slot node values.
		/// </summary>
		/// <param name="sObjectName">Object name, without this information, this method is totaly useless.</param>
		/// <param name="sDataPropNodeText">Properties node text.</param>
		/// <param name="sDataSlotNodeText">Sub slot node text.</param>
		/// <returns>The object node that is represented by these texts.</returns>
		public XmlNode GetXmlObjectNode(string sObjectName, string sDataPropNodeText, string sDataSlotNodeText)
		{
			if (string.IsNullOrEmpty(sObjectName))
				return null;
			
			XmlDocument xDoc		= new XmlDocument();
			xDoc.LoadXml("<Object></Object>");
			
			XmlNode xObject			= xDoc.SelectSingleNode("Object");
			(xObject as XmlElement).SetAttribute("name", sObjectName);

			XmlNode xNode			= null;
			if (!string.IsNullOrEmpty(sDataPropNodeText))
			{
				xNode				= xObject.OwnerDocument.CreateElement("PropertyList");
				xNode.InnerXml		= sDataPropNodeText;
				xObject.AppendChild(xNode);
			}
			else
			{
				// Create default properties node.
				xNode				= objectManager.CreatePropertyListNode(sObjectName, xObject);
			}

			if (!string.IsNullOrEmpty(sDataSlotNodeText))
			{
				XmlNode xSlotNode	= xObject.OwnerDocument.CreateElement("SlotList");
				xSlotNode.InnerXml	= sDataSlotNodeText;
				xObject.AppendChild(xSlotNode);
			}
			else
			{
				// Create default empty slot list node.
				objectManager.CreateSlotListNode(sObjectName, xObject);
			}
			
			return xObject;
		}

		/// <summary>
		/// This method is called to get the number of expanion slot into the current object.
		/// It is usefull to determine the available IOs left.
		/// </summary>
		/// <param name="sObjectNode">Current object type name to get region weights and number of IO for its type.</param>
		/// <param name="xObjectNode">Current object node to get expansion object node into slot list node.</param>
		/// <returns>Number of bytes available.</returns>
		public int GetNumberOfIO(string sObjectNode, XmlNode xObjectNode)
		{
			if (!objectManager.HasSlots(sObjectNode))
				return 0;

			int iNumIOs							= objectManager.GetNumberOfIOs(sObjectNode, null);
			ArrayList xObjectNodeNames			= new ArrayList();
			DevTool.GetExpansionInExpansion		(xObjectNode, ref xObjectNodeNames);

			// done
			if (xObjectNodeNames.Count == 0)
				return iNumIOs;
			
			// add each expansion definition in the list
			foreach (string sObjectNodeType in xObjectNodeNames)
			{
				iNumIOs += objectManager.GetNumberOfIOs(sObjectNodeType, null);
			}
			return iNumIOs;
		}

		/// <summary>
		/// Test if selected module can be moved to a previous slot.
		/// </summary>
		/// <param name="sSlotFullPath">Slot full path to check.</param>
		/// <param name="sSlotCategory">Slot category to check.</param>
		/// <returns>Is object can be moved.</returns>
		public bool CanMoveUp(string sSlotFullPath, string sSlotCategory)
		{
			string slot;
			return CanMoveUp(sSlotFullPath, sSlotCategory, out slot);
		}

		/// <summary>
		/// Test if selected module can be moved to a previous slot.
		/// </summary>
		/// <param name="sSlotFullPath">Slot full path to check.</param>
		/// <param name="sSlotCategory">Slot category to check.</param>
		/// <param name="sDestinationSlotFullPath">Destination slot</param>
		/// <returns>Is object can be moved.</returns>
		public bool CanMoveUp(string sSlotFullPath, string sSlotCategory, out string sDestinationSlotFullPath)
		{
			sDestinationSlotFullPath			= string.Empty;
			
			XmlElement xDevice					= GetDeviceElement();

			string sSlotCatFullPath				= sSlotFullPath.Remove(sSlotFullPath.LastIndexOf('.'));
			string sSlot						= sSlotFullPath.Remove(0, sSlotFullPath.LastIndexOf('.') + 1);

			DevTool.xDeviceRoot					= xDevice;
			XmlNodeList xSlots					= DevTool.GetSlotList(sSlotCatFullPath);
			bool bFound							= false;
			string sObjectToCopyInNextSlot		= string.Empty;
			string sObjectCompatibilityName		= string.Empty;

			for (int i = xSlots.Count - 1; i >= 0; i--)
			{
				XmlNode xcSlot					= xSlots[i];

				if (xcSlot == null)
				{
					return false;
				}
				if (!bFound)
				{
					if (sSlot == DevTool.GetSlotNameFromSlot(xcSlot))
					{
						sObjectToCopyInNextSlot	= DevTool.GetObjectNameFromSlot(xcSlot);
						sObjectCompatibilityName= DevTool.GetObjectThatContainsSlotFromSlot(xcSlot);
						bFound					= true;
					}
				}
				else
				{
					string sSlotName			= DevTool.GetSlotNameFromSlot(xcSlot);
					if (sSlotName == sSLOT_EXPANSION)
					{
						// you cannot let a free slot before an expansion slot.
						return false;
					}

					string sCompleteSlotNameSlot= sSlotCatFullPath + "." + sSlotName;
					if (sObjectToCopyInNextSlot != sSLOT_RESERVED)
					{
						string sSlotNameSlot	= sSlotCategory + "." + sSlotName;
						if (!objectManager.IsAllowedInSlot(sObjectCompatibilityName, sSlotNameSlot, sCompleteSlotNameSlot, sObjectToCopyInNextSlot, xDevice, null))
						{
							return false;
						}
					}

					// localize object to copy in next slot
					sObjectToCopyInNextSlot		= DevTool.GetObjectNameFromSlot(xcSlot);

					// there is a free slot, ok, we can stop
					if (string.IsNullOrEmpty(sObjectToCopyInNextSlot))
					{
						sDestinationSlotFullPath= sCompleteSlotNameSlot;
						return true;
					}
					continue;
				}
			}
			if (!bFound)
				return false;
			return CanMoveUpInParentSlots(xDevice, sSlotCatFullPath, sObjectToCopyInNextSlot, out sDestinationSlotFullPath);
		}

		/// <summary>
		/// Helper method to move an object up toward parent slots if exist.
		/// </summary>
		/// <param name="xDevice">Device document</param>
		/// <param name="sSlotCategory">Slot category.</param>
		/// <param name="sObjectInSlot">Object in slot.</param>
		/// <param name="sDestinationSlotFullPath">Destination slot</param>
		/// <returns>Is object can be moved.</returns>
		private bool CanMoveUpInParentSlots(XmlElement xDevice, string sSlotCategory, string sObjectInSlot, out string sDestinationSlotFullPath)
		{
			sDestinationSlotFullPath	= string.Empty;
			if (sSlotCategory == sSLOTCAT_ONBOARD)
			{
				return false;
			}
			string sParentSlotCategory	= sSlotCategory.Substring(0, sSlotCategory.LastIndexOf('.'));
			sParentSlotCategory			= sParentSlotCategory.Substring(0, sParentSlotCategory.LastIndexOf('.'));
			string sShortSlotCategory	= sParentSlotCategory.Substring(sParentSlotCategory.LastIndexOf('.') + 1);

			XmlNodeList xSlots			= DevTool.GetSlotList(sParentSlotCategory);
			if (xSlots == null || xSlots.Count == 0)
			{
				return false;
			}
			XmlNode xSlot				= xSlots[0];
			string sTopObjectInSlot		= DevTool.GetObjectThatContainsSlotFromSlot(xSlot);
			
			for (int i = xSlots.Count - 2; i >= 0; i--)
			{
				xSlot					= xSlots[i];
				if (xSlot == null)
				{
					return false;
				}
				string sSlotName		= DevTool.GetSlotNameFromSlot(xSlot);
				if (sSlotName == sSLOT_EXPANSION)
				{
					// you cannot let a free slot before an expansion slot.
					return false;
				}
				string sCompleteSlotNameSlot= sParentSlotCategory + "." + sSlotName;
				string sSlotNameSlot	= sShortSlotCategory + "." + sSlotName;

				if (sObjectInSlot != sSLOT_RESERVED)
				{
					if (!objectManager.IsAllowedInSlot(sTopObjectInSlot, sSlotNameSlot, sCompleteSlotNameSlot, sObjectInSlot, xDevice, null))
					{
						return false;
					}
				}

				// localize object to copy in next slot
				sObjectInSlot				= DevTool.GetObjectNameFromSlot(xSlot);
				if (string.IsNullOrEmpty(sObjectInSlot))
				{
					sDestinationSlotFullPath= sCompleteSlotNameSlot;
					return true;
				}
			}
			return CanMoveUpInParentSlots(xDevice, sParentSlotCategory, sObjectInSlot, out sDestinationSlotFullPath);
		}

		/// <summary>
		/// Move the selected module up to the first free slot available.
		/// </summary>
		/// <param name="sSlotFullPath">Slot full path to move.</param>
		/// <param name="sSlotCategory">Name of the slot category</param>
		/// <returns>Is operation correctly done</returns>
		public bool MoveUp(string sSlotFullPath, string sSlotCategory)
		{
			string unused;
			if (!CanMoveUp(sSlotFullPath, sSlotCategory, out unused))
			{
				return false;
			}

			XmlElement xDevice					= GetDeviceElement();
			
			string sSlotCatFullPath				= sSlotFullPath.Remove(sSlotFullPath.LastIndexOf('.'));
			string sSlot						= sSlotFullPath.Remove(0, sSlotFullPath.LastIndexOf('.') + 1);

			DevTool.xDeviceRoot					= xDevice;
			XmlNodeList xSlots					= DevTool.GetSlotList(sSlotCatFullPath);
			bool bFound							= false;
			string sObjectToCopyInNextSlot		= string.Empty;
			XmlNode xObjectToCopyInNextSlot		= null;
			XmlNode xObject;
			bool bRet							= false;
			for (int i = xSlots.Count - 1; i >= 0; i--)
			{
				XmlNode xSlot					= xSlots[i];
				if (!bFound)
				{
					if (sSlot == DevTool.GetSlotNameFromSlot(xSlot))
					{
						// copy slot name to save
						sObjectToCopyInNextSlot	= DevTool.GetObjectNameFromSlot(xSlot);
						
						xObject					= DevTool.GetObjectFromSlot(xSlot);
						xObjectToCopyInNextSlot	= xObject.Clone();
						int nSlots				= ObjectManager.GetNumberOfSlots(sObjectToCopyInNextSlot);
						if (nSlots > 1)
						{
							XmlNode xLastSlot	= xSlots[i + nSlots - 1];
							XmlNode xLastObject = DevTool.GetObjectFromSlot(xLastSlot);
							XmlNode xReserved	= xLastObject.Clone();
							xLastObject.RemoveAll();
							(xLastObject as XmlElement).SetAttribute("name", string.Empty);
							xSlot.ReplaceChild(xReserved, xObject);
						}
						else
						{
							xObject.RemoveAll();
							(xObject as XmlElement).SetAttribute("name", string.Empty);
						}
						bFound					= true;
					}
					continue;
				}
				else
				{
					string sSlotName			= DevTool.GetSlotNameFromSlot(xSlot);
					if (sSlotName == sSLOT_EXPANSION)
					{
						// you cannot let a free slot before an expansion slot.
						return false;
					}

					// copy in current node object to store and save current slot name
					string sNextObjectSlotName	= DevTool.GetObjectNameFromSlot(xSlot);
					
					XmlNode xOldNode			= DevTool.GetObjectFromSlot(xSlot);
					XmlNode xNewNode			= xOldNode.Clone();
					xSlot.ReplaceChild			(xObjectToCopyInNextSlot, xOldNode);
					UpdateObjectProperties		(xDevice, sObjectToCopyInNextSlot, sSlotCategory, sSlotName, sSlotCatFullPath + "." + sSlotName, xSlot);

					// there is a free slot, ok, we can stop
					if (string.IsNullOrEmpty(sNextObjectSlotName))
					{
						bRet					= true;
						break;
					}

					// copy clone in new node
					sObjectToCopyInNextSlot		= sNextObjectSlotName;
					xObjectToCopyInNextSlot		= xNewNode;
					continue;
				}
			}

			if (!bFound)
				return false;
			if (!bRet)
			{
				if (!MoveUpInParentSlots(xDevice, sSlotCatFullPath, sObjectToCopyInNextSlot, xObjectToCopyInNextSlot))
					return false;
			}

			UpdateBaseAddresses(xDevice, 0);
			return true;
		}

		/// <summary>
		/// Helper method to move an object up toward parent slots if exist.
		/// </summary>
		/// <param name="xDevice">device document.</param>
		/// <param name="sSlotCatFullPath">Slot category full path.</param>
		/// <param name="sObjectToCopyInNextSlot">Next slot copy.</param>
		/// <param name="xObjectToCopyInNextSlot">Next object copy.</param>
		/// <returns>Is operation correctly done</returns>
		private bool MoveUpInParentSlots(XmlElement xDevice, string sSlotCatFullPath, string sObjectToCopyInNextSlot, XmlNode xObjectToCopyInNextSlot)
		{
			if (sSlotCatFullPath == sSLOTCAT_ONBOARD)
			{
				return false;
			}
			string sParentSlotCategory	= sSlotCatFullPath.Substring(0, sSlotCatFullPath.LastIndexOf('.'));
			sParentSlotCategory			= sParentSlotCategory.Substring(0, sParentSlotCategory.LastIndexOf('.'));
			string sShortSlotCategory	= sParentSlotCategory.Substring(sParentSlotCategory.LastIndexOf('.') + 1);

			XmlNodeList xSlots			= DevTool.GetSlotList(sParentSlotCategory);
			if (xSlots == null || xSlots.Count == 0)
			{
				return false;
			}
			
			for (int i = xSlots.Count - 2; i >= 0; i--)
			{
				XmlNode xSlot			= xSlots[i];
				string sSlotName		= DevTool.GetSlotNameFromSlot(xSlot);
				if (sSlotName == sSLOT_EXPANSION)
				{
					// you cannot let a free slot before an expansion slot.
					return false;
				}
				string sObjectInSlotName= DevTool.GetObjectNameFromSlot(xSlot);
				XmlNode xOldNode		= DevTool.GetObjectFromSlot(xSlot);
				XmlNode xNewNode		= xOldNode.Clone();
				xSlot.ReplaceChild		(xObjectToCopyInNextSlot, xOldNode);
				UpdateObjectProperties	(xDevice, sObjectToCopyInNextSlot, sShortSlotCategory, sSlotName, sParentSlotCategory + "." + sSlotName, xSlot);

				// there is a free slot, ok, we can stop
				if (string.IsNullOrEmpty(sObjectInSlotName))
				{
					return true;
				}

				// copy clone in new node
				sObjectToCopyInNextSlot	= sObjectInSlotName;
				xObjectToCopyInNextSlot	= xNewNode;
			}
			return MoveUpInParentSlots(xDevice, sParentSlotCategory, sObjectToCopyInNextSlot, xObjectToCopyInNextSlot);
		}

		/// <summary>
		/// Test if selected module can be moved to a next slot.
		/// </summary>
		/// <param name="sSlotFullPath">Slot category full path.</param>
		/// <param name="sSlotCategory">Slot category.</param>
		/// <returns>Is object can be moved.</returns>
		public bool CanMoveDown(string sSlotFullPath, string sSlotCategory)
		{
			string slot;
			return CanMoveDown(sSlotFullPath, sSlotCategory, out slot);
		}

		/// <summary>
		/// Test if selected module can be moved to a next slot.
		/// </summary>
		/// <param name="sSlotFullPath">Slot category full path.</param>
		/// <param name="sSlotCategory">Slot category.</param>
		/// <param name="sDestinationSlotFullPath">Destination slot</param>
		/// <returns>Is object can be moved.</returns>
		public bool CanMoveDown(string sSlotFullPath, string sSlotCategory, out string sDestinationSlotFullPath)
		{
			sDestinationSlotFullPath			= string.Empty;
		
			XmlElement xDevice					= GetDeviceElement();
		
			string sSlotCatFullPath				= sSlotFullPath.Remove(sSlotFullPath.LastIndexOf('.'));
			string sSlot						= sSlotFullPath.Remove(0, sSlotFullPath.LastIndexOf('.') + 1);

			DevTool.xDeviceRoot					= xDevice;
			XmlNodeList xSlots					= DevTool.GetSlotList(sSlotCatFullPath);
			bool bFound							= false;
			string sObjectToCopyInNextSlot		= string.Empty;
			string sObjectCompatibilityName		= string.Empty;

			foreach (XmlNode xSlot in xSlots)
			{
				if (!bFound)
				{
					if (sSlot == DevTool.GetSlotNameFromSlot(xSlot))
					{
						// copy slot name to store
						sObjectToCopyInNextSlot = DevTool.GetObjectNameFromSlot(xSlot);
						sObjectCompatibilityName= DevTool.GetObjectThatContainsSlotFromSlot(xSlot);
						bFound					= true;
					}
					continue;
				}
				else
				{
					string sSlotName			= DevTool.GetSlotNameFromSlot(xSlot);
					if (sSlotName == sSLOT_EXPANSION)
					{
						if (sObjectToCopyInNextSlot == sSLOT_RESERVED)
						{
							return false;
						}

						// this is a special case because expansion is on the opposite way.
						// the slot object must be an expansion module
						if (string.IsNullOrEmpty(DevTool.GetObjectNameFromSlot(xSlot)))
						{
							return false;
						}

						string sCompleteSlotName= sSlotCatFullPath + "." + sSlotName;
						return CanMoveDownInExpansion(xDevice, xSlot, sCompleteSlotName, sObjectToCopyInNextSlot, out sDestinationSlotFullPath);
					}
					else
					{
						string sCompleteSlotNamePath	= sSlotCatFullPath + "." + sSlotName;
						if (sObjectToCopyInNextSlot != sSLOT_RESERVED)
						{
							string sSlotNamePath		= sSlotCategory + "." + sSlotName;
							if (!objectManager.IsAllowedInSlot(sObjectCompatibilityName, sSlotNamePath, sCompleteSlotNamePath, sObjectToCopyInNextSlot, xDevice, null))
							{
								return false;
							}
						}

						// localize object to copy in next slot
						sObjectToCopyInNextSlot		= DevTool.GetObjectNameFromSlot(xSlot);

						// there is a free slot, ok, we can stop
						if (string.IsNullOrEmpty(sObjectToCopyInNextSlot))
						{
							sDestinationSlotFullPath= sCompleteSlotNamePath;
							return true;
						}
						continue;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Helper method to move an object toward the expansion slot.
		/// </summary>
		/// <param name="xDevice">Device document</param>
		/// <param name="xExpansionSlot">expansion slot.</param>
		/// <param name="sExpansionSlotFullPath">Expansion slot full path.</param>
		/// <param name="sObjectToMove">Expansion object to move.</param>
		/// <param name="sDestinationSlotFullPath">Destination slot full path.</param>
		/// <returns>Is object can be moved.</returns>
		private bool CanMoveDownInExpansion(XmlElement xDevice, XmlNode xExpansionSlot, string sExpansionSlotFullPath, string sObjectToMove, out string sDestinationSlotFullPath)
		{
			sDestinationSlotFullPath			= string.Empty;
			string sExpansionSlotCategory		= sExpansionSlotFullPath + ".slots";

			string sObjectName					= DevTool.GetObjectNameFromSlot(xExpansionSlot);
			XmlNodeList xSlots					= DevTool.GetSlotList(sExpansionSlotCategory);
			string sObjectToCopyInNextSlot		= sObjectToMove;
			foreach (XmlNode xSlot in xSlots)
			{
				string sSlotName				= DevTool.GetSlotNameFromSlot(xSlot);
				if (sSlotName == sSLOT_EXPANSION)
				{
					if (string.IsNullOrEmpty(DevTool.GetObjectNameFromSlot(xSlot)))
					{
						return false;
					}

					// this is a special case because expansion is in the opposite way.
					// the slot object must be an expansion module
					string sCompleteSlotNameSlot	= sExpansionSlotCategory + "." + sSlotName;
					return CanMoveDownInExpansion(xDevice, xSlot, sCompleteSlotNameSlot, sObjectToCopyInNextSlot, out sDestinationSlotFullPath);
				}
				else
				{
					string sShortSlotNameSlot		= "slots." + sSlotName;
					string sCompleteSlotNameSlot	= sExpansionSlotCategory + "." + sSlotName;
					if (!objectManager.IsAllowedInSlot(sObjectName, sShortSlotNameSlot, sCompleteSlotNameSlot, sObjectToCopyInNextSlot, xDevice, null))
					{
						return false;
					}

					// localize object to copy in next slot
					sObjectToCopyInNextSlot		= DevTool.GetObjectNameFromSlot(xSlot);
					if (!string.IsNullOrEmpty(sObjectToCopyInNextSlot))
					{
						continue;
					}
					sDestinationSlotFullPath	= sCompleteSlotNameSlot;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Move the selected module down to the first free slot available.
		/// </summary>
		/// <param name="sSlotFullPath">Slot full path to move.</param>
		/// <param name="sSlotCategory">Slot category name.</param>
		/// <returns>Is operation correctly done.</returns>
		public bool MoveDown(string sSlotFullPath, string sSlotCategory)
		{
			string unused;
			if (!CanMoveDown(sSlotFullPath, sSlotCategory, out unused))
			{
				return false;
			}

			XmlElement xDevice					= GetDeviceElement();

			string sSlotCatFullPath				= sSlotFullPath.Remove(sSlotFullPath.LastIndexOf('.'));
			string sSlot						= sSlotFullPath.Remove(0, sSlotFullPath.LastIndexOf('.') + 1);

			DevTool.xDeviceRoot					= xDevice;
			XmlNodeList xSlots					= DevTool.GetSlotList(sSlotCatFullPath);
			bool bFound							= false;
			string sObjectToCopyInNextSlot		= string.Empty;
			XmlNode xObjectToCopyInNextSlot		= null;
			XmlNode xObject;
			bool bRet							= false;
			foreach (XmlNode xSlot in xSlots)
			{
				if (!bFound)
				{
					if (sSlot == DevTool.GetSlotNameFromSlot(xSlot))
					{
						// copy slot name to save
						sObjectToCopyInNextSlot	= DevTool.GetObjectNameFromSlot(xSlot);
						
						xObject					= DevTool.GetObjectFromSlot(xSlot);
						xObjectToCopyInNextSlot	= xObject.Clone();
						xObject.RemoveAll();
						(xObject as XmlElement).SetAttribute("name", string.Empty);
						bFound					= true;
					}
					continue;
				}
				else
				{
					string sSlotName			= DevTool.GetSlotNameFromSlot(xSlot);
					if (sSlotName == sSLOT_EXPANSION)
					{
						// the expansion slot must contain an expansion module
						if (string.IsNullOrEmpty(DevTool.GetObjectNameFromSlot(xSlot)))
						{
							return false;
						}

						// get the complete path to this module and move the object into it.
						string sExpansionFullPath	= sSlotCatFullPath + "." + sSlotName;
						bRet					= MoveDownInExpansion(xDevice, xSlot, sExpansionFullPath, sObjectToCopyInNextSlot, xObjectToCopyInNextSlot);
						break;
					}
					else
					{
						// copy in current node object to store and save current slot name
						string sNextObjectSlotName	= DevTool.GetObjectNameFromSlot(xSlot);
					
						XmlNode xOldNode			= DevTool.GetObjectFromSlot(xSlot);
						XmlNode xNewNode			= xOldNode.Clone();
						xSlot.ReplaceChild			(xObjectToCopyInNextSlot, xOldNode);

						UpdateObjectProperties		(xDevice, sObjectToCopyInNextSlot, sSlotCategory, sSlotName, sSlotCatFullPath + "." + sSlotName, xSlot);

						// there is a free slot, ok, we can stop
						if (string.IsNullOrEmpty(sNextObjectSlotName))
						{
							bRet					= true;
							break;
						}

						// copy clone in new node
						sObjectToCopyInNextSlot		= sNextObjectSlotName;
						xObjectToCopyInNextSlot		= xNewNode;
						continue;
					}
				}
			}

			if (!bFound)
				return false;
			UpdateBaseAddresses(xDevice, 0);
			return bRet;
		}

		/// <summary>
		/// Helper method that treat and move object in expansion.
		/// As the expansion module is in head of the tree, this method use a special way to store and copy in.
		/// </summary>
		/// <param name="xDevice">Device document</param>
		/// <param name="xExpansionSlot">Expansion slot.</param>
		/// <param name="sExpansionSlotFullPath">Expansion slot full path.</param>
		/// <param name="sObjectToCopyInNextSlot">Object to copy.</param>
		/// <param name="xObjectToCopyInNextSlot">Object node to copy.</param>
		/// <returns>Is operation correctly done.</returns>
		private bool MoveDownInExpansion(XmlElement xDevice, XmlNode xExpansionSlot, string sExpansionSlotFullPath, string sObjectToCopyInNextSlot, XmlNode xObjectToCopyInNextSlot)
		{
			string sExpansionSlotCategory		= sExpansionSlotFullPath + ".slots";
			XmlNodeList xSlots					= DevTool.GetSlotList(sExpansionSlotCategory);
			XmlNode xObject;
			foreach (XmlNode xSlot in xSlots)
			{
				string sSlotName				= DevTool.GetSlotNameFromSlot(xSlot);
				if (sSlotName != sSLOT_EXPANSION)
				{
					// use the complete (named) path
					string sCompleteSlotNamePath	= sExpansionSlotCategory + "." + sSlotName;

					// save current node content
					string sObjectNameInSlot		= DevTool.GetObjectNameFromSlot(xSlot);

					xObject							= DevTool.GetObjectFromSlot(xSlot);
					XmlNode xNewNode				= xObject.Clone();
					xSlot.ReplaceChild				(xObjectToCopyInNextSlot, xObject);
					UpdateObjectProperties			(xDevice, sObjectToCopyInNextSlot, sSLOTCAT_EXPANSION, sSlotName, sCompleteSlotNamePath, xSlot);

					// there is a free slot, ok, we can stop
					if (string.IsNullOrEmpty(sObjectNameInSlot))
					{
						return true;
					}

					// copy clone in new node
					sObjectToCopyInNextSlot			= sObjectNameInSlot;
					xObjectToCopyInNextSlot			= xNewNode;
				}
				else
				{
					if (string.IsNullOrEmpty(DevTool.GetObjectNameFromSlot(xSlot)))
					{
						return false;
					}
					string sCompleteSlotName		= sExpansionSlotCategory + "." + sSlotName;
					return MoveDownInExpansion(xDevice, xSlot, sCompleteSlotName, sObjectToCopyInNextSlot, xObjectToCopyInNextSlot);
				}
			}
			return false;
		}

		/// <summary>
		/// Delete the expansion module and the complete tree structure.
		/// </summary>
		/// <param name="sSlotFullPath">Slot full path to used. This String must finish with .expansion</param>
		/// <returns>Is operation correctly done</returns>
		public bool DeleteExpansion(string sSlotFullPath)
		{
			XmlElement xDevice						= GetDeviceElement();
			DevTool.xDeviceRoot						= xDevice;

			// Get the complete slot node
			XmlNode xSlot							= DevTool.GetSlotObject(sSlotFullPath + ".slots.expansion");
			if (xSlot == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Expansion slot not found '{0}'.", sSlotFullPath + ".slots.expansion"));
				return false;
			}
			string sObjectToDelete					= DevTool.GetObjectNameFromSlot(xSlot);
			if (string.IsNullOrEmpty(sObjectToDelete))
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Expansion object name not found in slot '{0}'.", sSlotFullPath + ".slots.expansion"));
				return false;
			}

			string sObjectName;
			XmlNode xPropertyListNode;
			XmlNode xSlotListNode;
			XmlNode xLabelNode;
			
			GetSlotContents(xSlot, out sObjectName, out xPropertyListNode, out xSlotListNode, out xLabelNode);
			XmlNode xObjectNode						= DevTool.GetObjectFromSlot(xSlot);
			if (xObjectNode == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, "Warning : Expansion not found in expansion slot");
				return false;
			}

			// Localize the slot to store the expansion data
			XmlNode xSlotNode						= DevTool.GetSlotObject(sSlotFullPath);
			if (xSlotNode == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Expansion slot to delete not found '{0}'.", sSlotFullPath));
				return false;
			}
			// - remove reserved
 			XmlNode xSlotToClear					= DevTool.GetObjectFromSlot(xSlotNode);
			if (xSlotToClear == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Expansion object to delete not found '{0}'.", sSlotFullPath));
				return false;
			}
			xSlotToClear.RemoveAll();
			(xSlotToClear as XmlElement).SetAttribute("name", string.Empty);


			// Create the object and set all contents
			LanverexObjectData xObjectData		= objectManager.GetObjectData(sObjectToDelete);
			// Extract the ObjectID of the parent
			string ObjectID = DevTool.GetObjectId(null, xSlotListNode.ParentNode, true);
			// and assign it to the current node
			SetSlotContents		(xSlotNode, xObjectData, xPropertyListNode.InnerXml, xSlotListNode.InnerXml, string.Empty, true, ObjectID);
			UpdateObjectsPropertiesOfSlotCategory(xDevice, sSlotFullPath + ".slots");

			// Copy the old object ID to the cleared slot. This needs to be done at the end, because as the slot
			// is empty, we lose the ObjectId when we call SetSlotContents for adding data to it.
			DevTool.SetObjectId(null, xSlotToClear, DevTool.GetObjectId(null, xObjectNode, true));

			return true;
		}

		/// <summary>
		/// Call the script language interpreter and update the object from the specified slot.
		/// </summary>
		/// <param name="xSlotNode">Slot node to be updated.</param>
		public void UpdateObjectProperties(XmlElement xDevice, string sObjectName, string sSlotFullPath, XmlNode xSlotNode)
		{
			string sSlotCategory		= DevTool.GetSlotCategoryFromSlotFullPath(sSlotFullPath);
			if (string.IsNullOrEmpty(sSlotCategory))
				return;
			
			string sSlot		= DevTool.GetSlotFromSlotFullPath(sSlotFullPath);
			if (string.IsNullOrEmpty(sSlot))
				return;
			
			// Call update
			UpdateObjectProperties(xDevice, sObjectName, sSlotCategory, sSlot, sSlotFullPath, xSlotNode);
		}

		/// <summary>
		/// Call the script language interpreter and update the object from the specified slot.
		/// </summary>
		/// <param name="xSlotNode">Slot node to be updated.</param>
		private void UpdateObjectProperties(XmlElement xDevice, string sObjectName, string sSlotCategory, string sSlot, string sSlotFullPath, XmlNode xSlotNode)
		{
			// Get the old device root node.
			DevTool.xDeviceRoot		= xDevice;
			
			if (xSlotNode == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : slot node not set !");
				return;
			}

			if (string.IsNullOrEmpty(sObjectName))
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : object name not found in slot node !");
				return;
			}

			// retreive the exported property list for the slot
			XmlNode propNode		= DevTool.GetPropertyListFromSlot(xSlotNode);
			if (propNode == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : property list not found in slot node !");
				return;
			}

			// Merge the property list of the object
			XmlNode fullNode		= objectManager.MergePropertiesAndData(sObjectName, propNode);
			if (fullNode == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : full property list not found in object manager !");
				return;
			}

			// updates property & slots. 
			PropertyScriptManager scriptManager	= new PropertyScriptManager();
			scriptManager.SetScript				(fullNode as XmlElement);
            scriptManager.RunNotification		(fullNode as XmlElement, string.Empty, xDevice, sSlotCategory, sSlot, sSlotFullPath);

            XmlNode splittedNode	= objectManager.SplitPropertiesAndData(this.xmlDoc, sObjectName, fullNode);

			string sQueryObject		= "Object";
			XmlNode objectNode		= xSlotNode.SelectSingleNode(sQueryObject);

			objectNode.ReplaceChild	(splittedNode, propNode);
		}

		/// <summary>
		/// Call the script language interpreter and update all the object from the specified slot category.
		/// </summary>
		/// <param name="sSlotCategoryFullPath">Slot category full path to be updated.</param>
		public void UpdateObjectsPropertiesOfSlotCategory(XmlElement xDevice, string sSlotCategoryFullPath)
		{
			DevTool.xDeviceRoot		= xDevice;
			
			XmlNodeList sSlotCategory	= DevTool.GetSlotList(sSlotCategoryFullPath);
			if (sSlotCategory == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Slot list not found in '{0}'", sSlotCategoryFullPath));
				return;
			}
			
			foreach (XmlNode xSlot in sSlotCategory)
			{
				string sObjectName		= DevTool.GetObjectNameFromSlot(xSlot);
				if (string.IsNullOrEmpty(sObjectName))
				{
					continue;
				}
				string sSlotCat			= sSLOTCAT_EXPANSION;
				string sSlot			= DevTool.GetSlotNameFromSlot(xSlot);
				string sSlotPath		= sSlotCategoryFullPath + "." + sSlot;
				
				UpdateObjectProperties(xDevice, sObjectName, sSlotCat, sSlot, sSlotPath, xSlot);

				if (sSlot == sSLOT_EXPANSION)
				{
					UpdateObjectsPropertiesOfSlotCategory(xDevice, sSlotPath + ".slots");
				}
			}
		}

		/// <summary>
		/// Returns if the specified DevKindInfo is the same device type as this one.
		/// To be true, DevKindInfo must have exactly the same device name than this one.
		/// </summary>
		/// <param name="sDeviceTypeToCompare">Kind of Device to compare.</param>
		/// <returns>If the two kind of device are the same type.</returns>
		internal bool IsSameTypeAs(string sDeviceTypeToCompare)
		{
			return DeviceName == sDeviceTypeToCompare;
		}

		/// <summary>
		/// Returns if the specified DevKindInfo is the same device family, i.e. compare only controller type
		/// </summary>
		/// <param name="sDeviceTypeToCompare">Kind of Device to compare.</param>
		/// <returns>If the two kind of device are the same type.</returns>
		internal bool IsFromSameFamily(string sDeviceTypeToCompare)
		{
			string[] sArray1	= DeviceName.Split('.');
			string[] sArray2	= sDeviceTypeToCompare.Split('.');
			if (sArray1.Length != 3)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Current device type not valid ('{0}')", DeviceName));
				return false;
			}
			if (sArray2.Length != 3)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Device type to compare not valid ('{0}')", sDeviceTypeToCompare));
				return false;
			}
			return sArray1[0] == sArray2[0];
		}

		/// <summary>
		/// Run the script that contain the definition of the notification.
		/// Only used when the BusProperties is modified.
		/// </summary>
		/// <param name="xSlotNode">Slot to update.</param>
		/// <param name="sSlotCategory">Name of the slot category</param>
		/// <param name="sSlot">Name of the slot</param>
		/// <param name="sModifiedPropertyName">Modified property name that is BusPropertyModified.</param>
		/// <returns>Is node and property name correctly identified</returns>
		public bool RunNotificationScriptForUpdatingObjectProperties(XmlNode xSlotNode, string sSlotCategory, string sSlot, string sModifiedPropertyName)
		{
			// Save all references scope
			XmlElement xRoot		= DevTool.xDeviceRoot;
			XmlElement xDevice		= GetDeviceElement();
			DevTool.xDeviceRoot		= xDevice;
			
			if (xSlotNode == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : slot node not set !");
				DevTool.xDeviceRoot	= xRoot;
				return false;
			}

			string sObjectName		= DevTool.GetObjectNameFromSlot(xSlotNode);
			if (string.IsNullOrEmpty(sObjectName))
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : object name not found in slot node !");
				DevTool.xDeviceRoot	= xRoot;
				return false;
			}

			// retreive the exported property list for the slot
			XmlNode propNode		= DevTool.GetPropertyListFromSlot(xSlotNode);
			if (propNode == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : property list not found in slot node !");
				DevTool.xDeviceRoot	= xRoot;
				return false;
			}

			// Merge the property with data property definition.
			XmlNode fullNode		= objectManager.MergePropertiesAndData(sObjectName, propNode);
			if (fullNode == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : full property list not found in object manager !");
				DevTool.xDeviceRoot	= xRoot;
				return false;
			}

			// Save the current properties document scope.
			XmlElement xRemotePropTool			= PropTool.xPropertiesRoot;

			// updates property & slots. 
			PropertyScriptManager scriptManager	= new PropertyScriptManager();
			scriptManager.SetScript				(fullNode as XmlElement);
			// Compute the SlotFullPath
			string SlotFullPath					= DevTool.GetSlotFullPathFromSlotNode(xSlotNode);
			scriptManager.RunNotification		(fullNode as XmlElement, sModifiedPropertyName, xDevice, sSlotCategory, sSlot, SlotFullPath);

			// Restore document scope by replacing old context.
			PropTool.xPropertiesRoot			= xRemotePropTool;

            // Save the new data.
			XmlNode splittedNode				= objectManager.SplitPropertiesAndData(XmlDoc, sObjectName, fullNode);


			string sQueryObject	= "Object";
			XmlNode xObjectNode	= xSlotNode.SelectSingleNode(sQueryObject);
			xObjectNode.ReplaceChild			(splittedNode, propNode);

			DevTool.xDeviceRoot					= xRoot;
			return true;
		}

		#endregion

		#region Events
		/// <summary>
		/// Protected method to raise event that allow to inform registered device that card was deleted.
		/// </summary>
		/// <param name="Slot">Slot of the deleted card.</param>
		protected void DoDeleteCard(XmlNode Slot)
		{
			if (OnCardDeleted != null)
				OnCardDeleted(this, new CardActionEventArgs(Slot));
		}

		/// <summary>
		/// Method to raise event that allow to inform registered device that card was inserted.
		/// </summary>
		/// <param name="Slot">Slot of the inserted card.</param>
		public void DoAddCard(XmlNode Slot)
		{
			if (OnCardAdded != null)
				OnCardAdded(this, new CardActionEventArgs(Slot));
		}

		/// <summary> 
		/// This method is called when event MediaTypeChange raised in property view.
		/// Transmit the event to the specified device.
		/// </summary>
		/// <param name="obj">Sender</param>
		/// <param name="e">Argument if needed.</param>
		protected void OnMediaTypeChange(object obj, EventArgs e)
		{
			if (xmlDoc != DevTool.xDeviceRoot.OwnerDocument)
			{
				return;
			}
			if (MediaTypeChange != null)
			{
				MediaTypeChange(obj, e);
			}
		}

		/// <summary> 
		/// This method is called when event MediaMappingEnableChange raised in property view.
		/// Transmit the event to the specified device.
		/// </summary>
		/// <param name="obj">Sender</param>
		/// <param name="e">Argument if needed.</param>
		protected void OnMediaMappingEnableChange(object obj, EventArgs e)
		{
			if (xmlDoc != DevTool.xDeviceRoot.OwnerDocument)
			{
				return;
			}
			if (MediaMappingEnableChange != null)
			{
				MediaMappingEnableChange(obj, e);
			}
		}

		/// <summary> 
		/// This method is called when event IOHandlingEnableChange raised in property view.
		/// Transmit the event to the specified device.
		/// </summary>
		/// <param name="obj">Sender</param>
		/// <param name="e">Argument if needed.</param>
		protected void OnIOHandlingEnableChange(object obj, EventArgs e)
		{
			if (xmlDoc != DevTool.xDeviceRoot.OwnerDocument)
			{
				return;
			}
			if (IOHandlingEnableChange != null)
			{
				IOHandlingEnableChange(obj, e);
			}
		}
		#endregion
	}
}
