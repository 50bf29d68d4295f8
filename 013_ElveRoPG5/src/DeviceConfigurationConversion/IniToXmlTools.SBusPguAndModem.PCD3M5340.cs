/*
 * Converts the serial S-Bus and modem settings read from the INI data into device XML for this
 * controller by choosing a communication module for an onboard slot and writing port-number,
 * enable and timing properties into it. The modem switch always runs before the serial switch, and
 * the order matters: when the modem already sits on the other channel of the same slot, the serial
 * branch skips module placement and only enables its own channel. Port codes 0 to 3 name onboard
 * interfaces, and a code 1xy names slot x, channel y (y = 0 first, y = 1 second). The work goes
 * through the shared iniConfig, pcdConfig, objectManager and DevTool. The TRACE symbol defined
 * here keeps the Trace.WriteLineIf calls in this file compiled, because Trace members are
 * conditional on it.
 */
#define TRACE
using System.Diagnostics;
using ElveRo.PG5.XMLTools;


namespace ElveRo.PG5.DeviceConfigurationConversion
{
	public static partial class IniToXmlTools
	{

		/// <summary>
		/// Set S-BUS PGU (serial_SbusPgu) and Modem (dialin_modem) informations 
		/// for SBUSRS232 and MODEM modes
		/// </summary>
		/// <returns>True if success otherwise False</returns>
		public static bool SetSBUSPGUAndModem_PCD3M5340()
		{
            // parameters
            SerialSBusParameters serialParameters = GetSerialSBUSParameters();
            // Both parameter sets are read before the early exit, because that exit needs both
            // used-flags; the modem set also carries the port code and the timing passed on to the
            // timing helpers.
            ModemParameters modemParameters = GetModemParameters();

            // When neither serial S-Bus nor the modem is used, nothing is written and the method
            // reports success. The gateway, Bluetooth and PPP settings below are then never read.
            if (!(serialParameters.bSerialUsed || modemParameters.bModemUsed))
            {
                // An empty configuration counts as success, so callers cannot tell it apart from a
                // configuration that was fully written.
                return true;
            }

            // Only the exact string "1" counts as the gateway being on; any other value returned
            // for that key leaves isGatewaySet false. The flag is used only in the serial section.
            bool isGatewaySet = iniConfig.GetValue("SbusGateway", "GatewayUsed") == "1";
            // The master port is compared with slot port codes such as 101 or 120. Each test also
            // checks isGatewaySet, so this value has no effect while the gateway is off.
            int gatewayMasterPort = GetGatewayMasterPort();

            // get Bluetooth parameters
            BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);
            // The PPP settings matter only when their port is the other channel of the slot being
            // configured; there they pick a module variant with a second modem channel.
            PPPParameters pppParameters = GetPPPParameters();
            // Results are combined with &=, which on bool evaluates the right side every time, so
            // one failed write never skips the later ones. The method returns true only if every
            // combined call succeeded. Module placement through SetObjectInSlotNode is not
            // combined into this flag.
            bool bSuccess = true;
            
            // The modem goes first so that the serial branches below can assume the module and
            // port numbers of a shared slot are already written when the modem uses the partner
            // channel.
            if (modemParameters.bModemUsed)
			{			
				// For codes 1xy the slot is "slotx" and the partner channel differs only in the
				// last digit. For example, 121 maps to slot2, second channel, with partner 120,
				// and 130 maps to slot3, first channel, with partner 131.
				switch (modemParameters.iModemPort)
				{
					// Port 0 is the onboard RS232 node. No module is placed, so only the modem and
					// its timing are written there.
					case 0:
                        bSuccess &= SetModem("onboardcomms", "rs232", modemParameters);// 0 S-BUS RS232
						bSuccess &= SetSerialTiming("onboardcomms", "rs232", modemParameters.timing);
						break;
					// Port 1 lives in slot0. A module must be placed in that slot first so that
					// the modem and timing writes have a module node to land in.
					case 1:
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f121");
                        bSuccess &= SetModem("onboardslots", "slot0", modemParameters);// 1 S-BUS RS422/RS485
                        bSuccess &= SetSerialTiming("onboardslots", "slot0", modemParameters.timing);
						break;
					// For a first-channel modem, the module is chosen by what uses the partner
					// port 101: Bluetooth wins over PPP, and the plain variant is used when
					// neither does. For example, with PPP on 101 and no Bluetooth there, the
					// second branch runs and also points modem2 at 101.
					case 100:
						if (IsBluetoothUsedOnPort(bluetoothParameters, 101))
						{
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f160");    //2 S-BUS RS422/RS485 + gateway + Bluetooth
						}
                        else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 101))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f121");    //2 S-BUS RS422/RS485 + gateway + Modem
                            // Only this variant gets a second modem channel, so portmodem2 is
                            // written only in this branch and not in the other two.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                        }
						else
						{
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f110");    //2 S-BUS RS422/RS485 + gateway + modem
						}
                        // These five writes run for every variant. The slot therefore always
                        // carries 100 for the first channel's S-Bus, modem and gateway ports and
                        // 101 for the second channel's S-Bus and gateway ports.
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");					
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");

