/*
 * Converts the serial S-Bus and modem settings read from the INI configuration into
 * communication-module objects and string properties on the PCD3.M3xx0 device tree. The single
 * method runs two passes in a fixed order: first it places and configures a module for the modem
 * port, then it does the same for the serial S-Bus port. Because of that order, the serial pass
 * can tell when the modem has already filled a shared slot and then only enables its own channel.
 * Bluetooth, PPP and gateway settings choose which module variant goes into a shared slot. Every
 * setter result is ANDed into one flag, which becomes the return value.
 */
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using System.Diagnostics;

using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
    public static partial class IniToXmlTools
    {
        #region SetSBUSPGUAndModem_PCD3M3xx0
        /// <returns>true if success</returns>
        public static bool SetSBUSPGUAndModem_PCD3M3xx0()
        {
            // Both parameter sets are read before the early exit. When neither a serial S-Bus nor
            // a modem is in use, nothing in the device tree is touched.
            SerialSBusParameters SerialSBusParam = GetSerialSBUSParameters();
            // Modem supplies the flag, the port and the timing used by both passes. Its timing is
            // applied to the serial channel that carries the modem.
            ModemParameters Modem = GetModemParameters();
            // An unused feature counts as a successful conversion, so this path returns true
            // rather than false.
            if (!SerialSBusParam.bSerialUsed && !Modem.bModemUsed)
                return true;
            // The gateway counts as used only when the INI value is exactly the string "1"; any
            // other returned value leaves it off.
            bool bGatewayUsed = iniConfig.GetValue("SbusGateway", "GatewayUsed") == "1";
            // The master port is fetched unconditionally. It is only consulted together with
            // bGatewayUsed, when a serial S-Bus port needs a module variant for its partner
            // channel.
            int iGatewayMasterPort = GetGatewayMasterPort();
            // Bluetooth settings come from pcdConfig rather than the INI reader.
            // IsBluetoothUsedOnPort tests them against one specific port number in each branch
            // below.
            BluetoothParameters btParameters = GetBluetoothParameters(pcdConfig);
            // PPP settings decide whether the partner channel of a two-channel module needs its
            // own modem entry.
            PPPParameters ppp = GetPPPParameters();
            // Accumulates success across both passes. Because &= on bool does not short-circuit,
            // every later setter still runs after an earlier one fails, so the device tree is
            // filled as far as possible while the result stays false.
            bool b = true;

            // The modem pass runs first so the serial S-Bus pass can compare ports with it and
            // skip slots it has already filled.
            if (Modem.bModemUsed)
            {
                // Port 1 uses slot0 directly, while 1X0 and 1X1 are the two channels of onboard
                // slot X; for example, 120 and 121 both target slot2. An even last digit is the
                // first channel, handled by SetModem and SetSerialTiming. An odd last digit is the
                // second channel, handled by SetModem22 and SetSerialTiming2.
                switch (Modem.iModemPort)
                {
                    case 1:
                        {
                            // Port 1 gets a single-channel module in slot0. Unlike the two-channel
                            // cases, no port-number properties are written for it.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f121");
                            // The slot object is set before its properties are written; every case
                            // in both passes keeps this order.
                            b &= SetModem("onboardslots", "slot0", Modem);
                            b &= SetSerialTiming("onboardslots", "slot0", Modem.timing);
                            break;
                        }
                    // Modem on the first channel of slot0, with partner channel 101. Bluetooth on
                    // 101 gives f221f160, PPP on 101 gives f221f121 plus a modem2 entry, and
                    // otherwise f221f110 is used.
                    case 100:
                        {
                            // Bluetooth is tested first, so it takes priority when both Bluetooth
                            // and PPP claim port 101.
                            if (IsBluetoothUsedOnPort(btParameters, 101))
                            {
                                // The Bluetooth variant writes no modem2 entry.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f160");
                            }
                            else if (ppp.bPPPUsed && ppp.iPPPPort == 101)
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f121");
                                // Only the PPP variant writes the second-channel modem port,
                                // because that channel then also carries a modem.
                                b &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                            }
                            else
                            {
                                // Fallback when nothing else uses port 101.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f110");
                            }

                            // These five port properties are written whichever variant was chosen:
                            // first-channel entries get 100 and second-channel entries get 101.
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                            // portmodem is written unconditionally here because the modem itself
                            // sits on port 100.
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");

                            // The last argument is the slot index and matches the slot name, 0 for
                            // slot0.
                            UpdateLabelText("onboardslots", "slot0", 0);
                            // First-channel setters are used because port 100 ends in 0.
                            b &= SetModem("onboardslots", "slot0", Modem);
                            b &= SetSerialTiming("onboardslots", "slot0", Modem.timing);
                            break;
                        }
                    // Modem on the second channel of slot0. Only PPP on the partner port 100
                    // changes the variant, to f221f121 plus a modem entry on 100; Bluetooth is not
                    // checked in this case, and the default is f210f121.
                    case 101:
                        {
                            if (ppp.bPPPUsed && ppp.iPPPPort == 100)
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f121");
                                // The first-channel modem port is written only in this PPP branch.
                                b &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f121");
                            }
                            // Unlike case 100, portmodem on 100 appears only in the PPP branch,
                            // while modem2 on 101 is always written below.
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");

                            UpdateLabelText("onboardslots", "slot0", 0);
                            // Second-channel setters are used because the modem sits on port 101.
                            b &= SetModem22("onboardslots", "slot0", Modem);
                            // Modem.timing goes to the second channel's timing, matching the modem
                            // setter above.
                            b &= SetSerialTiming2("onboardslots", "slot0", Modem.timing);
                            break;
                        }
                    // Same layout as case 100, moved to slot1: modem on 110, partner channel 111.
                    case 110:
                        {
                            if (IsBluetoothUsedOnPort(btParameters, 111))
                            {
                                // Bluetooth on 111 takes priority over PPP on 111, because it is
                                // tested first.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f160");
                            }
                            else if (ppp.bPPPUsed && ppp.iPPPPort == 111)
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f121");
                                b &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f110");
                            }

                            // In slot1, first-channel entries get 110 and second-channel entries
                            // get 111.
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            // Slot index 1 matches slot1.
                            UpdateLabelText("onboardslots", "slot1", 1);
                            b &= SetModem("onboardslots", "slot1", Modem);
                            b &= SetSerialTiming("onboardslots", "slot1", Modem.timing);
                            break;
                        }
                    // Same layout as case 101, moved to slot1: modem on 111, with PPP on partner
                    // port 110 checked.
                    case 111:
                        {

                            if (ppp.bPPPUsed && ppp.iPPPPort == 110)
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f121");
                                b &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                            }
                            else
                            {
                                // Without PPP on 110, the f210f121 variant is used, as in the
                                // slot0 case.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f121");
                            }
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            UpdateLabelText("onboardslots", "slot1", 1);
                            b &= SetModem22("onboardslots", "slot1", Modem);
                            b &= SetSerialTiming2("onboardslots", "slot1", Modem.timing);
                            break;
                        }
                    // Slot2 version of the first-channel modem case: modem on 120, partner channel
                    // 121.
                    case 120:
                        {
                            if (IsBluetoothUsedOnPort(btParameters, 121))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f160");
                            }
                            else if (ppp.bPPPUsed && ppp.iPPPPort == 121)
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f121");
                                b &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f110");
                            }
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            UpdateLabelText("onboardslots", "slot2", 2);
                            b &= SetModem("onboardslots", "slot2", Modem);
                            b &= SetSerialTiming("onboardslots", "slot2", Modem.timing);
                            break;
                        }
                    // Slot2 version of the second-channel modem case: modem on 121, with PPP on
                    // partner port 120 checked.
                    case 121:
                        {
                            if (ppp.bPPPUsed && ppp.iPPPPort == 120)
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f121");
                                b &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f121");
                            }
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            UpdateLabelText("onboardslots", "slot2", 2);
                            b &= SetModem22("onboardslots", "slot2", Modem);
                            b &= SetSerialTiming2("onboardslots", "slot2", Modem.timing);
                            break;
                        }
                    // Slot3 version of the first-channel modem case: modem on 130, partner channel
                    // 131.
                    case 130:
                        {
                            if (IsBluetoothUsedOnPort(btParameters, 131))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f160");
                            }
                            else if (ppp.bPPPUsed && ppp.iPPPPort == 131)
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f121");
                                b &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f110"); 
                            }
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                            UpdateLabelText("onboardslots", "slot3", 3);
                            b &= SetModem("onboardslots", "slot3", Modem);
                            b &= SetSerialTiming("onboardslots", "slot3", Modem.timing);
                            break;
                        }
                    // Slot3 version of the second-channel modem case: modem on 131, with PPP on
                    // partner port 130 checked.
                    case 131:
                        {
                            if (ppp.bPPPUsed && ppp.iPPPPort == 130)
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f121");
                                b &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f121");
                            }
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                            UpdateLabelText("onboardslots", "slot3", 3);
                            b &= SetModem22("onboardslots", "slot3", Modem);
                            b &= SetSerialTiming2("onboardslots", "slot3", Modem.timing);
                            break;
                        }
                    // Any other port, such as 2 or 140, makes the result false. Execution still
                    // continues into the serial S-Bus pass, so that pass can configure its own
                    // port.
                    default:
                        {
                            // The message is written only when the switch's TraceInfo is on; the
                            // failure is recorded in b either way.
                            Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, 
                                string.Format("Info : Invalid Modem port number '{0}'", Modem.iModemPort.ToString()));
                            // This is plain assignment, not &=, so an invalid port forces false no
                            // matter what succeeded before.
                            b = false;
                            break;
                        }
                }
            }
            // Serial S-Bus pass. It relies on Modem to know whether the modem pass already placed
            // a module in the target slot.
            if (SerialSBusParam.bSerialUsed)
            {
                // A modem and S-Bus on the same port cannot both be configured. The method returns
                // false at once, leaves the modem settings written above in place, and skips the
                // whole serial configuration.
                if (Modem.bModemUsed && Modem.iModemPort == SerialSBusParam.iPort)
                {
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo,
                        string.Format("Info : Modem defined on same S-Bus port (port : '{0}').", SerialSBusParam.iPort.ToString()));
                    return false;
                }
                // Ports 1 and 2 are single interfaces, and 1X0/1X1 are the two channels of slot X,
                // as in the modem pass. When the modem uses the partner channel of the same slot,
                // module placement and port properties are skipped, because the modem pass already
                // wrote them; only the enable flag and timing are then set.
                switch (SerialSBusParam.iPort)
                {
                    // Serial S-Bus on port 1 in slot0. Bluetooth on port 1 itself selects f160;
                    // otherwise f110 is placed.
                    case 1:
                        {
                            if (IsBluetoothUsedOnPort(btParameters, 1))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f110");
                            }
                            // The enable flag and timing are applied after the module is placed.
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "enabledserialsbus", "1");
                            b &= SetSerialTiming("onboardslots", "slot0", SerialSBusParam.timing);
                            break;
                        }
                    // Port 2 is the onboard RS-485 interface. No slot module is placed; only the
                    // enable flag and timing are written under onboardcomms.
                    case 2:
                        {
                            b &= DevTool.SetStringProperty("onboardcomms", "rs485", "serialsbus", "enabledserialsbus", "1");
                            b &= SetSerialTiming("onboardcomms", "rs485", SerialSBusParam.timing);
                            break;
                        }
                    // First channel of slot0. Example: with the modem on 101 and serial on 100,
                    // the condition below is false, so the module and ports set by modem case 101
                    // stay and only the enable flag and timing are applied.
                    case 100:
                        {
                            if (!Modem.bModemUsed || Modem.iModemPort != 101)
                            {
                                // Use of partner channel 101 decides the variant, in priority
                                // order: Bluetooth, then PPP, then gateway master, then the plain
                                // f210 module.
                                if (IsBluetoothUsedOnPort(btParameters, 101))
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f160");
                                    // Second-channel port entries are written only in branches
                                    // where something uses 101.
                                    b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                                }
                                else if (ppp.bPPPUsed && ppp.iPPPPort == 101)
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f121");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                                }
                                else if (bGatewayUsed && iGatewayMasterPort == 101)
                                {
                                    // Example: serial on 100 with the gateway enabled and its
                                    // master port on 101 gives f210f110 in slot0, port2 and
                                    // portgateway2 set to 101, port and portgateway set to 100,
                                    // and enabledserialsbus set to 1.
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                                }
                                else
                                {
                                    // Nothing else uses 101, so the plain f210 module is placed
                                    // and no second-channel port entries are written.
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210");
                                }

                                // First-channel port entries are written for every variant inside
                                // this block.
                                b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                                b &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                                UpdateLabelText("onboardslots", "slot0", 0);
                            }
                            // These two lines also run when the modem owns the partner channel, so
                            // the first channel is enabled and timed in every case.
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "enabledserialsbus", "1");
                            b &= SetSerialTiming("onboardslots", "slot0", SerialSBusParam.timing);
                            break;
                        }
                    // Second channel of slot0. The block is skipped when the modem is on 100,
                    // because modem case 100 already placed the module and wrote the entries for
                    // port 101.
                    case 101:
                        {
                            if (!Modem.bModemUsed || Modem.iModemPort != 100)
                            {
                                // Bluetooth is tested on port 101 itself here, while PPP and
                                // gateway are tested on the partner port 100.
                                if (IsBluetoothUsedOnPort(btParameters, 101))
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f160");
                                }
                                else if (ppp.bPPPUsed && ppp.iPPPPort == 100)
                                {
                                    // PPP on 100 selects f221f110 and adds a first-channel modem
                                    // entry on 100.
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                                }
                                else if (bGatewayUsed && iGatewayMasterPort == 100)
                                {
                                    // Gateway master on 100 selects f210f110 and writes no modem
                                    // port.
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f110");
                                }
                                else
                                {
                                    // Example: serial on 101 with no modem, Bluetooth, PPP or
                                    // gateway gives f221f110 in slot0, portmodem 100, the four
                                    // port entries below, and enabledserialsbus2 set to 1.
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                                }
                                // All four port entries are written here unconditionally, unlike
                                // case 100, which writes its second-channel entries only inside
                                // the variant branches.
                                b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                                b &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                                b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                b &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                                UpdateLabelText("onboardslots", "slot0", 0);
                            }
                            // The second-channel enable flag and SetSerialTiming2 are used because
                            // port 101 ends in 1.
                            b &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "enabledserialsbus2", "1");
                            b &= SetSerialTiming2("onboardslots", "slot0", SerialSBusParam.timing);
                            break;
                        }
                    // Slot1 version of case 100: serial on 110, partner channel 111, with the same
                    // priority of Bluetooth, PPP, gateway and plain module.
                    case 110:
                        {
                            if (!Modem.bModemUsed || Modem.iModemPort != 111)
                            {
                                if (IsBluetoothUsedOnPort(btParameters, 111))
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f160");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");

                                }
                                else if (ppp.bPPPUsed && ppp.iPPPPort == 111)
                                {
                                    // PPP on 111 adds a modem2 entry alongside the second-channel
                                    // port entries.
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f121");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");

                                }
                                else if (bGatewayUsed && iGatewayMasterPort == 111)
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");

                                }
                                else
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210");
                                }
                                b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                                b &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                                UpdateLabelText("onboardslots", "slot1", 1);
                            }
                            // Applied even when the modem on 111 has already configured slot1.
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "enabledserialsbus", "1");
                            b &= SetSerialTiming("onboardslots", "slot1", SerialSBusParam.timing);
                            break;
                        }
                    // Slot1 version of case 101: serial on 111, partner channel 110, with
                    // Bluetooth again tested on 111 itself.
                    case 111:
                        {
                            if (!Modem.bModemUsed || Modem.iModemPort != 110)
                            {
                                if (IsBluetoothUsedOnPort(btParameters, 111))
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f160");
                                }
                                else if (ppp.bPPPUsed && ppp.iPPPPort == 110)
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                                }
                                else if (bGatewayUsed && iGatewayMasterPort == 110)
                                {
                                    // Gateway master on 110 selects f210f110 with no modem entry.
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f110");
                                }
                                else
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                                }

                                b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                                b &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                                b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                b &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                                UpdateLabelText("onboardslots", "slot1", 1);
                            }
                            // Second-channel flag and timing for port 111.
                            b &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "enabledserialsbus2", "1");
                            b &= SetSerialTiming2("onboardslots", "slot1", SerialSBusParam.timing);
                            break;
                        }
                    // Slot2 version of case 100: serial on 120, partner channel 121.
                    case 120:
                        {
                            if (!Modem.bModemUsed || Modem.iModemPort != 121)
                            {
                                if (IsBluetoothUsedOnPort(btParameters, 121))
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f160");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                                }
                                else if (ppp.bPPPUsed && ppp.iPPPPort == 121)
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f121");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                                }
                                else if (bGatewayUsed && iGatewayMasterPort == 121)
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                                }
                                else
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210");
                                }
                                b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                                b &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                                UpdateLabelText("onboardslots", "slot2", 2);
                            }
                            // Enables and times the first channel of slot2 in every case,
                            // including when the modem sits on 121.
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "enabledserialsbus", "1");
                            b &= SetSerialTiming("onboardslots", "slot2", SerialSBusParam.timing);
                            break;
                        }
                    // Slot2 version of case 101: serial on 121, partner channel 120.
                    case 121:
                        {
                            if (!Modem.bModemUsed || Modem.iModemPort != 120)
                            {
                                if (IsBluetoothUsedOnPort(btParameters, 121))
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f160");
                                }
                                else if (ppp.bPPPUsed && ppp.iPPPPort == 120)
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                                }
                                else if (bGatewayUsed && iGatewayMasterPort == 120)
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f110");
                                }
                                else
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                                }
                                b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                                b &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                                b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                b &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                                UpdateLabelText("onboardslots", "slot2", 2);
                            }
                            // Second-channel flag and timing for port 121.
                            b &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "enabledserialsbus2", "1");
                            b &= SetSerialTiming2("onboardslots", "slot2", SerialSBusParam.timing);
                            break;
                        }
                    // Slot3 version of case 100: serial on 130, partner channel 131.
                    case 130:
                        {
                            if (!Modem.bModemUsed || Modem.iModemPort != 131)
                            {
                                if (IsBluetoothUsedOnPort(btParameters, 131))
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f160");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                                }
                                else if (ppp.bPPPUsed && ppp.iPPPPort == 131)
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f121");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                                }
                                else if (bGatewayUsed && iGatewayMasterPort == 131)
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                                }
                                else
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210");
                                }
                                b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                                b &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                                UpdateLabelText("onboardslots", "slot3", 3);
                            }
                            // Enables and times the first channel of slot3 in every case.
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "enabledserialsbus", "1");
                            b &= SetSerialTiming("onboardslots", "slot3", SerialSBusParam.timing);
                            break;
                        }
                    // Slot3 version of case 101: serial on 131, partner channel 130.
                    case 131:
                        {
                            if (!Modem.bModemUsed || Modem.iModemPort != 130)
                            {
                                if (IsBluetoothUsedOnPort(btParameters, 131))
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f160");
                                }
                                else if(ppp.bPPPUsed && ppp.iPPPPort== 130)
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                                }
                                else if (bGatewayUsed && iGatewayMasterPort == 130)
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f110");
                                }
                                else
                                {
                                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f110");
                                    b &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                                }
                                b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                                b &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                                b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                                b &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                                UpdateLabelText("onboardslots", "slot3", 3);
                            }
                            // Second-channel flag and timing for port 131.
                            b &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "enabledserialsbus2", "1");
                            b &= SetSerialTiming2("onboardslots", "slot3", SerialSBusParam.timing);
                            break;
                        }
                    // An unknown S-Bus port is traced and forces false, like the default case of
                    // the modem pass.
                    default:
                        {
                            Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo,
                                string.Format("Info : Invalid S-Bus port number '{0}'", SerialSBusParam.iPort.ToString()));
                            b = false;
                            break;
                        }
                }
            }
            // The result is true only if no port was invalid, the two ports did not clash, and
            // every setter in both passes succeeded.
            return b;
        }
        #endregion
    }
}
