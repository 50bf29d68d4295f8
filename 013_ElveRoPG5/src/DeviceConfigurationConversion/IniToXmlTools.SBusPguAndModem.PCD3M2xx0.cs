using System.Diagnostics;
using System.Windows.Forms;

using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;
using Syncfusion.Windows.Forms;
using System.Runtime.Serialization.Formatters.Soap;
using Syncfusion.Windows.Forms.Tools;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
    /// <summary>
    /// Tools to convert old device configuration ini file into a device configuration xml file.
    /// These tools can identify the device (using the IniConfig and PcdConfig objects then update the device configuration template xo file accordingly.
    /// </summary>
    public static partial class IniToXmlTools
    {

        //**************************************************************************
        // SetSBUSPGUAndModem
        //**************************************************************************
        /// <summary>
        /// Configure PCD3M20xx and PCD3M21xx PGU for automod devices.
        /// Set serial and modem port configuration according to ini file content.
        /// If bluetooth module is defined in ini file (pcd file), bluetooth module is loaded on the PGU (ONboard serial A)
        /// otherwise basic PGU (PCD7F110) is loaded on the PGU.
        /// </summary>
        public static bool SetSBUSPGUAndModem_PCD3M20xx0xx_PCD3M21xx0xx()
        {
            IniToXmlTools.SerialSBusParameters busParameters = GetSerialSBUSParameters();
            IniToXmlTools.ModemParameters modemParameters = GetModemParameters();

            if (busParameters.bSerialUsed == false && modemParameters.bModemUsed == false)     // no modem and no serial port defined
                return true;

            IniToXmlTools.BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);
            bool bGateway = (iniConfig.GetValue("SbusGateway", "GatewayUsed") == "1");
            int gatewayMasterPort = GetGatewayMasterPort();

            bool bRes = true;

            if (modemParameters.bModemUsed == true)
            {
                int port = modemParameters.iModemPort;
                if (port == 1)  // modem on port 1 (return '1')
                {
					// if part of the PGU, the modem must be loaded and initialized before bluetooth module!!
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f121");

                    bRes &= SetModem("onboardcomms", "socketA", modemParameters);
                    bRes &= SetSerialTiming("onboardcomms", "socketA", modemParameters.timing);
                }
                else
                {
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid Modem port number '{0}'", modemParameters.iModemPort.ToString()));
                    bRes = false;
                }
            }

            if (busParameters.bSerialUsed == true)
            {
                if (modemParameters.bModemUsed == true && modemParameters.iModemPort == busParameters.iPort)
                {
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Modem defined on same S-Bus port (port : '{0}').", busParameters.iPort.ToString()));
                    return false;
                }

                switch (busParameters.iPort)
                {
                    case 1:
					// if part of the PGU, the modem must be loaded and initialized before bluetooth module!!
                        if (IsBluetoothUsedOnPort(bluetoothParameters, 1))
                        {
                            // S-Bus should be on port 1 with bluetooth radio
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f160");
                        }
                        else
                        {
                            // S-Bus should be on port 1 without bluetooth radio
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");
                        }

                        bRes &= DevTool.SetStringProperty("onboardcomms", "socketA", "serialsbus", "enabledserialsbus", "1");
                        bRes &= SetSerialTiming("onboardcomms", "socketA", busParameters.timing);
                        break;
                    case 2:
                        bRes &= DevTool.SetStringProperty("onboardcomms", "rs485", "serialsbus", "enabledserialsbus", "1");
                        bRes &= SetSerialTiming("onboardcomms", "rs485", busParameters.timing);
                        break;
                    default:
                        Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus port number '{0}'", busParameters.iPort.ToString()));
                        bRes = false;
                        break;
                }
            }

            return bRes;
        }

        //**************************************************************************
        // SetSBUSPGUAndModem
        //**************************************************************************
        /// <summary>
        /// Configure PCD3M22xx PGU for automod devices.
        /// Set serial and modem port configuration according to ini file content.
        /// </summary>
        public static bool SetSBUSPGUAndModem_PCD3M22xx0xx()
        {
            IniToXmlTools.SerialSBusParameters busParameters = GetSerialSBUSParameters();
            IniToXmlTools.ModemParameters modemParameters = GetModemParameters();

            if (busParameters.bSerialUsed == false && modemParameters.bModemUsed == false)     // no modem and no serial port defined
                return true;

            bool bGateway = (iniConfig.GetValue("SbusGateway", "GatewayUsed") == "1");
            int gatewayMasterPort = GetGatewayMasterPort();

            bool bRes = true;

            if (modemParameters.bModemUsed == true)
            {
                int port = modemParameters.iModemPort;
                if (port == 1)  // modem on port 1 (return '1')
                {
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f121");

                    bRes &= SetModem("onboardcomms", "socketA", modemParameters);
                    bRes &= SetSerialTiming("onboardcomms", "socketA", modemParameters.timing);
                }
                else if (port == 131) // modem on port 131 (onboard)
                {
                    bRes &= SetModem("onboardcomms", "modem", modemParameters);
                    bRes &= SetSerialTiming("onboardcomms", "modem", modemParameters.timing);
                }
                else
                {
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid Modem port number '{0}'", modemParameters.iModemPort.ToString()));
                    bRes = false;
                }
            }

            if (busParameters.bSerialUsed == true)
            {
                if (modemParameters.bModemUsed == true && modemParameters.iModemPort == busParameters.iPort)
                {
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Modem defined on same S-Bus port (port : '{0}').", busParameters.iPort.ToString()));
                    return false;
                }

                switch (busParameters.iPort)
                {
                    case 1:
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");
                        bRes &= DevTool.SetStringProperty("onboardcomms", "socketA", "serialsbus", "enabledserialsbus", "1");
                        bRes &= SetSerialTiming("onboardcomms", "socketA", busParameters.timing);
                        break;
                    case 2:
                        bRes &= DevTool.SetStringProperty("onboardcomms", "rs485", "serialsbus", "enabledserialsbus", "1");
                        bRes &= SetSerialTiming("onboardcomms", "rs485", busParameters.timing);
                        break;
                    default:
                        Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus port number '{0}'", busParameters.iPort.ToString()));
                        bRes = false;
                        break;
                }
            }

            return bRes;
        }
    
    }
}
