using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.Messages;
using ElveRo.PG5.ObjectScript;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.XmlTemplateManager
{
	/*
	 * trace categories
	 * 
	 * Error            : invalid file or missing data, should have to occurred
	 * Warning          : potential problem, should not have occurred, an additional check may be required.
	 * Info             : unusual event which does not cause problem
	 * 
     */

    #region class LanverexObjectManager

    /// <summary>
    /// This class provides the object managing routines. It loads the the template dynamically if
    /// an object is requested, unload when it will not use anymore.
    /// </summary>
    public class LanverexObjectManager
    {
        #region trace switch

        // trace levels, set default to 'TraceWarning'
        public static TraceSwitch ObjectManagerSwitch =
            new TraceSwitch("ObjectManagerSwitch", "Lanverex object manager trace switch");

        #endregion

        #region Data Members

        protected const string templateFileExt = ".saiaxml";

        // Object Scripting Engine (for the moment stored within LanverexObjectManager
        // when the subsystem is used in a collection manager the object could be moved
        protected ObjectScriptManager scriptManager;

        // LanverexObjectIndex filepath
        protected string sIndexFilePath;

        // LanverexObjectIndex document
        protected XmlDocument xmlIndexDoc;

        // LanverexObjectTemplate directory
        protected string sTemplateDirectory;

        // string builder for internal usage
        protected StringBuilder stringBuilder = new StringBuilder(1024);

        // controller type list
        public ControllerTypeList controllerTypeList = new ControllerTypeList();

        #region Language Data Members

        // current language
        private string sLanguage = "en";

        #endregion

        // array of loaded of template file
        protected ArrayList templateArray = new ArrayList();

        // object table for holding object data,ŕ la CONFIG_GetObjData
        protected Hashtable objectTable = new Hashtable();

        #endregion

        #region protected class Template

        protected class Template
        {
            public string TemplateFilePath; // used to identify an instance
            public int ReferenceCount; // counts references
            public XmlDocument XmlDoc = new XmlDocument(); // holds the template file content
        } // class Template

        #endregion

        #region protected class ObjectTableData

        // hold information pointers for accessing object data
        protected class ObjectTableData
        {
            public XmlNode XmlTemplateNode;
            public string sTemplateVersionStructure;
            public string sTemplateVersionContent;
            public Tree SlotTree; // tree containing the address assignment of the object
            public Tree SelectorTree; // tree containing all object (and family)
            public XmlNode XmlMessagesNode; // holds a list of string indexed by object name, used to found message for an object
        }

        #endregion

        #region protected class Tree

        protected class Tree
        {
            #region Node class for internal usage

            /// <summary>
            /// hold data attached to each element
            /// </summary>
            public class Node
            {
                public string Key;
                public LanverexObjectData Data;
                public ArrayList Nodes;

                public Node(string key, LanverexObjectData data)
                {
                    Key = key;
                    Data = data;
                }
            } // class Tree.Node

            #endregion

            protected Node root;

            public Tree()
            {
                root = new Node("", null);
            }

            public Node AddNode(Node parentNode, string key, LanverexObjectData data)
            {
                // by default add node to root

                if (parentNode == null)
                    parentNode = root;

                Node node = null;

                if (parentNode.Nodes == null)
                    parentNode.Nodes = new ArrayList();
                else
                {
                    node = FindNode(parentNode, key);

                    if (node != null)
                    {
                        // warning ! node already exists, no node is inserted

                        return node;
                    }
                }

                node = new Node(key, data);
                parentNode.Nodes.Add(node);

                return node;
            }

            public Node FindNode(Node parentNode, string key)
            {
                // by default add node to root

                if (parentNode == null)
                    parentNode = root;

                if (parentNode.Nodes == null)
                    return null;

                for (int i = 0; i < parentNode.Nodes.Count; i++)
                {
                    Node node = (Node) parentNode.Nodes[i];

                    if (node.Key == key)
                        return node;
                }

                return null;
            }

            public LanverexObjectData this[int categoryIndex, int itemIndex]
            {
                get
                {
                    if (root == null || root.Nodes == null || categoryIndex >= root.Nodes.Count)
                        return null;

                    Node categoryNode = (Node) root.Nodes[categoryIndex];

                    if (itemIndex < 0)
                        return categoryNode.Data;

                    if (categoryNode.Nodes == null || itemIndex >= categoryNode.Nodes.Count)
                        return null;

                    Node nodeNode = (Node) categoryNode.Nodes[itemIndex];

                    return nodeNode.Data;
                }
            }
        } // class Tree

        #endregion

        #region public methods

        #region Method LoadIndex ()

        /// <summary>
        /// load the object template index file, create it if not found
        /// </summary>
        /// <returns></returns>
        public bool LoadIndex(string sLang)
        {
            sLanguage = sLang;

            sTemplateDirectory = LanverexLib.GetLanverexObjectTemplateDirectory();
            sIndexFilePath = LanverexLib.GetLanverexObjectIndexFilePath();

            if (!Directory.Exists(sTemplateDirectory))
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Lanverex object template directory not found ('{0}') .", sTemplateDirectory));
                return false;
            }

            bool bAction = false;

            // check index file existence
            // check index file date
            // check index file modified date time < template directory file modified date time

            //read the index file
            xmlIndexDoc = new XmlDocument();
            XmlElement xIndexNode = null;

            try
            {
                xmlIndexDoc.Load(sIndexFilePath);
                xIndexNode = xmlIndexDoc.DocumentElement;
                if (xIndexNode == null || xIndexNode.Name != "LanverexObjectIndex")
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                        "Error: invalid index file, missing 'LanverexObjectIndex' node.");
                    return false;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: loading index file failed ('{0}').", e.Message));
                bAction = true;
                xmlIndexDoc = null;
                // this will dump all files again into the index file
            }

            // check the language
            if (!bAction)
            {
                if (xIndexNode.HasAttribute("lang"))
                {
                    if (xIndexNode.Attributes["lang"].Value != sLang)
                        bAction = true;
                }
                else
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError, "Error: Read language attribute failed.");
                    bAction = true;
                }
            }

            // read directory content

            // picks the files
            StringCollection availableFiles = new StringCollection();
            string sPattern = "*" + templateFileExt;
            DirectoryInfo di = new DirectoryInfo(sTemplateDirectory);
            FileInfo[] aFiles = di.GetFiles(sPattern);
            foreach (FileInfo fi in aFiles)
            {
                // skip if file is index file
                if (fi.FullName == sIndexFilePath)
                    continue;

                availableFiles.Add(fi.FullName);
            }

            // picks up the files in the sub directories
            FileSystemInfo[] adiSub = di.GetDirectories();
            foreach (DirectoryInfo disub in adiSub)
            {
                aFiles = disub.GetFiles(sPattern);
                foreach (FileInfo fi in aFiles)
                {
                    availableFiles.Add(fi.FullName);
                }
            }


            if (!bAction && xIndexNode != null)
            {
                XmlNodeList indexedFiles = xIndexNode.SelectNodes("FileList/File");
                foreach (XmlNode fileNode in indexedFiles)
                {
                    // check indexed file exists in templates directory
                    // check indexed file size = physical file size
                    // check indexed file datetime = physical file datetime
                    // check available file is in index

                    try
                    {
                        string filePath = fileNode.Attributes["path"].Value;
                        string srcFile = LanverexLib.GetFullPath(sTemplateDirectory, filePath);
                        int index = availableFiles.IndexOf(srcFile);
                        if (index >= 0)
                        {
                            string datetime = fileNode.Attributes["datetime"].Value;
                            string length = fileNode.Attributes["length"].Value;
                            int size = Int32.Parse(length);
                            FileInfo srcFileInfo = new FileInfo(srcFile);
                            if (srcFileInfo.Length != size ||
                                datetime != LanverexLib.DateTimeToString(srcFileInfo.LastWriteTime))
                                bAction = true;
                        }
                        else
                            bAction = true;
                    }
                    catch
                    {
                        bAction = true;
                    }

                    if (bAction)
                        break;
                }

                if (!bAction)
                {
                    foreach (string srcFile in availableFiles)
                    {
                        string filePath = LanverexLib.GetRelativePath(sTemplateDirectory, srcFile);
                        string sFindNode = String.Format("FileList/File[@path='{0}']", filePath);

                        XmlNode node = xmlIndexDoc.DocumentElement.SelectSingleNode(sFindNode);

                        if (node == null)
                        {
                            bAction = true;
                            break;
                        }
                    }
                }
            }

            // recreate index if required, but first check all files

            if (bAction)
            {
                try
                {
                    xmlIndexDoc = new XmlDocument();

                    // add XML declaration
                    XmlDeclaration xmlDeclaration = xmlIndexDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                    XmlElement indexNode = xmlIndexDoc.CreateElement("LanverexObjectIndex");
                    indexNode.SetAttribute("lang", sLang);
                    xmlIndexDoc.InsertBefore(xmlDeclaration, xmlIndexDoc.DocumentElement);
                    xmlIndexDoc.AppendChild(indexNode);

                    // append comment
                    XmlComment commentNode =
                        xmlIndexDoc.CreateComment("Index file created by Lanverex Hardware Configurator, do not edit");
                    xmlIndexDoc.InsertBefore(commentNode, xmlIndexDoc.DocumentElement);


                    // read all files to build the index file
                    foreach (String srcFile in availableFiles)
                    {
                        try
                        {
                            processFile(srcFile, sLang);
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                                String.Format("Error: Read file failed ('{0}').", e.Message));
                        }
                    }

                    xmlIndexDoc.Save(sIndexFilePath);
                }
                catch (Exception e)
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                        String.Format("Error: Create index file failed ('{0}').", e.Message));
                    return false;
                }
            }

            controllerTypeList.UpdateControllerList +=
                new UpdateControllerList(ControllerTypeList_UpdateControllerList);
            return true;
        }

        #endregion

        #region Method ProcessFile()

        // --------------------------------------------------

        /// <summary>
        /// scan the template for objects declaration
        /// </summary>
        /// <param name="fullPath"></param>
        protected void processFile(string fullPath, string lang)
        {
            // load xml document

            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                xmlDoc.Load(fullPath);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: load '{0}' XML document failed ('{1}').", fullPath, e.Message));
                return;
            }

            XmlNode rootNode = xmlDoc.DocumentElement;
            if (rootNode == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Invalid XML file ('{0}').", fullPath));
                return;
            }

            // update index

            XmlNode indexNode = xmlIndexDoc.DocumentElement;


            // find in file list, otherwise create a new entry

            FileInfo fileInfo = new FileInfo(fullPath);
            XmlElement fileElement = xmlIndexDoc.CreateElement("File");
            fileElement.SetAttribute("path", LanverexLib.GetRelativePath(sTemplateDirectory, fullPath));
            fileElement.SetAttribute("datetime", LanverexLib.DateTimeToString(fileInfo.LastWriteTime));
            fileElement.SetAttribute("length", fileInfo.Length.ToString());

            // get or create index file's list
            XmlNode fileListNode = indexNode.SelectSingleNode("FileList");
            if (fileListNode == null)
            {
                fileListNode = xmlIndexDoc.CreateElement("FileList");
                indexNode.AppendChild(fileListNode);
            }

            fileListNode.AppendChild(fileElement);

            // remove all foreign language nodes
            PropTool.RemoveForeignNodes(rootNode, lang);

            // get all 'Familly' nodes
            XmlNodeList templateFamilyNodes = rootNode.SelectNodes("Family");
            foreach (XmlNode familyNode in templateFamilyNodes)
            {
                // get family name
                XmlAttribute familyNameAttribute = familyNode.Attributes["name"];

                if (familyNameAttribute == null)
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                        String.Format("Error: Missing family name in '{0}'.", fullPath));
                    continue;
                }

                if (!isValidName(familyNameAttribute.Value))
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                        String.Format("Error: Invalid family name in '{0}' ('{1}').", fullPath,
                            familyNameAttribute.Value));
                    continue;
                }

                // find a family node with this name, if not exists create it

                string sFindNode = String.Format("//Family[@name='{0}']", familyNameAttribute.Value);
                XmlNode indexFamilyNode = xmlIndexDoc.SelectSingleNode(sFindNode);

                if (indexFamilyNode == null)
                {
                    XmlElement element = xmlIndexDoc.CreateElement("Family");
                    element.SetAttribute("name", familyNameAttribute.Value);
                    indexFamilyNode = xmlIndexDoc.DocumentElement.AppendChild(element);
                }

                addChild(familyNode, indexFamilyNode, "Desc");
                addChild(familyNode, indexFamilyNode, "Info");
                addChild(familyNode, indexFamilyNode, "Help");

                // get all Category nodes
                XmlNodeList categoryNodes = familyNode.SelectNodes("Category");
                foreach (XmlNode categoryNode in categoryNodes)
                {
                    XmlAttribute categoryNameAttribute = categoryNode.Attributes["name"];
                    if (categoryNameAttribute == null)
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                            String.Format("Error: Missing category name in '{0}'.", fullPath));
                        continue;
                    }

                    if (!isValidName(categoryNameAttribute.Value))
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                            String.Format("Error: Invalid category name in '{0}' ('{1}').", fullPath,
                                categoryNameAttribute.Value));
                        continue;
                    }

                    // find a category node within this family with this name, otherwise create it

                    sFindNode = String.Format("Category[@name='{0}']", categoryNameAttribute.Value);
                    XmlNode indexCategoryNode = indexFamilyNode.SelectSingleNode(sFindNode);

                    if (indexCategoryNode == null)
                    {
                        XmlElement element = xmlIndexDoc.CreateElement("Category");
                        element.SetAttribute("name", categoryNameAttribute.Value);
                        indexCategoryNode = indexFamilyNode.AppendChild(element);
                    }

                    addChild(categoryNode, indexCategoryNode, "Desc");
                    addChild(categoryNode, indexCategoryNode, "Info");
                    addChild(categoryNode, indexCategoryNode, "Help");


                    // get all Object nodes within this category
                    XmlNodeList objectTemplateNodes = categoryNode.SelectNodes("Object");
                    foreach (XmlNode objectTemplateNode in objectTemplateNodes)
                    {
                        XmlAttribute objectNameAttribute = objectTemplateNode.Attributes["name"];
                        if (objectNameAttribute == null)
                        {
                            Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                                String.Format("Error: Missing object name in '{0}'.", fullPath));
                            continue;
                        }

                        if (!isValidName(objectNameAttribute.Value))
                        {
                            Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                                String.Format("Error: Invlid object name in '{0}' ('{1}').", fullPath,
                                    objectNameAttribute.Value));
                            continue;
                        }

                        // find an object node within this category with this name, otherwise create it

                        sFindNode = String.Format("Object[@name='{0}']", objectNameAttribute.Value);
                        XmlNode indexObjectNode = indexCategoryNode.SelectSingleNode(sFindNode);

                        if (indexObjectNode == null)
                        {
                            XmlElement element = xmlIndexDoc.CreateElement("Object");
                            element.SetAttribute("name", objectNameAttribute.Value);

                            element.SetAttribute("path",
                                LanverexLib.GetRelativePath(sTemplateDirectory, fullPath));

                            addChild(objectTemplateNode, element, "Desc");
                            addChild(objectTemplateNode, element, "Info");
                            addChild(objectTemplateNode, element, "Help");

                            indexObjectNode = indexCategoryNode.AppendChild(element);
                        }
                        else
                        {
                            Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                                String.Format("Error: multi-defined object in '{0}' (XPath : '{1}').", fullPath,
                                    sFindNode));
                        }
                    }
                }
            }
        }

        #endregion

        #region Method IsValidName ()

        /// <summary>
        /// a valid name
        /// - must not contain a dot character, reserved to separate names
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        protected static bool isValidName(string name)
        {
            if (name.IndexOf('.') >= 0)
                return false;

            return true;
        }

        #endregion

        #region Method checkNames ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="names"></param>
        [Conditional("DEBUG")]
        protected void checkNames(string[] names)
        {
            // ignore names with 3 elements, only families.category.object
            if (names == null || names.Length < 1 || names.Length > 3)
                return;

            for (int i = 0; i < names.Length; i++)
            {
                // error if invalid name detected, !!! more checking could be required !!!
                if (!isValidName(names[i]))
                    return;
            }
        }

        #endregion

        #region Method addChild ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sourceNode"></param>
        /// <param name="destNode"></param>
        /// <param name="nodeName"></param>
        protected void addChild(XmlNode sourceNode, XmlNode destNode, string nodeName)
        {
            XmlNode sourceChild = sourceNode.SelectSingleNode(nodeName);
            XmlNode destChild = destNode.SelectSingleNode(nodeName);

            // create new node if not found, ( do not set value here, see next IF statement )
            if (destChild == null)
            {
                destChild = xmlIndexDoc.CreateElement(nodeName);
                destNode.AppendChild(destChild);
            }

            // do not modifies if already set
            if (destChild.InnerText.Length != 0)
                return;

            // no source node
            if (sourceChild == null || sourceChild.InnerText.Length == 0)
                return;

            // update with source node (Desc, Info, Help)
            destChild.InnerText = sourceChild.InnerText;
        }

        #endregion

        #region Method dumpNodes ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="node"></param>
        [Conditional("DEBUG")]
        protected void dumpNodes(XmlNode node)
        {
        }

        [Conditional("DEBUG")]
        private void _dumpNodes(XmlNode node)
        {
            // use document element as default
            if (node == null) node = xmlIndexDoc.DocumentElement;

            while (node != null)
            {
                // write node information

                string.Format("Node {0}='{1}'", node.Name, node.Value);

                XmlAttributeCollection collection = node.Attributes;
                int i;

                if (collection != null)
                {
                    for (i = 0; i < collection.Count; i++)
                    {
                        XmlAttribute attribute = collection[i];

                        string.Format("    Attribute {0}='{1}'", attribute.Name, attribute.Value);
                    }
                }

                XmlNode childNode = node.FirstChild;

                // traverse siblings
                node = node.NextSibling;
            }
        }

        #endregion

        #region Method indexGetNodes ()

        /// <summary>
        /// get an XML node from a family and a category
        /// </summary>
        /// <param name="family"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        protected XmlNodeList indexGetNodes(string family, string category)
        {
            XmlNodeList nodeList = null;

            // get xpath
            string sXPath = null;

            // family can be null
            // category can't be null

            if (String.IsNullOrEmpty(family))
            {
                sXPath = String.Format("descendant::Category[@name='{0}']", category);
            }
            else if (String.IsNullOrEmpty(category))
            {
                sXPath = String.Format("Family[@name='{0}']", family);
            }
            else
            {
                sXPath = String.Format("Family[@name='{0}']/Category[@name='{1}']", family, category);
            }

            try
            {
                nodeList = xmlIndexDoc.DocumentElement.SelectNodes(sXPath);
            }
            catch
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Invalid xpath statement '{0}'.", sXPath));
                return null;
            }

            return nodeList;
        }

        #endregion

        #region Method findObjectNode

        /// <summary>
        /// finds an object node in the given document, objectNode can be 'xmlIndexDoc' or 'xmlTemplateDoc'
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <param name="objectName"></param>
        /// <returns></returns>
        protected XmlNode findObjectNode(XmlDocument xmlDocument, string objectName)
        {
            string[] names = objectName.Split('.');
            string sXpath = null;

            switch (names.Length)
            {
                case 1:
                    sXpath = String.Format("Family[@name='{0}']", names[0]);
                    break;

                case 2:
                    sXpath = String.Format("Family[@name='{0}']/Category[@name='{1}']", names[0],
                        names[1]);
                    break;

                case 3:
                    sXpath = String.Format("Family[@name='{0}']/Category[@name='{1}']/Object[@name='{2}']", names[0],
                        names[1], names[2]);
                    break;

                default:
                    return null; // invalid object name
            }

            XmlNode objectNode = null;

            try
            {
                objectNode = xmlDocument.DocumentElement.SelectSingleNode(sXpath);
            }
            catch
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Invalid xpath statement '{0}'.", sXpath));
                return null;
            }

            return objectNode;
        }

        #endregion

        #region Method findMessageNode

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        protected static XmlNode findMessageNode(XmlDocument xmlDocument)
        {
            XmlNode messageNode = null;

            String sXpath = "MessageList";

            try
            {
                messageNode = xmlDocument.DocumentElement.SelectSingleNode(sXpath);
            }
            catch
            {
                return null;
            }

            return messageNode;
        }

        #endregion

        #region Method findTemplateVersions

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <param name="sVersionStructure"></param>
        /// <param name="sVersionContent"></param>
        protected static void findTemplateVersions(XmlDocument xmlDocument, out string sVersionStructure,
            out string sVersionContent)
        {
            sVersionStructure = string.Empty;
            sVersionContent = string.Empty;

            // find version info

            XmlNode objectPointer = xmlDocument.DocumentElement;
            if (objectPointer == null)
                return;

            if (((XmlElement) objectPointer).HasAttribute("VersionStruct"))
                sVersionStructure = objectPointer.Attributes["VersionStruct"].Value;

            if (((XmlElement) objectPointer).HasAttribute("VersionContent"))
                sVersionContent = objectPointer.Attributes["VersionContent"].Value;
        }

        #endregion

        #region Method getObjectData

        /// <summary>
        /// 
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected LanverexObjectData getObjectData(XmlNode node)
        {
            LanverexObjectData data = new LanverexObjectData();

            XmlNode child = node.SelectSingleNode(String.Format("Desc[@lang='{0}']", sLanguage));

            // get in current language first
            if (child != null)
            {
                data.Desc = child.InnerText;
            }
            else
            {
                // if not found, select default Desc (without lang)
                child = node.SelectSingleNode("Desc");

                if (child != null)
                {
                    data.Desc = child.InnerText;
                }
                else
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                        String.Format("Error: Missing <Desc> on '{0}'.",
                            node.Attributes["name"].Value));
                }
            }

            child = node.SelectSingleNode(String.Format("Info[@lang='{0}']", sLanguage));

            // get in current language first
            if (child != null)
            {
                data.Info = child.InnerText;
            }
            else
            {
                // if not found, select default Info (without lang)
                child = node.SelectSingleNode("Info");

                if (child != null)
                {
                    data.Info = child.InnerText;
                }
            }

            child = node.SelectSingleNode(String.Format("Help[@lang='{0}']", sLanguage));

            // get in current language first
            if (child != null)
            {
                data.Help = child.InnerText;
            }
            else
            {
                // if not found, select default Help (without lang)
                child = node.SelectSingleNode("Help");

                if (child != null)
                {
                    data.Help = child.InnerText;
                }
            }

            return data;
        }

        #endregion

        #region Method GetObjectStringData()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public LanverexObjectData GetObjectData(string objectName)
        {
            // find <Object> node in index
            XmlNode node = findObjectNode(xmlIndexDoc, objectName);

            if (node == null)
            {
                // fake object
                if (objectName == "reserved")
                {
                    LanverexObjectData data = new LanverexObjectData();
                    data.Name = "reserved";
                    return data;
                }

                return null;
            }

            LanverexObjectData objectData = getObjectData(node);

            if (objectData == null)
                return null;

            objectData.Name = objectName;
            return objectData;
        }

        #endregion

        #region Method GetObjectVersionStructure()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public string GetObjectVersionStructure(string objectName)
        {
            ObjectTableData objectTableData = getObjectTableData(objectName);

            return objectTableData == null ? null : objectTableData.sTemplateVersionStructure;
        }

        public XmlNode GetTemplateNodeFirmwareVersion(string objectName)
        {
            string sfindxpath = String.Format("PropertyList/Category[@name='firmware']");
            return GetTemplateNode(objectName, sfindxpath);
        }

        #endregion

        #region Method GetObjectVersionContent ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public string GetObjectVersionContent(string objectName)
        {
            ObjectTableData objectTableData = getObjectTableData(objectName);

            return objectTableData == null ? null : objectTableData.sTemplateVersionContent;
        }

        #endregion

        #region Method GetMultipleObjectsData()

        /// <summary>
        /// get a list of LanverexObjectData
        /// </summary>
        /// <param name="family"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public ArrayList GetMultipleObjectsData(string family, string category)
        {
            // allocate array list of object data
            ArrayList arrayList = new ArrayList();

            try
            {
                XmlNodeList list = indexGetNodes(family, category);

                if (list == null || list.Count == 0)
                    return arrayList;

                foreach (XmlNode node in list)
                {
                    // get object nodes
                    XmlNodeList objetNodeList = node.SelectNodes("descendant::Object");

                    // get data of each object node
                    foreach (XmlNode child in objetNodeList)
                    {
                        // build uri than object data

                        XmlNode categoryNode = child.ParentNode;
                        XmlNode familyNode = categoryNode.ParentNode;

                        LanverexObjectData objectData = getObjectData(child);
                        objectData.Name = String.Format( "{0}.{1}.{2}" , familyNode.Attributes [ "name" ].Value ,
                                                        categoryNode.Attributes [ "name" ].Value ,
                                                        child.Attributes [ "name" ].Value );

                        arrayList.Add(objectData);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Get multiple object failed ('{0}').", e.Message));
            }

            return arrayList;
        }

        #endregion

        #region Method indexGetTemplateFilePath ()

        /// <summary>
        /// get template file path from objectname
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        protected string indexGetTemplateFilePath(string objectName)
        {
            try
            {
                XmlNode objectNode = findObjectNode(xmlIndexDoc, objectName);

                if (objectNode == null)
                    return null;

                string filePath = objectNode.Attributes["path"].Value;
                if (filePath == null || filePath.Length == 0)
                    return null;

                // build full path from relative path
                return LanverexLib.GetFullPath(LanverexLib.GetLanverexObjectTemplateDirectory(), filePath);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: template file not found for '{0}' ('{1}').", objectName, e.Message));
            }

            return null;
        }

        #endregion

        #region public Properties

        #region Language Property

        /// <summary>
        /// 
        /// </summary>
        public string Language
        {
            get { return sLanguage; }
        }

        #endregion

        #endregion

        #endregion

        #region protected method loadTemplateFile ()

        /// <summary>
        /// return the requested XML node, creates the node in the object table.
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="xMessagesNode"></param>
        /// <param name="sVersionStructure"></param>
        /// <param name="sVersionContent"></param>
        /// <returns></returns>
        protected XmlNode loadTemplateFile(string objectName, out XmlNode xMessagesNode,
            out string sVersionStructure, out string sVersionContent)
        {
            xMessagesNode = null;
            sVersionStructure = string.Empty;
            sVersionContent = string.Empty;

            if (string.IsNullOrEmpty(objectName))
                return null;

            // find the absolute path of the template corresponding to the given object 

            string sTemplatePath = indexGetTemplateFilePath(objectName);
            if (sTemplatePath == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Object '{0}' not defined .", objectName));
                return null;
            }

            // convert any filepath to upper case, as the key of the loaded templates
            string sTemplateKey = sTemplatePath.ToUpper(LanverexLib.CultureInfoGB);

            // look for an already loaded template with the same filename
            Template template = findTemplate(sTemplateKey);

            if (template == null)
            {
                // not found, load it and store it in the loaded template list
                template = new Template();

                try
                {
                    template.XmlDoc.Load(sTemplatePath);
                }
                catch
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                        String.Format("Error: Invalid template file ('{0}').", sTemplatePath));
                    return null;
                }

                template.TemplateFilePath = sTemplateKey;
            }

            // find the XML node corresponding to the object properties

            XmlNode objectNode = findObjectNode(template.XmlDoc, objectName);
            if (objectNode == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Object not found ('{0}').", objectName));
                return null;
            }

            // increment the number of reference, correct reference bug problem 

            template.ReferenceCount++;
            if (!templateArray.Contains(template))
                templateArray.Add(template);

            xMessagesNode = findMessageNode(template.XmlDoc);
            findTemplateVersions(template.XmlDoc, out sVersionStructure, out sVersionContent);

            return objectNode;
        }

        #endregion

        #region protected method findTemplate ()

        protected Template findTemplate(string templateFilePath)
        {
            // found ?

            if (templateArray != null)
            {
                for (int i = 0; i < templateArray.Count; i++)
                {
                    Template template = (Template) templateArray[i];

                    if (template.TemplateFilePath == templateFilePath)
                        return template;
                }
            }

            return null;
        }

        #endregion

        #region protected method unloadTemplateFile()

        /// <summary>
        /// 
        /// </summary>
        /// <returns>the resulting refcount</returns>
        protected int unloadTemplateFile(string objectName)
        {
            string sTemplateFilePath = indexGetTemplateFilePath(objectName);

            if (sTemplateFilePath == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Template file not found ('{0}').",
                        sTemplateFilePath));
                return 0;
            }

            // convert filepath to upper case
            sTemplateFilePath = sTemplateFilePath.ToUpper(LanverexLib.CultureInfoGB);

            Template template = findTemplate(sTemplateFilePath);

            if (template == null)
                return 0;

            if (template.ReferenceCount > 0)
                template.ReferenceCount--;

            if (template.ReferenceCount == 0)
            {
                // free resources

                template.XmlDoc.RemoveAll();
                templateArray.Remove(template);
            }

            return template.ReferenceCount;
        }

        #endregion

        #region Method getPropertyListNode()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        protected XmlNode getPropertyListNode(string objectName)
        {
            ObjectTableData objectTableData = getObjectTableData(objectName);
            XmlNode propertyListNode;

            if (objectTableData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                    String.Format("Info: Object not found in ObjectTable ('{0}').", objectName));
                return null;
            }

            propertyListNode = objectTableData.XmlTemplateNode.SelectSingleNode("PropertyList");

            return propertyListNode;
        }

        #endregion

        #region public method GetTemplateNode ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public XmlNode GetTemplateNode(string objectName, string xpath)
        {
            ObjectTableData objectTableData = getObjectTableData(objectName);

            if (objectTableData == null)
                return null;

            if (string.IsNullOrEmpty(xpath))
                return objectTableData.XmlTemplateNode;

            XmlNode propertyListNode = null;

            try
            {
                propertyListNode = objectTableData.XmlTemplateNode.SelectSingleNode(xpath);
            }
            catch
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError, String.Format("Error: Invalid xpath for finding template node ('{0}').", objectName));
                return null;
            }

            return propertyListNode;
        }

        #endregion

        #region public method GetNameAttribute ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static string GetNameAttribute(XmlNode node)
        {
            if (node.Attributes.Count == 0 || node.Attributes["name"] == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning, "Warning: missing 'name' attribute.");
                return null;
            }

            return node.Attributes["name"].Value;
        }

        #endregion

        #region public method GetObjectAttribute()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="attributeName"></param>
        /// <returns>null if failed</returns>
        public string GetObjectAttribute(string objectName, string attributeName)
        {
            ObjectTableData objectTableData = getObjectTableData(objectName);

            if (objectTableData == null || objectTableData.XmlTemplateNode == null)
                return null;

            if (objectTableData.XmlTemplateNode.Attributes.Count == 0 ||
                objectTableData.XmlTemplateNode.Attributes[attributeName] == null)
                return null;

            return objectTableData.XmlTemplateNode.Attributes[attributeName].Value;
        }

        #endregion

        #region Private Method getObjectTableData

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        protected ObjectTableData getObjectTableData(string objectName)
        {
            ObjectTableData objectTableData = (ObjectTableData) objectTable[objectName];

            if (objectTableData == null)
            {
                // gets the object from template files
                XmlNode xMessagesNode;
                string sVersionStructure;
                string sVersionContent;
                XmlNode xTemplateNode = loadTemplateFile(objectName, out xMessagesNode, out sVersionStructure,
                    out sVersionContent);
                if (xTemplateNode == null)
                    return null;

                // create new table data

                objectTableData = new ObjectTableData();

                objectTableData.XmlTemplateNode = xTemplateNode;
                objectTableData.sTemplateVersionStructure = sVersionStructure;
                objectTableData.sTemplateVersionContent = sVersionContent;
                objectTableData.XmlMessagesNode = xMessagesNode;

                objectTable.Add(objectName, objectTableData);
            }

            return objectTableData;
        }

        #endregion

        #region Method UnreferenceObjectData ()

        /// <summary>
        /// suppress reference, object data and related template file must not free if it is just used by
        /// Xml entries because free operation requests a reload but reload operation is not guaranteed, 
        /// because template file could be moved or missed, and reloading the template file
        /// takes a lot of CPU time
        /// </summary>
        /// <param name="objectName"></param>
        public void UnreferenceObject(string objectName)
        {
            if (unloadTemplateFile(objectName) == 0 && objectTable.ContainsKey(objectName))
                objectTable.Remove(objectName);
        }

        #endregion

        #region Method getMessagesNode ()

        /// <summary>
        /// /
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <returns></returns>
        protected XmlNode getMessagesNode(string sObjectName)
        {
            // find object data
            ObjectTableData objectData = (ObjectTableData) objectTable[sObjectName];

            if (objectData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                    String.Format("Warning: Messages not found for '{0}'.", sObjectName));
                return null;
            }

            return objectData.XmlMessagesNode;
        }

        #endregion

        #region Method ClearObjectTable ()

        /// <summary>
        /// 
        /// </summary>
        public void ClearObjectTable()
        {
            objectTable.Clear();
        }

        #endregion

        #region ControllerList related methods

        #region Method ControllerTypeList_UpdateControllerList ()

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool ControllerTypeList_UpdateControllerList()
        {
            ArrayList controller = GetMultipleObjectsData(String.Empty, "controller");
            bool result = ControllerTypeList_UpdateList(controller);

            controller = GetMultipleObjectsData(String.Empty, "controllerethernetrio");
            result &= ControllerTypeList_UpdateList(controller);

            if ( LanverexLib.IsBUESEnabled ( ) )
            {
                    controller = GetMultipleObjectsData  ( String.Empty , "controllerbues" ) ;
                    result &= ControllerTypeList_UpdateList ( controller ) ;
            }

            return result;
        }

        #endregion

        #region Method ControllerTypeList_UpdateList ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        private bool ControllerTypeList_UpdateList(ArrayList controller)
        {
            foreach (LanverexObjectData data in controller)
            {
                ObjectTableData objectTableData = getObjectTableData(data.Name);

                if (objectTableData == null)
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                        String.Format("Warning: Object table data not found for '{0}'.", data.Name));
                    continue;
                }

                XmlNode nodeSystem = objectTableData.XmlTemplateNode.SelectSingleNode("PropertyList/Category[@name='system']");

                if (nodeSystem == null)
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                        String.Format("Warning: 'system' properties category not found for '{0}'.", data.Name));
                    continue;
                }

                XmlNode nodeNumberNode = nodeSystem.SelectSingleNode("Item[@name='typenumber']/Default");

                if (nodeNumberNode == null)
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                        String.Format("Warning: type number not found for '{0}'.", data.Name));
                    continue;
                }

                int nTypeNumber;

                if (!Int32.TryParse(nodeNumberNode.InnerText, out nTypeNumber))
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                        String.Format("Warning: type number not valid for '{0}'.", data.Name));
                    continue;
                }

                XmlNode nodeConstantNode =
                    nodeSystem.SelectSingleNode("Item[@name='typeconstant']/Default");

                if (nodeConstantNode == null)
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                        String.Format("Warning: type constant not found for '{0}'.", data.Name));
                    continue;
                }

                string sTypeConstant = nodeConstantNode.InnerText;

                XmlNode nodeCommentNode =
                    nodeSystem.SelectSingleNode("Item[@name='typecomment']/Default");

                if (nodeCommentNode == null)
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                        String.Format("Info: type comment not found for '{0}'.", data.Name));
                    continue;
                }


                string sTypeComment = nodeCommentNode.InnerText;


                string sVersion = data.Name.Substring(data.Name.LastIndexOf('.') + 1);

                controllerTypeList.Add(nTypeNumber, sVersion, data.Name, sTypeConstant, sTypeComment);
            }

            return true;
        }

        #endregion

        #endregion

        #region selector related methods

        #region Method createSelectorTree ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlTemplateNode"></param>
        /// <returns></returns>
        protected Tree createSelectorTree(XmlNode xmlTemplateNode)
        {
            Tree selectorTree = new Tree();

            _createSelectorTree(selectorTree, xmlTemplateNode);

            return selectorTree;
        }

        #endregion

        #region Method _createSelectorTree ()

        /// <summary>
        /// create a selector tree with 3 levels like this :
        /// 
        /// slots : families
        /// controller : category
        /// electronics : category
        /// engineering : category
        /// firstworks : category
        /// inputmodule : category
        /// outputmodule : category
        /// 
        /// each category must have a 'default' type of family or extended family (create a new family for example) to center items correctly
        /// the family will be an extended tree level in the future to display the list of firmware version and the object below the version
        /// 
        /// note : each category have a free line which is not displayed
        /// </summary>
        /// <param name="xmlTemplateNode"></param>
        /// <returns></returns>
        protected Tree _createSelectorTree(Tree selectorTree, XmlNode xmlTemplateNode)
        {
            try
            {
                // try to find an 'ObjList' node in 'descendant::SlotList/Category/Slot/ObjList'

                XmlNode nodeObjListNode = xmlTemplateNode.SelectSingleNode("SlotList");
                if (nodeObjListNode == null)
                    return null;

                XmlNodeList listObjNode = nodeObjListNode.SelectNodes("descendant::Obj");
                if (listObjNode == null)
                    return null;

                foreach (XmlNode child in listObjNode)
                {
                    string[] names = child.InnerText.Split('.');

                    if (names.Length != 2 && names.Length != 3)
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                            String.Format("Error: invalid Obj entry '{0}'.", child.InnerText));
                        continue;
                    }

                    // object names contains family.category

                    string sObjectName = String.Format("{0}.{1}", names[0],
                        names[1]);

                    // get xml reference
                    XmlNode node = findObjectNode(xmlIndexDoc, sObjectName);
                    if (node == null)
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                            String.Format("Error: no object defines in the category '{0}'.", sObjectName));
                        continue;
                    }

                    // build the tree

                    // object has a family and a category

                    // find parent node a root level

                    Tree.Node pFamily = selectorTree.FindNode(null, sObjectName);

                    if (pFamily == null)
                    {
                        LanverexObjectData data = getObjectData(node);
                        data.Name = sObjectName;
                        pFamily = selectorTree.AddNode(null, sObjectName, data);
                    }

                    if (names.Length == 3)
                    {
                        // create the element       

                        string sFullName = child.InnerText;

                        XmlNode node2 = findObjectNode(xmlIndexDoc, sFullName);
                        if (node2 == null)
                        {
                            Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                                String.Format("Info: no object defines in the index '{0}'.", sFullName));
                            continue;
                        }

                        Tree.Node pNode = selectorTree.FindNode(pFamily, names[2]);

                        if (pNode == null)
                        {
                            LanverexObjectData data = getObjectData(node2);
                            data.Name = sFullName;
                            pNode = selectorTree.AddNode(pFamily, sFullName, data);

                            // ----- create sub node -----

                            ObjectTableData objectData = getObjectTableData(sFullName);

                            _createSelectorTree(selectorTree, objectData.XmlTemplateNode);
                        }
                    }


                    // object has a familly but not a category (deprecated)

                    if (names.Length == 2)
                    {
                        // create the element       

                        XmlNodeList objectNodeList = node.SelectNodes("Object");

                        if (objectNodeList == null || objectNodeList.Count == 0)
                        {
                            Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                                String.Format("Error: No object defines in the category '{0}'.", sObjectName));
                        }
                        else
                        {
                            foreach (XmlNode objectNode in objectNodeList)
                            {
                                string sObjectNodeName = GetNameAttribute(objectNode);

                                string sFullName = String.Format("{0}.{1}", child.InnerText,
                                    sObjectNodeName);

                                Tree.Node pNode = selectorTree.FindNode(pFamily, sFullName);

                                if (pNode == null)
                                {
                                    LanverexObjectData data = getObjectData(objectNode);
                                    data.Name = sFullName;
                                    pNode = selectorTree.AddNode(pFamily, sFullName, data);

                                    // ----- create sub node -----

                                    ObjectTableData objectData = getObjectTableData(sFullName);

                                    _createSelectorTree(selectorTree, objectData.XmlTemplateNode);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Create selector tree failed ('{0}').", e.Message));
                return null;
            }

            return selectorTree;
        }

        #endregion

        #endregion

        #region slots related methods

        #region Method createSlotTree ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlTemplateNode"></param>
        /// <returns></returns>
        protected Tree createSlotTree(XmlNode xmlTemplateNode)
        {
            Tree slotTree = new Tree();

            try
            {
                XmlNode nodeSlotListNode = xmlTemplateNode.SelectSingleNode("descendant::SlotList");
                if (nodeSlotListNode == null)
                    return null;

                XmlNodeList nodeListSlotCategoryNode = nodeSlotListNode.SelectNodes("Category");

                if (nodeListSlotCategoryNode == null)
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError, "Error: No <Category> nodes found.");
                    return null;
                }

                foreach (XmlNode categoryNode in nodeListSlotCategoryNode)
                {
                    // find category name

                    string categoryName = GetNameAttribute(categoryNode);

                    // check if category is already defined

                    Tree.Node pCategory = slotTree.FindNode(null, categoryName);

                    if (pCategory != null)
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                            String.Format("Error: Category already defined ('{0}').", categoryName));
                        return null;
                    }

                    // add new category

                    LanverexObjectData data = getObjectData(categoryNode);
                    data.Name = categoryName;
                    pCategory = slotTree.AddNode(null, categoryName, data);

                    XmlNodeList nodeListSlotNode = categoryNode.SelectNodes("Slot");

                    if (nodeListSlotNode == null)
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                            String.Format("Error: No <Slot> nodes found ('{0}').", categoryName));
                        continue;
                    }

                    foreach (XmlNode slotNode in nodeListSlotNode)
                    {
                        string slotName = GetNameAttribute(slotNode);
                        string sSlotPath = String.Format("{0}.{1}", categoryName, slotName);

                        Tree.Node pSlot = slotTree.FindNode(pCategory, sSlotPath);

                        if (pSlot != null)
                        {
                            Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                                String.Format("Error: Slot '{0}' already defined in category '{1}'.", slotName,
                                    categoryName));
                        }
                        else
                        {
                            // adding new slot

                            string sDefaultObjectName = null;
                            XmlNode nodeDefault = slotNode.SelectSingleNode("Default");
                            if (nodeDefault != null)
                            {
                                sDefaultObjectName = nodeDefault.InnerText;

                                if (sDefaultObjectName.Length > 0)
                                {
                                    string[] names = sDefaultObjectName.Split('.');

                                    if (names.Length != 3)
                                    {
                                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                                            String.Format("Error: Invalid default object name '{0}'.",
                                                sDefaultObjectName));
                                    }

                                    XmlNode adjacentObjectNode = findObjectNode(xmlIndexDoc, sDefaultObjectName);
                                    if (adjacentObjectNode == null)
                                    {
                                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                                            String.Format("Error: Default object not define for object '{0}'.",
                                                sDefaultObjectName));
                                    }
                                }
                            }

                            data = getObjectData(slotNode);
                            data.Name = sSlotPath;

                            slotTree.AddNode(pCategory, sSlotPath, data);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: create tree failed ('{0}').", e.Message));
                return null;
            }

            return slotTree; // true;
        }

        #endregion

        #region Method GetSelectorData

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="categoryIndex"></param>
        /// <param name="itemIndex"></param>
        /// <returns></returns>
        public LanverexObjectData GetSelectorData(string objectName, int categoryIndex, int itemIndex)
        {
            ObjectTableData objectTableData = getObjectTableData(objectName);

            if (objectTableData == null)
                return null;

            if (objectTableData.SelectorTree == null)
            {
                // tree has to be build
                objectTableData.SelectorTree = createSelectorTree(objectTableData.XmlTemplateNode);

                if (objectTableData.SelectorTree == null)
                    return null;
            }

            return objectTableData.SelectorTree[categoryIndex, itemIndex];
        }

        #endregion

        #region Method GetSlotData()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="categoryIndex"></param>
        /// <param name="slotIndex"></param>
        /// <returns></returns>
        public LanverexObjectData GetSlotData(string objectName, int categoryIndex, int slotIndex)
        {
            ObjectTableData objectTableData = getObjectTableData(objectName);

            if (objectTableData == null)
                return null;

            if (objectTableData.SlotTree == null)
            {
                // tree has to be build
                objectTableData.SlotTree = createSlotTree(objectTableData.XmlTemplateNode);

                if (objectTableData.SlotTree == null)
                    return null;
            }

            return objectTableData.SlotTree[categoryIndex, slotIndex];
        }

        #endregion

        #region Method GetSlotCount ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="categoryIndex"></param>
        /// <param name="bExcludeUnvisibleSlot"></param>
        /// <returns></returns>
        public int GetSlotCount(string objectName, int categoryIndex, bool bExcludeUnvisibleSlot)
        {
            int iSlotCount = 0;
            int iSlotIndex = 0;
            while(true)
            {
                LanverexObjectData data = GetSlotData(objectName, categoryIndex, iSlotIndex);
                if (data == null)
                    break;

                if (bExcludeUnvisibleSlot)
                {
                    XmlNode nodeSlot = getSlotNode(objectName, data.Name);

                    try
                    {
                        if (nodeSlot.Attributes["visible"].InnerText == "false" )
                        {
                            iSlotIndex++;
                            continue;
                        }
                    }
                    catch
                    {
                    }
                }

                iSlotCount += 1;

                iSlotIndex++;
            }

            return iSlotCount;
        }

        #endregion

        #region Method getSlotNode ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="slotName"></param>
        /// <returns></returns>
        protected XmlNode getSlotNode(string objectName, string slotName)
        {
            string[] categoryAndSlot = slotName.Split('.');

            string sFindPath = String.Format("descendant::SlotList/Category[@name='{0}']/Slot[@name='{1}']",
                categoryAndSlot[0], categoryAndSlot[1]);

            return GetTemplateNode(objectName, sFindPath);
        }

        #endregion

        #region Method GetSlotColumnData()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="slotCategoryName"></param>
        /// <returns></returns>
        public SlotColumnData GetSlotColumnData(string objectName, string slotCategoryName)
        {
            ObjectTableData objectTableData = getObjectTableData(objectName);

            if (objectTableData == null)
                return null;

            string sSearchHeaderNode = string.Format("descendant::SlotList/Category[@name='{0}']/Header",
                slotCategoryName);

            XmlNode headerNode =
                objectTableData.XmlTemplateNode.SelectSingleNode(sSearchHeaderNode);

            if (headerNode == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Missing header node for '{0}'.", slotCategoryName));
                return null;
            }

            SlotColumnData data = new SlotColumnData();

            XmlNodeList nodeListColumn = headerNode.SelectNodes("Column");

            foreach (XmlNode columnNode in nodeListColumn)
            {
                string sContent = null;

                if (((XmlElement) columnNode).HasAttribute("contents"))
                {
                    sContent = columnNode.Attributes["contents"].Value;
                }
                else
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                        String.Format("Error: Missing contents attribute for '{0}'.", slotCategoryName));
                    continue;
                }

                XmlNode child = columnNode.SelectSingleNode(String.Format("Text[@lang='{0}']", sLanguage));

                // get in current language first
                if (child == null)
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo, String.Format("Info: Missing <Text> node for '{0}' in the current language ('{1}').", slotCategoryName, sLanguage));

                    // if not found, select first 'Text' node (no language)
                    child = columnNode.SelectSingleNode("Text");

                    if (child == null)
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo, String.Format("Info: Missing <Text> node for '{0}' in the current language ('{1}').", slotCategoryName, sLanguage));
                        continue;
                    }
                }

                // add header entry
                data.HeaderTexts.Add(child.InnerText);
                data.Contents.Add(sContent);
            }

            return data;
        }

        #endregion

        #region Method IsFixedSlot ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="slotName"></param>
        /// <returns></returns>
        public bool IsFixedSlot(string objectName, string slotName)
        {
            ObjectTableData objectTableData = getObjectTableData(objectName);

            if (objectTableData == null)
                return true;

            string[] categoryAndSlot = slotName.Split('.');

            string sFindPath = String.Format("descendant::SlotList/Category[@name='{0}']/Slot[@name='{1}']/ObjList",
                categoryAndSlot[0], categoryAndSlot[1]);

            XmlNode nodeObjectList =
                objectTableData.XmlTemplateNode.SelectSingleNode(sFindPath);

            if (nodeObjectList == null)
                return true;

            XmlNode objNode = nodeObjectList.SelectSingleNode("Obj");

            if (objNode == null)
                return true;

            return false;
        }

        #endregion

        #region Method HasSlots()

        public bool HasSlots(string objectName)
        {
            LanverexObjectData data = GetSlotData(objectName, 0, 0);
            return data != null;
        }

        #endregion

        #region Method GetNumberOfIOs()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="slotName"></param>
        /// <returns></returns>
        public int GetNumberOfIOs(string objectName, string slotName)
        {
            ObjectTableData objectTableData = getObjectTableData(objectName);

            if (objectTableData == null)
                return 0;

            XmlNodeList nodeListSlot = null;

            if ( slotName == null )
            {
                nodeListSlot =
                    objectTableData.XmlTemplateNode.SelectNodes("SlotList/Category/Slot");
            }
            else if ( slotName.IndexOf ( '.' ) < 0 )
            {
                string sFindPath = String.Format ( "SlotList/Category[@name='{0}']/Slot" , slotName ) ;

                nodeListSlot =
                    objectTableData.XmlTemplateNode.SelectNodes ( sFindPath ) ;
            }
            else
            {
                string[] categoryAndSlot = slotName.Split ( '.' ) ;

                string sFindPath = String.Format ( "SlotList/Category[@name='{0}']/Slot[@name='{1}']" , categoryAndSlot [ 0 ] , categoryAndSlot [ 1 ] ) ;

                nodeListSlot =
                    objectTableData.XmlTemplateNode.SelectNodes ( sFindPath ) ;
            }

            int nIOs = 0;
            foreach (XmlNode nodeSlot in nodeListSlot)
            {
                if (!((XmlElement) nodeSlot).HasAttribute("iosperslot"))
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                        String.Format("Info: no iosperslot defined for '{0}'.", nodeSlot.Attributes["name"].Value));
                    continue;
                }

                string sIOsPerSlot = nodeSlot.Attributes["iosperslot"].Value;

                try
                {
                    nIOs += Convert.ToInt32(sIOsPerSlot);
                }
                catch
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                        String.Format("Info: no iosperslot defined for '{0}'.", nodeSlot.Attributes["name"].Value));
                }
            }

            return nIOs;
        }

        #endregion

        #region Method GetNumberOfSlots()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public int GetNumberOfSlots(string objectName)
        {
            int nSlots = 1;

            ObjectTableData objectTableData = getObjectTableData(objectName);

            if (objectTableData != null)
            {
                if (objectTableData.XmlTemplateNode.Attributes["slots"] == null)
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                        String.Format("Info: no number of slots defined for '{0}'.", objectName));
                }
                else
                {
                    nSlots = Int32.Parse(objectTableData.XmlTemplateNode.Attributes["slots"].Value);
                }
            }

            return nSlots;
        }

        #endregion

        #region Method GetObjectsAllowedInSlot()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sDeviceName"></param>
        /// <param name="sSlotCategoryName"></param>
        /// <param name="sSlotName"></param>
        /// <returns></returns>
        public string[] GetObjectsAllowedInSlot(string sDeviceName, string sSlotCategoryName, string sSlotName)
        {
            XmlNode nodeSlot = getSlotNode(sDeviceName, String.Format("{0}.{1}", sSlotCategoryName, sSlotName));

            if (nodeSlot == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                    String.Format("Info: '{0}.{1}' slot template for device '{2}' not found.", sSlotCategoryName,
                        sSlotName, sDeviceName));
                return null;
            }

            string sXPathExpression = "ObjList/Obj";

            XmlNodeList nodeListObj = nodeSlot.SelectNodes(sXPathExpression);
            if (nodeListObj == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceVerbose,
                    String.Format("Verbose: object list not found for slot '{0}.{1}' in device '{2}'.", sSlotCategoryName,
                        sSlotName, sDeviceName));
                return null;
            }


            List<string> stringList = new List<string>();

            bool bDenials = false;
            List<XmlNode> denialList = new List<XmlNode>();
            foreach (XmlNode nodeObj in nodeListObj)
            {
                XmlAttribute xAttribOk = nodeObj.Attributes["ok"];
                if ( null != xAttribOk && "no" == xAttribOk.InnerText )
                {
                    denialList.Add ( nodeObj );
                    bDenials = true;
                    continue;
                }

                string sObjectName = nodeObj.InnerText;

                if (!String.IsNullOrEmpty(sObjectName))
                {
                    string[] tabStrings = sObjectName.Split('.');

                    // object name is ??.??.?? ( family.category.object -> append it
                    if (tabStrings.Length == 3)
                    {
                        stringList.Add(sObjectName);
                    }

                    // object name is ??.?? ( family.category -> append entire category as ??.??.?? )
                    else if (tabStrings.Length == 2)
                    {
                        // get all elements in the family
                        ArrayList dataList = GetMultipleObjectsData(tabStrings[0], tabStrings[1]);

                        // extract element name
                        foreach (LanverexObjectData data in dataList)
                        {
                            stringList.Add(data.Name);
                        }
                    }
                }
            }

            if (false == bDenials)
                return stringList.ToArray ( ) ;

            {
                List<string> deniedStringList = new List<string> ( );
                foreach ( XmlNode xDenialNode in denialList )
                {
                    string sDenialPattern = xDenialNode.InnerText;

                    int nIndex = sDenialPattern.IndexOf ( '*' );
                    if ( 0 < nIndex )
                        sDenialPattern = sDenialPattern.Remove ( nIndex );

                    foreach ( string sString in stringList )
                    {
                        if ( sString.StartsWith ( sDenialPattern ) )
                        {
                            deniedStringList.Add ( sString );
                        }
                    }
                }

                foreach ( string sString in deniedStringList )
                    stringList.Remove ( sString );

                return stringList.ToArray ( );
            }
        }

        #endregion

        #region Method IsAllowedInSlot()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="slotName"></param>
        /// <param name="sSlotFullPath"></param>
        /// <param name="objectNameToInsert"></param>
        /// <param name="xDevice"></param>
        /// <param name="xObjectToInsert"></param>
        /// <returns></returns>
        public bool IsAllowedInSlot(string objectName, string slotName, string sSlotFullPath, string objectNameToInsert, XmlElement xDevice, XmlElement xObjectToInsert)
        {

            // forbid to redefine this.this slot
            if (slotName == "this.this")
                return false;

            // no fixed slot allowed in controller slots
            if (IsFixedSlot(objectName, slotName))
                return false;

            int tmpObjectSlotNumber = GetNumberOfSlots(objectNameToInsert);

            // connection check

            ObjectTableData objectNameTableData = getObjectTableData(objectName);

            if (objectNameTableData == null)
                return false;

            string[] slotNames = slotName.Split('.');
            string[] insertNames = objectNameToInsert.Split('.');

            if (slotNames.Length != 2)
                return false;

            if (insertNames.Length != 3)
                return false;

            try
            {
                XmlNode nodeObjList = null;

                // example de structure de noeud à rechercher

                // <SlotList>                                        -> correspond à slotName=slot.line selectionné
                //   <Category name="slot">                          -> correspond ŕ slotName=slot.line selectionné
                //    <Slot name="line">                             -> correspond ŕ slotName=slot.line selectionné
                //      <ObjList>                                    -> contient la liste des fichiers autorisés
                //        <Obj>line.engineering.firstworks</Obj>     
                //        .....
                //      </ObjList>
                //      <Object name="line.engineering.firstworks">  -> quel que soit, est objet actuel sélectionné ( controller -> firstworks.firstworks )
                //      </Object>
                //    </Slot>
                //  </Category>
                //  ....
                // </SlotList>

                string sFindPath =
                    String.Format(
                        "descendant::SlotList/Category[@name='{0}']/Slot[@name='{1}']/ObjList",
                        slotNames[0], slotNames[1]);


                nodeObjList =
                    objectNameTableData.XmlTemplateNode.SelectSingleNode(sFindPath);

                if (nodeObjList == null)
                    return false;


                bool bSameObject = false;

                XmlNodeList listObjList = nodeObjList.SelectNodes("Obj");

                foreach (XmlNode child in listObjList)
                {

                    bool bAllowed = true;

                    if (((XmlElement) child).HasAttribute("ok"))
                    {
                        string allowed = child.Attributes["ok"].Value;

                        if (allowed == "no")
                        {
                            bAllowed = false;
                        }
                    }

                    if (child.InnerText == objectNameToInsert)
                    {
                        if (!bAllowed)
                            return false;

                        bSameObject = true;
                    }

                    // same family and categories

                    string[] childNames = child.InnerText.Split('.');

                    if (childNames.Length == 2 && insertNames[0] == childNames[0] && insertNames[1] == childNames[1])
                    {
                        if (!bAllowed)
                            return false;

                        bSameObject = true;
                    }

                    // check jockers

                    if (childNames.Length == 3 && childNames[2].EndsWith("*") && insertNames[0] == childNames[0] &&
                        insertNames[1] == childNames[1])
                    {
                        string sJoker = childNames[2].TrimEnd('*');

                        string sComparedPart = insertNames[2].Length < sJoker.Length
                            ? insertNames[2]
                            : insertNames[2].Substring(0, sJoker.Length);
                        if (sJoker == sComparedPart)
                        {
                            if (!bAllowed)
                                return false;

                            bSameObject = true;
                        }
                    }
                }

                if (!bSameObject)
                    return false;

                // check with script file if defined

                return ScriptObjectInsertion(GetNameAttribute(xDevice), objectNameToInsert, sSlotFullPath, xDevice,
                    xObjectToInsert);
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #endregion

        #region merge property node

        #region Method MergePropertiesAndData()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="dataPropNode"></param>
        /// <returns></returns>
        public XmlNode MergePropertiesAndData(string objectName, XmlNode dataPropNode)
        {
            return MergePropertiesAndData(objectName, dataPropNode, true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="dataPropNode"></param>
        /// <returns></returns>
        public XmlNode MergePropertiesAndData(string objectName, XmlNode dataPropNode, bool bObjectProperties)
        {
            // template node which include both properties and data

            XmlNode propertyListNode;

            if (bObjectProperties)
                propertyListNode = getPropertyListNode(objectName);
            else
                propertyListNode = getLabelPropertyListNode(objectName);

            if (propertyListNode == null)
                return null;

            XmlNode newDataNode = propertyListNode.Clone();

            // destroy all foreign language nodes
            PropTool.RemoveForeignNodes(newDataNode, sLanguage);

            // adding data node values

            XmlNodeList listCategoryNode = newDataNode.SelectNodes("Category");
            foreach (XmlNode categoryNode in listCategoryNode)
            {
                string categoryAttribValue = null;

                if (((XmlElement) categoryNode).HasAttribute("name"))
                {
                    categoryAttribValue = categoryNode.Attributes["name"].Value;
                }
                else
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                        String.Format("Error: Missing category name for '{0}'.", objectName));
                    continue;
                }


                XmlNodeList listItemMetaNode = categoryNode.SelectNodes("Item");
                foreach (XmlNode itemMetaNode in listItemMetaNode)
                {
                    string itemMetaAttribValue = GetNameAttribute(itemMetaNode);

                    if (itemMetaAttribValue == null)
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                            String.Format("Error: Missing item name for '{0}'.", objectName));
                        continue;
                    }


                    XmlNode default_node = itemMetaNode.SelectSingleNode("Default");
                    if (default_node == null)
                    {
                        default_node = propertyListNode.OwnerDocument.CreateElement("Default");
                        default_node.InnerText = "";
                        itemMetaNode.AppendChild(default_node);
                    }

                    if (itemMetaNode.SelectSingleNode("Value") != null)
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                            String.Format("Warning: unexpected <Value> node in '{0}'.", objectName));
                    }

                    string sValue = "";

                    // get value
                    XmlNode dataValueNode = null;
                    if ( dataPropNode != null )
                    {
                        string sFindPath =
                            String.Format("Category[@name='{0}']/Item[@name='{1}']", categoryAttribValue,
                                itemMetaAttribValue);
                    
                        dataValueNode =
                            dataPropNode.SelectSingleNode(sFindPath);
                    }

                    if (dataValueNode == null)
                    {
                        // not found, use default value if present

                        if (default_node != null)
                            sValue = default_node.InnerText;
                    }
                    else
                        sValue = dataValueNode.InnerText;


                    // update element '/Object_Prop'/Category/Item/Value

                    XmlElement valueNode = newDataNode.OwnerDocument.CreateElement("Value");
                    valueNode.InnerText = sValue;
                    itemMetaNode.AppendChild(valueNode);
                }
            }

            // if no property file, use template file, otherwise find appropriate

            if (dataPropNode == null)
                return newDataNode;

            XmlNodeList listDataCategoryNode = dataPropNode.SelectNodes("Category");
            foreach (XmlNode categoryNode in listDataCategoryNode)
            {
                string categoryAttribValue = null;

                if (((XmlElement) categoryNode).HasAttribute("name"))
                {
                    categoryAttribValue = categoryNode.Attributes["name"].Value;
                }
                else
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                        String.Format("Error: Missing category name in '{0}'.", objectName));
                    continue;
                }

                // find meta category

                string sFindPath = String.Format("Category[@name='{0}']", categoryAttribValue);

                XmlNode metaCategoryNode =
                    newDataNode.SelectSingleNode(sFindPath);
                if (metaCategoryNode == null)
                {
                    XmlElement element = newDataNode.OwnerDocument.CreateElement("Category");
                    element.SetAttribute("name", categoryAttribValue);

                    // set read-only flag, because is not defined in the template file
                    element.SetAttribute("ro", "true");

                    newDataNode.AppendChild(element);
                    metaCategoryNode = element;

                    // affecte Desc, Info and Help temporary

                    element = newDataNode.OwnerDocument.CreateElement("Desc");
                    element.InnerText = categoryAttribValue;
                    metaCategoryNode.AppendChild(element);

                    element = newDataNode.OwnerDocument.CreateElement("Info");
                    element.InnerText = "<not in template file>";
                    metaCategoryNode.AppendChild(element);
                }

                XmlNodeList dataItemNodeList = categoryNode.SelectNodes("Item");

                foreach (XmlNode dataItemNode in dataItemNodeList)
                {
                    string dataItemNameValue = null;

                    if (((XmlElement) dataItemNode).HasAttribute("name"))
                    {
                        dataItemNameValue = dataItemNode.Attributes["name"].Value;
                    }
                    else
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                            String.Format("Error: Missing item name in '{0}'.", objectName));
                        continue;
                    }

                    sFindPath = String.Format("Category[@name='{0}']/Item[@name='{1}']", categoryAttribValue,
                        dataItemNameValue);

                    XmlNode metaItemNode =
                        propertyListNode.SelectSingleNode(sFindPath);
                    if (metaItemNode == null)
                    {
                        // not defined in template file, append a new entry

                        XmlElement element = newDataNode.OwnerDocument.CreateElement("Item");
                        element.SetAttribute("name", dataItemNameValue);

                        // set items as virtual entries in order to be saved

                        element.SetAttribute("type", "text");

                        // set read-only flag, because is not defined in the template file
                        element.SetAttribute("ro", "true");

                        metaCategoryNode.AppendChild(element);
                        metaItemNode = element;

                        // affecte Desc, Info and Help temporary

                        element = newDataNode.OwnerDocument.CreateElement("Desc");
                        element.InnerText = dataItemNameValue;
                        metaItemNode.AppendChild(element);

                        element = newDataNode.OwnerDocument.CreateElement("Info");
                        element.InnerText = "<not in template file>";
                        metaItemNode.AppendChild(element);

                        // set default value
                        element = newDataNode.OwnerDocument.CreateElement("Default");
                        element.InnerText = dataItemNode.InnerText;
                        metaItemNode.AppendChild(element);

                        element = newDataNode.OwnerDocument.CreateElement("Value");
                        element.InnerText = dataItemNode.InnerText;
                        metaItemNode.AppendChild(element);
                    }
                }
            }

            return newDataNode;
        }

        #endregion

        #region Method SplitPropertiesAndData()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="objectName"></param>
        /// <param name="fullPropNode"></param>
        /// <returns></returns>
        public XmlNode SplitPropertiesAndData(XmlDocument xmlDoc, string objectName, XmlNode fullPropNode)
        {
            XmlNode baseProperties = xmlDoc.CreateElement("PropertyList");

            XmlNodeList fullPropCategoryNodeList = fullPropNode.SelectNodes("Category");

            // fullPropCategoryNodeList can be null
            if (fullPropCategoryNodeList == null)
                return null;

            // adding data node values

            foreach (XmlNode fullPropCategoryNode in fullPropCategoryNodeList)
            {
                // get category name

                string categoryName = GetNameAttribute(fullPropCategoryNode);

                if (string.IsNullOrEmpty(categoryName))
                {
                    Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                        String.Format("Error: Missing category name attribute in '{0}'.", objectName));
                    continue;
                }

                // create category node

                XmlElement cat = xmlDoc.CreateElement("Category");

                // copy attributes from original node
                foreach (XmlAttribute attrib in fullPropCategoryNode.Attributes)
                    cat.SetAttribute(attrib.Name, attrib.Value);

                baseProperties.AppendChild(cat);

                XmlNode catProperties = cat;

                // select item nodes

                XmlNodeList fullPropItemNodeList = fullPropCategoryNode.SelectNodes("Item");

                foreach (XmlNode fullPropItemNode in fullPropItemNodeList)
                {
                    string itemName = GetNameAttribute(fullPropItemNode);
                    if (itemName == null)
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                            String.Format("Error: Missing name attribute in '{0}'.", objectName));
                        continue;
                    }

                    // get value of property

                    string itemValue = "";
                    XmlNode valueNode = fullPropItemNode.SelectSingleNode("Value");
                    if (valueNode == null)
                    {
                        // no property node found, assuming it is a template file, get default value

                        valueNode = fullPropItemNode.SelectSingleNode("Default");
                    }

                    if (valueNode != null)
                        itemValue = valueNode.InnerText;

                    // create item node with value

                    XmlElement element = xmlDoc.CreateElement("Item");

                    element.SetAttribute("name", itemName);
                    if (fullPropItemNode.Attributes.Count > 0 && fullPropItemNode.Attributes["section"] != null)
                        element.SetAttribute("section", fullPropItemNode.Attributes["section"].Value);

                    if (fullPropItemNode.Attributes.Count > 0 && fullPropItemNode.Attributes["attrib"] != null)
                        element.SetAttribute("attrib", fullPropItemNode.Attributes["attrib"].Value);

                    if (fullPropItemNode.Attributes.Count > 0 && fullPropItemNode.Attributes["minfwver"] != null)
                        element.SetAttribute("minfwver", fullPropItemNode.Attributes["minfwver"].Value);

                    if (fullPropItemNode.Attributes.Count > 0 && fullPropItemNode.Attributes["maxfwver"] != null)
                        element.SetAttribute("maxfwver", fullPropItemNode.Attributes["maxfwver"].Value);

                    element.InnerText = itemValue;
                    catProperties.AppendChild(element);
                }
            }

            return baseProperties;
        }

        #endregion

        #region private method ScriptObjectInsertion ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <param name="sObjectNameToInsert"></param>
        /// <param name="sSlotFullPath"></param>
        /// <param name="xDevice"></param>
        /// <param name="xObjectToInsert"></param>
        /// <returns></returns>
        private bool ScriptObjectInsertion(string sObjectName, string sObjectNameToInsert, string sSlotFullPath,
            XmlElement xDevice, XmlElement xObjectToInsert)
        {
            // create script manager if not requested before

            if (scriptManager == null)
                scriptManager = new ObjectScriptManager();

            // update validation script + class in order to be up-to-date if xml file was reloaded by local type list

            if (!scriptManager.ReadyToRun || scriptManager.ObjectName != sObjectName)
            {
                scriptManager.ObjectName = sObjectName;
                scriptManager.SetScripts(GetInsertionScriptSource(sObjectName),
                    GetValidationScriptSource(sObjectName),
                    GetXmlToIniConversionScriptSource(sObjectName),
                    GetIniToXmlConversionScriptSource(sObjectName));
            }

            // launch validation script

            return scriptManager.IsAllowedInSlot(sObjectNameToInsert,sSlotFullPath, xDevice, xObjectToInsert);
        }

        #endregion

        #region private method ScriptValidateDevice ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xDevice"></param>
        /// <returns></returns>
        public MessageList ScriptValidateDevice(XmlElement xDevice)
        {
            // create script manager if not requested before

            if (scriptManager == null)
                scriptManager = new ObjectScriptManager();

            // update validation script + class in order to be up-to-date if xml file was reloaded by local type list
            string sObjectName;

            if (xDevice.HasAttribute("name"))
            {
                sObjectName = xDevice.Attributes["name"].Value;
            }
            else
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    "Error: Missing device name attribute for script validation.");
                return null;
            }

            if (!scriptManager.ReadyToRun || scriptManager.ObjectName != sObjectName)
            {
                scriptManager.ObjectName = sObjectName;
                scriptManager.SetScripts(GetInsertionScriptSource(sObjectName),
                    GetValidationScriptSource(sObjectName),
                    GetXmlToIniConversionScriptSource(sObjectName),
                    GetIniToXmlConversionScriptSource(sObjectName));
            }

            // launch validation script

            MessageList messageList = scriptManager.RunValidation(xDevice);
            if (messageList == null)
                return null;

            //fixes PG Messages about the top device level
            //based upon relevant slots defined by the object definition
            foreach (MessageData md in messageList.Messages)
            {
                var tag = md.Tag as String; //null if not applicable
                if (tag != null)
                {
                    string[] nodeNames = tag.Split('.'); //01 => Family & Category, 2 - No Family

                    //This routine only deals with messages where we know the slot
                    if (nodeNames.Length == 2
                        || (nodeNames.Length % 2) == 0) //should be an even number
                    {
                        //find the associated slot definition from the SlotList
                        XmlNode nSlot = null;

                        bool is2NodeIndex = (nodeNames.Length == 2 );
                        if ( is2NodeIndex )
                        {
                            nSlot = GetTemplateNode(sObjectName, $"SlotList/Category[@name='{nodeNames [ 0 ]}']/Slot[@name='{nodeNames [ 1 ]}']/Desc");
                        }
                        else
                        {
                            //lookup the template node as base
                            string slotLookup = string.Empty;
                            for ( int iConcat = 0; iConcat < nodeNames.Length - 2; iConcat++ )
                            {
                                slotLookup += $"{nodeNames [ iConcat ]}.";
                            }

                            // remove last '.'
                            slotLookup = slotLookup.Remove ( slotLookup.Length - 1 ) ;

                            DevTool.xDeviceRoot = xDevice;

                            var xSlot = DevTool.GetSlotObject ( slotLookup );
                            if ( null == xSlot )
                                continue;

                            // find module type options
                            string objectName = DevTool.GetObjectNameFromSlot(xSlot);
                            if ( string.IsNullOrEmpty(objectName) )
                                continue;

                            nSlot = GetTemplateNode ( objectName , $"SlotList/Category[@name='{nodeNames[nodeNames.Length - 2]}']/Slot[@name='{nodeNames[nodeNames.Length - 1]}']/Desc" ) ;
                        }

                        if (nSlot != null)
                        {
                            var originalSlotName = nSlot.InnerText; 

                            if (!string.IsNullOrEmpty(originalSlotName))
                            {
                                var originalModName = md.Item;
                                var originalModDesc = GetTemplateNode(md.Item, "Desc");
                                if (originalModDesc != null)
                                {
                                    var originalModFriendlyName = originalModDesc.InnerText;
                                    if (!string.IsNullOrEmpty(originalModFriendlyName))
                                    {
                                        int trimIndex = originalModFriendlyName.IndexOf(',');
                                        if (trimIndex > 0)
                                            originalModFriendlyName = originalModFriendlyName.Substring(0,trimIndex);

                                        if (is2NodeIndex == false)
                                        {
                                            var slotDevice = DevTool.GetSlotObject(tag);
                                            var xAttrBaseAddess = slotDevice.Attributes [ "baseaddress" ];
                                            if ( null != xAttrBaseAddess )
                                            {
                                                int nBaseAddress = 0;
                                                Int32.TryParse ( xAttrBaseAddess.Value , out nBaseAddress ) ;

                                                MatchCollection mcFindIO = Regex.Matches ( originalSlotName , @"\D*(\d+)\D*$" ) ;

                                                if ( 0 < mcFindIO.Count )
                                                {
                                                    originalSlotName =
                                                        $"{originalSlotName.Substring ( 0 , mcFindIO [ 0 ].Groups [ 1 ].Index )}{( nBaseAddress / 16 ).ToString ( )}{originalSlotName.Substring ( mcFindIO [ 0 ].Groups [ 1 ].Index + mcFindIO [ 0 ].Groups [ 1 ].Length )}";
                                                }
                                            }
                                        }

                                        md.Item = originalSlotName + " : " + originalModFriendlyName;
                                        md.Description = GetObjectMessage(sObjectName, originalModName,
                                            md.MessageIDString);
                                        md.Context = MessageContext.ItemContext;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return messageList;
        }

        #endregion

        #region private method ScriptXmlToIniConversion ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xDevice"></param>
        /// <param name="iniConfig"></param>
        /// <returns></returns>
        public bool ScriptXmlToIniConversion(XmlElement xDevice, IniStructure iniConfig)
        {
            // create script manager if not requested before

            if (scriptManager == null)
                scriptManager = new ObjectScriptManager();

            // update conversion script + class in order to be up-to-date if xml file was reloaded by local type list
            string sObjectName;

            if (xDevice.HasAttribute("name"))
            {
                sObjectName = xDevice.Attributes["name"].Value;
            }
            else
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    "Error: Missing device name attribute for script validation.");
                return false;
            }

            if (!scriptManager.ReadyToRun || scriptManager.ObjectName != sObjectName)
            {
                scriptManager.ObjectName = sObjectName;

                scriptManager.SetScripts(GetInsertionScriptSource(sObjectName),
                    GetValidationScriptSource(sObjectName),
                    GetXmlToIniConversionScriptSource(sObjectName),
                    GetIniToXmlConversionScriptSource(sObjectName));
            }

            // launch conversion script

            return scriptManager.RunXmlToIniConvertion(xDevice, iniConfig);
        }

        #endregion

        #region private method ScriptIniToXmlConversion ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="iniConfig"></param>
        /// <param name="pcdConfig"></param>
        /// <param name="xDevice"></param>
        /// <returns></returns>
        public bool ScriptIniToXmlConversion(IniStructure iniConfig, IniStructure pcdConfig, XmlElement xDevice)
        {
            // create script manager if not requested before

            if (scriptManager == null)
                scriptManager = new ObjectScriptManager();

            // update conversion script + class in order to be up-to-date if xml file was reloaded by local type list
            string sObjectName;

            if (xDevice.HasAttribute("name"))
            {
                sObjectName = xDevice.Attributes["name"].Value;
            }
            else
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    "Error: Missing device name attribute for script validation.");
                return false;
            }

            if (!scriptManager.ReadyToRun || scriptManager.ObjectName != sObjectName)
            {
                scriptManager.ObjectName = sObjectName;

                scriptManager.SetScripts(GetInsertionScriptSource(sObjectName),
                    GetValidationScriptSource(sObjectName),
                    GetXmlToIniConversionScriptSource(sObjectName),
                    GetIniToXmlConversionScriptSource(sObjectName));
            }

            // launch conversion script

            return scriptManager.RunIniToXmlConvertion(iniConfig, pcdConfig, xDevice, this);
        }

        #endregion

        #region public method GetObjectMessage ()

        #region Method GetInsertionScriptSource()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <returns></returns>
        public string GetInsertionScriptSource(string sObjectName)
        {
            ObjectTableData objectData = getObjectTableData(sObjectName);

            if (objectData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                    String.Format("Warning: Object '{0}' not found in data table.", sObjectName));
                return string.Empty;
            }

            XmlNode objectNode = objectData.XmlTemplateNode;

            XmlNode scriptNode = objectNode.SelectSingleNode("ObjectInsertionScript");
            if (scriptNode == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                    String.Format("Info: Insertion script not found for '{0}'.", sObjectName));
                return string.Empty;
            }

            return scriptNode.InnerText.Trim();
        }

        #endregion

        #region Method GetValidationScriptSource()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <returns></returns>
        public string GetValidationScriptSource(string sObjectName)
        {
            ObjectTableData objectData = getObjectTableData(sObjectName);

            if (objectData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                    String.Format("Warning: Object '{0}' not found in data table.", sObjectName));
                return string.Empty;
            }

            XmlNode objectNode = objectData.XmlTemplateNode;

            XmlNodeList scriptNodeList = objectNode.SelectNodes("ObjectValidationScript");
            string sourceCode;
            sourceCode = SourceCodeVersionManagment(scriptNodeList);

            if (string.IsNullOrEmpty(sourceCode))
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                    String.Format("Info: Validation script not found for '{0}'.", sObjectName));
                return string.Empty;
            }

            return sourceCode;
        }

        /// <summary>
        /// Filter the collection of XmlNode depending upon firwmware version of object.
        /// </summary>
        /// <param name="sourceNodeList">Collection of XmlNode, xml tag item to manage</param>
        /// <returns>Return a script created from filtered nodes</returns>
        public static string SourceCodeVersionManagment(XmlNodeList sourceNodeList)
        {
            bool filtredCode = false;
            int i = 0;
            StringBuilder str = new StringBuilder();
            foreach (XmlNode childNode in sourceNodeList)
            {
                if (childNode.FirstChild != null && childNode.FirstChild.Value.Length > 0)
                {
                    filtredCode = true;
                    XmlAttribute mini = childNode.Attributes["minfwver"];
                    XmlAttribute maxi = childNode.Attributes["maxfwver"];
                    int attrib = 0;
                    var minvalue = new Version();
                    var maxvalue = Version.MaxVersion;
                    if (mini != null)
                    {
                        minvalue = new Version(mini.Value);
                        attrib++;
                    }
                    if (maxi != null)
                    {
                        maxvalue = new Version(maxi.Value);
                        attrib += 2;
                    }
                    switch (attrib)
                    {
                        // no Max No Min attributes
                        case 0:
                            str.AppendFormat("\r\n#line 1 \"Template File -> Object Validation Script index={0}\"\r\n",
                                i);
                            str.Append(childNode.FirstChild.Value);
                            break;
                        // no Max attribute but Min exist
                        //if (_fwVersion >= minvalue)[SCRIPT]
                        case 1:
                            str.AppendFormat( "\r\nif ( new ElveRo.PG5.Version({0}) <= firmwareVersion ) {{\r\n", minvalue.ToString(',')) ;
                            str.AppendFormat(
                                "\r\n#line 1 \"Template File -> Object Validation Script index={0} minfwver={1}\"\r\n", i,
                                minvalue);
                            str.Append(childNode.FirstChild.Value);
                            str.AppendFormat("}}\r\n");
                            break;
                        // No Min attribute but Max exist
                        // if (_fwVersion < maxvalue) [SCRIPT]
                        case 2:
                            str.AppendFormat( "\r\nif ( firmwareVersion < new ElveRo.PG5.Version({0}) ) {{\r\n", maxvalue.ToString(',')) ;
                            str.AppendFormat(
                                "\r\n#line 1 \"Template File -> Object Validation Script index={0} maxfwver={1}\"\r\n", i,
                                maxvalue);
                            str.Append(childNode.FirstChild.Value);
                            str.AppendFormat("}}\r\n");
                            break;
                        // Max and Min exist
                        //if (_fwVersion >= minvalue && _fwVersion < maxvalue) [SCRIPT]
                        case 3:
                            str.AppendFormat(
                                "\r\nif ( (new ElveRo.PG5.Version({0}) <= firmwareVersion) && (firmwareVersion < new ElveRo.PG5.Version({1})) ) {{\r\n",
                                minvalue.ToString(','),(maxvalue.ToString(','))
                            );
                            str.AppendFormat(
                                "\r\n#line 1 \"Template File -> Object Validation Script index={0} minfwver={1} maxfwver={2}\"\r\n",
                                i, minvalue, maxvalue);
                            str.Append(childNode.FirstChild.Value);
                            str.AppendFormat("}}\r\n");
                            break;
                    }
                    i++;
                }
            }

            return filtredCode ? str.ToString() : string.Empty;
        }

        #endregion

        #region Method GetXmlToIniConversionScriptSource ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <returns></returns>
        public string GetXmlToIniConversionScriptSource(string sObjectName)
        {
            ObjectTableData objectData = getObjectTableData(sObjectName);

            if (objectData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                    String.Format("Warning: Object '{0}' not found in data table.", sObjectName));
                return string.Empty;
            }

            XmlNode objectNode = objectData.XmlTemplateNode;

            XmlNode scriptNode = objectNode.SelectSingleNode("XmlToIniConversionScript");
            if (scriptNode == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                    String.Format("Info: Xml to Ini conversion script not found for '{0}'.", sObjectName));
                return string.Empty;
            }

            return scriptNode.InnerText.Trim();
        }

        #endregion

        #region Method GetIniToXmlConversionScriptSource ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <returns></returns>
        public string GetIniToXmlConversionScriptSource(string sObjectName)
        {
            ObjectTableData objectData = getObjectTableData(sObjectName);

            if (objectData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                    String.Format("Warning: Object '{0}' not found in data table.", sObjectName));
                return string.Empty;
            }

            XmlNode objectNode = objectData.XmlTemplateNode;

            XmlNode scriptNode = objectNode.SelectSingleNode("IniToXmlConversionScript");
            if (scriptNode == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                    String.Format("Info: Ini to Xml conversion script not found for '{0}'.", sObjectName));
                return string.Empty;
            }

            return scriptNode.InnerText.Trim();
        }

        #endregion


        #region Method SupportIOHandling ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <returns></returns>
        public bool SupportIOHandling(string sObjectName)
        {
            ObjectTableData objectData = getObjectTableData(sObjectName);

            if (objectData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                    String.Format("Warning: Object '{0}' not found in data table.", sObjectName));
                return false;
            }

            XmlNode objectNode = objectData.XmlTemplateNode;

            XmlAttribute attr = objectNode.Attributes["iohandling"];
            if (attr == null)
                return false;

            return (attr.Value == "true");
        }

        #endregion

        #region Method GetIOHandlingToDBxScriptSource()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <returns></returns>
        public string GetIOHandlingToDBxScriptSource(string sObjectName)
        {
            ObjectTableData objectData = getObjectTableData(sObjectName);

            if (objectData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                    String.Format("Warning: Object '{0}' not found in data table.", sObjectName));
                return string.Empty;
            }

            XmlNode objectNode = objectData.XmlTemplateNode;

            XmlNode scriptNode = objectNode.SelectSingleNode("IOHandlingToDBx");
            if (scriptNode == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                    String.Format("Info: IO handling to DBx conversion script not found for '{0}'.", sObjectName));
                return string.Empty;
            }

            return scriptNode.InnerText.Trim();
        }

        #endregion

        #region Method GetIOHandlingFromDBxScriptSource()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <returns></returns>
        public string GetIOHandlingFromDBxScriptSource(string sObjectName)
        {
            ObjectTableData objectData = getObjectTableData(sObjectName);

            if (objectData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                    String.Format("Warning: Object '{0}' not found in data table.", sObjectName));
                return string.Empty;
            }

            XmlNode objectNode = objectData.XmlTemplateNode;

            XmlNode scriptNode = objectNode.SelectSingleNode("IOHandlingFromDBx");
            if (scriptNode == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                    String.Format("Info: IO handling from DBx conversion script not found for '{0}'.", sObjectName));
                return string.Empty;
            }

            return scriptNode.InnerText.Trim();
        }

        #endregion

        #region Method GetObjectMessage()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sDeviceName"></param>
        /// <param name="sObjectName"></param>
        /// <param name="sMsgID"></param>
        /// <returns></returns>
        public string GetObjectMessage(string sDeviceName, string sObjectName, string sMsgID)
        {
            if (sMsgID == "OK_0000")
                return string.Empty;

            // find messages of the device
            XmlNode xListNode = getMessagesNode(sDeviceName);

            if (xListNode == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                    String.Format("Warning: Messages not found for '{0}'.", sDeviceName));
                return String.Format ( "{0} on {1}", sMsgID , sObjectName);
            }

            string sFindNode = String.Format("Msg[@name='{0}']/Text[@lang='{1}']", sMsgID, sLanguage);
            XmlNode xMessageNode = xListNode.SelectSingleNode(sFindNode);

            // no message found, returns sMsgID

            if (xMessageNode == null || string.IsNullOrEmpty(xMessageNode.InnerText))
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceWarning,
                    String.Format("Warning: Message not found for '{0}' on '{1}'.",
                        sMsgID, sDeviceName));

                    return String.Format ( "{0} on {1}", sMsgID , sObjectName);
                }

            return xMessageNode.InnerText;
        }

        #endregion

        #endregion

        #region Method IsOnboardOrCommunicationObject()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <returns></returns>
        public bool IsOnboardOrCommunicationObject(string sObjectName)
        {
            string[] sFamilyCategoryAndObjectNames = sObjectName.Split(new[] { '.' }, 3);

            if ( sFamilyCategoryAndObjectNames.Length != 3 || string.IsNullOrEmpty(sFamilyCategoryAndObjectNames[ 1 ]) )
                return false;

            if (sFamilyCategoryAndObjectNames[1] == "onboard" ||
                sFamilyCategoryAndObjectNames[1] == "commsmodule")
                return true;

            return false;
        }

        #endregion

        #region LanverexObjectData node creation

        #region Method SetLanverexObjectDataNodeVersions ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <param name="xRootElement"></param>
        public void SetLanverexObjectDataNodeVersions(string sObjectName, XmlElement xRootElement)
        {
            // find object data
            ObjectTableData objectData = getObjectTableData(sObjectName);

            if (objectData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Object info not found for '{0}'.", sObjectName));
                return;
            }

            if (xRootElement.Name != "LanverexObjectData")
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError, "Error : Root element is not 'LanverexObjectData'.");
                return;
            }

            // remove all attributes
            if (xRootElement.HasAttributes)
                xRootElement.RemoveAllAttributes();

            // set version information

            xRootElement.SetAttribute("VersionStruct", objectData.sTemplateVersionStructure);
            xRootElement.SetAttribute("VersionContent", objectData.sTemplateVersionContent);
        }

        #endregion

        #region Method CreateObjectNode ()

        /// <summary>
        /// create an object node from the requested XML node, input rootNode must be <PG5Data> or <Slot>
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="rootNode"></param>
        /// <returns></returns>
        public XmlNode CreateObjectNode(string objectName, XmlNode rootNode)
        {
            XmlNode xDelNode = rootNode.SelectSingleNode("Object");

            if (xDelNode != null)
            {
                rootNode.RemoveChild(xDelNode);
            }

            // create new object node

            XmlElement objectNode = rootNode.OwnerDocument.CreateElement("Object");
            objectNode.SetAttribute("name", objectName);
            rootNode.AppendChild(objectNode);

            // fill Object node

            var parentNode = rootNode.ParentNode;
            var parentParentNode = parentNode.ParentNode;
            //create all properties for project and controller, but not for subnet, line and onboard
            if (parentParentNode != null)
            {
                CreatePropertyListNode(objectName, objectNode);
            }

            // create the entire slot list

            CreateSlotListNode(objectName, objectNode);

            return objectNode;
        }

        #endregion

        #region Method CreatePropertyListNode ()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="objectNode"></param>
        /// <returns></returns>
        public XmlNode CreatePropertyListNode(string objectName, XmlNode objectNode)
        {
            XmlNode xOldPropNode = objectNode.SelectSingleNode("PropertyList");

            if (xOldPropNode != null)
            {
                // properties exists -> delete it

                objectNode.RemoveChild(xOldPropNode);
            }

            // create default properties

            XmlNode templatePropNode = getPropertyListNode(objectName);

            if (templatePropNode == null)
                return null;

            // create an empty property node

            XmlNode dataPropNode = objectNode.OwnerDocument.CreateElement("PropertyList");

            XmlNode fullPropNode = MergePropertiesAndData(objectName, dataPropNode);

            if (fullPropNode == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Create default properties failed for '{0}'.", objectName));
                return null;
            }

            dataPropNode = SplitPropertiesAndData(objectNode.OwnerDocument, objectName, fullPropNode);

            // append property node
            objectNode.AppendChild(dataPropNode);

            return dataPropNode;
        }

        #endregion

        #region Method CreateSlotListNode ()

        /// <summary>
        /// create the SlotList node of the object entirely owned by the device file
        /// actually all slots do not belong to category, a further commit will create categories to manage slots
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="objectNode"></param>
        /// <returns></returns>
        public XmlNode CreateSlotListNode(string objectName, XmlNode objectNode)
        {
            XmlNode xOldSlotListNode = objectNode.SelectSingleNode("SlotList");

            if (xOldSlotListNode != null)
            {
                // properties exists -> delete it

                objectNode.RemoveChild(xOldSlotListNode);
            }

            ObjectTableData objectData = getObjectTableData(objectName);
            if (objectData == null)
                return null;

            XmlNode templateSlotListNode = objectData.XmlTemplateNode.SelectSingleNode("descendant::SlotList");
            if (templateSlotListNode == null)
                return null;

            XmlNode slotListNode = objectNode.OwnerDocument.CreateElement("SlotList");

            XmlNodeList nodeListCategory = templateSlotListNode.SelectNodes("Category");

            foreach (XmlNode nodeCategory in nodeListCategory)
            {
                string sCategoryName = GetNameAttribute(nodeCategory);
                if (sCategoryName == null)
                    continue;

                XmlElement xSlotCategoryElement = objectNode.OwnerDocument.CreateElement("Category");
                xSlotCategoryElement.SetAttribute("name", sCategoryName);
                slotListNode.AppendChild(xSlotCategoryElement);

                XmlNodeList nodeListSlot = nodeCategory.SelectNodes("Slot");
                foreach (XmlNode nodeSlot in nodeListSlot)
                {
                    string sSlotName = GetNameAttribute(nodeSlot);
                    if (sSlotName == null)
                        continue;

                    string sSlotPath = sCategoryName + '.' + sSlotName;

                    CreateSlotNode(objectName, xSlotCategoryElement, sSlotPath);
                }
            }

            objectNode.AppendChild(slotListNode);

            return slotListNode;
        }

        #endregion


        #region Method CreateSlotNode ()

        /// <summary>
        /// create a slot node from a template node, this node is fully owned for the file
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="slotCategoryNode"></param>
        /// <param name="slotName"></param>
        /// <returns></returns>
        public XmlNode CreateSlotNode(string objectName, XmlNode slotCategoryNode, string slotName)
        {
            // find object corresponding to the slot
            string[] pathElements = slotName.Split('.');

            string sFindSlot = String.Format("Slot[@name='{0}']", pathElements[1]);

            // remove OLD slot

            XmlNode xDelSlotNode = slotCategoryNode.SelectSingleNode(sFindSlot);
            if (xDelSlotNode != null)
                slotCategoryNode.RemoveChild(xDelSlotNode);

            // ---------------------------------------------

            // create new slot node

            XmlElement slotNode = slotCategoryNode.OwnerDocument.CreateElement("Slot");
            slotNode.SetAttribute("name", pathElements[1]);

            // auto compute address only for onboard and system slots  !!! WARNING CAUTIOUS !!!
            if (pathElements[0] == "onboardslots" || pathElements[0] == "slots")
            {
				if(pathElements[1] != "expansion")
					slotNode.SetAttribute("baseaddress", "0");
            }
            // ---------------------------------------------

            // determine adjacent object to insert if present

            ObjectTableData objectData = getObjectTableData(objectName);

            if (objectData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Object '{0}' not defined in ObjectTable.", objectName));
                return null;
            }

            string sFindSlotCategory = String.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']", pathElements[0],
                pathElements[1]);

            // --------------------------------
            // find expansion slots here
            // --------------------------------

            XmlNode nodeSlot = objectData.XmlTemplateNode.SelectSingleNode(sFindSlotCategory);
            if (nodeSlot == null)
                return null;

            // check visibility

            if (((XmlElement) nodeSlot).HasAttribute("visible") &&
                nodeSlot.Attributes["visible"].InnerText == "false")
            {
                slotNode.SetAttribute("visible", "false");
            }
            else
            {
                slotNode.SetAttribute("visible", "true");
            }

            // check for presence of adjacent object

            string sAdjacentObjectName = null;

            XmlNode nodeDefaultNode = nodeSlot.SelectSingleNode("Default");
            if (nodeDefaultNode != null)
            {
                sAdjacentObjectName = nodeDefaultNode.InnerText.Trim();

                if (sAdjacentObjectName != null && sAdjacentObjectName.Length > 0)
                {
                    string[] names = sAdjacentObjectName.Split('.');

                    if (names.Length != 3)
                    {
                        Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                            String.Format("Error: Invalid default object name '{0}'.", sAdjacentObjectName));

                        sAdjacentObjectName = null;
                    }
                }
            }

            // adjacent object is defined and not empty

            bool bInsertAdjacentObject = (sAdjacentObjectName != null && sAdjacentObjectName.Length > 0);

            // create empty <Object> node

            XmlElement objectNode = slotCategoryNode.OwnerDocument.CreateElement("Object");

            // update <Object> if only necessary

            objectNode.SetAttribute("name", bInsertAdjacentObject ? sAdjacentObjectName : "");

            slotNode.AppendChild(objectNode);

            // create and fill full properties for that object if necessary
            if (bInsertAdjacentObject )
            {
                // create object properties

                CreatePropertyListNode(sAdjacentObjectName, objectNode);

                // create sub labels 

                if (HasLabel(sAdjacentObjectName))
                {
                    XmlElement element = objectNode.OwnerDocument.CreateElement("Label");
                    objectNode.AppendChild(element);

                    CreateLabelPropertyListNode(sAdjacentObjectName, objectNode);
                }

                // create sub slots
 
                if (slotName != "this.this")
                    CreateSlotListNode(sAdjacentObjectName, objectNode);
            }

            // append slot

            slotCategoryNode.AppendChild(slotNode);

            return slotNode;
        }

        #endregion

        #region Method SetObjectInSlotNode ()

        /// <summary>
        /// set object in a given slot
        /// </summary>
        /// <param name="slotNode"></param>
        /// <param name="sObjectName"></param>
        public void SetObjectInSlotNode(XmlNode slotNode, string sObjectName)
        {
            XmlNode slotObjectNode = slotNode.SelectSingleNode("Object");
            slotObjectNode.RemoveAll();
            ((XmlElement) slotObjectNode).SetAttribute("name", sObjectName);

            // insert dummy objects if greater than 1

            int numberOfSlots = GetNumberOfSlots(sObjectName);

            if (numberOfSlots > 1)
            {
                XmlNode nextSlot = slotNode;

                for (int i = 1; i < numberOfSlots; i++)
                {

                    nextSlot = nextSlot.NextSibling;

                    if (nextSlot != null)
                    {
                        XmlNode reservedSlot = nextSlot.SelectSingleNode("Object");
                        reservedSlot.RemoveAll();
                        ((XmlElement) reservedSlot).SetAttribute("name", "reserved");
                    }
                }
            }

            CreatePropertyListNode(sObjectName, slotObjectNode);

            if (HasLabel(sObjectName))
            {
                XmlElement element = slotObjectNode.OwnerDocument.CreateElement("Label");
                slotObjectNode.AppendChild(element);

                CreateLabelPropertyListNode(sObjectName, slotObjectNode);
            }

            // create sub slot list
            CreateSlotListNode(sObjectName, slotObjectNode);
        }

        #endregion
        #region Method HasLabel()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sObjectName"></param>
        /// <returns></returns>
        public bool HasLabel(string sObjectName)
        {
            ObjectTableData objectTableData = getObjectTableData(sObjectName);

            if (objectTableData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                    String.Format("Info: Object not found in ObjectTable ('{0}').", sObjectName));
                return false;
            }

            return (objectTableData.XmlTemplateNode.SelectSingleNode("Label") != null);
        }

        #endregion

        #region Method CreateLabelPropertyListNode()

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="objectNode"></param>
        /// <returns></returns>
        public XmlNode CreateLabelPropertyListNode(string objectName, XmlNode objectNode)
        {
            XmlNode xOldPropNode = objectNode.SelectSingleNode("Label/PropertyList");

            if (xOldPropNode != null)
            {
                // properties exists -> delete it
                xOldPropNode.ParentNode.RemoveChild(xOldPropNode);
            }

            // create default properties

            XmlNode templatePropNode = getLabelPropertyListNode(objectName);

            if (templatePropNode == null)
                return null;

            // create an empty property node

            XmlNode dataPropNode = objectNode.OwnerDocument.CreateElement("PropertyList");

            XmlNode fullPropNode = MergePropertiesAndData(objectName, dataPropNode, false);

            if (fullPropNode == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceError,
                    String.Format("Error: Create label default properties failed for '{0}'.", objectName));
                return null;
            }

            dataPropNode = SplitPropertiesAndData(objectNode.OwnerDocument, objectName, fullPropNode);

            // append property node
            XmlNode xlabelNode = objectNode.SelectSingleNode("Label");
            xlabelNode.AppendChild(dataPropNode);

            return dataPropNode;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        protected XmlNode getLabelPropertyListNode(string objectName)
        {
            ObjectTableData objectTableData = getObjectTableData(objectName);

            if (objectTableData == null)
            {
                Trace.WriteLineIf(ObjectManagerSwitch.TraceInfo,
                    String.Format("Info: Object not found in ObjectTable ('{0}').", objectName));
                return null;
            }

            return objectTableData.XmlTemplateNode.SelectSingleNode("Label/PropertyList");
        }
        #endregion
        #endregion

        #endregion
    } // class LanverexObjectManager

    #endregion
}
