/*
 * Converts the S-Bus gateway section of the ini configuration into the PCD3.M5xx0 device XML,
 * choosing the serial port from the gateway port number. Onboard ports 0, 2 and 3 are configured
 * directly. Slot port numbers 1xx pick a slot, and if the slot is empty a comms module is placed
 * there; its variant depends on whether Bluetooth or PPP uses one of the module's ports. Gateway
 * and timing settings are then written, and all setter results are combined into one flag that is
 * returned.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.IniHandler;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
    public static partial class IniToXmlTools
    {
        // ----------------------------------------------------------------------
        /// <summary>   Sets the S-Bus gateway for the PCD3.M5xx0. </summary>
        /// <returns>   true if it succeeds, false if it fails. </returns>
        public static bool SetSBusGateway_PCD3M5xx0() 
        {
            // No S-Bus gateway is used.
            if (iniConfig.GetValue("SbusGateway","GatewayUsed") != "1")
                return true;

            // The Bluetooth and PPP parameters are read up front so the slot branches can check
            // whether either already uses the port that the new module would provide.
            IniToXmlTools.SerialGatewayParameters sbusGateway  = GetSBusGatewayInfos();
            IniToXmlTools.PPPParameters           ppp          = GetPPPParameters();
            IniToXmlTools.BluetoothParameters     bluetoothPcd = GetBluetoothParameters(pcdConfig);

            // Get the parameters from the initial ini file.
            bool res = true;
            // res starts true and each setter result is folded in with &=. Unlike &&, this always
            // evaluates the right side, so every later step still runs after one step reports
            // false.
            switch (sbusGateway.iPort) 
            {
                case 0: // rs232
                {
                    res &= SetSerialGateway("onboardcomms", "rs232", sbusGateway);
                    res &= SetSerialTiming ("onboardcomms", "rs232", sbusGateway.timing);
                    break;
                }
                // Port 1 is served by a module in slot 0, which is placed here without checking
                // the slot's contents. The pcd3f160 variant is used when Bluetooth uses port 1,
                // pcd3f110 otherwise.
                case 1:
                    if (IsBluetoothUsedOnPort(bluetoothPcd, 1))
                    {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f160");
                    }
                    else 
                    {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f110");
                    }
                    res &= SetSerialGateway("onboardslots", "slot0", sbusGateway);
                    res &= SetSerialTiming ("onboardslots", "slot0", sbusGateway.timing);
                    break;
                case 2: // rs485
                {
                    res &= SetSerialGateway("onboardcomms", "rs485", sbusGateway);
                    res &= SetSerialTiming ("onboardcomms", "rs485", sbusGateway.timing);
                    break;
                }
                case 3: // snet
                {
                    res &= SetSerialGateway("onboardcomms", "snet", sbusGateway);
                    res &= SetSerialTiming ("onboardcomms", "snet", sbusGateway.timing);
                    break;
                }
                case 100: // slot 0
                {

                    // A null or empty contents string means slot 0 holds no module, and only then
                    // are a module and its port properties set. An occupied slot keeps its module,
                    // and only gateway and timing are written below.
                    if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")))
                    {
                        // Port 101 is the second port of slot 0. Bluetooth there gives the
                        // f210f160 variant; PPP on 101 gives f210f121 with a modem on the second
                        // port; otherwise the plain f210 is placed.
                        if (IsBluetoothUsedOnPort(bluetoothPcd, 101))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f160"); 
                            res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port", "101");
                            res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        }                                            
                        else if (ppp.bPPPUsed && (ppp.iPPPPort == 101))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f121"); 
                            res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port", "101"); 
                            res &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101"); 
                            res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        }
                        else 
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210");
                        }
                        // Whatever variant was placed, the first port carries the gateway port
                        // number 100 itself.
                        res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");

                        UpdateLabelText("onboardslots", "slot0", 0);
                    }
                    // Runs whether or not a module was just placed, so an existing module in slot
                    // 0 also gets the gateway settings.
                    res &= SetSerialGateway("onboardslots", "slot0", sbusGateway);
                    res &= SetSerialTiming ("onboardslots", "slot0", sbusGateway.timing);
                    break;
                }
                case 110: // slot 1
                case 120: // slot 2
                case 130: // slot 3
                {
                    // Example: iPort 120 gives (120 - 100) / 10 = 2, so slot2, with the module's
                    // second port at iPort + 1 = 121.
                    int iSlot  = (sbusGateway.iPort - 100) / 10;
                    string sSlot = String.Format("slot{0}", iSlot);
                    if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots." + sSlot)))
                    {
                        if (IsBluetoothUsedOnPort(bluetoothPcd, sbusGateway.iPort + 1))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", sSlot), "pcd3.commsmodule.pcd3f210f160"); 
                            // For slot 3 the second S-Bus port number is written to the property
                            // named port2; slots 1 and 2 use port.
                            res &= DevTool.SetStringProperty("onboardslots", sSlot, "serialsbus2",       (iSlot == 3) ? "port2" : "port",    String.Format("{0}", sbusGateway.iPort + 1));
                            res &= DevTool.SetStringProperty("onboardslots", sSlot, "gatewayserialsbus2",  "portgateway2", String.Format("{0}", sbusGateway.iPort + 1));
                        }
                        else if (ppp.bPPPUsed && (ppp.iPPPPort == (sbusGateway.iPort + 1)))
                        {
                            // PPP counts only when its port equals the module's second port, e.g.
                            // 131 for a gateway on 130.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", sSlot), "pcd3.commsmodule.pcd3f210f121");
                            res &= DevTool.SetStringProperty("onboardslots", sSlot, "serialsbus2",      "port" ,      String.Format("{0}", sbusGateway.iPort + 1)); 
                            res &= DevTool.SetStringProperty("onboardslots", sSlot, "modem2",           "portmodem2", String.Format("{0}", sbusGateway.iPort + 1)); 
                            res &= DevTool.SetStringProperty("onboardslots", sSlot, "gatewayserialsbus2", "portgateway2", String.Format("{0}", sbusGateway.iPort + 1));
                        }
                        else 
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", sSlot), "pcd3.commsmodule.pcd3f210");
                        }
                        // The first port of the new module is the gateway port itself, e.g. 120
                        // for slot2.
                        res &= DevTool.SetStringProperty("onboardslots", sSlot, "serialsbus", "port", String.Format("{0}", sbusGateway.iPort));
                        res &= DevTool.SetStringProperty("onboardslots", sSlot, "gatewayserialsbus", "portgateway", String.Format("{0}", sbusGateway.iPort));

                        UpdateLabelText("onboardslots", sSlot, iSlot);
                    }
                    res &= SetSerialGateway("onboardslots", sSlot, sbusGateway);
                    res &= SetSerialTiming ("onboardslots", sSlot, sbusGateway.timing);
                    break;
                }
                case 101: // slot 0
                case 111: // slot 1 pcd3.commsmodule.f221 + pcd3.commsmodule.f110
                case 121: // slot 2
                case 131: // slot 3
                {
                    // These numbers address the second port of an f221 module. Example: iPort 111
                    // gives (111 - 101) / 10 = 1, so slot1, with the first port at 110 and the
                    // gateway on 111.
                    int iSlot  = (sbusGateway.iPort - 101) / 10;
                    string sSlot = String.Format("slot{0}", iSlot);
                    if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots." + sSlot)))
                    {
                        // Bluetooth on the gateway port itself selects f221f160. The PPP branch
                        // and the remaining case both place f221f110.
                        if (IsBluetoothUsedOnPort(bluetoothPcd, sbusGateway.iPort))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", sSlot), "pcd3.commsmodule.pcd3f221f160");
                        }
                        else if (ppp.bPPPUsed && (ppp.iPPPPort == (sbusGateway.iPort - 1)))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", sSlot), "pcd3.commsmodule.pcd3f221f110");
                        }
                        else 
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", sSlot), "pcd3.commsmodule.pcd3f221f110");
                        }
                        // The first port (iPort - 1) gets S-Bus, modem and gateway entries. The
                        // second port (iPort) gets S-Bus and gateway entries under the 2-suffixed
                        // names.
                        res &= DevTool.SetStringProperty("onboardslots", sSlot, "serialsbus",        "port"    , String.Format("{0}", sbusGateway.iPort - 1));
                        res &= DevTool.SetStringProperty("onboardslots", sSlot, "modem",             "portmodem", String.Format("{0}", sbusGateway.iPort - 1)); 
                        res &= DevTool.SetStringProperty("onboardslots", sSlot, "gatewayserialsbus", "portgateway", String.Format("{0}", sbusGateway.iPort - 1));
                        res &= DevTool.SetStringProperty("onboardslots", sSlot, "serialsbus2",       "port2"     , String.Format("{0}", sbusGateway.iPort)); 
                        res &= DevTool.SetStringProperty("onboardslots", sSlot, "gatewayserialsbus2", "portgateway2", String.Format("{0}", sbusGateway.iPort));

                        UpdateLabelText("onboardslots", sSlot, iSlot);
					} 
                    // Unlike the other slot cases, this branch writes gateway and timing through
                    // SetSerialGateway22 and SetSerialTiming2.
                    res &= SetSerialGateway22("onboardslots", sSlot, sbusGateway);
                    res &= SetSerialTiming2 ("onboardslots", sSlot, sbusGateway.timing);
                    break;
                }
                default:
                {
                    // Any other port number is logged when the info trace switch is on and returns
                    // false at once, without entering any of the branches above.
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus port number '{0}'", sbusGateway.iPort.ToString()));
                    return false;
                }
            }

            // True only if every setter called in the chosen branch returned true. The results of
            // SetObjectInSlotNode and UpdateLabelText are not part of it.
            return res;
            
        } // SetSBusGateway

    } // class IniToXmlTools
} // namespace ElveRo.PG5.DeviceConfigurationConversion
