/*
 * Sets up serial S-Bus and modem use on this controller family. It places comms module objects in
 * the onboard slots and writes port, enable and timing properties on them through DevTool,
 * objectManager and the SetModem and SetSerialTiming helpers. One method does the work in two
 * passes: the modem pass runs first and the serial S-Bus pass second. The serial pass reads the
 * modem port so it does not replace a module the modem pass already put in the same slot. In both
 * passes the module chosen for a slot also depends on the Bluetooth, PPP and S-Bus gateway
 * settings, read once at the start, for the other channel of that slot. Success builds up in one
 * boolean, and an unknown port or a modem and serial S-Bus on the same port makes the result
 * false.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using ElveRo.PG5.XMLTools;


namespace ElveRo.PG5.DeviceConfigurationConversion
{
 public static partial class IniToXmlTools
        {
        #region SBUS/PGU and Modem related functions

        /// <summary>
        /// Returns true when neither serial S-Bus nor a modem is in use, or when every property
        /// write and helper call succeeded. Returns false for an unknown modem or S-Bus port
        /// number, for a modem and serial S-Bus on the same port, or when any setter reports
        /// failure. Slot ports are numbered 1x0 and 1x1, where x is the slot index 0 to 3. A port
        /// ending in 0 selects the first channel of that slot and one ending in 1 the second, so
        /// port 121 is channel 2 of slot2.
        /// </summary>
        public static bool SetSBUSPGUAndModem_PCD3M6xx0() {
            // Starts true and is combined with each setter result by &=. Because &= on bool
            // evaluates its right side every time, later writes still run after an earlier one has
            // failed, and the final value is false if any of them failed.
            bool bRetVal = true;
            // Both parameter sets are needed up front, because the modem pass and the serial pass
            // each test the other's port to decide how a shared slot is set up.
            SerialSBusParameters serialSBusParameters = GetSerialSBUSParameters();
            ModemParameters modemParameters = GetModemParameters();
            // With neither feature in use the method returns before the gateway, Bluetooth and PPP
            // settings are read and before any slot or onboard node is touched.
            if (!serialSBusParameters.bSerialUsed && !modemParameters.bModemUsed) {
                 return true; // Nothing to do!
            }
            
            // Only the exact string "1" counts as the gateway being used; any other stored value
            // leaves the flag false.
            bool bSbusGatewayUsed = (iniConfig.GetValue("SbusGateway", "GatewayUsed") == "1");
            // The gateway master port is read only in the serial S-Bus pass. There it can change
            // the module chosen for a slot whose other channel is the master port.
            int iSbusGatewayMasterPort = GetGatewayMasterPort();
            // Bluetooth and PPP settings are read so that, when one channel of a slot is
            // configured, the chosen module also fits a Bluetooth or PPP use on the other channel
            // of the same slot.
            BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);
            PPPParameters pppParameters = GetPPPParameters();
            
            // Modem pass. Each slot case places a module object first and then writes port
            // properties for both channels, so the slot ends up consistent whichever of its two
            // ports the modem occupies.
            if(modemParameters.bModemUsed) {   // Set modem stuff        
                // Port 0 is the onboard rs232 node and port 1 a single module in slot0. Ports 100
                // to 131 follow the slot and channel scheme, and any other value, including 2,
                // falls to the default case.
                switch (modemParameters.iModemPort) {
                    case (0):       // local onboard serial P0 Prog-Port
                        // Port 0 only configures the modem and its timing on the onboard rs232
                        // node; no slot module is placed.
                        bRetVal &= SetModem("onboardcomms", "rs232", modemParameters);
                        bRetVal &= SetSerialTiming("onboardcomms", "rs232", modemParameters.timing);
                        break;
                    case (1):       // local onboard serial slot0
                        // Port 1 puts a fixed module into slot0 before SetModem writes to that
                        // slot, and it does not look at Bluetooth or PPP use.
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f121");
                        bRetVal &= SetModem("onboardslots", "slot0", modemParameters);
                        bRetVal &= SetSerialTiming("onboardslots", "slot0", modemParameters.timing);
                        break;
                    case (100):     // SBus on digital only modules (Modem)
                        // Modem on the first channel of slot0, so the module depends on the
                        // sibling port 101. Bluetooth is tested first: if Bluetooth and PPP both
                        // name port 101, the Bluetooth module wins and portmodem2 is not written.
                        if (IsBluetoothUsedOnPort(bluetoothParameters, 101)) {  // Bluetooth P1 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f160");
                        }
                        else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 101) { // PPP P1 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f121");
                            // PPP on the second channel needs that channel's modem port too, so
                            // portmodem2 is set to 101 only in this branch.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101"); 
                        }
                        else {
                            // With no Bluetooth or PPP on port 101 a third module string is used;
                            // the port properties below are the same for all three choices.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f110");
                        }                         
                        // These port numbers are written whatever module was chosen. The first
                        // channel gets 100 for serial S-Bus, modem and gateway, and the second
                        // channel gets 101 for serial S-Bus and gateway.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        // The last argument is the slot index and has to match the slot name, here
                        // 0 for slot0.
                        UpdateLabelText("onboardslots", "slot0", 0);
                        // SetModem and SetSerialTiming write to the first channel; the 101 case
                        // uses the 2 variants for the second channel.
                        bRetVal &= SetModem("onboardslots", "slot0", modemParameters);
                        bRetVal &= SetSerialTiming("onboardslots", "slot0", modemParameters.timing);
                        break;
                    case (101):     // SBus on digital only modules 2 (Modem2)
                        // Modem on the second channel of slot0. Only PPP on the first channel,
                        // port 100, changes the module, and Bluetooth is not tested in this case.
                        if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 100) { // PPP P0 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f121");
                            // With PPP on port 100 the first channel also carries a modem, so
                            // portmodem 100 is written alongside portmodem2 101 below.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100"); 
                        }
                        else {
                            // Without PPP on port 100 a different module string is placed, and the
                            // first channel's portmodem is not written.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f121");
                        }
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        // portmodem2 101 is written on every path of this case, since the modem
                        // itself sits on the second channel.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        UpdateLabelText("onboardslots", "slot0", 0);
                        // SetModem2 and SetSerialTiming2 address the second channel, matching a
                        // port number that ends in 1.
                        bRetVal &= SetModem2("onboardslots", "slot0", modemParameters);
                        bRetVal &= SetSerialTiming2("onboardslots", "slot0", modemParameters.timing);
                        break;
                    case (110):     // SBus on analogue modules (Modem)
                        // Same logic as port 100, moved to slot1; the sibling tested for Bluetooth
                        // and PPP is port 111.
                        if (IsBluetoothUsedOnPort(bluetoothParameters, 111)) { // Bluetooth P1 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f160");
                        }
                        else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 111) { // PPP P1 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f121");
                            // PPP on port 111 adds the second channel's modem port, as with port
                            // 101 on slot0.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111"); 
                        }
                        else {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f110");                            
                        }
                        // Slot1 ports are 110 for the first channel and 111 for the second,
                        // written whichever module was placed.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        // Slot index 1 pairs with slot1.
                        UpdateLabelText("onboardslots", "slot1", 1);
                        bRetVal &= SetModem("onboardslots", "slot1", modemParameters);
                        bRetVal &= SetSerialTiming("onboardslots", "slot1", modemParameters.timing);
                        break;
                    case (111):     // SBus on analogue modules 2 (Modem2)
                        // Same logic as port 101, on slot1: PPP on port 110 selects the module
                        // carrying both modem ports and writes portmodem 110.
                        if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 110) { // PPP P0 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f121");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110"); 
                        }
                        else {
                            // Without PPP on port 110 slot1 gets the same module string that port
                            // 101 uses on slot0 in this situation.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f121");
                        }
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        UpdateLabelText("onboardslots", "slot1", 1);
                        // Second-channel helpers, since port 111 ends in 1.
                        bRetVal &= SetModem2("onboardslots", "slot1", modemParameters);
                        bRetVal &= SetSerialTiming2("onboardslots", "slot1", modemParameters.timing);
                        break;
                // Slot2 case: the port 100 logic shifted to ports 120 and 121.
                case (120):     // SBus on analogue modules (Modem)
                    if (IsBluetoothUsedOnPort(bluetoothParameters, 121)) { // Bluetooth P1 exception
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f160");
                    }
                    else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 121) { // PPP P1 exception
                        // PPP on the sibling port 121 selects the module with a second modem
                        // channel and writes portmodem2 121.
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f121");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121"); 
                    }
                    else {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f110");
                    }
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                    // Slot index 2 pairs with slot2.
                    UpdateLabelText("onboardslots", "slot2", 2);
                    bRetVal &= SetModem("onboardslots", "slot2", modemParameters);
                    bRetVal &= SetSerialTiming("onboardslots", "slot2", modemParameters.timing);
                    break;
                case (121):     // SBus on analogue modules 2 (Modem2)
                    // Second channel of slot2. Only PPP on port 120 changes the module, and it
                    // also writes portmodem 120.
                    if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 120) { // PPP P0 exception
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f121");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120"); 
                    }
                    else {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f121");
                    }
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                    UpdateLabelText("onboardslots", "slot2", 2);
                    // Port 121 ends in 1, so the second-channel helpers are used.
                    bRetVal &= SetModem2("onboardslots", "slot2", modemParameters);
                    bRetVal &= SetSerialTiming2("onboardslots", "slot2", modemParameters.timing);
                    break;
                // Slot3 case: the port 100 logic shifted to ports 130 and 131, with slot index 3.
                case (130):     // SBus on analogue modules (Modem)
                    if (IsBluetoothUsedOnPort(bluetoothParameters, 131)) { // Bluetooth P1 exception
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f160");
                    }
                    else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 131) { // PPP P1 exception
                        // PPP on the sibling port 131 also writes portmodem2 131.
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f121");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131"); 
                    }
                    else {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f110");
                    }
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                    // Slot index 3 pairs with slot3.
                    UpdateLabelText("onboardslots", "slot3", 3);
                    bRetVal &= SetModem("onboardslots", "slot3", modemParameters);
                    bRetVal &= SetSerialTiming("onboardslots", "slot3", modemParameters.timing);
                    break;
                case (131):     // SBus on analogue modules 2 (Modem2)
                        // Second channel of slot3. PPP on port 130 selects the module with both
                        // modem ports and writes portmodem 130.
                        if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 130) { // PPP P0 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f121");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130"); 
                        }
                        else {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f121");
                        }
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        UpdateLabelText("onboardslots", "slot3", 3);
                        // Second-channel modem and timing for port 131.
                        bRetVal &= SetModem2("onboardslots", "slot3", modemParameters);
                        bRetVal &= SetSerialTiming2("onboardslots", "slot3", modemParameters.timing);
                        break;
                    default:
                        // An unknown modem port is logged only when the TraceInfo switch is on.
                        // The result becomes false, but the serial pass below still runs.
                        Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, 
                                              String.Format("Info : Invalid Modem port number '{0}'", modemParameters.iModemPort.ToString()));
                        bRetVal = false;
                        break;
                }
            }    
            
            // Serial S-Bus pass. It runs after the modem pass so it can see which slot modules are
            // already placed.
            if (serialSBusParameters.bSerialUsed) {
                // A modem and serial S-Bus on the same port are not set up together, so the method
                // returns false at once. Anything the modem pass already wrote stays in place. For
                // example, with both on port 110, slot1 keeps the modem module and its port
                // numbers, but serial S-Bus is never enabled.
                if (modemParameters.bModemUsed && (modemParameters.iModemPort == serialSBusParameters.iPort)) {
                         Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, 
                                               String.Format("Info : Modem defined on same S-Bus port (port : '{0}').", serialSBusParameters.iPort.ToString()));
                         return false;
                }
                // Ports 0 and 2 are the onboard rs232 and rs485 nodes, port 1 places a single
                // module in slot0, and 100 to 131 use the slot and channel scheme.
                switch (serialSBusParameters.iPort) {
                    case (0):   // local onboard serial P0 Prog-Port
                        // The onboard ports only set the enable flag and timing; no module is
                        // placed.
                        bRetVal &= DevTool.SetStringProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus", "1");
                        bRetVal &= SetSerialTiming("onboardcomms", "rs232", serialSBusParameters.timing);
                        break;
                    case (1):   // local onboard serial slot0
                        // Port 1 has one exception: Bluetooth on port 1 itself selects a different
                        // module for slot0.
                        if (IsBluetoothUsedOnPort(bluetoothParameters, 1) ) {            // Bluetooth P1 exception                        
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f160");
                        }
                        else {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f110");
                        }
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "enabledserialsbus", "1");
                        bRetVal &= SetSerialTiming("onboardslots", "slot0", serialSBusParameters.timing);
                        break;
                    case (2):   // local onboard serial P1 Aux-Port 
                        // Same as port 0, but on the rs485 node.
                        bRetVal &= DevTool.SetStringProperty("onboardcomms", "rs485", "serialsbus", "enabledserialsbus", "1");
                        bRetVal &= SetSerialTiming("onboardcomms", "rs485", serialSBusParameters.timing);
                        break;
                    case (100):   // SBus on digital only modules       
                        // If the modem sits on the sibling port 101, the modem pass already placed
                        // slot0's module and wrote the port numbers of both channels, so this
                        // block is skipped to keep that module. The enable flag and timing below
                        // are still written.
                        if (!modemParameters.bModemUsed || (modemParameters.iModemPort != 101)) {
                            // The sibling port 101 is checked in priority order: Bluetooth, then
                            // PPP, then the S-Bus gateway master. The first match picks the module
                            // and writes the second-channel ports it needs.
                            if (IsBluetoothUsedOnPort(bluetoothParameters, 101)) {       // Bluetooth P1 exception
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f160");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            } 
                            else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 101) { // PPP P1 exception
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f121");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                // Only the PPP branch writes portmodem2, since PPP on the second
                                // channel needs its modem port as well.
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101"); 
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101"); 
                            }
                            else if (bSbusGatewayUsed && (iSbusGatewayMasterPort == 101)) {   // S-Bus Gateway and Gateway Master exception 
                                // When the gateway is used and its master is port 101, the second
                                // channel gets its serial S-Bus and gateway ports.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f110");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            }                                                                                                                                                                                                                                                                                                                                                                                                                
                            else {
                                // With nothing on port 101 a plain module is placed and no
                                // second-channel port is written. For example, serial S-Bus on 100
                                // alone gives slot0 the pcd3f210 module, port 100, portgateway
                                // 100, the enable flag and the first-channel timing.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210");
                            }
                            // First-channel ports are written after the module is placed, in every
                            // branch of the guarded block.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                            UpdateLabelText("onboardslots", "slot0", 0);
                        }
                        // Written even when the guard above skipped module selection, so serial
                        // S-Bus is enabled on the first channel on every path of this case.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "enabledserialsbus", "1");
                        bRetVal &= SetSerialTiming("onboardslots", "slot0", serialSBusParameters.timing);
                        break;
                    case (101):   // SBus on digital only modules 2    
                        // Mirror of the guard in case 100: a modem on port 100 leaves slot0 as the
                        // modem pass set it.
                        if (!modemParameters.bModemUsed || (modemParameters.iModemPort != 100)) {
                            if (IsBluetoothUsedOnPort(bluetoothParameters, 101)) {       // Bluetooth P1 exception
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f160");
                            }
                            else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 100) { // PPP P0 exception
                                // PPP on the first channel, port 100, selects a module with a
                                // modem and sets portmodem to 100.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f110");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100"); 
                            }
                            else if (bSbusGatewayUsed && (iSbusGatewayMasterPort == 100)) {   // S-Bus Gateway and Gateway Master exception 
                                // A gateway master on port 100 selects a module for which no modem
                                // port is written.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f110");
                            }
                            else {
                                // With none of the exceptions, the slot gets the same module and
                                // portmodem 100 as the PPP branch above.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f110");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");  
                            }
                            // Both channels' port numbers are written in every branch here. In
                            // case 100 the plain module gets first-channel ports only.
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            UpdateLabelText("onboardslots", "slot0", 0);
                         }   
                        // The second channel has its own enable flag, enabledserialsbus2, and its
                        // own timing setter.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "enabledserialsbus2", "1");
                        bRetVal &= SetSerialTiming2("onboardslots", "slot0", serialSBusParameters.timing);
                        break;
                    case (110):   // SBus on analogue modules
                        // Slot1 version of case 100: module selection is skipped when the modem is
                        // on 111. For example, with a modem on 111 and serial S-Bus on 110, the
                        // modem pass already put its module in slot1 with ports 110 and 111 and
                        // portmodem2 111, so this case only enables serial S-Bus on the first
                        // channel and writes its timing.
                        if (!modemParameters.bModemUsed || (modemParameters.iModemPort != 111)) {
                            if (IsBluetoothUsedOnPort(bluetoothParameters, 111)) {       // Bluetooth P1 exception
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f160");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            }  
                            else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 111) { // PPP P1 exception
                                // PPP on the sibling port 111 writes port2, portmodem2 and
                                // portgateway2 for the second channel.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f121");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111"); 
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111"); 
                            }
                            else if (bSbusGatewayUsed && (iSbusGatewayMasterPort == 111)) {   // S-Bus Gateway and Gateway Master exception
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f110");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            }                                                                                                                 
                            else {
                                // A plain module is placed when port 111 has no Bluetooth, PPP or
                                // gateway master use.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210");                               
                            }
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                            UpdateLabelText("onboardslots", "slot1", 1);
                        }
                        // Enable flag and first-channel timing for slot1, written on all paths.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "enabledserialsbus", "1");
                        bRetVal &= SetSerialTiming("onboardslots", "slot1", serialSBusParameters.timing);
                        break;
                    case (111):   // SBus on analogue modules 2   
                        // Slot1 version of case 101: a modem on 110 keeps the module the modem
                        // pass placed.
                        if (!modemParameters.bModemUsed || (modemParameters.iModemPort != 110)) {
                            if (IsBluetoothUsedOnPort(bluetoothParameters, 111)) {       // Bluetooth P1 exception
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f160");
                            }    
                            else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 110) { // PPP P0 exception
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f110");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110"); 
                            }
                            else if (bSbusGatewayUsed && (iSbusGatewayMasterPort == 110)) {   // S-Bus Gateway and Gateway Master exception
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f110");
                            }                                                                                                              
                            else {
                                // The default here matches the PPP-on-110 branch: the same module
                                // with portmodem 110.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f110");
                                bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");  
                            } 
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            UpdateLabelText("onboardslots", "slot1", 1);
                        }
                        // Second-channel enable flag and timing for slot1.
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "enabledserialsbus2", "1");
                        bRetVal &= SetSerialTiming2("onboardslots", "slot1", serialSBusParameters.timing);
                        break;
                case (120):   // SBus on analogue modules     
                    // Slot2 version of case 100, with the sibling port 121.
                    if (!modemParameters.bModemUsed || (modemParameters.iModemPort != 121)) {
                        if (IsBluetoothUsedOnPort(bluetoothParameters, 121)) {       // Bluetooth P1 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f160");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        }
                        else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 121) { // PPP P1 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f121");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121"); 
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121"); 
                        }
                        else if (bSbusGatewayUsed && (iSbusGatewayMasterPort == 121)) {   // S-Bus Gateway and Gateway Master exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        }                       
                        else {
                            // A plain module is placed when port 121 has no Bluetooth, PPP or
                            // gateway master use.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210");
                        }                        
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                        UpdateLabelText("onboardslots", "slot2", 2);
                    }
                    // Enable flag and first-channel timing for slot2, written on all paths.
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "enabledserialsbus", "1");
                    bRetVal &= SetSerialTiming("onboardslots", "slot2", serialSBusParameters.timing);
                    break;
                case (121):   // SBus on analogue modules 2     
                    // Slot2 version of case 101: a modem on 120 keeps the existing module.
                    if (!modemParameters.bModemUsed || (modemParameters.iModemPort != 120)) {
                        if (IsBluetoothUsedOnPort(bluetoothParameters, 121)) {       // Bluetooth P1 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f160");
                        }
                        else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 120) { // PPP P0 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120"); 
                        }
                        else if (bSbusGatewayUsed && (iSbusGatewayMasterPort == 120)) {   // S-Bus Gateway and Gateway Master exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f110");
                        } 
                        else {
                            // The default here matches the PPP-on-120 branch, including portmodem
                            // 120.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120"); 
                        }                                                
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        UpdateLabelText("onboardslots", "slot2", 2);
                    }
                    // Second-channel enable flag and timing for slot2.
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "enabledserialsbus2", "1");
                    bRetVal &= SetSerialTiming2("onboardslots", "slot2", serialSBusParameters.timing);
                    break;
                case (130):   // SBus on analogue modules   
                    // Slot3 version of case 100, with the sibling port 131.
                    if (!modemParameters.bModemUsed || (modemParameters.iModemPort != 131)) {
                        if (IsBluetoothUsedOnPort(bluetoothParameters, 131)) {       // Bluetooth P1 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f160");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        }
                        else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 131) { // PPP P1 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f121");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131"); 
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131"); 
                        }
                        else if (bSbusGatewayUsed && (iSbusGatewayMasterPort == 131)) {   // S-Bus Gateway and Gateway Master exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        }                                               
                        else {
                            // A plain module is placed when port 131 has no Bluetooth, PPP or
                            // gateway master use.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210"); 
                        }
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                        UpdateLabelText("onboardslots", "slot3", 3);
                    }
                    // Enable flag and first-channel timing for slot3, written on all paths.
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "enabledserialsbus", "1");
                    bRetVal &= SetSerialTiming("onboardslots", "slot3", serialSBusParameters.timing);
                    break;
                case (131):   // SBus on analogue modules 2      
                    // Slot3 version of case 101: a modem on 130 keeps the existing module.
                    if (!modemParameters.bModemUsed || (modemParameters.iModemPort != 130)) {
                        if (IsBluetoothUsedOnPort(bluetoothParameters, 131)) {       // Bluetooth P1 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f160");
                        }    
                        else if (pppParameters.bPPPUsed && pppParameters.iPPPPort == 130) { // PPP P0 exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130"); 
                        }
                        else if (bSbusGatewayUsed && (iSbusGatewayMasterPort == 130)) {   // S-Bus Gateway and Gateway Master exception
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f110");
                        }
                        else {
                            // The default here matches the PPP-on-130 branch, including portmodem
                            // 130.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f110");
                            bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130"); 
                        }
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                        bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        UpdateLabelText("onboardslots", "slot3", 3);
                    }
                    // Second-channel enable flag and timing for slot3.
                    bRetVal &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "enabledserialsbus2", "1");
                    bRetVal &= SetSerialTiming2("onboardslots", "slot3", serialSBusParameters.timing);
                    break;
                default:
                    // An unknown S-Bus port is logged only under the TraceInfo switch and makes
                    // the result false; nothing is written for it.
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, 
                                          String.Format("Info : Invalid S-Bus port number '{0}'", serialSBusParameters.iPort.ToString()));
                    bRetVal = false;
                    break;
                }
            }            
            // False here means at least one setter failed or a port number matched no case. Writes
            // made before that point remain in place.
            return bRetVal;
        }
        #endregion 
    }
}
