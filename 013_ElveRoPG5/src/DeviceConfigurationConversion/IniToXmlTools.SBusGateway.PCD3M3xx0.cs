/*
 * Writes the S-Bus gateway settings of a PCD3.M3xx0 device from the loaded .ini values into the
 * device XML. It reads the gateway, PPP and Bluetooth parameters through helpers in other parts of
 * this partial class, then branches on the gateway port number. Ports 1 and 2 address onboard com
 * 0 and RS485. Ports 100 to 131 address onboard slots 0 to 3: an empty slot first gets a comms
 * module chosen from the Bluetooth and PPP settings, and then the gateway and timing settings are
 * written to it. The shared static iniConfig, pcdConfig and objectManager must be set up before
 * the call.
 */
using System.Diagnostics;

using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
    //******************************************************************************
    //** Public Classes
    //******************************************************************************
    /// <summary>
    /// class to convert .ini to .xml
    /// </summary>
    public static partial class IniToXmlTools
    {
        //********************** S-Bus gateway *******************
#region S-Bus gateway
        public static bool SetSBusGateway_PCD3M3xx0()
        {
            // Starts true, so an unused gateway counts as success. Each later step is folded in
            // with &=, which unlike && always evaluates its right-hand call, so one failed setter
            // does not stop the remaining properties from being written.
            bool result = true;


            // check if gateway is used
            if (iniConfig.GetValue("SbusGateway", "GatewayUsed") != "1")
                return result;

            // get gateway infos
            IniToXmlTools.SerialGatewayParameters SbusGateway_PCD3_sl;
            // The returned struct carries iPort, which drives the switch below, and the timing
            // block passed to every timing setter. It is read once and shared by all branches.
            SbusGateway_PCD3_sl = GetSBusGatewayInfos();

            // get ppp parameters
            IniToXmlTools.PPPParameters PPP_PCD3_sl;
            // Only ports 100 to 131 use these values. There bPPPUsed together with iPPPPort
            // decides whether an empty slot gets the modem-capable module variant.
            PPP_PCD3_sl = GetPPPParameters();

            // get Bluetooth parameters
            IniToXmlTools.BluetoothParameters Bluetooth_PCD3_sl;
            // These settings come from pcdConfig, not from iniConfig. IsBluetoothUsedOnPort checks
            // them against a specific port number in most branches below.
            Bluetooth_PCD3_sl = GetBluetoothParameters(pcdConfig);


            // Holds only the latest gateway setter's return value before it is folded into result.
            // It never changes control flow.
            bool success = false;
            // Port numbering: for 100 to 131 the tens digit gives the slot and the last digit the
            // port on that module. For example, 121 traces to slot2 and its second port, and 130
            // traces to slot3 and its first port. Any value not listed goes to default and fails.
            switch (SbusGateway_PCD3_sl.iPort)
            {
                // Onboard com 0 gets its slot0 module replaced without the empty-slot check used
                // by the 1xx ports. The Bluetooth variant pcd3f160 is chosen only when Bluetooth
                // is configured on port 1, otherwise pcd3f110.
                case 1:
                    #region onboard com 0

                    // onboard com 0
                    if (IsBluetoothUsedOnPort(Bluetooth_PCD3_sl, 1))
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"),
                                                          "pcd3.commsmodule.pcd3f160");
                    else
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"),
                                                          "pcd3.commsmodule.pcd3f110");

                    // Serial gateway
                    success = SetSerialGateway("onboardslots", "slot0", SbusGateway_PCD3_sl);
                    result &= success;
                    // Serial timing
                    result &= SetSerialTiming("onboardslots", "slot0", SbusGateway_PCD3_sl.timing);
                    #endregion
                    break;

                // RS485 is addressed as an onboard comms node, not a slot, so no module is
                // inserted. The gateway and timing settings go straight to onboardcomms/rs485
                // through the first-port setters.
                case 2:
                    #region RS485

                    // RS485
                    // Serial gateway
                    success = SetSerialGateway("onboardcomms", "rs485", SbusGateway_PCD3_sl);
                    result &= success;
                    // Serial timing
                    result &= SetSerialTiming("onboardcomms", "rs485", SbusGateway_PCD3_sl.timing);
                    #endregion
                    break;

                // This is the gateway on the first port of slot0. Bluetooth and PPP are checked on
                // the companion port 101, so the chosen pcd3f210 variant also provides the second
                // port for that other service.
                case 100:
                    #region port0
                    // A slot that already holds a module keeps it, and its port properties and
                    // label are left untouched. Only the gateway and timing settings after this
                    // block are applied to it.
                    if (string.IsNullOrEmpty(DevTool.GetSlotContents(@"onboardslots.slot0")))
                    {
                        if (IsBluetoothUsedOnPort(Bluetooth_PCD3_sl, 101)) // communication port activated
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"),
                                                              "pcd3.commsmodule.pcd3f210f160"); 
                            // update ports
                            result &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port", "101");
                            // The second port's serial and gateway groups both get 101, matching
                            // the port that Bluetooth was found on.
                            result &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        }
                        else if (PPP_PCD3_sl.bPPPUsed && PPP_PCD3_sl.iPPPPort == 101) // modem port activated
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"),
                                                              "pcd3.commsmodule.pcd3f210f121"); 
                            // update ports
                            result &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port", "101");
                            result &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                            // In the modem variant the modem2 group also gets 101, so the serial,
                            // modem and gateway groups of the second port agree.
                            result &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        }
                        else
                        {
                            // When neither Bluetooth nor PPP uses port 101, the plain module is
                            // inserted and no second-port properties are written.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"),
                                                              "pcd3.commsmodule.pcd3f210"); 
                        }

                        // Serial
                        result &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        // Runs for every variant inserted above, because in this case the gateway
                        // always sits on port 100.
                        result &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        // Runs once the module and its ports are set. The index 0 matches slot0 in
                        // the path, and the same pairing holds for slots 1 to 3 below.
                        UpdateLabelText("onboardslots", "slot0", 0);
                    }

                    // Bus gateway
                    success = SetSerialGateway("onboardslots", "slot0", SbusGateway_PCD3_sl);
                    // Runs whether or not a module was just inserted, so an occupied slot0 still
                    // receives the gateway and timing settings through the first-port setters.
                    result &= success;

                    // Serial timing
                    result &= SetSerialTiming("onboardslots", "slot0", SbusGateway_PCD3_sl.timing);
                    #endregion
                    break;

                // This is the gateway on the second port of slot0. Bluetooth is checked on port
                // 101 itself, PPP on the first port 100, and the pcd3f221 family is inserted
                // instead of pcd3f210.
                case 101:
                    #region port1
                    if (string.IsNullOrEmpty(DevTool.GetSlotContents(@"onboardslots.slot0")))
                    {
                        if (IsBluetoothUsedOnPort(Bluetooth_PCD3_sl, 101))
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"),
                                                              "pcd3.commsmodule.pcd3f221f160"); 
                        }
                        else if (PPP_PCD3_sl.bPPPUsed && PPP_PCD3_sl.iPPPPort == 100)
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"),
                                                              "pcd3.commsmodule.pcd3f221f110");
                        }
                        else
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"),
                                                              "pcd3.commsmodule.pcd3f221f110");
                        }

                        // update ports
                        result &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        // Unlike the first-port case, every inserted variant gets all five port
                        // properties: 100 for the first port's serial, modem and gateway groups,
                        // and 101 for the second port's serial and gateway groups.
                        result &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        result &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        result &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        result &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        UpdateLabelText("onboardslots", "slot0", 0);
                    }

                    // Bus gateway
                    success = SetSerialGateway22("onboardslots", "slot0", SbusGateway_PCD3_sl);
                    // The gateway is on the module's second port, so the second-port pair
                    // SetSerialGateway22 and SetSerialTiming2 is used in place of SetSerialGateway
                    // and SetSerialTiming.
                    result &= success;

                    // Serial timing
                    result &= SetSerialTiming2("onboardslots", "slot0", SbusGateway_PCD3_sl.timing);
                    #endregion
                    break;

                // This is the same pattern as port 100, moved to slot1. The gateway is on 110,
                // Bluetooth and PPP are checked on the companion port 111, and the label index is
                // 1.
                case 110:
                    #region port0-1
                    if (string.IsNullOrEmpty(DevTool.GetSlotContents(@"onboardslots.slot1")))
                    {
                        if (IsBluetoothUsedOnPort(Bluetooth_PCD3_sl, 111))
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"),
                                                              "pcd3.commsmodule.pcd3f210f160");
                            // update ports
                            result &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port", "111");
                            result &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        }
                        else if (PPP_PCD3_sl.bPPPUsed && PPP_PCD3_sl.iPPPPort == 111)
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"),
                                                              "pcd3.commsmodule.pcd3f210f121");
                            // update ports
                            result &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port", "111");
                            result &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                            result &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        }
                        else
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"),
                                                              "pcd3.commsmodule.pcd3f210");
                        }

                        // update ports
                        result &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        result &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        UpdateLabelText("onboardslots", "slot1", 1);
                    }

                    // Bus gateway
                    success = SetSerialGateway("onboardslots", "slot1", SbusGateway_PCD3_sl);
                    result &= success;

                    // Serial timing
                    result &= SetSerialTiming("onboardslots", "slot1", SbusGateway_PCD3_sl.timing);
                    #endregion
                    break;

                // This is the same pattern as port 101, moved to slot1. The gateway is on 111,
                // Bluetooth is checked on 111, PPP on 110, and the second-port setters are used.
                case 111:
                    #region port1-1
                    if (string.IsNullOrEmpty(DevTool.GetSlotContents(@"onboardslots.slot1")))
                    {
                        if (IsBluetoothUsedOnPort(Bluetooth_PCD3_sl, 111))
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"),
                                                              "pcd3.commsmodule.pcd3f221f160");
                        }
                        else if (PPP_PCD3_sl.bPPPUsed && PPP_PCD3_sl.iPPPPort == 110)
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"),
                                                              "pcd3.commsmodule.pcd3f221f110");
                        }
                        else
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"),
                                                              "pcd3.commsmodule.pcd3f221f110");
                        }

                        // update ports
                        result &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        result &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                        result &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        result &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        result &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        UpdateLabelText("onboardslots", "slot1", 1);
                    }

                    // Bus gateway
                    success = SetSerialGateway22("onboardslots", "slot1", SbusGateway_PCD3_sl);
                    result &= success;

                    // Serial timing
                    result &= SetSerialTiming2("onboardslots", "slot1", SbusGateway_PCD3_sl.timing);
                    #endregion
                    break;

                // This is the first-port pattern for slot2. The gateway is on 120, the companion
                // port 121 is checked for Bluetooth and PPP, and the label index is 2.
                case 120:
                    #region port 0-2
                    if (string.IsNullOrEmpty(DevTool.GetSlotContents(@"onboardslots.slot2")))
                    {
                        if (IsBluetoothUsedOnPort(Bluetooth_PCD3_sl, 121)) // communication port activated
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"),
                                                              "pcd3.commsmodule.pcd3f210f160");
                            // update ports
                            result &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port", "121");
                            result &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        }
                        else if (PPP_PCD3_sl.bPPPUsed && PPP_PCD3_sl.iPPPPort == 121) // modem port activated
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"),
                                                              "pcd3.commsmodule.pcd3f210f121");
                            // update ports
                            result &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port", "121");
                            result &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                            result &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        }
                        else
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"),
                                                              "pcd3.commsmodule.pcd3f210");
                        }

                        // Serial
                        result &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                        result &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                        UpdateLabelText("onboardslots", "slot2", 2);
                    }

                    // Bus gateway
                    success = SetSerialGateway("onboardslots", "slot2", SbusGateway_PCD3_sl);
                    result &= success;

                    // Serial timing
                    result &= SetSerialTiming("onboardslots", "slot2", SbusGateway_PCD3_sl.timing);
                    #endregion
                    break;

                // This is the second-port pattern for slot2. The gateway is on 121, PPP is checked
                // on 120, and the pcd3f221 family and second-port setters apply.
                case 121:
                    #region port1-2
                    if (string.IsNullOrEmpty(DevTool.GetSlotContents(@"onboardslots.slot2")))
                    {
                        if (IsBluetoothUsedOnPort(Bluetooth_PCD3_sl, 121))
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"),
                                                              "pcd3.commsmodule.pcd3f221f160");
                        }
                        else if (PPP_PCD3_sl.bPPPUsed && PPP_PCD3_sl.iPPPPort == 120)
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"),
                                                              "pcd3.commsmodule.pcd3f221f110");
                        }
                        else
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"),
                                                              "pcd3.commsmodule.pcd3f221f110");
                        }

                        // update ports
                        result &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                        result &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                        result &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                        result &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                        result &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        UpdateLabelText("onboardslots", "slot2", 2);
                    }

                    // Bus gateway
                    success = SetSerialGateway22("onboardslots", "slot2", SbusGateway_PCD3_sl);
                    result &= success;

                    // Serial timing
                    result &= SetSerialTiming2("onboardslots", "slot2", SbusGateway_PCD3_sl.timing);
                    #endregion
                    break;

                // This is the first-port pattern for slot3. The gateway is on 130, and the
                // companion port 131 decides between the pcd3f160, pcd3f121 and plain pcd3f210
                // variants.
                case 130:
                    #region port0-3
                    if (string.IsNullOrEmpty(DevTool.GetSlotContents(@"onboardslots.slot3")))
                    {
                        if (IsBluetoothUsedOnPort(Bluetooth_PCD3_sl, 131)) // communication port activated
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"),
                                                              "pcd3.commsmodule.pcd3f210f160");
                            // update ports
                            result &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                            result &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        }
                        else if (PPP_PCD3_sl.bPPPUsed && PPP_PCD3_sl.iPPPPort == 131) // modem port activated
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"),
                                                              "pcd3.commsmodule.pcd3f210f121");
                            // update ports
                            result &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port", "131");
                            result &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                            result &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        }
                        else
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"),
                                                              "pcd3.commsmodule.pcd3f210");
                        }

                        // Serial
                        result &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                        result &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                        UpdateLabelText("onboardslots", "slot3", 3);
                    }

                    // Bus gateway
                    success = SetSerialGateway("onboardslots", "slot3", SbusGateway_PCD3_sl);
                    result &= success;

                    // Serial timing
                    result &= SetSerialTiming("onboardslots", "slot3", SbusGateway_PCD3_sl.timing);
                    #endregion
                    break;

                // This is the second-port pattern for slot3. The gateway is on 131, PPP is checked
                // on 130, and all five port properties are written when the slot was empty.
                case 131:
                    #region port1-3
                    if (string.IsNullOrEmpty(DevTool.GetSlotContents(@"onboardslots.slot3")))
                    {
                        if (IsBluetoothUsedOnPort(Bluetooth_PCD3_sl, 131))
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"),
                                                              "pcd3.commsmodule.pcd3f221f160");
                        }
                        else if (PPP_PCD3_sl.bPPPUsed && PPP_PCD3_sl.iPPPPort == 130)
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"),
                                                              "pcd3.commsmodule.pcd3f221f110");
                        }
                        else
                        {
                            // add new object
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"),
                                                              "pcd3.commsmodule.pcd3f221f110");
                        }

                        // update ports
                        result &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                        result &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                        result &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                        result &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                        result &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        UpdateLabelText("onboardslots", "slot3", 3);
                    }

                    // Bus gateway
                    success = SetSerialGateway22("onboardslots", "slot3", SbusGateway_PCD3_sl);
                    result &= success;

                    // Serial timing
                    result &= SetSerialTiming2("onboardslots", "slot3", SbusGateway_PCD3_sl.timing);
                    #endregion
                    break;
                // Reached for 0, for negative values, and for any number not listed, such as 102
                // or 140. No XML property is written in that case.
                default:
                    #region default

                    // The message is only emitted when ConfConvSwitch.TraceInfo is true. The
                    // failure result below is set either way.
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo,
                        string.Format("Info : Invalid S-Bus port number '{0}'",
                        SbusGateway_PCD3_sl.iPort.ToString()));
                    // Assigns rather than combines, so the caller sees false for an unknown port
                    // even though nothing was written.
                    result = false;
                    break;
                    #endregion
            }

            // Returns true when the gateway is unused, or when every setter combined into result
            // returned true. Returns false when any of those setters failed or the port number is
            // unknown.
            return result;
        }
#endregion
    }
}
