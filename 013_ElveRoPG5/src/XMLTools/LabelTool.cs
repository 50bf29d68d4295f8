using System.Diagnostics;
using System.Xml;

using ElveRo.PG5;

namespace ElveRo.PG5.XMLTools
{
    public sealed class LabelTool
    {
		// Define trace switch
        public static TraceSwitch LabelToolSwitch = new TraceSwitch("LabelToolSwitch", "XML label tools trace switch");

        // Node element of the label
        public static XmlElement xLabel;
		
        public static void UpdateLabelText(int iBaseAddress)
		{
            // Check the xml label node
            if (xLabel == null)
            {
                System.Diagnostics.Trace.WriteLineIf(LabelToolSwitch.TraceWarning, "Warning : label node not defined.");
                return;
            }

            // Update the main slot number info
			if (!UpdateLabelSlotNumber(iBaseAddress))
			{
				System.Diagnostics.Trace.WriteLineIf(LabelToolSwitch.TraceInfo, "Info : unable to set the label slot number.");
				return;
			}
			
			// Update texts of an IO slot
			if (UpdateLabelIOSlotTexts(iBaseAddress))
				return;
			
			// Update texts of a port port
			UpdateLabelPortSignalTexts(iBaseAddress);
		}

        /// <summary>
        /// Update the text that show the current slot number.
        /// </summary>
        /// <param name="iBaseAddress">Slot Base Address</param>
        /// <returns></returns>
		private static bool UpdateLabelSlotNumber(int iBaseAddress)
		{
            string sNodeXPath = "PropertyList/Category/Item[@name='texthtextslot']";

            // Check normal label
            XmlNode xLabelSlot = xLabel.SelectSingleNode(sNodeXPath);
            if (xLabelSlot == null)
            {
                // We maybe be in a vertical base, check this fact
                sNodeXPath = "PropertyList/Category/Item[@name='textvtextslot']";
                xLabelSlot = xLabel.SelectSingleNode(sNodeXPath);
                if (xLabelSlot == null)
                    return false;
            }

            // Set the text label with the slot number
            if (xLabelSlot.InnerText != "Slot#" + (iBaseAddress / 16).ToString())
                xLabel.SelectSingleNode(sNodeXPath).InnerText = "Slot#" + (iBaseAddress / 16).ToString();
            return true;
		}
		
        /// <summary>
        /// Update the text that show all the IO number on an IO slot
        /// </summary>
        /// <param name="iBaseAddress">Slot Base Address</param>
        /// <returns></returns>
		private static bool UpdateLabelIOSlotTexts(int iBaseAddress)
		{
            bool bTextFound = false;

            // Say that it's an IO slot, then update all IO number
            for (int i = 0; i < 16; ++i)
            {
                // For Input
                string sNodeXPath = "PropertyList/Category/Item[@name='texthtextinput" + i.ToString() + "']";
                XmlNode xLabelInputText = xLabel.SelectSingleNode(sNodeXPath);
                if ((xLabelInputText != null) && (xLabelInputText.InnerText.StartsWith("I")))
                {
                    xLabelInputText.InnerText = "I" + (iBaseAddress + i).ToString();
                    bTextFound = true;
                    continue;
                }

                // For Output
                sNodeXPath = "PropertyList/Category/Item[@name='texthtextoutput" + i.ToString() + "']";
                XmlNode xLabelOutputText = xLabel.SelectSingleNode(sNodeXPath);
                if ((xLabelOutputText != null) && (xLabelOutputText.InnerText.StartsWith("O")))
                {
                    xLabelOutputText.InnerText = "O" + (iBaseAddress + i).ToString();
                    bTextFound = true;
                    continue;
                }

                // For Input/Output
                sNodeXPath = "PropertyList/Category/Item[@name='texthtextinout" + i.ToString() + "']";
                XmlNode xLabelInputOutputText = xLabel.SelectSingleNode(sNodeXPath);
                if ((xLabelInputOutputText != null) && (xLabelInputOutputText.InnerText.StartsWith("I/O")))
                {
                    xLabelInputOutputText.InnerText = "I/O" + (iBaseAddress + i).ToString();
                    bTextFound = true;
                }
            }

            // Return true to say taht it's an IO slot
            return bTextFound;
		}

        /// <summary>
        /// Update the text that show all the signals (TxD, RxD, Status) on a port slot
        /// </summary>
        /// <param name="iBaseAddress">Slot Base Address</param>
        private static void UpdateLabelPortSignalTexts(int iBaseAddress)
        {
            string sSlotNumber = (iBaseAddress / 16).ToString();
		
            // Say that it's a port slot, then update all port texts
            for (int i = 0; i < 2; ++i)
            {
                // For TxDx
                string sNodeXPath = "PropertyList/Category/Item[@name='texthtexttxdx" + i.ToString() + "']";
                XmlNode xLabelTXDText = xLabel.SelectSingleNode(sNodeXPath);
                if ((xLabelTXDText != null) && (xLabelTXDText.InnerText.StartsWith("TxD 1")))
                {
                    xLabelTXDText.InnerText = "TxD 1" + sSlotNumber + i.ToString();
                }

                // For RxDx
                sNodeXPath = "PropertyList/Category/Item[@name='texthtextrxdx" + i.ToString() + "']";
                XmlNode xLabelRXDText = xLabel.SelectSingleNode(sNodeXPath);
                if ((xLabelRXDText != null) && (xLabelRXDText.InnerText.StartsWith("RxD 1")))
                {
                    xLabelRXDText.InnerText = "RxD 1" + sSlotNumber + i.ToString();
                }

                // For Statusx
                sNodeXPath = "PropertyList/Category/Item[@name='texthtextstatusx" + i.ToString() + "']";
                XmlNode xLabelStatusText = xLabel.SelectSingleNode(sNodeXPath);
                if ((xLabelStatusText != null) && (xLabelStatusText.InnerText.StartsWith("Status 1")))
                {
                    xLabelStatusText.InnerText = "Status 1" + sSlotNumber + i.ToString();
                }
            }
        }
    }
}
