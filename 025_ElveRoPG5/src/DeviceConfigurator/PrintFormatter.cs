/*
 * Walks a device's XML object tree and appends a flat list of two-column print elements to a list
 * the caller owns. Run starts at the document's root object with indent 0. ProcessSlotCategories
 * emits an H1 header per category and hands each present slot to PrintSlotData, which emits the
 * slot name (H2), the joined other columns (H3) and then, through PrintProperties, one
 * description/value row per property. A slot whose name column is "+" is held in savePrintParams
 * and printed at the start of the next PrintSlotData call or at the end of Run. GetFormat maps
 * each header level to its font and spacing from the print manager's settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using ElveRo.PG5.XMLTools;
using ElveRo.PG5.Printing;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.PropertyScript;





namespace ElveRo.PG5.DeviceConfigurator
{
    internal partial class PrintFormatter
    {
        /// <summary>
        /// Name of the slot category that stands for the device itself; the second pass of
        /// ProcessSlotCategories skips it so it does not recurse into its own object.
        /// </summary>
        private const string thisDevice = "this";
        /// <summary>
        /// Output list supplied by the caller; this class only appends to it, so elements land in
        /// the order they are added.
        /// </summary>
        private List<CTwoColPrintElement> PElement;
        private TEPrintManager PManager;
        private LanverexObjectManager Manager;
        private DevDocument Document;
        private string Language;

        /// <summary>
        /// Last slot name emitted as an H2 header, so consecutive slots with the same name share a
        /// single header.
        /// </summary>
        private string slotNameToPrint;
        /// <summary>
        /// Arguments of the single deferred "+" slot, or null when nothing is pending; state shared
        /// across categories and recursion levels.
        /// </summary>
        private CPrintParams savePrintParams = null;
        /// <summary>
        /// Set just before a deferred call is replayed so that the replay is not deferred again;
        /// the replayed PrintSlotData clears it.
        /// </summary>
        private bool bReentered = false;


        /// <summary>
        /// Manager and Language are read once from the document, so the document's ObjectManager
        /// must already be set.
        /// </summary>
        public PrintFormatter(List<CTwoColPrintElement> pElement, DevDocument document, TEPrintManager pManager)
        {
            Document = document;
            Manager = Document.ObjectManager;
            Language = Document.ObjectManager.Language;

            PElement = pElement;
            PManager = pManager;

            slotNameToPrint = string.Empty;
            savePrintParams = null;
            bReentered = false;
        }

        public void Run(XmlNode objectNode )
        {
            if ( objectNode == null ) return;
            // The root object's slot path is the document's object name, and indentation starts at
            // 0.
            ProcessSlotCategories(Document.ObjectData.Name, objectNode, 0);
            if (savePrintParams != null)            // print a deferred slot that no later slot flushed
            {
                // Flushes a "+" slot left pending by the last PrintSlotData call, because no later
                // slot exists to trigger the flush.
                bReentered = true;
                CPrintParams pp = savePrintParams;
                savePrintParams = null;
                PrintSlotData(pp.slotNode, pp.objectName, pp.slotColumnData, pp.slotData, pp.objectNode, pp.slotCategoryData, pp.identlevel);
            }
         }


        /// <summary>
        /// process all slotcategories by name
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="objectNode"></param>
        /// <param name="identlevel"></param>
        private void ProcessSlotCategories(string objectName, XmlNode objectNode, int identlevel)
        {
            LanverexObjectData theSlotCategory;
            int nslotCategory = 0;
            // A slot index of -1 asks for the category itself; the loop ends at the first null, so
            // categories must be numbered contiguously from 0. Because this pass runs to the end
            // before the recursive pass below, an object's own slots all print before any nested
            // device's.
            while ((theSlotCategory = Manager.GetSlotData(objectName, nslotCategory, -1)) != null)
            {
                SlotColumnData slotColumnData = Manager.GetSlotColumnData(objectName, theSlotCategory.Name);

                // Categories without column data print nothing here but are still scanned for
                // nested devices in the second pass.
                if (slotColumnData != null)
                {
                    XmlNode slotCategoryNode = DevDocument.GetSlotCategoryNode(objectNode, theSlotCategory.Name);
                    if (slotCategoryNode != null)
                    {
                        // The header is added as soon as the category node exists, even if none of
                        // its slots turn out to be present in the XML.
                        AddPrintInformation(theSlotCategory.Desc, identlevel, EheaderLevel.H1);

                        LanverexObjectData theSlot;
                        int nslot = 0;
                        // Slots are numbered from 0 within their category, and a slot missing from
                        // the XML is skipped without ending the loop.
                        while ((theSlot = Manager.GetSlotData(objectName, nslotCategory, nslot)) != null)
                        {
                            XmlNode slotNode = DevDocument.GetSlotNode(slotCategoryNode, theSlot.Name);
                            if (slotNode != null)
                            {
                                PrintSlotData(slotNode, objectName, slotColumnData, theSlot, objectNode, theSlotCategory, identlevel);
                            }
                            nslot++;
                        }
                    }
                }
                nslotCategory++;
            }

            LanverexObjectData theMultiSlotCategory;
            nslotCategory = 0;
            while ((theMultiSlotCategory = Manager.GetSlotData(objectName, nslotCategory,-1)) != null)
            {
                // Second pass: visits every category again, excluding "this", to find slots that
                // are devices with slots of their own.
                if (theMultiSlotCategory.Name != thisDevice)     // skip the device itself
                {
                    XmlNode slotCategoryNode = DevDocument.GetSlotCategoryNode(objectNode, theMultiSlotCategory.Name);

                    if (slotCategoryNode != null)
                    {
                        LanverexObjectData theSlot;
                        int nslot = 0;
                        while ((theSlot = Manager.GetSlotData(objectName, nslotCategory, nslot)) != null)
                        {
                            XmlNode slotNode = DevDocument.GetSlotNode(slotCategoryNode, theSlot.Name);
                            if (slotNode != null)
                            {
                                string slotFullPath;
                                XmlNode slotProperties;
                                XmlNode slotCSV;
                                XmlNode slotPropertiesUser;
                                // Only the full slot path is used here; the other out values are
                                // ignored.
                                bool bSlotExists = Document.GetSlotContents(slotNode, out slotFullPath, out slotProperties, out slotCSV, out slotPropertiesUser);
                                if (bSlotExists)
                                {
                                    if (Manager.HasSlots(slotFullPath))     // its a device -> dive deeper
                                    {
                                        XmlNode newObjectNode = slotNode.SelectSingleNode("Object");
                                        // The same indent level is passed down, so a nested
                                        // device's headers line up with its parent's rather than
                                        // being indented further.
                                        ProcessSlotCategories(slotFullPath, newObjectNode, identlevel);
                                    }
                                }
                            }
                            nslot++;
                        }
                    }
                }
                nslotCategory++;
            }
        }

        private void PrintSlotData(XmlNode slotNode, string objectName, SlotColumnData slotColumnData, LanverexObjectData slotData, XmlNode objectNode, LanverexObjectData slotCategoryData, int identlevel)
        {
            // The pending slot is flushed before this slot is handled, wherever this call comes
            // from; for a first slot of a new category, that is after the new category's H1 header
            // has already been added.
            if (savePrintParams != null)            // go back to saved print params and print from there
            {
                bReentered = true;
                CPrintParams pp = savePrintParams;
                savePrintParams = null;
                PrintSlotData(pp.slotNode, pp.objectName, pp.slotColumnData, pp.slotData, pp.objectNode, pp.slotCategoryData, pp.identlevel);   // re-enter
            }

            // Contents[0] is taken as the slot's name column, so every SlotColumnData reaching
            // here needs at least one entry.
            string slotNameText = Document.GetSlotColumnText(objectName, slotNode, slotData, slotColumnData.Contents[0], Language);
            // A "+" name on a first, non-replayed call defers the slot. When it is replayed,
            // bReentered is true, so the "+" slot prints, and because slotNameToPrint is then set
            // to "+", no "+" H2 header appears.
            if (!bReentered && slotNameText.CompareTo("+") == 0)      // check for multiple serial lines
            {
                // this is the first slot to subslots -> save params -> leave
                savePrintParams = new CPrintParams(slotNode, objectName, slotNameText, slotColumnData, slotData, objectNode, slotCategoryData, identlevel);
                return;
            }
            // avoid multiple section headers
            if (bReentered)
            {
                bReentered = false;
                slotNameToPrint = slotNameText;
            }

            List<string> Content = new List<string>();
            // Columns after the name are joined with newlines and empty texts are dropped; for
            // example, texts "a", "" and "b" give "a\nb".
            for (int i = 1; i < slotColumnData.Contents.Count; i++)
            {
                string contentText = Document.GetSlotColumnText(objectName, slotNode, slotData, slotColumnData.Contents[i], Language);
                if (contentText.Length > 0) Content.Add( contentText );
            }
            if (slotNameText != slotNameToPrint)
            {
                AddPrintInformation(slotNameText, identlevel + 1, EheaderLevel.H2);
                slotNameToPrint = slotNameText;
            }
            string S = string.Join("\n", Content.ToArray());

            // The H3 entry is added even when every other column is empty, which gives an empty
            // string.
            AddPrintInformation(S, identlevel + 2, EheaderLevel.H3);

            PrintProperties(slotNode, objectNode, slotCategoryData, slotData, identlevel);
        }


        /// <summary>
        /// Print the Properties
        /// </summary>
        /// <param name="slotNode"></param>
        /// <param name="objectNode"></param>
        /// <param name="slotCategoryData"></param>
        /// <param name="slotData"></param>
        /// <param name="identlevel"></param>
        private void PrintProperties(XmlNode slotNode, XmlNode objectNode, LanverexObjectData slotCategoryData, LanverexObjectData slotData, int identlevel)
        {
            // With bHideProperties set, slots print only their name and columns.
            if (PManager.specificPrintSettings.bHideProperties) return;
            string slotFullPath;
            XmlNode slotProperties;
            XmlNode slotCSV;
            XmlNode slotPropertiesUser;
            bool bSlotExists = Document.GetSlotContents(slotNode, out slotFullPath, out slotProperties, out slotCSV, out slotPropertiesUser);
            if (bSlotExists )
            {
                XmlNode mergedProperties = Manager.MergePropertiesAndData(slotFullPath, slotProperties);
                if (mergedProperties != null)
                {
                    // The property script is loaded from the merged element and its notification
                    // is run before any property is listed.
                    PropertyScriptManager psm = new PropertyScriptManager();
                    psm.SetScript((XmlElement)mergedProperties);
                    string slotFullPathName = DevTool.GetSlotFullPathFromSlotNode(slotNode);
                    psm.RunNotification((XmlElement)mergedProperties, String.Empty, (XmlElement)objectNode, slotCategoryData.Name, slotData.Name, slotFullPathName);

                    // Holds the pending category header. It is printed only before the first
                    // visible property of that category, so a category whose properties are all
                    // hidden gets no header.
                    string printCategory = string.Empty;
                    // typemedia and addressmedia properties listed before a symbol table set these
                    // two values; the next flagsymbols or registersymbols property uses them once,
                    // and then they are reset.
                    string printMediaType = string.Empty;       //only for trace symbols
                    int printMediaAddress = -1;                   //only for trace symbols

                    foreach (CProperties p in CProperties.List(mergedProperties))
                    {
                        if ( p.IsNewCategory ) printCategory = p.Category;
                        // Disabled properties are hidden only when bHideDisabled is set; otherwise
                        // every property prints.
                        if (!PManager.specificPrintSettings.bHideDisabled || p.IsEnabled)
                        {
                            // print 
                            if (printCategory != string.Empty)
                            {
                                AddPrintInformation(printCategory, identlevel + 3,EheaderLevel.H3);
                                printCategory = string.Empty;
                            }
                                
                            // special properties names to reformat!!!!
                            if (p.Name.CompareTo("dynamicspace") == 0)
                            {
                                //split up by ';'
                                p.Value = ReformatString(p.Value); 
                            }
                            else if (p.Name.StartsWith("flagsymbols") || p.Name.StartsWith("registersymbols"))
                            {
                                // The reset keeps a later symbol table from reusing the media type
                                // and address of this one.
                                p.Value = ReformatSymbolString(p.Value, printMediaType, printMediaAddress);
                                printMediaType = string.Empty;
                                printMediaAddress = -1;
                            }
                            else if (p.Name.StartsWith("typemedia"))
                            {
                                // Any value not starting with "F" counts as "R".
                                if (p.Value.StartsWith("F")) printMediaType = "F";
                                else printMediaType = "R";
                            }
                            else if (p.Name.StartsWith("addressmedia"))
                            {
                                int testValue;
                                // A non-numeric address leaves the previous address in place.
                                if (int.TryParse(p.Value, out testValue)) printMediaAddress = testValue;
                            }
                            // The row keeps its description and value as two items, so the list
                            // overload below puts the description on the left and the value on the
                            // right.
                            List<string> Items = new List<string>(new String[2] { p.Desc, p.Value });
                            AddPrintInformation(Items, identlevel + 4,EheaderLevel.H4,EheaderLevel.H4);
                        }
                        else
                        {
                            // Even when hidden, typemedia is still recorded so a following visible
                            // symbol table gets its type; hidden addressmedia is not recorded.
                            if (p.Name.StartsWith("typemedia"))
                            {
                                if (p.Value.StartsWith("F")) printMediaType = "F";
                                else printMediaType = "R";
                            }
                        }
                    }
                }
            }
        }


        // add multi com paragraph
        private void AddPrintInformation(List<string> text, int ident, EheaderLevel hleft, EheaderLevel hright)
        {
            // Zero items add nothing; one item fills only the left column; with more items, the
            // first goes left and the rest go right.
            string[] Items = text.ToArray();
            switch (Items.Length)
            {
                case 0: break;
                case 1:
                    CPrintColumn col1 = new CPrintColumn(hleft, Items[0], ident, GetFormat(hleft));
                    PElement.Add(new CTwoColPrintElement(col1, null));				
                    break;
                default:
                    string extraLines = string.Join("\n", Items, 1, Items.Length - 1);
                    ParagraphFormat format1 = GetFormat(hleft);
                    ParagraphFormat format2 = GetFormat(hright);
                    CPrintColumn col1a = new CPrintColumn(hleft, Items[0], ident, format1);

                    string[] extras = extraLines.Split('\n');

                    // With more than four right-hand lines, the lines are split into rows of four;
                    // for example, 10 lines give rows of 4, 4 and 2.
                    if (extras.Length > 4)
                    {
                        ParagraphFormat format1a = new ParagraphFormat(format1.font, 0f, 0f);
                        ParagraphFormat format2a = new ParagraphFormat(format2.font, 0f, 0f);

                        for (int ix = 0; ix < extras.Length; ix += 4)
                        {
                            // Takes four lines, or whatever remains when fewer are left: at ix 8
                            // with 10 lines, iDelta is 2.
                            int iDelta = (extras.Length - ix) > 4 ? 4 : extras.Length - ix;
                            CPrintColumn col2a = new CPrintColumn(hright, string.Join("\n", extras, ix, iDelta ), 0, (ix == 0) ? format2 : format2a);

                            PElement.Add(new CTwoColPrintElement(col1a, col2a));
                            // Rows after the first get an empty left column and zero spacing, so
                            // the block reads as one continuous entry.
                            col1a = new CPrintColumn(hleft, string.Format(""),ident, format1a);
                        }
                    }
                    else
                    {
                        // The right column always gets indent 0; only the left column is indented.
                        CPrintColumn col2 = new CPrintColumn(hright, extraLines, 0, format2);
                        PElement.Add(new CTwoColPrintElement(col1a, col2));
                    }
                    break;
            }
        }

        // add multi com paragraph
        private void AddPrintInformation(string text, int ident, EheaderLevel hleft)
        {
            CPrintColumn col1 = new CPrintColumn(hleft, text, ident, GetFormat(hleft));
            PElement.Add(new CTwoColPrintElement(col1, null));				
        }


        private ParagraphFormat GetFormat(EheaderLevel level)
        {
            // paraList is indexed by the enum value, so it needs an entry for every header level
            // used; a new ParagraphFormat is built on each call.
            return new ParagraphFormat(PManager.specificPrintSettings.paraList[(int)level].font, PManager.specificPrintSettings.paraList[(int)level].spaceBefore, PManager.specificPrintSettings.paraList[(int)level].spaceAfter);
        }


        /// <summary>
        /// reformat symbol tables
        /// </summary>
        /// <param name="sSymbols"></param>
        /// <param name="sMediaType"></param>
        /// <param name="iMediaAddress"></param>
        /// <returns></returns>
        private string ReformatSymbolString(string sSymbols, string sMediaType, int iMediaAddress)
        {
            // Expects tab-separated triples. Input whose piece count is not a multiple of three
            // comes back unchanged; an empty string splits into one piece and so also comes back
            // unchanged.
            string[] sSymbolArray = sSymbols.Split('\t');
            if (sSymbolArray.Length % 3 != 0) return sSymbols;    // not a valid symbol string skip ...
            int iSymbols = sSymbolArray.Length / 3;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < iSymbols; i++)
            {
                sb.Append(sSymbolArray[i * 3]);
                // For example, "A\tx\ty\tB\tz\tw" with type "F" and address 10 gives "A; F10; x;
                // y\nB; F11; z; w\n"; without a type or address, the first line is "A; x; y".
                if (iMediaAddress != -1 && sMediaType != string.Empty)
                {
                    sb.Append("; ");
                    sb.Append(sMediaType);
                    sb.Append((iMediaAddress + i).ToString());
                    sb.Append("; ");
                }
                else
                {
                    sb.Append("; ");
                }
                sb.Append(sSymbolArray[i * 3 + 1]);
                sb.Append("; ");
                sb.Append(sSymbolArray[i * 3 + 2]);
                sb.Append("\n");
            }
            return sb.ToString();
        }
    } // class PrintFormatter
}
