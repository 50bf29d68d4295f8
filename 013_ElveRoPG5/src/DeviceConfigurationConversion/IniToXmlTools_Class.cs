/*
 * Converts serial S-Bus, modem and S-Bus gateway settings read from an INI configuration into
 * string properties of a device XML configuration, with one Set method per controller family. Each
 * Set method reads its parameters first (GetSerialSBUSParameters and GetModemParameters, or
 * GetSBusGatewayInfos built on iniConfig). It then switches on the port number, places a comms
 * module into a slot through objectManager where needed, and writes properties with
 * DevTool.SetStringProperty and SetSerialTiming or SetSerialTiming2. Every write result is AND-ed
 * into one bool, so a single failed write makes the method return false while the remaining writes
 * still run. An unrecognised port number traces an info message and returns false. The static
 * members iniConfig, objectManager and pcdConfig are shared state that is read here but never
 * assigned.
 */
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
    public static partial class IniToXmlTools
    {
        /// <summary>
        /// Configures the first serial port as either a modem or an S-Bus slave port, picking the
        /// slot from the serial port number. Returns true when nothing has to be configured.
        /// Returns false when the port number is unknown or any property write fails.
        /// </summary>
        public static bool SetSBUSPGUAndModem_PCS1Cxxx()
        {
            // Both parameter sets are read up front because the switch below needs the serial port
            // number even when only the modem is in use.
            SerialSBusParameters serialSBUSParameters = GetSerialSBUSParameters();
            ModemParameters modemParameters = GetModemParameters();

            // Returns early only when neither feature is enabled. If either one is enabled, the
            // switch below runs.
            if((serialSBUSParameters.bSerialUsed == false) && (modemParameters.bModemUsed == false))
            {
                // Nothing to configure for this port, return successfully
                return true;
            }

            // Starts true so the compound &= assignments below act as "all succeeded". Each `&=`
            // evaluates its right side, so a failed SetModem does not stop SetSerialTiming from
            // running.
            bool bResultOK = true;
            // The branch is chosen by the serial S-Bus port, not by the modem port. A modem is
            // therefore only configured when serialSBUSParameters.iPort is 0 or 1 and iModemPort
            // equals that same value. For example, iPort 0 with bModemUsed true and iModemPort 1
            // falls into the mismatch branch and returns false.
            switch(serialSBUSParameters.iPort)
            {
                // Serial port 1 : PGU / Programming port
                case 0:
                    // On port 0 the modem takes precedence: when bModemUsed is true, no S-Bus
                    // enable flag is written for rs232pgu.
                    if(modemParameters.bModemUsed == true)
                    {
                        // PGU Port is used as modem
                        if(modemParameters.iModemPort == 0)
                        {
                            // The modem settings and its timing go to the same
                            // onboardcomms/rs232pgu slot. Each result is AND-ed so both calls
                            // always run.
                            bResultOK &= (SetModem("onboardcomms", "rs232pgu", modemParameters));
                            // Configure modem to include timing configuration
                            bResultOK &= (SetSerialTiming("onboardcomms", "rs232pgu", modemParameters.timing));
                        }
                        else
                        {
                            // The message is written only when the TraceInfo switch is on. The
                            // failure result below is set in every case.
                            System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid Modem port number '{0}'", modemParameters.iModemPort.ToString()));
                            // Plain assignment rather than &=, because nothing else has run in
                            // this branch yet.
                            bResultOK = false;
                        }
                    }
                    else
                    {
                        // PGU used as S-Bus port
                        bResultOK &= (DevTool.SetStringProperty("onboardcomms", "rs232pgu", "serialsbus", "enabledserialsbus", "1"));
                        // Configure S-Bus port to include timing configuration
                        bResultOK &= (SetSerialTiming("onboardcomms", "rs232pgu", serialSBUSParameters.timing));
                    }
                    // Ends the port 0 handling. No module is placed for rs232pgu because it is
                    // addressed directly as an on-board slot.
                    break;
                // Optional socket 1
                case 1:
                    // Socket A is the only slot in this method that receives a module. The modem
                    // case and the S-Bus case each insert a different module before writing their
                    // properties.
                    if(modemParameters.bModemUsed == true)
                    {
                        // Socket A is used as modem
                        if(modemParameters.iModemPort == 1)
                        {
                            // The module is set first. The SetModem and SetSerialTiming writes
                            // that follow address the same onboardcomms/socketA slot.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f120");

                            // Same pair of calls as for the port 0 modem, but directed at socketA.
                            bResultOK &= (SetModem("onboardcomms", "socketA", modemParameters));
                            // Configure modem to include timing configuration
                            bResultOK &= (SetSerialTiming("onboardcomms", "socketA", modemParameters.timing));
                        }
                        else
                        {
                            // Reached when the serial port is 1 but the modem is configured for a
                            // different port number.
                            System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid Modem port number '{0}'", modemParameters.iModemPort.ToString()));
                            bResultOK = false;
                        }
                    }
                    else
                    {
                        // Set module
                       objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");

                        // Socket A is used as RS-232 port
                        bResultOK &= (DevTool.SetStringProperty("onboardcomms", "socketA", "serialsbus", "enabledserialsbus", "1"));
                        // Configure S-Bus port to include timing configuration
                        bResultOK &= (SetSerialTiming("onboardcomms", "socketA", serialSBUSParameters.timing));
                    }
                    // Ends the socket A handling. In the S-Bus branch a different module is placed
                    // before the enable flag and timing are written.
                    break;
                // Cases 2 and 3 do not consult modemParameters, so a modem flag does not change
                // what is written for these ports.
                case 2:
                    // Socket B1 is used as RS-232 port
                    bResultOK &= (DevTool.SetStringProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus", "1"));
                    // Configure S-Bus port to include timing configuration
                    bResultOK &= (SetSerialTiming("onboardcomms", "rs232", serialSBUSParameters.timing));
                    break;
                // Same pattern as case 2, but writing to the on-board rs485 slot.
                case 3:
                    // Socket B2 is used as RS-485 port
                    bResultOK &= (DevTool.SetStringProperty("onboardcomms", "rs485", "serialsbus", "enabledserialsbus", "1"));
                    // Configure S-Bus port to include timing configuration
                    bResultOK &= (SetSerialTiming("onboardcomms", "rs485", serialSBUSParameters.timing));
                    break;
                // Any port outside 0 to 3 lands here, including negative values.
                default:
                    // The trace shows the raw iPort value so an out-of-range port can be spotted
                    // in the log.
                    System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus port number '{0}'", serialSBUSParameters.iPort.ToString()));
                    bResultOK = false;
                    break;
            }

            // True only if the early return was not taken and every AND-ed write in the chosen
            // case succeeded.
            return (bResultOK);
        }

        /// <summary>
        /// Reads the SbusGateway section of the INI file into a SerialGatewayParameters value. All
        /// fields except the port are kept as raw strings, with no parsing or range checks. The
        /// gateway Set methods below use its iPort to select the slot and pass its strings on
        /// unchanged.
        /// </summary>
        public static SerialGatewayParameters GetSBusGatewayInfos()
        {
            // A new instance is created on each call, so callers never share gateway parameters
            // with each other.
            SerialGatewayParameters serialGatewayParameters = new SerialGatewayParameters();

            // The master port number comes from GetGatewayMasterPort rather than being read
            // directly here. Every gateway switch below branches on this value.
            serialGatewayParameters.iPort = GetGatewayMasterPort();

            // The five timing values are copied unchanged and later handed as a group to
            // SetSerialTiming or SetSerialTiming2.
            serialGatewayParameters.timing.sBaudRate = iniConfig.GetValue("SbusGateway", "BaudRate");
            serialGatewayParameters.timing.sMode = iniConfig.GetValue("SbusGateway", "Mode");
            serialGatewayParameters.timing.sTsDelay = iniConfig.GetValue("SbusGateway", "TsDelay");
            serialGatewayParameters.timing.sTnDelay = iniConfig.GetValue("SbusGateway", "TnDelay");
            serialGatewayParameters.timing.sTimeout = iniConfig.GetValue("SbusGateway", "Timeout");

            // No mapping
            serialGatewayParameters.sBreakLength = iniConfig.GetValue("SbusGateway", "BreakLength");
            // The station range is later written out as the first and last station by the
            // SetSerialGateway variants.
            serialGatewayParameters.sFromStn = iniConfig.GetValue("SbusGateway", "FromStn");
            serialGatewayParameters.sToStn = iniConfig.GetValue("SbusGateway", "ToStn");

            // The value is returned fully populated whether or not the gateway is enabled. The
            // callers check GatewayUsed before calling this method.
            return (serialGatewayParameters);
        }

        /// <summary>
        /// Enables the gateway and writes its station range into the first-channel
        /// "gatewayserialsbus" group of the given slot. Returns false if any of the three writes
        /// fails. Timing and break length are not written here.
        /// </summary>
        public static bool SetSerialGateway(string sSlotCat, string sSlot, SerialGatewayParameters serialGatewayParameters)
        {
            bool bResultOK;

            // Plain assignment starts the chain, and the two &= lines after it still run even if
            // this write fails.
            bResultOK = DevTool.SetStringProperty(sSlotCat, sSlot, "gatewayserialsbus", "enabledgatewayserialsbus", "1");
            bResultOK &= DevTool.SetStringProperty(sSlotCat, sSlot, "gatewayserialsbus", "firststnserialsbus", serialGatewayParameters.sFromStn);
            bResultOK &= DevTool.SetStringProperty(sSlotCat, sSlot, "gatewayserialsbus", "laststnserialsbus", serialGatewayParameters.sToStn);

            return (bResultOK);
        }

        /// <summary>
        /// Writes to the second-channel group "gatewayserialsbus2" but uses the first-channel
        /// property names, which have no "2" suffix.
        /// </summary>
        public static bool SetSerialGateway2(string sSlotCat, string sSlot, SerialGatewayParameters serialGatewayParameters)
        {
            bool bResultOK;

            // Only the group name differs from SetSerialGateway. The property keys are the same.
            bResultOK = DevTool.SetStringProperty(sSlotCat, sSlot, "gatewayserialsbus2", "enabledgatewayserialsbus", "1");
            bResultOK &= DevTool.SetStringProperty(sSlotCat, sSlot, "gatewayserialsbus2", "firststnserialsbus", serialGatewayParameters.sFromStn);
            bResultOK &= DevTool.SetStringProperty(sSlotCat, sSlot, "gatewayserialsbus2", "laststnserialsbus", serialGatewayParameters.sToStn);

            return (bResultOK);
        }

        /// <summary>
        /// Writes to the second-channel group with the "2"-suffixed property names. The second-port
        /// cases 101 and 111 below use this method together with SetSerialTiming2.
        /// </summary>
        public static bool SetSerialGateway22(string sSlotCat, string sSlot, SerialGatewayParameters serialGatewayParameters)
        {
            bool bResultOK;

            // Here both the group name and each property name carry the "2" suffix, matching the
            // keys written for the second channel elsewhere in this class.
            bResultOK = DevTool.SetStringProperty(sSlotCat, sSlot, "gatewayserialsbus2", "enabledgatewayserialsbus2", "1");
            bResultOK &= DevTool.SetStringProperty(sSlotCat, sSlot, "gatewayserialsbus2", "firststnserialsbus2", serialGatewayParameters.sFromStn);
            bResultOK &= DevTool.SetStringProperty(sSlotCat, sSlot, "gatewayserialsbus2", "laststnserialsbus2", serialGatewayParameters.sToStn);

            return (bResultOK);
        }

        // PCD1M110 : Gateway port connected to S-Bus is either flexible RS-232 (PGU) or RS-485 (Combo socket) : PGU can't be used for programming when S-Bus gateway is used?!?
        // Embedded RS-485 is not a good choice (too noisy)
        public static bool SetSBusGateway_PCD1M110()
        {
            // Only the exact string "1" enables the gateway. Any other value, such as "0", "true"
            // or " 1", makes the method return true without writing anything.
            if (iniConfig.GetValue("SbusGateway", "GatewayUsed") != "1")
            {
                // Nothing to configure for this port, return successfully
                return (true);
            }

            // Read only after the enable check, so the INI values are not touched when the gateway
            // is off.
            SerialGatewayParameters serialGatewayParameters = GetSBusGatewayInfos();

            bool bResultOK;
            // This family supports two master ports: 0 maps to the on-board rs232 slot and 1 maps
            // to the on-board rs485 slot. No module is placed in either case.
            switch (serialGatewayParameters.iPort)
            {
                case 0:
                    // Plain assignment starts the result chain, because the switch is the first
                    // thing that sets bResultOK.
                    bResultOK = DevTool.SetStringProperty("onboardcomms", "rs232", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    // The break length is written separately into the "timingserialsbus" group.
                    // The SetSerialTiming call after it handles the other timing fields.
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "rs232", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);

                    // Timing goes to the same slot as the gateway flag, so both describe one
                    // physical port.
                    bResultOK &= (SetSerialTiming("onboardcomms", "rs232", serialGatewayParameters.timing));
                    break;
                case 1:
                    // Same three writes as case 0, retargeted to the rs485 slot.
                    bResultOK = DevTool.SetStringProperty("onboardcomms", "rs485", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "rs485", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);

                    bResultOK &= (SetSerialTiming("onboardcomms", "rs485", serialGatewayParameters.timing));
                    break;
                default:
                    // Reached for any iPort other than 0 or 1.
                    System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus gateway port number '{0}'", serialGatewayParameters.iPort.ToString()));
                    bResultOK = false;
                    break;
            }

            // Returns true only when a known port was selected and all three writes in that case
            // succeeded.
            return (bResultOK);
        }

        // PCD1M1x0
        public static bool SetSBusGateway_PCD1M1xx()
        {
            // Same guard as the other gateway methods: return true unless GatewayUsed is exactly
            // "1".
            if (iniConfig.GetValue("SbusGateway", "GatewayUsed") != "1")
            {
                // Nothing to configure for this port, return successfully
                return (true);
            }

            // Gateway parameters are read only once the gateway is known to be enabled.
            SerialGatewayParameters serialGatewayParameters = GetSBusGatewayInfos();

            bool bResultOK;
            // Port 0 uses the on-board rs232 slot. Port 1 uses socket A after a module is placed
            // there.
            switch (serialGatewayParameters.iPort)
            {
                // Identical to port 0 of SetSBusGateway_PCD1M110.
                case 0:
                    bResultOK = DevTool.SetStringProperty("onboardcomms", "rs232", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "rs232", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);

                    bResultOK &= (SetSerialTiming("onboardcomms", "rs232", serialGatewayParameters.timing));
                    break;
                case 1:
                    // The module is set without checking what socket A already holds, unlike the
                    // slot cases in SetSBusGateway_PCD2M1x0 and later methods, which only fill an
                    // empty slot.
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");

                    bResultOK = DevTool.SetStringProperty("onboardcomms", "socketA", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketA", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);

                    bResultOK &= (SetSerialTiming("onboardcomms", "socketA", serialGatewayParameters.timing));
                    break;
                // Any value other than 0 or 1 fails with a trace.
                default:
                    System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus gateway port number '{0}'", serialGatewayParameters.iPort.ToString()));
                    bResultOK = false;
                    break;
            }

            return (bResultOK);
        }

        // PCD1M2x0, PCD1FC110, PCD1FC150, PCD1FC160, PCD1FC200, PCD1FC220
        // PCD1M2x0 is already configured (with MMI wizard by default), just have to fill configuration block for gateway...
        public static bool SetSBusGateway_PCD1M2xx0()
        {
            // Configures the gateway on an on-board serial slot, socket A, or one of two on-board
            // slots that hold two-port modules. When an on-board slot is still empty, the module
            // is chosen by looking at the Bluetooth and PPP settings, and port numbers are
            // assigned to it. The gateway properties and timing are always written afterwards,
            // whether or not the module was inserted here.
            if (iniConfig.GetValue("SbusGateway", "GatewayUsed") != "1")
            {
                // Nothing to configure for this port, return successfully
                return (true);
            }

            // Gateway parameters are read only after the GatewayUsed check above has passed.
            SerialGatewayParameters serialGatewayParameters = GetSBusGatewayInfos();
            // PPP and Bluetooth settings are read only to decide which module goes into an empty
            // slot. They are not otherwise written by this method.
            PPPParameters pppParameters = GetPPPParameters();
            // pcdConfig is passed in explicitly here, while GetPPPParameters takes no argument.
            BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);

            // Starts true because every case below uses &=.
            bool bResultOK = true;
            // Ports 100 and 101 are the two channels of on-board slot 0, and ports 110 and 111 are
            // the two channels of slot 1. This follows from the port strings each case writes.
            switch (serialGatewayParameters.iPort)
            {
                case 0:
                    // For the on-board "snet" slot, the station range and enable flag are written
                    // by SetSerialGateway, and timing is written into the same slot. No break
                    // length is written.
                    bResultOK &= SetSerialGateway("onboardcomms", "snet", serialGatewayParameters);
                    bResultOK &= (SetSerialTiming("onboardcomms", "snet", serialGatewayParameters.timing));
                    break;
                case 1:
                    // When Bluetooth is used on port 1, a different socket A module is placed than
                    // for plain serial use. The gateway writes that follow are the same in both
                    // cases.
                    if(IsBluetoothUsedOnPort(bluetoothParameters, 1) == true)
                    {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f160");
                    }
                    else
                    {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");
                    }

                    // Written to socket A after the module placement above.
                    bResultOK &= SetSerialGateway("onboardcomms", "socketA", serialGatewayParameters);
                    bResultOK &= (SetSerialTiming("onboardcomms", "socketA", serialGatewayParameters.timing));
                    break;
                case 100:
                    // A module is inserted and port numbers are assigned only when slot0 reports
                    // no contents (null or empty). A slot that is already filled keeps its module
                    // and port settings.
                    if(string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")) == true)
                    {
                        // The second channel of slot0 (port 101) decides the module. Bluetooth is
                        // checked first, then PPP, then the plain module is used.
                        if(IsBluetoothUsedOnPort(bluetoothParameters, 101) == true)
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2100f160");
                            // The Bluetooth variant also gets its second-channel port (101) on
                            // both the serial and the gateway second-channel groups.
                            bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port", "101");
                            bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        }
                        else if((pppParameters.bPPPUsed == true) && (pppParameters.iPPPPort == 101))
                        {
                            // PPP on port 101 selects the modem-capable variant. It additionally
                            // writes portmodem2 = 101 so the second channel is bound for the
                            // modem.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2100f121");
                            bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port", "101");
                            bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                            bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        }
                        else
                        {
                            // Neither Bluetooth nor PPP uses port 101, so the plain module is
                            // placed and no second-channel port is written.
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2100");
                        }

                        // Whichever module was chosen, the first channel is numbered 100 on both
                        // the serial and the gateway groups.
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        // The label is refreshed only after a new module was placed. The index 0
                        // matches slot0.
                        UpdateLabelText("onboardslots", "slot0", 0);
                    }

                    // Runs whether or not the slot was filled just now. The gateway uses the
                    // first-channel group because port 100 is channel one.
                    bResultOK &= SetSerialGateway("onboardslots", "slot0", serialGatewayParameters);
                    bResultOK &= (SetSerialTiming("onboardslots", "slot0", serialGatewayParameters.timing));
                    break;
                // Port 101 is the second channel of slot0, so the gateway goes into the
                // "2"-suffixed groups.
                case 101:
                    // The same empty-slot test as case 100. Only an empty slot0 gets a new module
                    // and port assignments.
                    if(string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")) == true)
                    {
                        // Bluetooth on port 101 picks its own module variant. Otherwise the module
                        // string set in the next two branches is the same whether or not PPP is on
                        // port 100.
                        if(IsBluetoothUsedOnPort(bluetoothParameters, 101) == true)
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f160");
                        }
                        else if((pppParameters.bPPPUsed == true) && (pppParameters.iPPPPort == 100))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f110");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f110");
                        }

                        // Both channels are numbered here: 100 for serial, modem and gateway on
                        // channel one, and 101 for serial and gateway on channel two.
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        // The second-channel serial port key is "port2" here, whereas case 100
                        // writes "port" into the "serialsbus2" group.
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        UpdateLabelText("onboardslots", "slot0", 0);
                    }

                    // SetSerialGateway22 and SetSerialTiming2 put the station range, enable flag
                    // and timing into the second-channel property names that match port 101.
                    bResultOK &= SetSerialGateway22("onboardslots", "slot0", serialGatewayParameters);
                    bResultOK &= (SetSerialTiming2("onboardslots", "slot0", serialGatewayParameters.timing));
                    break;
                // Mirrors case 100, with slot1 in place of slot0 and ports 110/111 in place of
                // 100/101.
                case 110:
                    // The module and port settings are written only when slot1 is empty.
                    if(string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1")) == true)
                    {
                        // Bluetooth on the second channel (111) is checked before PPP, which is
                        // the same order as in case 100.
                        if(IsBluetoothUsedOnPort(bluetoothParameters, 111) == true)
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2100f160");
                            bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port", "111");
                            bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        }
                        else if((pppParameters.bPPPUsed == true) && (pppParameters.iPPPPort == 111))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2100f121");
                            bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port", "111");
                            bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                            bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2100");
                        }

                        // The first channel of slot1 is numbered 110 on both the serial and the
                        // gateway groups.
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        UpdateLabelText("onboardslots", "slot1", 1);
                    }

                    // The gateway is always written into slot1's first-channel groups, even when
                    // slot1 already had a module.
                    bResultOK &= SetSerialGateway("onboardslots", "slot1", serialGatewayParameters);
                    bResultOK &= (SetSerialTiming("onboardslots", "slot1", serialGatewayParameters.timing));
                    break;
                // Mirrors case 101 for slot1: the second channel 111 gets the gateway, while
                // channels 110 and 111 are both numbered if the slot is new.
                case 111:
                    // An occupied slot1 is left as it is, and only the gateway and timing writes
                    // below run.
                    if(string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1")) == true)
                    {
                        if(IsBluetoothUsedOnPort(bluetoothParameters, 111) == true)
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f160");
                        }
                        else if((pppParameters.bPPPUsed == true) && (pppParameters.iPPPPort == 110))
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f110");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f110");
                        }

                        // Assigns ports 110 and 111 across the serial, modem and gateway groups,
                        // matching the layout written for slot0 in case 101.
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        bResultOK &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        UpdateLabelText("onboardslots", "slot1", 1);
                    }

                    // The second-channel writers are used because port 111 is the second channel.
                    bResultOK &= SetSerialGateway22("onboardslots", "slot1", serialGatewayParameters);
                    bResultOK &= (SetSerialTiming2("onboardslots", "slot1", serialGatewayParameters.timing));
                    break;
                // Ports other than 0, 1, 100, 101, 110 and 111 are rejected here.
                default:
                    System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus port number '{0}'", serialGatewayParameters.iPort.ToString()));
                    bResultOK = false;
                    break;
            }

            return (bResultOK);
        }

        // PCD2M110
        public static bool SetSBusGateway_PCD2M110()
        {
            // Same GatewayUsed guard as the other gateway methods.
            if (iniConfig.GetValue("SbusGateway", "GatewayUsed") != "1")
            {
                // Nothing to configure for this port, return successfully
                return (true);
            }

            // Read only after the GatewayUsed check has passed.
            SerialGatewayParameters serialGatewayParameters = GetSBusGatewayInfos();

            bool bResultOK;
            // Port 0 is the combined on-board rs232rs485 slot. Port 1 is socket A with a module
            // placed unconditionally.
            switch (serialGatewayParameters.iPort)
            {
                case 0:
                    // On-board RS-232 is used as RS-232
                    bResultOK = DevTool.SetStringProperty("onboardcomms", "rs232rs485", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    // The break length goes into the timing group of the same rs232rs485 slot that
                    // received the enable flag.
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "rs232rs485", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);
                    bResultOK &= (SetSerialTiming("onboardcomms", "rs232rs485", serialGatewayParameters.timing));
                    break;

                // The same socket A handling as in SetSBusGateway_PCD1M1xx.
                case 1:
                    // Socket A is overwritten with this module without checking what it held
                    // before.
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");

                    bResultOK = DevTool.SetStringProperty("onboardcomms", "socketA", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketA", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);
                    bResultOK &= (SetSerialTiming("onboardcomms", "socketA", serialGatewayParameters.timing));
                    break;

                default:
                    System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus port number '{0}'", serialGatewayParameters.iPort.ToString()));
                    bResultOK = false;
                    break;
            }

            return (bResultOK);
        }

        // PCD2M1x0, PCD2F521, PCD2F522, PCD2F550, PCD2F551, PCD7FC110
        public static bool SetSBusGateway_PCD2M1x0()
        {
            // Returns true without changes unless GatewayUsed is exactly "1".
            if (iniConfig.GetValue("SbusGateway", "GatewayUsed") != "1")
            {
                // Nothing to configure for this port, return successfully
                return (true);
            }

            SerialGatewayParameters serialGatewayParameters = GetSBusGatewayInfos();

            bool bResultOK;
            // Extends SetSBusGateway_PCD2M110 with ports 2 and 3, the two channels of socket B1.
            switch (serialGatewayParameters.iPort)
            {
                case 0:
                    // On-board RS-232 is used as RS-232
                    bResultOK = DevTool.SetStringProperty("onboardcomms", "rs232rs485", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "rs232rs485", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);
                    bResultOK &= (SetSerialTiming("onboardcomms", "rs232rs485", serialGatewayParameters.timing));
                    break;

                case 1:
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");

                    bResultOK = DevTool.SetStringProperty("onboardcomms", "socketA", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketA", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);
                    bResultOK &= (SetSerialTiming("onboardcomms", "socketA", serialGatewayParameters.timing));
                    break;

                // Port 2 is the first channel of socket B1.
                case 2:
                    // A module is placed in socket B1 only when it is empty, so a module already
                    // configured there is kept.
                    if(string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketB1")) == true)
                    {
                        // The placed module is the same for ports 2 and 3. Either case may be the
                        // one that fills the empty socket.
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f520");
                    }

                    bResultOK = DevTool.SetStringProperty("onboardcomms", "socketB1", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB1", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);
                    bResultOK &= (SetSerialTiming("onboardcomms", "socketB1", serialGatewayParameters.timing));
                    break;

                // Port 3 is the second channel of socket B1.
                case 3:
                    if(string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketB1")) == true)
                    {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f520");
                    }

                    // All the keys here carry the "2" suffix, and timing goes through
                    // SetSerialTiming2 so it reaches the second-channel timing group.
                    bResultOK = DevTool.SetStringProperty("onboardcomms", "socketB1", "gatewayserialsbus2", "enabledgatewayserialsbus2", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB1", "timingserialsbus2", "breaklength2", serialGatewayParameters.sBreakLength);
                    // Breaklength2 above and SetSerialTiming2 here both target the second-channel
                    // timing of socketB1.
                    bResultOK &= (SetSerialTiming2("onboardcomms", "socketB1", serialGatewayParameters.timing));
                    break;

                default:
                    System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus gateway port number '{0}'", serialGatewayParameters.iPort.ToString()));
                    bResultOK = false;
                    break;
            }

            return (bResultOK);
        }

        // PCD2M170, PCD2M171, PCD2F521, PCD2F522, PCD2F550, PCD2F551, PCD7FC110
        // PCD2F521, PCD2F522, PCD2F550, PCD2F551, PCD7FC120 have an alternate 'fixed RS-485' usage on on-board master port (not implemented)
        public static bool SetSBusGateway_PCD2M170()
        {
            // The usual guard: any GatewayUsed value other than "1" means success with nothing
            // written.
            if (iniConfig.GetValue("SbusGateway", "GatewayUsed") != "1")
            {
                // Nothing to configure for this port, return successfully
                return (true);
            }

            // Read only once the gateway is known to be enabled.
            SerialGatewayParameters serialGatewayParameters = GetSBusGatewayInfos();

            // Initialised to true because cases 4 and 5 only assign it inside the empty-slot
            // block. When socket B2 is already filled, the later &= writes build on this initial
            // true.
            bool bResultOK = true;
            // Supports six master ports: 0 on-board rs232, 1 socket A, 2 and 3 the channels of
            // socket B1, and 4 and 5 the channels of socket B2.
            switch (serialGatewayParameters.iPort)
            {
                // This case writes the same three properties as port 0 of SetSBusGateway_PCD1M110.
                case 0:
                    // Onboard RS-232 (programming port)
                    bResultOK = DevTool.SetStringProperty("onboardcomms", "rs232", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "rs232", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);

                    bResultOK &= (SetSerialTiming("onboardcomms", "rs232", serialGatewayParameters.timing));
                    break;

                // Socket A is filled with the module unconditionally before the gateway writes.
                case 1:
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");

                    bResultOK = DevTool.SetStringProperty("onboardcomms", "socketA", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketA", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);

                    bResultOK &= (SetSerialTiming("onboardcomms", "socketA", serialGatewayParameters.timing));
                    break;

                // Port 2 uses the first channel of socket B1, and a module is placed only if the
                // socket is empty.
                case 2:
                    if(string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketB1")) == true)
                    {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f520");
                    }

                    bResultOK = DevTool.SetStringProperty("onboardcomms", "socketB1", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB1", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);

                    bResultOK &= (SetSerialTiming("onboardcomms", "socketB1", serialGatewayParameters.timing));
                    break;

                // Port 3 uses socket B1's second-channel groups and SetSerialTiming2.
                case 3:
                    if(string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketB1")) == true)
                    {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f520");
                    }

                    bResultOK = DevTool.SetStringProperty("onboardcomms", "socketB1", "gatewayserialsbus2", "enabledgatewayserialsbus2", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB1", "timingserialsbus2", "breaklength2", serialGatewayParameters.sBreakLength);

                    bResultOK &= (SetSerialTiming2("onboardcomms", "socketB1", serialGatewayParameters.timing));
                    break;

                // Port 4 is the first channel of socket B2. When the socket is empty, the module
                // is inserted and both channels are numbered (4 and 5) before the gateway is
                // enabled.
                case 4:
                    // Port numbers are written only together with a newly placed module. An
                    // existing module in socket B2 keeps its own port settings.
                    if(string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketB2")) == true)
                    {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd2.commsmodule.pcd2f520");
                        // Assignment rather than &=, which is equivalent here because bResultOK is
                        // still true at this point.
                        bResultOK = DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus", "port", "4");
                        bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus", "portgateway", "4");
                        bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus2", "port2", "5");
                        bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus2", "portgateway2", "5");
                    }

                    // Runs in both paths. It either continues the chain from the port writes above
                    // or starts from the initial true.
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB2", "timingserialsbus", "breaklength", serialGatewayParameters.sBreakLength);

                    bResultOK &= (SetSerialTiming("onboardcomms", "socketB2", serialGatewayParameters.timing));
                    break;

                // Port 5 is the second channel of socket B2. The empty-slot block is the same as
                // for port 4, so either port can be the one that sets up the module.
                case 5:
                    // The same setup as case 4: the module is placed and ports 4 and 5 are
                    // assigned on both channels.
                    if(string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketB2")) == true)
                    {
                        objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd2.commsmodule.pcd2f520");
                        bResultOK = DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus", "port", "4");
                        bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus", "portgateway", "4");
                        bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus2", "port2", "5");
                        bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus2", "portgateway2", "5");
                    }

                    // Only the second-channel enable flag and break length are written, followed
                    // by second-channel timing.
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus2", "enabledgatewayserialsbus2", "1");
                    bResultOK &= DevTool.SetStringProperty("onboardcomms", "socketB2", "timingserialsbus2", "breaklength2", serialGatewayParameters.sBreakLength);

                    bResultOK &= (SetSerialTiming2("onboardcomms", "socketB2", serialGatewayParameters.timing));
                    break;

                // Any port outside 0 to 5 is rejected with a trace and a false result.
                default:
                    System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus port number '{0}'", serialGatewayParameters.iPort.ToString()));
                    bResultOK = false;
                    break;
            }

            return (bResultOK);
        }
    }
}
