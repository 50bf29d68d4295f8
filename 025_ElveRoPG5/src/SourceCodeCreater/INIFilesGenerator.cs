/*
 * Builds a PCD.SCFG INI-style file next to the XML data file from the device XML. Items carrying a
 * section attribute are gathered per slot into an in-memory XmlDocument of
 * slotlist/slot/section/attrib elements, filtered by CPU firmware version. Before writing,
 * FixUnusedNodes trims or pads the PPP and BT_CONFIG sections to fixed counts, and the BT_CONFIG
 * sections are then numbered. The text goes to a PCD.SCF$ temp file, and UpdateFile copies it over
 * PCD.SCFG only when the content differs. When the device has nothing to write, an existing
 * PCD.SCFG is deleted instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.SourceCodeCreater
{
    public class INIFilesGenerator
    {
        /// <summary>
        /// Writer for the temp file; GenerateSourceFile opens and closes it on each run, and it is
        /// not kept open between calls.
        /// </summary>
        protected StreamWriter fileWriter;

        public INIFilesGenerator()
        {
        }

        /// <summary>
        /// Both output paths sit in the directory that holds sXmlDataFilePath, so a run overwrites
        /// or deletes PCD.SCFG in that directory.
        /// </summary>
        public void GenerateFiles(string sXmlDataFilePath, XmlElement xDevice, LanverexObjectManager objectManager)
        {
            FileInfo xmlDataFileInfo = new FileInfo(sXmlDataFilePath);
            string sSourceFileDirectoryPath = xmlDataFileInfo.DirectoryName;
            // The paths are joined with a literal backslash: for a directory D the file is
            // D\PCD.SCFG and the temp file is D\PCD.SCF$.
            string sSourceFilePath = sSourceFileDirectoryPath + @"\PCD.SCFG";
            string sSourceFilePathTemp = sSourceFileDirectoryPath + @"\PCD.SCF$";


            GenerateSourceFile(xDevice, sSourceFilePath, sSourceFilePathTemp, objectManager);
        }
        /// <summary>
        /// Returns true when the device's own CPU slot has at least one item with a section
        /// attribute, or, failing that, when a category named inifileconfig exists in the slot
        /// list; the second test does not look for items, so it can return true for a device that
        /// yields no sections.
        /// </summary>
        public static bool IsScfgContentPresent(XmlElement xDevice)
        {
            XmlNode xCPUNode = xDevice.SelectSingleNode("SlotList/Category[@name='this']/Slot/Object/PropertyList/Category/Item[@section]");
            if (xCPUNode == null)
            {
                xCPUNode = xDevice.SelectSingleNode("SlotList/Category[@name='inifileconfig']");
            }
            if (xCPUNode != null)
            {
                return true;
            }
            return false;
        }

        private void GenerateSourceFile(XmlElement xDevice, string sSourceFilePath, string sSourceFilePathTemp, LanverexObjectManager objectManager)
        {
            // This flag also decides the cleanup at the end. It is cleared when the collected slot
            // list turns out empty, so the stale PCD.SCFG is removed in both cases.
            bool bHasChildNodes = IsScfgContentPresent(xDevice);
            if (bHasChildNodes == true)
            {
                // Create the root node //
                XmlDocument dmScfgContent = new XmlDocument();
                XmlElement elScfgSlotlist = dmScfgContent.CreateElement("slotlist");
                dmScfgContent.AppendChild(elScfgSlotlist);

                // Get the current cpu version //
                Version cpuVersion = null;
                XmlNode xCPUVersionNode = xDevice.SelectSingleNode("SlotList/Category[@name='this']/Slot[@name='this']/Object/PropertyList/Category[@name='firmware']/Item[@name='firmwareversion']");
                if (xCPUVersionNode != null)
                {
                    // The firmware version is parsed from the item's text. When the node is
                    // absent, cpuVersion stays null and every item is taken without version
                    // filtering.
                    cpuVersion = new Version(xCPUVersionNode.FirstChild.Value);
                }

                // Fill the xml document RADUN-6588, RADUN-6584 //
                XmlNodeList xQueryNodeList;

                // Slots from every category are visited, and each produces a slot element named
                // after the source slot's name attribute.
                XmlNodeList xSlotList = xDevice.SelectNodes("SlotList/Category/Slot");
                foreach (XmlNode xSlot in xSlotList)
                {
                    XmlAttribute attribSlotName = dmScfgContent.CreateAttribute("name");
                    attribSlotName.Value = xSlot.Attributes["name"].Value;

                    XmlElement elScfgSlotContent = dmScfgContent.CreateElement("slot");
                    elScfgSlotContent.Attributes.Append(attribSlotName);

                    // Get only sections //
                    xQueryNodeList = xSlot.SelectNodes("Object/PropertyList/Category[Item/@section]");
                    foreach (XmlNode xProperty in xQueryNodeList)
                    {
                        XmlAttribute minAttribute, maxAttribute;
                        Version minFWVer, maxFWVer;

                        minAttribute = xProperty.Attributes["minfwver"];
                        maxAttribute = xProperty.Attributes["maxfwver"];
                        // Category-level bounds default to an open range: the lower bound is an
                        // empty Version and the upper bound is Version.MaxVersion.
                        minFWVer = new Version();
                        maxFWVer = Version.MaxVersion;
                        if (minAttribute != null)
                        {
                            minFWVer = new Version(minAttribute.Value);
                        }
                        if (maxAttribute != null)
                        {
                            maxFWVer = new Version(maxAttribute.Value);
                        }
                        // Append the sections / attributes //
                        foreach (XmlNode xPropAttribute in xProperty.SelectNodes("Item[@section]"))
                        {
                            if (cpuVersion != null)
                            {
                                minAttribute = xPropAttribute.Attributes["minfwver"];
                                maxAttribute = xPropAttribute.Attributes["maxfwver"];
                                Version minVer, maxVer;
                                // Item-level minfwver and maxfwver override the category bounds
                                // one by one; a missing item attribute inherits the category
                                // value.
                                minVer = minFWVer;
                                maxVer = maxFWVer;
                                if (minAttribute != null)
                                {
                                    minVer = new Version(minAttribute.Value);
                                }
                                if (maxAttribute != null)
                                {
                                    maxVer = new Version(maxAttribute.Value);
                                }
                                // An item is kept only when min <= cpuVersion < max. Example:
                                // category minfwver 1.5 with item maxfwver 2.0 keeps the item for
                                // firmware 1.8 but skips it for 2.0 or 1.4.
                                if ((cpuVersion < minVer) || (cpuVersion >= maxVer)) continue;
                            }
                            // Items with the same section name inside one slot merge into a single
                            // section element; the same name in another slot gets its own element.
                            string sectionName = xPropAttribute.Attributes["section"].Value;
                            // Get section node //
                            XmlNode sectionNode = elScfgSlotContent.SelectSingleNode("section[@name='" + sectionName + "']");
                            // Create section node if not exist //
                            if (sectionNode == null)
                            {
                                XmlElement element = dmScfgContent.CreateElement("section");
                                XmlAttribute attrib = dmScfgContent.CreateAttribute("name");
                                attrib.Value = sectionName;
                                element.Attributes.Append(attrib);
                                elScfgSlotContent.AppendChild(element);
                                sectionNode = elScfgSlotContent.SelectSingleNode("section[@name='" + sectionName + "']");
                            }
                            string attribName = xPropAttribute.Attributes["attrib"].Value;
                            XmlNode attribNode = sectionNode.SelectSingleNode("attrib[@name='" + attribName + "']");
                            // If an attrib of that name already exists in the section, the first
                            // value seen is kept and later items with the same name are ignored.
                            if (attribNode == null)
                            {
                                XmlElement element = dmScfgContent.CreateElement("attrib");
                                XmlAttribute attrib = dmScfgContent.CreateAttribute("name");
                                attrib.Value = attribName;
                                element.Attributes.Append(attrib);
                                string textValue = string.Empty;
                                // An item without child text yields an empty value, which is
                                // written later as "Name=".
                                if (xPropAttribute.FirstChild != null)
                                {
                                    textValue = xPropAttribute.FirstChild.Value;
                                }
                                XmlText text = dmScfgContent.CreateTextNode(textValue);
                                element.AppendChild(text);
                                sectionNode.AppendChild(element);
                            }
                        }

                        // Append the slot object //
                        if (elScfgSlotContent.ChildNodes.Count > 0)
                        {
                            // This check runs after each category, so a slot element joins the
                            // list once it holds at least one section; slots whose items were all
                            // filtered out are never added.
                            elScfgSlotlist.AppendChild(elScfgSlotContent);
                        }
                    }
                }

                // Fix PPP //
                if (elScfgSlotlist.HasChildNodes == true)
                {
                    // Template for one PPP section in the same section/attrib format;
                    // FixUnusedNodes parses it and appends clones when fewer PPP sections than
                    // required are present.
                    string xmlDefaultPPP = "<section name=\"PPP\">" +
                                                    "<attrib name=\"PortID\">-1</attrib>" +
                                                    "<attrib name=\"Enable\">0</attrib>" +
                                                    "<attrib name=\"Mode\">1</attrib>" +
                                                    "<attrib name=\"LocalAddress\">0.0.0.0</attrib>" +
                                                    "<attrib name=\"RemoteAddress\">0.0.0.0</attrib>" +
                                                    "<attrib name=\"Restart\">0</attrib>" +
                                                    "<attrib name=\"ImmStart\">0</attrib>" +
                                                    "<attrib name=\"UseModem\">0</attrib>" +
                                                    "<attrib name=\"UseDefaultScript\">1</attrib>" +
                                                    "<attrib name=\"MSLa\"></attrib>" +
                                                    "<attrib name=\"MSLb\"></attrib>" +
                                                    "<attrib name=\"MSLc\"></attrib>" +
                                                    "<attrib name=\"MSLd\"></attrib>" +
                                                    "<attrib name=\"MSLe\"></attrib>" +
                                                    "<attrib name=\"MSLf\"></attrib>" +
                                                    "<attrib name=\"MSLg\"></attrib>" +
                                                    "<attrib name=\"MSLh\"></attrib>" +
                                                    "<attrib name=\"MSLi\"></attrib>" +
                                                    "<attrib name=\"MSLj\"></attrib>" +
                                                    "<attrib name=\"MSLk\"></attrib>" +
                                                    "<attrib name=\"StartDelay\">5</attrib>" +
                                                    "<attrib name=\"DefaultRoute\">0</attrib>" +
                                                    "<attrib name=\"Baudrate\">115200</attrib>" +
                                                    "<attrib name=\"RemoteAuthUsername\"></attrib>" +
                                                    "<attrib name=\"RemoteAuthPasswd\"></attrib>" +
                                                    "<attrib name=\"PeerAuth\">0</attrib>" +
                                                    "<attrib name=\"EnaIPFW\">0</attrib>" +
                                                    "<attrib name=\"EnaEReq\">0</attrib>" +
                                                    "<attrib name=\"ERTInterval\">5</attrib>" +
                                                    "<attrib name=\"ERNumber\">6</attrib>" +
                                                    "<attrib name=\"CheckDCD\">0</attrib>" +
                                                    "<attrib name=\"DCDTimeout\">0</attrib>" +
                                                    "<attrib name=\"DTRPulse\">0</attrib>" +
                                                    "</section>";

                    // Exactly one PPP section is kept or created across all slots, counting only
                    // sections whose Enable item is 0 or 1.
                    FixUnusedNodes("PPP", 1, elScfgSlotlist, xmlDefaultPPP, dmScfgContent);

                    // Fix BT_CONFIG //
                    string xmlDefaultBTConfig = "<section name=\"BT_CONFIG\">" +
                                                            "<attrib name=\"PortID\">-1</attrib>" +
                                                            "<attrib name=\"Enable\">0</attrib>" +
                                                            "<attrib name=\"Visible\">1</attrib>" +
                                                            "<attrib name=\"AutoCheck\">0</attrib>" +
                                                            "<attrib name=\"Name\"></attrib>" +
                                                            "<attrib name=\"ConnectMode\">0</attrib>" +
                                                            "<attrib name=\"OPMode\">0</attrib>" +
                                                            "<attrib name=\"PINCode\"></attrib>" +
                                                            "<attrib name=\"FTBTAddr\"></attrib>" +
                                                            "<attrib name=\"TxPower\">16</attrib>" +
                                                            "</section>";
                    // Same rule with four BT_CONFIG sections.
                    FixUnusedNodes("BT_CONFIG", 4, elScfgSlotlist, xmlDefaultBTConfig, dmScfgContent);

                    // Relabel the BT_CONFIG //
                    XmlNodeList xSectionList = elScfgSlotlist.SelectNodes(".//section[@name='BT_CONFIG']");
                    // Numbering follows document order over the whole slot list, so the names
                    // become BT_CONFIG1, BT_CONFIG2 and so on, and default sections appended to
                    // the last slot get the highest numbers. It runs after FixUnusedNodes, so the
                    // count is already fixed.
                    int iBTConfigNumber = 1;
                    foreach (XmlNode xBTConfig in xSectionList)
                    {
                        xBTConfig.Attributes["name"].Value = xBTConfig.Attributes["name"].Value + iBTConfigNumber.ToString();
                        iBTConfigNumber++;
                    }
                }

                // Parse the xml document and crate the .scfg //
                if(elScfgSlotlist.HasChildNodes == true)
                {
                    // The temp file is overwritten on each run and uses the system default
                    // encoding.
                    fileWriter = new StreamWriter(sSourceFilePathTemp, false, Encoding.Default);
                    try
                    {
                    // All sections of all slots are written in document order; slot boundaries do
                    // not appear in the file.
                    xQueryNodeList = elScfgSlotlist.SelectNodes(".//section");
                    foreach (XmlNode xSection in xQueryNodeList)
                    {
                        // Each section becomes a [name] header followed by name=value lines and a
                        // blank line, e.g. [PPP], then PortID=-1, Enable=0 and so on.
                        fileWriter.WriteLine(string.Format("[{0}]", xSection.Attributes["name"].Value));
                        XmlNodeList xAttribList = xSection.SelectNodes("attrib");
                        foreach (XmlNode xAttrib in xAttribList)
                        {
                            string textValue = string.Empty;
                            if (xAttrib.FirstChild != null)
                            {
                                textValue = xAttrib.FirstChild.Value;
                            }
                            fileWriter.WriteLine(string.Format("{0}={1}", xAttrib.Attributes["name"].Value, textValue));
                        }
                        fileWriter.WriteLine();
                    }
                    }
                    finally
                    {
                        // Closing in finally releases the temp file even when writing fails, and
                        // UpdateFile is reached only after a complete write.
                        fileWriter.Close();
                    }
                    UpdateFile(sSourceFilePath, sSourceFilePathTemp);
                }
                else
                {
                    bHasChildNodes = false;
                }
            }
            // Reached when there was no INI content or nothing survived filtering. A leftover
            // PCD.SCFG is removed, and a failed delete is only traced.
            if (bHasChildNodes == false)
            {
                try
                {
                    if (File.Exists(sSourceFilePath) == true)
                    {
                        File.Delete(sSourceFilePath);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, string.Format("Error : unable to delete the temp file '{0}' ('{1}').", sSourceFilePath, e.Message));
                }
            }
        }

        /// <summary>
        /// Replaces sExistingFile with sNewFile only when LanverexLib.FileCompare reports a
        /// difference, so an unchanged PCD.SCFG is left untouched; the temp file is removed
        /// afterwards in either case.
        /// </summary>
        private void UpdateFile(string sExistingFile, string sNewFile)
        {
            if (LanverexLib.FileCompare(sExistingFile, sNewFile) == false)
            {
                try
                {
                    File.Copy(sNewFile, sExistingFile, true);
                }
                catch (Exception e)
                {
                    Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, string.Format("Error : unable to copy the file '{0}' into '{1}' ('{2}').", sNewFile, sExistingFile, e.Message));
                    // A failed copy is traced and rethrown, which also skips deleting the temp
                    // file.
                    throw;
                }
            }
            try
            {
                // A failed temp-file delete is only traced and does not stop generation.
                File.Delete(sNewFile);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, string.Format("Error : unable to delete the temp file '{0}' ('{1}').", sNewFile, e.Message));
            }
        }

        /// <summary>
        /// Forces maxCount sections named sectionName across the slot list, counting only those
        /// whose Enable item is '1' or '0'. Enabled sections are kept first, then disabled ones
        /// fill the remaining places. Extras are removed from the end of document order, and
        /// missing ones are added from the xmlDefault template. Example with maxCount 4, one
        /// enabled and five disabled: the enabled one stays, disabled indices 4 and 3 are removed,
        /// and four sections remain.
        /// </summary>
        private void FixUnusedNodes(string sectionName, int maxCount, XmlElement xmlINISlotlist, string xmlDefault, XmlDocument xmlDocument)
        {
            // Sections whose Enable item is missing or holds any other value are neither counted
            // nor removed.
            string sectionCommEnable = string.Format(".//section[@name='{0}' and attrib[@name='Enable' and .='1']]", sectionName);
            string sectionCommDisable = string.Format(".//section[@name='{0}' and attrib[@name='Enable' and .='0']]", sectionName);
            XmlNodeList xlstSectionCommEnabled = xmlINISlotlist.SelectNodes(sectionCommEnable);
            XmlNodeList xlstSectionCommDisabled = xmlINISlotlist.SelectNodes(sectionCommDisable);
            int iCounter = xlstSectionCommEnabled.Count;

            if (iCounter > maxCount)
            {
                // Removing from the highest index down keeps the first maxCount enabled sections
                // in document order.
                for (int tx = xlstSectionCommEnabled.Count - 1; tx >= maxCount; tx--)
                {
                    XmlNode xNode = xlstSectionCommEnabled[tx];
                    xNode.ParentNode.RemoveChild(xNode);
                }
                iCounter = maxCount;
            }
            if ((xlstSectionCommDisabled.Count + iCounter) > maxCount)
            {
                // Only maxCount - iCounter disabled sections survive; when the enabled ones
                // already fill all places, every disabled one is removed.
                for (int tx = xlstSectionCommDisabled.Count - 1; tx >= (maxCount - iCounter); tx--)
                {
                    XmlNode xNode = xlstSectionCommDisabled[tx];
                    xNode.ParentNode.RemoveChild(xNode);
                }
                iCounter = maxCount;
            }
            else
            {
                iCounter += xlstSectionCommDisabled.Count;
            }

            // Fix the missing sections //
            if (iCounter < maxCount)
            {
                // Default sections are appended to the last slot element of the list; the caller
                // only calls this when the list has children.
                XmlNode parentNode = xmlINISlotlist.LastChild;
                XmlTextReader reader = new XmlTextReader(new StringReader(xmlDefault));
                XmlNode xTemp;
                // The template is read through xmlDocument so the resulting node belongs to that
                // document, because AppendChild rejects nodes created by another document.
                xTemp = xmlDocument.ReadNode(reader);

                for (; iCounter < maxCount; iCounter++)
                {
                    // A fresh clone is appended each time, since appending the same node again
                    // would only move it.
                    parentNode.AppendChild(xTemp.Clone());
                }

            }
        }
    }
}
