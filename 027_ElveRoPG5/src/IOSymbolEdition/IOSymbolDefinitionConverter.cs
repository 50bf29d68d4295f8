/*
 * Builds the tab-separated symbol lines shown by the I/O symbol editor from a property's stored
 * symbol string, its default string and the media address, count and type read through PropTool.
 * GetSymbolsDefinitionFromXmlString drives the flow: it reads the media settings, expands both
 * strings with GetSymbolFromXml, and puts the slot number into the defaults. It generates
 * placeholder symbols when the default string does not match the count. PropTool.xPropertiesRoot
 * is shared static state, so it is set to the property node before any property is read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using ElveRo.PG5.XMLTools;



namespace ElveRo.PG5.IOSymbolEdition
{
    internal class IOSymbolDefinitionConverter
    {
        public static string[] GetSymbolsDefinitionFromXmlString(string sSymbolsDefinition, string sDefaultSymbolsDefinition, string sDisplayedPropertyName, XmlNode xPopertyNode, out string[] sDefaultSymbolDefinition, out int iSymbolsCount)
        {
            PropTool.xPropertiesRoot = (XmlElement)xPopertyNode;
            string sPropertyName = PropTool.GetPropertyNameFromDescription(sDisplayedPropertyName);
            int iNumber;
            // The text after "symbols" (7 characters) must be an integer, e.g. "symbols3" gives 3
            // and selects addressmedia3, numbermedia3 and typemedia3; otherwise nothing is
            // editable and the count is 0.
            if(!int.TryParse(sPropertyName.Substring(sPropertyName.IndexOf("symbols") + 7),out iNumber))
            {
                sDefaultSymbolDefinition = null;
                iSymbolsCount = 0;
                return new string[0];
            }

            // Address of the first symbol
            int iMediaAddress = PropTool.GetPropertyValueInt("addressmedia" + iNumber.ToString());
            
            // Number of symbols
            iSymbolsCount = PropTool.GetPropertyValueInt("numbermedia" + iNumber.ToString());
            // Type of symbols
            string sMediaType = PropTool.GetPropertyValueString("typemedia" + iNumber.ToString()) == "flag" ? "F" : "R";


            string[] symbolsToEdit = GetSymbolFromXml(sSymbolsDefinition, iMediaAddress, iSymbolsCount, sMediaType);
            sDefaultSymbolDefinition = GetSymbolFromXml(sDefaultSymbolsDefinition, iMediaAddress, iSymbolsCount, sMediaType);

            // The slot number is substituted only in defaults parsed from the string; the
            // generated placeholders below contain no "SlotXX." text.
            UpdateSlotNumberOfDefaultSymbols(sDefaultSymbolDefinition, xPopertyNode);

            if (sDefaultSymbolDefinition == null)
            {
                sDefaultSymbolDefinition = GetGeneratedDefaultSymbols(iMediaAddress, iSymbolsCount, sMediaType);
            }
            // A stored value whose field count does not match the current symbol count is dropped
            // in favour of the defaults.
            if (symbolsToEdit == null)
            {
                return sDefaultSymbolDefinition;
            }

            return symbolsToEdit;
        }

        public static string GetXmlStringDefinitionFromSymbolList(string sSymbolList)
        {
            // Removes the last character, such as a trailing separator; the string must not be
            // empty, since Substring with length -1 throws.
            return sSymbolList.Substring(0, sSymbolList.Length - 1);
        }

        public static bool CheckIfAllSymbolNamesDefined(string sSymbolList, int iSymbolsCount)
        {
            string[] strSymbolSplitDefinition = sSymbolList.Split('\t');

            // Integer division lets up to two surplus fields pass, e.g. 7 fields count as 2
            // symbols; each symbol's name is the first field of its triple.
            if (strSymbolSplitDefinition.Length / 3 != iSymbolsCount)
            {
                return false;
            }

            for (int i = 0; i < iSymbolsCount * 3; i += 3)
            {
                if (string.IsNullOrEmpty(strSymbolSplitDefinition[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private static string[] GetSymbolFromXml(string sSymbols, int iMediaAddress, int iMediaNumber, string sMediaType)
        {
            string[] sSymbolsSplitDefinition = sSymbols.Split('\t');

            // The input holds three fields per symbol; with a count of 0, splitting "" still
            // yields one field, so null is returned and the caller generates an empty default
            // list.
            if (sSymbolsSplitDefinition.Length != iMediaNumber * 3)
            {
                return null;
            }

            List<string> sSymbolsToEdit = new List<string>();

            string content = (1).ToString();

            for (int i = 0; i < iMediaNumber; i++)
            {
                // Output layout is field 0, media type, address, field 1, "1", field 2 and a
                // newline; e.g. address 100, type "F" and "Btn\tdesc\tIO" give
                // "Btn\tF\t100\tdesc\t1\tIO\n" for i = 0.
                StringBuilder sb = new StringBuilder(sSymbolsSplitDefinition[i * 3]);
                sb.Append("\t");
                sb.Append(sMediaType);
                sb.Append("\t");
                sb.Append((iMediaAddress + i).ToString());
                sb.Append("\t");
                sb.Append(sSymbolsSplitDefinition[i * 3 + 1]);
                sb.Append("\t");
                sb.Append(content);
                sb.Append("\t");
                sb.Append(sSymbolsSplitDefinition[i * 3 + 2]);
                sb.Append("\n");
                
                sSymbolsToEdit.Add(sb.ToString());
            }
            return sSymbolsToEdit.ToArray();
        }


        private static void UpdateSlotNumberOfDefaultSymbols(string[] sDefaultSymbols, XmlNode xPopertyNode)
        {
            PropTool.xPropertiesRoot = (XmlElement)xPopertyNode;

            // If baseaddress is not a property of the xml definition, there is no slot number fo the symbols.
            if (sDefaultSymbols == null || !PropTool.IsPropertyDefined("baseaddress"))
            {
                return;
            }

            // Integer division gives the slot, e.g. baseaddress 48 yields slot 3; the array is
            // changed in place, so the caller's array sees the new names.
            string slotNumber = (PropTool.GetPropertyValueInt("baseaddress") / 16).ToString();

            // Slot number is defined by XX in the symbol definition file.
            // So we need to replace XX by the actual slot number.
            for (int i = 0; i < sDefaultSymbols.Length; i++)
            {
                sDefaultSymbols[i] = sDefaultSymbols[i].Replace("SlotXX.", string.Format("Slot{0}.", slotNumber));
            }
        }

        private static string[] GetGeneratedDefaultSymbols(int iMediaAddress, int iMediaNumber, string sMediaType)
        {
            List<string> sSymbolsToEdit = new List<string>();

            string content = (1).ToString();

            for (int i = 0; i < iMediaNumber; i++)
            {
                // Placeholders follow the GetSymbolFromXml layout, e.g. i = 2 gives name
                // "Symbol2", text "Symbol 2" and last field "IO".
                StringBuilder sb = new StringBuilder(string.Format("Symbol{0}", i.ToString()));
                sb.Append("\t");
                sb.Append(sMediaType);
                sb.Append("\t");
                sb.Append((iMediaAddress + i).ToString());
                sb.Append("\t");
                sb.Append(string.Format("Symbol {0}", i.ToString()));
                sb.Append("\t");
                sb.Append(content);
                sb.Append("\t");
                sb.Append("IO");
                sb.Append("\n");

                sSymbolsToEdit.Add(sb.ToString());
            }
            return sSymbolsToEdit.ToArray();
        }
    }
}