                        // The third argument is the slot index, 0 for slot0. The same pattern
                        // holds for slots 1 to 3 below.
                        UpdateLabelText("onboardslots", "slot0", 0); // 0 => specific

                        // The first-channel helpers are used because the modem is on port 100. The
                        // odd-port cases use SetModem22 and SetSerialTiming2 instead.
                        bSuccess &= SetModem("onboardslots", "slot0", modemParameters);
                        bSuccess &= SetSerialTiming("onboardslots", "slot0", modemParameters.timing);
						break;
					// For a second-channel modem only PPP on the partner port 100 changes the
					// module, and Bluetooth is not consulted here. With PPP on 100 the first
					// channel also gets a modem port. Otherwise a different variant is placed and
					// only the second channel carries a modem.
					case 101:
                        if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 100))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f121");     //2 S-BUS RS422/RS485 + gateway + Modem
                            // This writes the first channel's modem port number, which only this
                            // PPP variant has.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f121");     //2 S-BUS RS422/RS485 + gateway + modem
                        }

						// The common writes cover the first channel's S-Bus and gateway ports
						// (100) and all three second-channel ports (101). The modem2 port is
						// always written here because the modem itself sits on 101.
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");					
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        UpdateLabelText("onboardslots", "slot0", 0); // 0 => specific

                        // The second-channel helpers write the modem settings and timing into the
                        // channel that owns port 101.
                        bSuccess &= SetModem22("onboardslots", "slot0", modemParameters);
                        bSuccess &= SetSerialTiming2("onboardslots", "slot0", modemParameters.timing);
						break;
					// Slot1 follows the port 100 rules with codes 110 and 111. The partner checked
					// for Bluetooth and PPP is 111.
					case 110:
						if (IsBluetoothUsedOnPort(bluetoothParameters, 111))
						{
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f160");    //3 S-BUS RS232 + gateway + Bluetooth
						}
                        else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 111))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f121");     //3 S-BUS RS232 + gateway + Modem
                            // The second modem channel is pointed at 111 only when PPP uses that
                            // port.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                        }
						else
						{
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f110");   //3 S-BUS RS232 + gateway + modem
						}
						
                        // These five writes run for every slot1 variant, so first-channel ports
                        // read 110 and second-channel ports read 111 whichever module was chosen.
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");

                        // Label update for slot index 1, made after the module and port numbers
                        // are in place.
                        UpdateLabelText("onboardslots", "slot1", 1); // 1 => specific

                        // First-channel modem and timing for port 110.
                        bSuccess &= SetModem("onboardslots", "slot1", modemParameters);
                        bSuccess &= SetSerialTiming("onboardslots", "slot1", modemParameters.timing);
						break;
					// Slot1 counterpart of port 101. Only PPP on 110 gives the first channel a
					// modem port, and Bluetooth is not checked.
					case 111:
                        if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 110))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f121");     //3 S-BUS RS232 + gateway + Modem
                            // The first channel's modem port is written only when PPP uses 110.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f121");     //3 S-BUS RS232 + gateway + modem
                        }
                        // Common slot1 writes. The modem2 port is 111 because the modem occupies
                        // the second channel.
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");

                        UpdateLabelText("onboardslots", "slot1", 1); // 1 => specific

                        // The second-channel helpers are used for the modem on 111.
                        bSuccess &= SetModem22("onboardslots", "slot1", modemParameters);
                        bSuccess &= SetSerialTiming2("onboardslots", "slot1", modemParameters.timing);
						break;
					// Slot2 follows the same rules with codes 120 and 121. For example, Bluetooth
					// on 121 selects the Bluetooth variant even if PPP is also on 121, because
					// that test comes first.
					case 120:
						if (IsBluetoothUsedOnPort(bluetoothParameters, 121))
						{
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f160");    //4 S-BUS RS232 + gateway + Bluetooth
						}
                        else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 121))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f121");     //4 S-BUS RS232 + gateway + Modem
                            // The second modem channel gets 121 only in the PPP branch.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                        }
						else
						{
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f110");    //4 S-BUS RS232 + gateway + modem
						}
							
						// Port numbers for slot2 are written for every variant: 120 on the first
						// channel and 121 on the second.
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");

                        // Label update for slot index 2.
                        UpdateLabelText("onboardslots", "slot2", 2); // 2 => specific

                        // First-channel modem and timing for port 120.
                        bSuccess &= SetModem("onboardslots", "slot2", modemParameters);
                        bSuccess &= SetSerialTiming("onboardslots", "slot2", modemParameters.timing);
						break;
					// Slot2 second-channel modem. PPP on 120 is the only condition that changes
					// the module here.
					case 121:
                        if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 120))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f121");     //4 S-BUS RS232 + gateway + Modem
                            // The first channel's modem port is 120 only in the PPP branch.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f121");     //4 S-BUS RS232 + gateway + modem
                        }
                        // Common slot2 writes, including modem2 on 121, since the modem is there.
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");

                        UpdateLabelText("onboardslots", "slot2", 2); // 2 => specific

                        // Second-channel helpers for the modem on port 121.
                        bSuccess &= SetModem22("onboardslots", "slot2", modemParameters);
                        bSuccess &= SetSerialTiming2("onboardslots", "slot2", modemParameters.timing);
						break;
					// Slot3 follows the same rules with codes 130 and 131. The partner checked for
					// Bluetooth and PPP is 131.
					case 130:
						if (IsBluetoothUsedOnPort(bluetoothParameters, 131))
						{
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f160");    //5 S-BUS RS232 + gateway + Bluetooth
						}
                        else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 131))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f121");     //5 S-BUS RS232 + gateway + Modem
                            // The second modem channel gets 131 only when PPP uses that port.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                        }
						else
						{
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f110");    //5 S-BUS RS232 + gateway + modem
						}
							
						// Port numbers for slot3 are written for every variant: 130 first, 131
						// second.
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");

                        // Label update for slot index 3.
                        UpdateLabelText("onboardslots", "slot3", 3); // 3 => specific

                        // First-channel modem and timing for port 130.
                        bSuccess &= SetModem("onboardslots", "slot3", modemParameters);
                        bSuccess &= SetSerialTiming("onboardslots", "slot3", modemParameters.timing);
						break;
					// Slot3 second-channel modem. PPP on 130 alone decides between the two module
					// variants.
					case 131:
                        if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 130))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f121");     //5 S-BUS RS232 + gateway + Modem
                            // The first channel's modem port is 130 only in the PPP branch.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f121");     //5 S-BUS RS232 + gateway + modem
                        }
                        // Common slot3 writes, with modem2 on 131 because the modem is there.
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");

                        UpdateLabelText("onboardslots", "slot3", 3); // 3 => specific

                        // Second-channel helpers for the modem on port 131.
                        bSuccess &= SetModem22("onboardslots", "slot3", modemParameters);
                        bSuccess &= SetSerialTiming2("onboardslots", "slot3", modemParameters.timing);
						break;
					// Any other modem code, such as 2, 3 or 102, is traced and forces failure. The
					// method does not return here, so the serial section still runs and may still
					// write its settings.
					default:
						Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo,
							string.Format("Info : Invalid Modem port number '{0}'",
							modemParameters.iModemPort.ToString()));
						bSuccess = false;
						break;
				}
			}

			// onboard s-bus
			if (serialParameters.bSerialUsed)
			{
                // S-BUS coded in the first software modem
                if (modemParameters.bModemUsed && (modemParameters.iModemPort == serialParameters.iPort))
                {
                    // The modem and serial S-Bus cannot share one port. In that case the method
                    // returns false at once, the serial settings are not written, and the modem
                    // writes already made above are not undone here.
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo,
                        string.Format("Info : Modem defined on same S-Bus port (port : '{0}').",
                        serialParameters.iPort.ToString()));
                    return false;
                }

                // Serial ports use the same 1xy slot scheme as the modem, plus onboard codes 2 and
                // 3, which the modem switch does not accept.
                switch (serialParameters.iPort)
                {
                    // Write values in the new Xml way for the first S-BUS (VIQC-7877/7876)
					case 0:
						// Enable forwarding for S-Bus rs232
						bSuccess &= DevTool.SetStringProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus", "1");
						// Onboard port 0 needs no module; the S-Bus channel on the RS232 node is
						// enabled and given its timing.
						bSuccess &= SetSerialTiming("onboardcomms", "rs232", serialParameters.timing);
						break;
					// Port 1 can only reach here without a modem on port 1, because equal ports
					// returned above. The module variant depends on whether Bluetooth is on port 1
					// itself.
					case 1:
						// Enable forwarding for S-Bus rs422/485						
						if (IsBluetoothUsedOnPort(bluetoothParameters, 1))
						{
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f160");
						}
						else
						{
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f110");
						}
                        // Enabling and timing are written after placement so that they land in the
                        // module just chosen.
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "enabledserialsbus", "1");
						bSuccess &= SetSerialTiming("onboardslots", "slot0", serialParameters.timing);
						break;
					// The node name "rs485/snet" is passed to DevTool as a single string, like
					// "rs422/rs485" for port 3.
					case 2:
						// Enable forwarding for S-Bus rs485 (snet)
						bSuccess &= DevTool.SetStringProperty("onboardcomms", "rs485/snet", "serialsbus", "enabledserialsbus", "1");
						bSuccess &= SetSerialTiming("onboardcomms", "rs485/snet", serialParameters.timing);
						break;
					case 3:
						// Enable forwarding for S-Bus rs422/rs485												
						bSuccess &= DevTool.SetStringProperty("onboardcomms", "rs422/rs485", "serialsbus", "enabledserialsbus", "1");
						bSuccess &= SetSerialTiming("onboardcomms", "rs422/rs485", serialParameters.timing);
						break;
					// When the modem uses partner port 101, the modem section has already placed
					// the slot0 module and written every port number. Only the enable flag and
					// timing after this block are still needed.
					case 100:
                        if (modemParameters.bModemUsed && (modemParameters.iModemPort == 101))
                        {
                            //Modem not written
                        }
						else
						{
							// The partner port 101 decides the module in this order: Bluetooth,
							// then PPP, then gateway master, then plain. The first three also
							// write the second channel's port numbers; the plain variant leaves
							// them unwritten.
							if (IsBluetoothUsedOnPort(bluetoothParameters, 101))
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f160");    //1(Slot0) S-BUS RS422/RS485 +Bluetooth+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");					
								bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
							}
                            else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 101))
                            {
                                // Only the PPP variant also gets a second modem port, set to 101.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f121");         //1(Slot0) S-BUS RS422/RS485 +Modem+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            }
                            else if (isGatewaySet && (gatewayMasterPort == 101))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f110");         //1(Slot0) S-BUS RS422/RS485 +gateway+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            }
							else
							{
                                // With nothing on 101, only the first channel's S-Bus and gateway
                                // ports are written below.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210");         //1(Slot0) S-BUS RS422/RS485 +S-BUS RS232
							}
                            // The first-channel port numbers are written for every variant placed
                            // in this block, but not when the modem branch was skipped.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");

							UpdateLabelText("onboardslots", "slot0", 0); // 0 => specific					
						}
                        // This runs whether or not the module was placed here, and it enables the
                        // first channel, which owns port 100.
                        bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "enabledserialsbus", "1");
						bSuccess &= SetSerialTiming("onboardslots", "slot0", serialParameters.timing);
						break;
					// When the modem uses partner 100, the modem section already set up slot0, so
					// only the second-channel enable and timing below run. Bluetooth is tested on
					// 101 here, and PPP and the gateway master are tested on 100.
					case 101:
                        if (modemParameters.bModemUsed && (modemParameters.iModemPort == 100))
                        {
                            //Modem not written 
                        }
						else
						{
							if (IsBluetoothUsedOnPort(bluetoothParameters, 101))
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f160");    //1(Slot0) S-BUS RS422/RS485 +Bluetooth+gateway
							}
                            else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 100))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f110");         //1(Slot0) S-BUS RS422/RS485 +Modem+gateway
                                // Both the PPP branch and the final fallback give the first
                                // channel a modem port of 100. The gateway-master branch does not.
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                            }
                            else if (isGatewaySet && (gatewayMasterPort == 100))
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f110");      //1(Slot0) S-BUS RS422/RS485 +gateway
							}
							else
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f110");          //1(Slot0) S-BUS RS422/RS485 +gateway
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
							}
                            // All four S-Bus and gateway port numbers are written, because port
                            // 101 always needs the first channel present as well.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");						
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");

							UpdateLabelText("onboardslots", "slot0", 0); // 0 => specific					
						}
						// The second channel is enabled and timed because the serial S-Bus owns
						// port 101.
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "enabledserialsbus2", "1");
						bSuccess &= SetSerialTiming2("onboardslots", "slot0", serialParameters.timing);
						break;
					// Slot1 counterpart of port 100. If the modem uses 111, module and ports were
					// already written by the modem section.
					case 110:
                        if (modemParameters.bModemUsed && (modemParameters.iModemPort == 111))
                        {
                            //Modem not written
                        }
						else
						{
                            // The partner 111 decides the module by the same precedence:
                            // Bluetooth, PPP, gateway master, plain. The first three also write
                            // the second channel's ports.
                            if (IsBluetoothUsedOnPort(bluetoothParameters, 111))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f160");    //3 S-BUS RS232 +gateway+Bluetooth+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            }
                            else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 111))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f121");         //3 S-BUS RS232 +Modem+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                // A second modem port on 111 is written only when PPP uses it.
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            }
                            else if (isGatewaySet && (gatewayMasterPort == 111))
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f110");    //3 S-BUS RS232 +gateway+gateway+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
							}
							else
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210");     //3 S-BUS RS232 +gateway+S-BUS RS232
							}
                            // The first-channel port numbers for slot1 are written for every
                            // variant placed here.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");						
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        
							UpdateLabelText("onboardslots", "slot1", 1); // 1 => rs 232								
						}
						// This always runs for port 110: enable the first channel and apply its
						// timing.
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "enabledserialsbus", "1");
						bSuccess &= SetSerialTiming("onboardslots", "slot1", serialParameters.timing);
						break;
					// Slot1 counterpart of port 101. Bluetooth is tested on 111, PPP and the
					// gateway master on 110, and the modem section's setup is kept when the modem
					// uses 110.
					case 111:
                        if (modemParameters.bModemUsed && (modemParameters.iModemPort == 110))
                        {
                            //Modem not written
                        }
						else
						{
                            if (IsBluetoothUsedOnPort(bluetoothParameters, 111))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f160");    //3 S-BUS RS232 +Bluetooth+gateway+S-BUS RS232
                            }
                            else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 110))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f110");         //3 S-BUS RS232 +Modem+gateway+S-BUS RS232
                                // Here, and in the fallback below, the first channel gets modem
                                // port 110.
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                            }
                            else if (isGatewaySet && (gatewayMasterPort == 110))
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f110");      //3 S-BUS RS232 +gateway+gateway+S-BUS RS232
							}
							else
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f110");      //3 S-BUS RS232 +gateway+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
							}
                            // All four port numbers are written because the second channel depends
                            // on the first being present.
                            bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");						
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");

							UpdateLabelText("onboardslots", "slot1", 1); // 1 => rs 232					
						}
						// The second channel of slot1 is enabled and timed for port 111.
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "enabledserialsbus2", "1");
						bSuccess &= SetSerialTiming2("onboardslots", "slot1", serialParameters.timing);
						break;
					// Slot2 counterpart of port 100, with partner 121. The block is skipped when
					// the modem already configured slot2 from 121.
					case 120:
                        if (modemParameters.bModemUsed && (modemParameters.iModemPort == 121))
                        {
                            //Modem not written
                        }
						else
						{
                            // The precedence on 121 is Bluetooth, PPP, gateway master, plain. Only
                            // the first three write the second channel's ports.
                            if (IsBluetoothUsedOnPort(bluetoothParameters, 121))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f160");    //4 S-BUS RS232 +gateway+Bluetooth+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            }
                            else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 121))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f121");     //4 S-BUS RS232 +Modem+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                // The second modem port on 121 is written only in the PPP variant.
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            }
							else if (isGatewaySet && (gatewayMasterPort == 121))
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f110");    //4 S-BUS RS232 +gateway+gateway+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
							}
							else
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210");     //4 S-BUS RS232 +gateway+S-BUS RS232
							}

							// The first-channel port numbers for slot2 are written for every
							// variant placed here.
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");						
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
						
							UpdateLabelText("onboardslots", "slot2", 2); // 2 => rs 232					
						}
						// This always runs for port 120: enable the first channel and apply its
						// timing.
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "enabledserialsbus", "1");
						bSuccess &= SetSerialTiming("onboardslots", "slot2", serialParameters.timing);
						break;
					// Slot2 counterpart of port 101. Bluetooth is checked on 121, PPP and the
					// gateway master on 120, and the block is skipped when the modem uses 120.
					case 121:
                        if (modemParameters.bModemUsed && (modemParameters.iModemPort == 120))
                        {
                            //Modem not written
                        }
						else
						{
                            if (IsBluetoothUsedOnPort(bluetoothParameters, 121))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f160");    //4 S-BUS RS232 +Bluetooth+gateway+S-BUS RS232
                            }
                            else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 120))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f110");     //4 S-BUS RS232 +Modem+gateway+S-BUS RS232
                                // The PPP branch and the fallback both give the first channel
                                // modem port 120.
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                            }
							else if (isGatewaySet && (gatewayMasterPort == 120))
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f110");    //4 S-BUS RS232 +gateway+gateway+S-BUS RS232
							}
							else
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f110");    //4 S-BUS RS232 +gateway+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
							}
							// All four port numbers for slot2 are written whenever this block
							// runs.
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");						
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");

							UpdateLabelText("onboardslots", "slot2", 2); // 2 => rs 232					
						}
						// The second channel of slot2 is enabled and timed for port 121.
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "enabledserialsbus2", "1");
						bSuccess &= SetSerialTiming2("onboardslots", "slot2", serialParameters.timing);
						break;
					// Slot3 counterpart of port 100, with partner 131. The block is skipped when
					// the modem already set up slot3 from 131.
					case 130:
                        if (modemParameters.bModemUsed && (modemParameters.iModemPort == 131))
                        {
                            //Modem not written
                        }
						else
						{
							// The precedence on 131 is Bluetooth, PPP, gateway master, plain. Only
							// the first three write second-channel ports.
							if (IsBluetoothUsedOnPort(bluetoothParameters, 131))
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f160");     //5 S-BUS RS232 +gateway+Bluetooth+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");						
								bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
							}
                            else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 131))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f121");      //5 S-BUS RS232 +Modem+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                                // The second modem port on 131 appears only in the PPP variant.
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                            }
							else if (isGatewaySet && (gatewayMasterPort == 131))
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f110");     //5 S-BUS RS232 +gateway+gateway+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");						
								bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
							}
							else
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210");      //5 S-BUS RS232 +gateway+S-BUS RS232
							}
							// The first-channel port numbers for slot3 are written for every
							// variant placed here.
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");						
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");

							UpdateLabelText("onboardslots", "slot3", 3); // 3 => rs 232					
						}
						// This always runs for port 130: enable the first channel and apply its
						// timing.
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "enabledserialsbus", "1");
						bSuccess &= SetSerialTiming("onboardslots", "slot3", serialParameters.timing);
						break;
					// Slot3 counterpart of port 101. Bluetooth is checked on 131, PPP and the
					// gateway master on 130, and the block is skipped when the modem uses 130.
					case 131:
                        if (modemParameters.bModemUsed && (modemParameters.iModemPort == 130))
                        {
                            //Modem not written
                        }
						else
						{
                            if (IsBluetoothUsedOnPort(bluetoothParameters, 131))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f160");     //5 S-BUS RS232 +Bluetooth+gateway+S-BUS RS232
                            }
                            else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 130))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f110");      //5 S-BUS RS232 +Modem+gateway+S-BUS RS232
                                // The PPP branch and the fallback both give the first channel
                                // modem port 130.
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                            }
							else if (isGatewaySet && (gatewayMasterPort == 130))
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f110");     //5 S-BUS RS232 +gateway+gateway+S-BUS RS232
							}
							else
							{
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f110");     //5 S-BUS RS232 +gateway+S-BUS RS232
                                bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
							}
							// All four port numbers for slot3 are written whenever this block
							// runs.
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");					
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");												
							bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");

							UpdateLabelText("onboardslots", "slot3", 3); // 3 => rs 232					
						}
						// The second channel of slot3 is enabled and timed for port 131.
						bSuccess &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "enabledserialsbus2", "1");
						bSuccess &= SetSerialTiming2("onboardslots", "slot3", serialParameters.timing);
						break;
					// Any other serial code, such as 4 or 102, is traced and sets the result to
					// false, replacing whatever the earlier writes had combined.
					default:
						Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo,
							string.Format("Info : Invalid S-Bus port number '{0}'",
							serialParameters.iPort.ToString()));
						bSuccess = false;
						break;
				}
			}
            
			// The result is true only if no modem or serial write reported failure and both port
			// codes were recognised.
			return bSuccess;
		}
	}
}
