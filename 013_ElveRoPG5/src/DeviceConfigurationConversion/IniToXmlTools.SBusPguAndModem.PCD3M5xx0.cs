/*
 * Converts the serial S-Bus and modem settings of a PCD3M5xx0 configuration into slot, module and
 * port entries of the device model, and reports whether every write succeeded. The method first
 * reads the modem, serial S-Bus, Bluetooth, PPP and S-Bus gateway settings, then handles the modem
 * port, then the serial S-Bus port. Low port numbers map to onboard channels or to slot0. Ports
 * 100 to 131 encode a slot and one of its two ports, and each of those cases picks a module type
 * for the slot from what else uses the sibling port. The modem step must run first, because the
 * serial step skips module placement when the modem already holds the sibling port of the same
 * slot.
 */
using System.Diagnostics;
using static ElveRo.PG5.DeviceConfigurationConversion.DCC_Global;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.DeviceConfigurationConversion {
    public static partial class IniToXmlTools {

        /// <summary>
        /// Returns true when neither feature is used, or when every property, modem and timing
        /// write reports success. Returns false on an unknown port number, on a modem and serial
        /// S-Bus sharing one port, or when any single write fails. It works on the shared
        /// iniConfig, pcdConfig and objectManager state that is in place when it is called.
        /// </summary>
        public static bool SetSBUSPGUAndModem_PCD3M5xx0 () {
            // The serial S-Bus settings supply bSerialUsed, the port number iPort and the timing,
            // which is later passed to SetSerialTiming or SetSerialTiming2.
            IniToXmlTools.SerialSBusParameters serialSBusParam = GetSerialSBUSParameters();
            // The modem settings supply bModemUsed, iModemPort and timing. Both sets are read
            // before either section runs, because the serial section compares its port with the
            // modem port.
            IniToXmlTools.ModemParameters modemParam = GetModemParameters();

            // Exits with success before any gateway, Bluetooth or PPP settings are read, so a
            // configuration with neither feature leaves the device model unchanged.
            if (serialSBusParam.bSerialUsed == false && modemParam.bModemUsed == false) {
                //Nothing to convert
                return true;
            }

            // Starts true and is combined with each write result through &=. Because & does not
            // short-circuit, every later call still runs after a failure, and one false result
            // keeps the final result false.
            bool bRetVal = true;
            //Conversion for modem
            bool bSbusGatewayUsed = (iniConfig.GetValue("SbusGateway", "GatewayUsed") == "1");
            // In this method the gateway master port is only compared with slot port numbers such
            // as 101 or 110. The comparison picks a module type when the serial S-Bus uses the
            // sibling port.
            int iSbusGatewayPort = GetGatewayMasterPort();
            // The Bluetooth settings come from pcdConfig rather than iniConfig, and they are only
            // queried through IsBluetoothUsedOnPort with one specific port number at a time.
            IniToXmlTools.BluetoothParameters bluetoothParam = GetBluetoothParameters(pcdConfig);
            // The PPP settings decide, through bPPPUsed and iPPPPort, whether the sibling port of
            // a slot is taken by GPRS, and so which module type is placed.
            IniToXmlTools.PPPParameters pppParam = GetPPPParameters();
            // The modem section runs before the serial S-Bus section. The serial cases test
            // modemParam.iModemPort so that they do not place a second module over the one chosen
            // here.
            if (modemParam.bModemUsed) {
                // From the case list, ports from 100 up are 100 plus ten times the slot index plus
                // the port index within the slot. For example, 121 is the second port of slot2,
                // and its sibling is 120.
                switch (modemParam.iModemPort) {
                    // Port 0 needs no module placement: the onboard rs232 channel is configured in
                    // place, with the modem settings first and then the timing.
                    case 0 :
                        //Modem on on-board RS232
                        bRetVal &= IniToXmlTools.SetModem("onboardcomms", "rs232", modemParam);
                        // The timing is written after SetModem on the same channel, and both
                        // results feed bRetVal.
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardcomms", "rs232", modemParam.timing);
                        // Leaves the switch, so the serial section is reached with the modem
                        // written to the onboard channel and no slot touched.
                        break;
                    // Port 1 places one fixed module type into slot0 before configuring it, and
                    // does not check Bluetooth or PPP.
                    case 1 :
                        //Modem on RS232 of slot 0
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f121");
                        // These are the same modem and timing calls as for port 0, but they
                        // address slot0 of onboardslots instead of an onboard channel.
                        bRetVal &= IniToXmlTools.SetModem("onboardslots", "slot0", modemParam);
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardslots", "slot0", modemParam.timing);
                        break;
                    // First port of slot0. The sibling port 101 is tested for Bluetooth first and
                    // for PPP second, so a configuration with both on 101 gets the Bluetooth
                    // module type.
                    case 100 :
                        //Modem on SBUSPG slot 0 SBUS port 1
                        if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 101)) {
                            //Bluetooth port 101 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f221f160");
                        } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 101) {
                            //GPRS port 101 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f221f121");
                            // Only the PPP branch writes the modem2 role for port 101. The
                            // Bluetooth and default branches leave it unwritten in this case.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                        } else {
                            //2 port module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f221f110");
                        }
                        // These five writes run after every branch above. Port 100 gets the S-Bus,
                        // modem and gateway roles, and port 101 gets the S-Bus and gateway roles,
                        // whichever module type was placed.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        // The third argument is the slot index, 0 here, which matches "slot0". The
                        // label update follows the port writes for the placed module.
                        UpdateLabelText("onboardslots", "slot0", 0);
                        // First-port cases use SetModem and SetSerialTiming, while second-port
                        // cases use SetModem22 and SetSerialTiming2.
                        bRetVal &= IniToXmlTools.SetModem("onboardslots", "slot0", modemParam);
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardslots", "slot0", modemParam.timing);
                        // The serial section may later visit slot0 again, but when the serial port
                        // is 101 it skips placement because the modem holds 100.
                        break;
                    // Second port of slot0. The only alternative checked is PPP on the sibling
                    // port 100; there is no Bluetooth test here.
                    case 101 :
                        //Modem on SBUSPG slot 0 SBUS port 2
                        if (pppParam.bPPPUsed && pppParam.iPPPPort == 100) {
                            //GPRS port 100 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f221f121");
                            // With GPRS on port 100, that port also receives the portmodem role.
                            // In the default branch no portmodem value is written for slot0 in
                            // this case.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        } else {
                            //2 port module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f210f121");
                        }
                        // In both branches, both ports get the S-Bus and gateway roles, and port
                        // 101 gets the modem2 role. This is the reverse of case 100, where the
                        // first port carries the modem role.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        // The slot index 0 again matches "slot0" in the calls around it.
                        UpdateLabelText("onboardslots", "slot0", 0);
                        // SetModem22 and SetSerialTiming2 address the second-port settings of
                        // slot0. Port 101 carries the modem here, so the first-port functions
                        // would target the wrong port.
                        bRetVal &= IniToXmlTools.SetModem22("onboardslots", "slot0", modemParam);
                        bRetVal &= IniToXmlTools.SetSerialTiming2("onboardslots", "slot0", modemParam.timing);
                        break;
                    // Same layout as case 100, moved to slot1 with ports 110 and 111. Bluetooth on
                    // 111 wins over PPP on 111.
                    case 110 :
                        //Modem on SBUSPG slot 1 SBUS port 1
                        if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 111)) {
                            //Bluetooth port 111 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f221f160");
                        } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 111) {
                            //GPRS port 111 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f221f121");
                            // As in case 100, only the PPP branch records port 111 in the modem2
                            // role.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                        } else {
                            //2 port module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f221f110");
                        }
                        // These run after every branch: port 110 takes the S-Bus, modem and
                        // gateway roles, and port 111 takes the S-Bus and gateway roles.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        // Slot index 1 matches "slot1".
                        UpdateLabelText("onboardslots", "slot1", 1);
                        // The modem is on the first port of slot1, so the first-port modem and
                        // timing functions are used.
                        bRetVal &= IniToXmlTools.SetModem("onboardslots", "slot1", modemParam);
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardslots", "slot1", modemParam.timing);
                        break;
                    // Mirrors case 101 for slot1: PPP on the sibling port 110 is the only
                    // condition that changes the module type.
                    case 111 :
                        //Modem on SBUSPG slot 1 SBUS port 2
                        if (pppParam.bPPPUsed && pppParam.iPPPPort == 110) {
                            //GPRS port 110 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f221f121");
                            // Port 110 takes the modem role only when GPRS is on it.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                        } else {
                            //2 port module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f210f121");
                        }
                        // These writes are common to both branches. The modem2 role always goes to
                        // port 111, where this modem sits.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        UpdateLabelText("onboardslots", "slot1", 1);
                        // The second-port functions match the modem on port 111, the second port
                        // of slot1.
                        bRetVal &= IniToXmlTools.SetModem22("onboardslots", "slot1", modemParam);
                        bRetVal &= IniToXmlTools.SetSerialTiming2("onboardslots", "slot1", modemParam.timing);
                        break;
                    // Slot2 version of the first-port case, with port 120 and sibling port 121.
                    case 120 :
                        //Modem on SBUSPG slot 2 SBUS port 1
                        if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 121)) {
                            //Bluetooth port 121 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f221f160");
                        } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 121) {
                            //GPRS port 121 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f221f121");
                            // Only the PPP branch writes port 121 as modem2.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                        } else {
                            //2 port module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f221f110");
                        }
                        // These writes are common to every branch: port 120 gets the S-Bus, modem
                        // and gateway roles, and port 121 gets the S-Bus and gateway roles.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        // Slot index 2 matches "slot2".
                        UpdateLabelText("onboardslots", "slot2", 2);
                        bRetVal &= IniToXmlTools.SetModem("onboardslots", "slot2", modemParam);
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardslots", "slot2", modemParam.timing);
                        break;
                    // Slot2 version of the second-port case. PPP on 120 is the only alternative to
                    // the default module type.
                    case 121 :
                        //Modem on SBUSPG slot 2 SBUS port 2
                        if (pppParam.bPPPUsed && pppParam.iPPPPort == 120) {
                            //GPRS port 120 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f221f121");
                            // With GPRS on port 120, that port also takes the modem role.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                        } else {
                            //2 port module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f210f121");
                        }
                        // Common to both branches. Port 121, where the modem sits, always takes
                        // the modem2 role.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        UpdateLabelText("onboardslots", "slot2", 2);
                        // Second-port modem and timing functions, because 121 is the second port
                        // of slot2.
                        bRetVal &= IniToXmlTools.SetModem22("onboardslots", "slot2", modemParam);
                        bRetVal &= IniToXmlTools.SetSerialTiming2("onboardslots", "slot2", modemParam.timing);
                        break;
                    // Slot3 version of the first-port case, with port 130 and sibling port 131.
                    case 130 :
                        //Modem on SBUSPG slot 3 SBUS port 1
                        if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 131)) {
                            //Bluetooth port 131 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f221f160");
                        } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 131) {
                            //GPRS port 131 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f221f121");
                            // Only the PPP branch writes port 131 as modem2.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                        } else {
                            //2 port module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f221f110");
                        }
                        // Common to every branch: port 130 gets the S-Bus, modem and gateway
                        // roles, and port 131 gets the S-Bus and gateway roles.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        // Slot index 3 matches "slot3".
                        UpdateLabelText("onboardslots", "slot3", 3);
                        bRetVal &= IniToXmlTools.SetModem("onboardslots", "slot3", modemParam);
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardslots", "slot3", modemParam.timing);
                        break;
                    // Slot3 version of the second-port case. PPP on 130 is the only alternative to
                    // the default module type.
                    case 131 :
                        //Modem on SBUSPG slot 3 SBUS port 2
                        if (pppParam.bPPPUsed && pppParam.iPPPPort == 130) {
                            //GPRS port 130 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f221f121");
                            // With GPRS on port 130, that port also takes the modem role.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                        } else {
                            //2 port module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f210f121");
                        }
                        // Common to both branches. Port 131, where the modem sits, always takes
                        // the modem2 role.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        UpdateLabelText("onboardslots", "slot3", 3);
                        // Second-port functions, because 131 is the second port of slot3.
                        bRetVal &= IniToXmlTools.SetModem22("onboardslots", "slot3", modemParam);
                        bRetVal &= IniToXmlTools.SetSerialTiming2("onboardslots", "slot3", modemParam.timing);
                        break;
                    // Any other modem port, such as 2 or 102, is logged when
                    // ConfConvSwitch.TraceInfo is on and forces the result false. The serial
                    // section below still runs.
                    default:
                        Trace.WriteLineIf(ConfConvSwitch.TraceInfo, string.Format("Info : Invalid Modem port number '{0}'", modemParam.iModemPort.ToString()));
                        // Plain assignment instead of &=. Once false, no later &= step can make
                        // the result true again.
                        bRetVal = false;
                        break;
                }
            }

            // The serial S-Bus section runs after the modem section, so it can rely on module
            // placement the modem section has already done on a shared slot.
            if (serialSBusParam.bSerialUsed) {
                // A modem and a serial S-Bus on the same port number are rejected. For example,
                // both on 110 returns false at this point.
                if (modemParam.bModemUsed && modemParam.iModemPort == serialSBusParam.iPort) {
                    //we have to check the serial sbus and the modem don't have the same port number
                    Trace.WriteLineIf(ConfConvSwitch.TraceInfo, string.Format("Info : Modem defined on same S-Bus port (port : '{0}').", serialSBusParam.iPort.ToString()));
                    // Returns before any serial S-Bus write. Nothing here undoes the modem writes
                    // already made above.
                    return false;
                }
                // Ports 0, 2 and 3 map to onboard channels, 1 maps to slot0, and 100 to 131 use
                // the same slot and port numbering as the modem section.
                switch (serialSBusParam.iPort) {
                    // Onboard rs232: only the enable flag and the timing are written, and no
                    // module is placed.
                    case 0 :
                        //SBUSPG on-board RS232 serial port
                        bRetVal &= DevTool.SetStringProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus", "1");
                        // The serial timing goes to the same onboard channel that a modem on port
                        // 0 would use. That combination is already rejected by the check above.
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardcomms", "rs232", serialSBusParam.timing);
                        break;
                    // Port 1 places one of two module types into slot0, depending only on
                    // Bluetooth on port 1, and then enables S-Bus on the slot's first-port
                    // settings.
                    case 1 :
                        //Onboard Bluetooth port with SBUSPG
                        if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 1)) {
                            //Bluetooth port 1 on same module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f160");
                        } else {
                            //2 port module
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f110");
                        }
                        // Enables S-Bus on slot0 after placement, without writing port numbers.
                        // The timing follows.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "enabledserialsbus", "1");
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardslots", "slot0", serialSBusParam.timing);
                        break;
                    // Onboard rs485 channel, handled like port 0 with only the enable flag and the
                    // timing.
                    case 2 :
                        //SBUSPG on-board RS485 serial port
                        bRetVal &= DevTool.SetStringProperty("onboardcomms", "rs485", "serialsbus", "enabledserialsbus", "1");
                        // Uses the serial S-Bus timing, not the modem timing.
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardcomms", "rs485", serialSBusParam.timing);
                        break;
                    // Onboard snet channel, handled like ports 0 and 2.
                    case 3 :
                        //SBUSPG on-board micronet serial port
                        bRetVal &= DevTool.SetStringProperty("onboardcomms", "snet", "serialsbus", "enabledserialsbus", "1");
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardcomms", "snet", serialSBusParam.timing);
                        break;
                    // First port of slot0. The modem cannot also be on 100 here, because the check
                    // above has already returned.
                    case 100 :
                        // When the modem is on 101, its section already placed the slot0 module
                        // and wrote both ports, so placement is skipped. Only the enable flag and
                        // the timing below are written.
                        if (modemParam.bModemUsed == false || modemParam.iModemPort != 101) {
                            //Modem is not used or not on the same SBUS port
                            if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 101)) {
                                //Bluetooth port 101 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f210f160");
                                // With Bluetooth on the sibling port, port 101 gets S-Bus and
                                // gateway roles but no modem role.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 101) {
                                //GPRS port 101 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f210f121");
                                // The PPP branch is the only one that also writes port 101 as
                                // modem2.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            } else if (bSbusGatewayUsed == true && iSbusGatewayPort == 101) {
                                //Sbus port 101 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f210f110");
                                // This branch is reached only when neither Bluetooth nor PPP
                                // claimed port 101. The order of the tests gives the priority
                                // Bluetooth, then PPP, then gateway.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            } else {
                                //2 port module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f210");
                            }
                            // Written for every branch. After the default module type, these are
                            // the only port values for slot0, and no port2 values are written.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                            // Slot index 0 matches "slot0".
                            UpdateLabelText("onboardslots", "slot0", 0);
                        }
                        // Runs whether or not placement was skipped, so a slot prepared by the
                        // modem section still gets S-Bus enabled on its first port.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "enabledserialsbus", "1");
                        // First-port timing function, because 100 is the first port of slot0.
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardslots", "slot0", serialSBusParam.timing);
                        break;
                    // Second port of slot0. Placement is skipped when the modem is on 100, because
                    // that case already set up the slot.
                    case 101 :
                        // Example: with the modem on 100 and serial S-Bus on 101, the modem case
                        // 100 placed the module, so execution jumps to the enable flag and the
                        // timing.
                        if (modemParam.bModemUsed == false || modemParam.iModemPort != 100) {
                            //Modem is not used or not on the same SBUS port
                            if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 101)) {
                                //Bluetooth port 101 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f210f160");
                            } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 100) {
                                //GPRS port 100 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f221f110");
                                // With GPRS on port 100, port 100 takes the modem role.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                            } else if (bSbusGatewayUsed == true && iSbusGatewayPort == 100) {
                                //Sbus port 100 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f210f110");
                            } else {
                                //2 port module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0") , "pcd3.commsmodule.pcd3f221f110");
                                // The fallback branch also writes port 100 as the modem, as the
                                // PPP branch does. The Bluetooth and gateway branches write no
                                // modem role.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                            }
                            // These four writes give both ports of slot0 their S-Bus and gateway
                            // roles in every branch, unlike case 100, where port2 values depend on
                            // the branch.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            // Slot index 0 matches "slot0".
                            UpdateLabelText("onboardslots", "slot0", 0);
                        }
                        // The second-port flag enabledserialsbus2 and SetSerialTiming2 are used,
                        // matching the second port that carries the serial S-Bus.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "enabledserialsbus2", "1");
                        bRetVal &= IniToXmlTools.SetSerialTiming2("onboardslots", "slot0", serialSBusParam.timing);
                        break;
                    // First port of slot1, handled like case 100 with ports 110 and 111.
                    case 110 :
                        // Example: with the modem on 111 and serial S-Bus on 110, modem case 111
                        // already placed the slot1 module, so only the lines after this block run.
                        if (modemParam.bModemUsed == false || modemParam.iModemPort != 111) {
                            //Modem is not used or not on the same SBUS port
                            if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 111)) {
                                //Bluetooth port 111 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f210f160");
                                // Port 111 gets S-Bus and gateway roles beside the Bluetooth use,
                                // but no modem role.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 111) {
                                //GPRS port 111 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f210f121");
                                // Only the PPP branch adds port 111 as modem2.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            } else if (bSbusGatewayUsed == true && iSbusGatewayPort == 111) {
                                //Sbus port 111 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f210f110");
                                // The gateway branch is tested only after Bluetooth and PPP have
                                // not claimed port 111.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            } else {
                                //2 port module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f210");
                            }
                            // Written after every branch. The default module type gets only these
                            // first-port values.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                            UpdateLabelText("onboardslots", "slot1", 1);
                        }
                        // Runs even when placement was skipped, so S-Bus is always enabled on the
                        // first port of slot1.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "enabledserialsbus", "1");
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardslots", "slot1", serialSBusParam.timing);
                        break;
                    // Second port of slot1, handled like case 101.
                    case 111 :
                        // Placement is skipped when the modem is on 110, because modem case 110
                        // already configured both ports of slot1.
                        if (modemParam.bModemUsed == false || modemParam.iModemPort != 110) {
                            //Modem is not used or not on the same SBUS port
                            if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 111)) {
                                //Bluetooth port 111 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f210f160");
                            } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 110) {
                                //GPRS port 110 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f221f110");
                                // With GPRS on port 110, that port takes the modem role.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                            } else if (bSbusGatewayUsed == true && iSbusGatewayPort == 110) {
                                //Sbus port 110 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f210f110");
                            } else {
                                //2 port module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1") , "pcd3.commsmodule.pcd3f221f110");
                                // The fallback branch also writes port 110 as the modem, as the
                                // PPP branch does.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                            }
                            // Both ports of slot1 get their S-Bus and gateway roles in every
                            // branch.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            UpdateLabelText("onboardslots", "slot1", 1);
                        }
                        // Second-port enable flag and timing, because 111 is the second port of
                        // slot1.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "enabledserialsbus2", "1");
                        bRetVal &= IniToXmlTools.SetSerialTiming2("onboardslots", "slot1", serialSBusParam.timing);
                        break;
                    // First port of slot2, handled like case 100 with ports 120 and 121.
                    case 120 :
                        // Placement is skipped when the modem is on 121, because modem case 121
                        // already set up slot2.
                        if (modemParam.bModemUsed == false || modemParam.iModemPort != 121) {
                            //Modem is not used or not on the same SBUS port
                            if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 121)) {
                                //Bluetooth port 121 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f210f160");
                                // Bluetooth branch: port 121 gets S-Bus and gateway roles without
                                // a modem role.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 121) {
                                //GPRS port 121 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f210f121");
                                // Only the PPP branch adds port 121 as modem2.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            } else if (bSbusGatewayUsed == true && iSbusGatewayPort == 121) {
                                //Sbus port 121 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f210f110");
                                // The gateway branch applies only when Bluetooth and PPP do not
                                // use port 121.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            } else {
                                //2 port module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f210");
                            }
                            // Written after every branch, with slot index 2 used for the label
                            // below.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                            UpdateLabelText("onboardslots", "slot2", 2);
                        }
                        // Always runs for port 120, whether or not placement was skipped.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "enabledserialsbus", "1");
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardslots", "slot2", serialSBusParam.timing);
                        break;
                    // Second port of slot2, handled like case 101.
                    case 121 :
                        // Placement is skipped when the modem is on 120.
                        if (modemParam.bModemUsed == false || modemParam.iModemPort != 120) {
                            //Modem is not used or not on the same SBUS port
                            if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 121)) {
                                //Bluetooth port 121 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f210f160");
                            } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 120) {
                                //GPRS port 120 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f221f110");
                                // With GPRS on port 120, that port takes the modem role.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                            } else if (bSbusGatewayUsed == true && iSbusGatewayPort == 120) {
                                //Sbus port 120 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f210f110");
                            } else {
                                //2 port module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2") , "pcd3.commsmodule.pcd3f221f110");
                                // The fallback branch also writes port 120 as the modem.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                            }
                            // Both ports of slot2 get their S-Bus and gateway roles in every
                            // branch.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            UpdateLabelText("onboardslots", "slot2", 2);
                        }
                        // Second-port enable flag and timing for port 121.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "enabledserialsbus2", "1");
                        bRetVal &= IniToXmlTools.SetSerialTiming2("onboardslots", "slot2", serialSBusParam.timing);
                        break;
                    // First port of slot3, handled like case 100 with ports 130 and 131.
                    case 130 :
                        // Placement is skipped when the modem is on 131, because modem case 131
                        // already set up slot3.
                        if (modemParam.bModemUsed == false || modemParam.iModemPort != 131) {
                            //Modem is not used or not on the same SBUS port
                            if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 131)) {
                                //Bluetooth port 131 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f210f160");
                                // Bluetooth branch: port 131 gets S-Bus and gateway roles without
                                // a modem role.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                            } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 131) {
                                //GPRS port 131 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f210f121");
                                // Only the PPP branch adds port 131 as modem2.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                            } else if (bSbusGatewayUsed == true && iSbusGatewayPort == 131) {
                                //Sbus port 131 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f210f110");
                                // The gateway branch applies only when Bluetooth and PPP do not
                                // use port 131.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                            } else {
                                //2 port module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f210");
                            }
                            // Written after every branch, with slot index 3 used for the label
                            // below.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                            UpdateLabelText("onboardslots", "slot3", 3);
                        }
                        // Always runs for port 130, whether or not placement was skipped.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "enabledserialsbus", "1");
                        bRetVal &= IniToXmlTools.SetSerialTiming("onboardslots", "slot3", serialSBusParam.timing);
                        break;
                    // Second port of slot3, handled like case 101.
                    case 131 :
                        // Placement is skipped when the modem is on 130.
                        if (modemParam.bModemUsed == false || modemParam.iModemPort != 130) {
                            //Modem is not used or not on the same SBUS port
                            if (IniToXmlTools.IsBluetoothUsedOnPort(bluetoothParam, 131)) {
                                //Bluetooth port 131 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f210f160");
                            } else if (pppParam.bPPPUsed && pppParam.iPPPPort == 130) {
                                //GPRS port 130 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f221f110");
                                // With GPRS on port 130, that port takes the modem role.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                            } else if (bSbusGatewayUsed == true && iSbusGatewayPort == 130) {
                                //Sbus port 130 on same module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f210f110");
                            } else {
                                //2 port module
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3") , "pcd3.commsmodule.pcd3f221f110");
                                // The fallback branch also writes port 130 as the modem.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                            }
                            // Both ports of slot3 get their S-Bus and gateway roles in every
                            // branch.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                            UpdateLabelText("onboardslots", "slot3", 3);
                        }
                        // Second-port enable flag and timing for port 131.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "enabledserialsbus2", "1");
                        bRetVal &= IniToXmlTools.SetSerialTiming2("onboardslots", "slot3", serialSBusParam.timing);
                        break;
                    // Any other serial port, such as 4 or 140, is logged when tracing is enabled
                    // and forces the result false.
                    default:
                        Trace.WriteLineIf(ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus port number '{0}'", serialSBusParam.iPort.ToString()));
                        // Plain assignment, so earlier successful writes cannot keep the result
                        // true.
                        bRetVal = false;
                        break;
                }
            }

            // Returns true only if no default case was hit and every write combined through &=
            // returned true.
            return bRetVal;
        }
    }
}
