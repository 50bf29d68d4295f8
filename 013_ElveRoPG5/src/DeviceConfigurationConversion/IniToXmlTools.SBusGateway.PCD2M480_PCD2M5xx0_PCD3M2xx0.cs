/*
 * Converts the S-Bus gateway settings from the ini configuration into slot and port objects of the
 * device configuration, with one public method for each of four controller variants. Each method
 * checks the SbusGateway/GatewayUsed ini key, reads the gateway parameters and switches on their
 * port number to pick the onboard port, socket or slot that carries the gateway. For sockets and
 * slots it may first place a communication module and number its ports, then hands that location
 * to the shared gateway and timing setters. Every step's result is AND-ed into one flag, so the
 * caller learns whether any step failed while the later steps still run.
 */
using System.Diagnostics;
using System.Windows.Forms;
using ElveRo.PG5;			// Common classes
using ElveRo.PG5.IniHandler;		// Classes for handling of ini files
using ElveRo.PG5.XMLTools;			// Classes for xml manipulation
using ElveRo.PG5.XmlTemplateManager;
using TabPage = System.Windows.Forms.TabPage;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
	public static partial class IniToXmlTools
	{

		#region "Active Slots Methods"

		/// <summary>
		/// Port mapping here: 0 is onboard rs232, 1 is socket A, 2 and 3 are socket B1, 4 and 5 are
		/// socket B2, and 6 is onboard rs485. Ports 3 and 5 go through the second-port setters. Any
		/// other value traces a message and returns false.
		/// </summary>
		public static bool SetSBusGateway_PCD2M480()
		{
			// A disabled or missing gateway is not an error. Anything but the exact string "1"
			// ends the method with true and leaves the configuration untouched.
			if (iniConfig.GetValue("SbusGateway","GatewayUsed") != "1")
			{
				return true;
			}
			// Parameters are read only once gateway use is confirmed. Their iPort value drives the
			// switch, and their timing part goes to the timing setter.
			SerialGatewayParameters parameters = GetSBusGatewayInfos(); 
			// bReturn starts true and each step is folded in with &=, which on bool does not
			// short-circuit. Every later step still runs after one fails, and the method returns
			// false if any step returned false.
			bool bReturn = true;
             switch (parameters.iPort)
            {
                case 0:
					{ // Default configuration
						// The onboard rs232 port needs no module, so gateway and timing are
						// applied to it directly.
						bReturn &= SetSerialGateway("onboardcomms","rs232",parameters);
						bReturn &= SetSerialTiming("onboardcomms","rs232",parameters.timing);
						break;
					}
                case 1:
					{ // Slot A RS-232
						// Socket A receives the pcd7f110 module whatever it already holds, before
						// the gateway is set on it.
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms","socketA"), "pcd7.commsmodule.pcd7f110");
						bReturn &= SetSerialGateway("onboardcomms","socketA",parameters);
						bReturn &= SetSerialTiming("onboardcomms","socketA",parameters.timing);
						break;
					}
				case 2:
					{ // Slot B RS-232
						// Socket B1 is filled only when empty, so a module already present is kept
						// and only receives the gateway and timing settings.
						if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketB1")))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f520");
						}
						bReturn &= SetSerialGateway("onboardcomms","socketB1",parameters);
						bReturn &= SetSerialTiming("onboardcomms","socketB1",parameters.timing);						
						break;
					}
				case 3:
					{ // Slot B RS-485 2-port
						if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketB1")))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f520");
						}	
						// Port 3 uses the same socket as port 2 but calls SetSerialGateway22 and
						// SetSerialTiming2. This file uses that pair wherever the gateway sits on
						// a module's second port.
						bReturn &= SetSerialGateway22("onboardcomms","socketB1",parameters);
						bReturn &= SetSerialTiming2("onboardcomms","socketB1",parameters.timing);
						break;
					}
				case 4:
					{ // Slot B RS-485 2-port as Dual Sbus
						// Socket B2 holds a two-port module. When it is newly placed, its first
						// port gets number 4 and its second port 5, each for both the S-Bus and
						// the gateway property.
						if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketB2")))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd2.commsmodule.pcd2f520");
							// In this case the four property writes do not feed the returned flag;
							// only the gateway and timing calls below decide it.
							DevTool.SetStringProperty("onboardcomms", "socketB2","serialsbus","port","4");
							DevTool.SetStringProperty("onboardcomms", "socketB2","gatewayserialsbus","portgateway","4");
							DevTool.SetStringProperty("onboardcomms", "socketB2","serialsbus2","port2","5");
							DevTool.SetStringProperty("onboardcomms", "socketB2","gatewayserialsbus2","portgateway2","5");
						}
						// Port 4 applies the gateway through the first-port setters on socket B2,
						// while port 5 uses the second-port pair on the same socket.
						bReturn &= SetSerialGateway("onboardcomms","socketB2",parameters);
						bReturn &= SetSerialTiming("onboardcomms","socketB2",parameters.timing);
						break;
					}
				case 5:
					{ // Slot B RS-485 2-port as Dual Sbus
						if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketB2")))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd2.commsmodule.pcd2f520");
							// Same numbering as port 4 (first port 4, second port 5), but here
							// each write's result also feeds the returned flag.
							bReturn &= DevTool.SetStringProperty("onboardcomms", "socketB2","serialsbus","port","4");
							bReturn &= DevTool.SetStringProperty("onboardcomms", "socketB2","gatewayserialsbus","portgateway","4");
							bReturn &= DevTool.SetStringProperty("onboardcomms", "socketB2","serialsbus2","port2","5");
							bReturn &= DevTool.SetStringProperty("onboardcomms", "socketB2","gatewayserialsbus2","portgateway2","5");
						}
						bReturn &= SetSerialGateway22("onboardcomms","socketB2",parameters);
						bReturn &= SetSerialTiming2("onboardcomms","socketB2",parameters.timing);
						break;
					}
				case 6:
					{ // RS-485 on CPU
						bReturn &= SetSerialGateway("onboardcomms","rs485",parameters);
						bReturn &= SetSerialTiming("onboardcomms","rs485",parameters.timing);
						break;
					}
				default:
					{ // Invalid port number
						// The message is written only when DCC_Global.ConfConvSwitch.TraceInfo is
						// true. The false return is what tells the caller, and nothing is written
						// to the configuration.
						Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo,string.Format("Info : Invalid S-Bus port number '{0}'",
							                                                                parameters.iPort.ToString()));
						bReturn = false;
						break;
					}
             } // end switch

			// True only if every step in the chosen case succeeded, or if the gateway was not used
			// at all.
			return bReturn;
		}

		/// <summary>
		/// Port mapping here: 0 is the shared onboard rs232/rs485 port, 1 and 2 are the two ports
		/// of socket A, and 3 is the onboard snet port. Values 100 to 131 address onboard slots 0
		/// to 3 as 100 + 10 × slot + port index, with index 0 for the first port and 1 for the
		/// second. For example, 121 is slot 2, second port, and 130 is slot 3, first port.
		/// </summary>
		public static bool SetSBusGateway_PCD2M5xx0()
		{
			if (iniConfig.GetValue("SbusGateway","GatewayUsed") != "1")
			{
				return true;
			}
			SerialGatewayParameters parameters = GetSBusGatewayInfos(); 
			// PPP and Bluetooth settings are read up front because they decide which combination
			// module goes into an empty socket or slot; this method does not change them.
			PPPParameters pppParameters = GetPPPParameters();
			BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);
			bool bReturn = true;
			switch (parameters.iPort)
			{	
    			case 0: // RS-232 on CPU
			    {
                    // The port type comes from the SbusPgu/PguIsRS485 ini key. Exactly "1" gives
                    // rs485; anything else, including a missing key, gives rs232.
                    bool bIsRs485 = (iniConfig.GetValue("SbusPgu","PguIsRS485") == "1");
                    if (bIsRs485)
                    {
                        bReturn &= DevTool.SetStringProperty("onboardcomms", "rs232rs485", "general", "porttype", "rs485");
                    }
                    else
                    {
                        bReturn &= DevTool.SetStringProperty("onboardcomms", "rs232rs485", "general", "porttype", "rs232");
                    }
                    bReturn &= SetSerialGateway("onboardcomms","rs232rs485",parameters);
                    bReturn &= SetSerialTiming("onboardcomms","rs232rs485",parameters.timing);
                    break;
                }
				case 1: // Slot A, port 1
				{ 
					// Socket A1 gets the pcd7f160 module when Bluetooth is configured on port 1,
					// otherwise pcd7f110. Either way the socket is overwritten without checking
					// its contents.
					if (IsBluetoothUsedOnPort(bluetoothParameters, 1))
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA1"), 
						                                  "pcd7.commsmodule.pcd7f160");
					}
					else
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA1"), 
						                                  "pcd7.commsmodule.pcd7f110");
					}
					bReturn &= SetSerialGateway("onboardcomms","socketA1",parameters);
					bReturn &= SetSerialTiming("onboardcomms","socketA1",parameters.timing);
					break;
				}
				case 2: // Slot A, port 2
				{
					// Same choice as port 1, but keyed on Bluetooth on port 2 and applied to
					// socket A2.
					if (IsBluetoothUsedOnPort(bluetoothParameters, 2))
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA2"), 
						                                  "pcd7.commsmodule.pcd7f160");
					}
					else
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA2"), 
						                                  "pcd7.commsmodule.pcd7f110");
					}
					bReturn &= SetSerialGateway("onboardcomms","socketA2",parameters);
					bReturn &= SetSerialTiming("onboardcomms","socketA2",parameters.timing);
					break;
				}
                case 3: // SNET for CPU
				{
					// The onboard snet port needs no module placement.
					bReturn &= SetSerialGateway("onboardcomms","snet",parameters);
					bReturn &= SetSerialTiming("onboardcomms","snet",parameters.timing);
					break;
				}
				case 100: // Slot 0, port 1
				{
					// Slot 0 is populated only when empty. If a module is already there, none of
					// the property writes below happen and only gateway and timing are applied to
					// it.
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")))
					{
						// For a first-port gateway, the use of the second port decides the module.
						// Bluetooth on 101 selects pcd2f2100f160; PPP on 101 selects pcd2f2100f121
						// and also makes 101 the modem port; otherwise plain pcd2f2100 is placed.
						// In the first two branches the second port is numbered 101 to match the
						// port number PPP or Bluetooth refers to.
						if (IsBluetoothUsedOnPort(bluetoothParameters, 101))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), 
						                                  "pcd2.commsmodule.pcd2f2100f160");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot0",
							                                    "serialsbus2", "port2", 
							                                    "101");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot0",
							                                    "gatewayserialsbus2", "portgateway2",
							                                    "101");
						}
						else if ((pppParameters.bPPPUsed) && 
						         (pppParameters.iPPPPort == 101))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), 
						                                  "pcd2.commsmodule.pcd2f2100f121");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot0",
							                                    "serialsbus2", "port2", 
							                                    "101");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot0",
							                                    "modem2", "portmodem2", 
							                                    "101");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot0",
							                                    "gatewayserialsbus2", "portgateway2",
							                                    "101");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), 
						                                  "pcd2.commsmodule.pcd2f2100");
						}
						// Whatever module was chosen, its first port is numbered 100, the gateway
						// port being configured, for both the S-Bus and the gateway property.
						bReturn &= DevTool.SetStringProperty("onboardslots","slot0",
						                                    "serialsbus","port", 
						                                    "100");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot0",
						                                    "gatewayserialsbus","portgateway",
						                                    "100");
						// The last argument is the slot index, 0 here, matching the slot name
						// passed before it.
						UpdateLabelText("onboardslots","slot0",0);
					}
					// These run even when the slot was already filled, so an existing module also
					// gets the gateway and timing settings.
					bReturn &= SetSerialGateway("onboardslots","slot0",parameters);
					bReturn &= SetSerialTiming("onboardslots","slot0",parameters.timing);
					break;							
				}
				// Gateway on the second port of slot 0, so the module has to number both of its
				// ports.
				case 101: // Slot 0, port 2
				{
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")))
					{
						// Bluetooth on 101 selects pcd2f2210f160. In every other case, whether or
						// not PPP is on 100, pcd2f2210f110 is placed.
						if (IsBluetoothUsedOnPort(bluetoothParameters, 101))					
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), 
						                                  "pcd2.commsmodule.pcd2f2210f160");
						}
						else if ((pppParameters.bPPPUsed) && 
						         (pppParameters.iPPPPort == 100))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), 
						                                  "pcd2.commsmodule.pcd2f2210f110");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), 
						                                  "pcd2.commsmodule.pcd2f2210f110");
						}
						// Both ports are numbered here. The first port gets 100 for S-Bus, modem
						// and gateway; the second gets 101 for S-Bus and gateway.
						bReturn &= DevTool.SetStringProperty("onboardslots","slot0",
						                                    "serialsbus","port", 
						                                    "100");
						bReturn &= DevTool.SetStringProperty("onboardslots","slot0",
						                                    "modem","portmodem", 
						                                    "100");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot0",
						                                    "gatewayserialsbus","portgateway",
						                                    "100");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot0",
						                                    "serialsbus2", "port2", 
						                                    "101");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot0",
						                                    "gatewayserialsbus2", "portgateway2",
						                                    "101");

						UpdateLabelText("onboardslots","slot0",0);
					}
					// A second-port gateway uses the 22 and 2 setter variants, as every port-2
					// case in this method does.
					bReturn &= SetSerialGateway22("onboardslots","slot0",parameters);
					bReturn &= SetSerialTiming2("onboardslots","slot0",parameters.timing);
					break;
				}
				// Slot 1 repeats the slot 0 logic with numbers shifted by 10: first port 110,
				// second port 111 and label index 1. A change to one slot's case needs the
				// matching edit in the other three slots.
				case 110: // Slot 1, port 1
				{
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 111))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), 
						                                  "pcd2.commsmodule.pcd2f2100f160");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot1",
							                                    "serialsbus2", "port2", 
							                                    "111");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot1",
							                                    "gatewayserialsbus2", "portgateway2",
							                                    "111");
						}
						else if ((pppParameters.bPPPUsed) && 
						         (pppParameters.iPPPPort == 111))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), 
						                                  "pcd2.commsmodule.pcd2f2100f121");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot1",
							                                    "serialsbus2", "port2", 
							                                    "111");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot1",
							                                    "modem2", "portmodem2", 
							                                    "111");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot1",
							                                    "gatewayserialsbus2", "portgateway2",
							                                    "111");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), 
						                                  "pcd2.commsmodule.pcd2f2100");
						}
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot1",
						                                    "serialsbus","port", 
						                                    "110");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot1",
						                                    "gatewayserialsbus","portgateway",
						                                    "110");
						UpdateLabelText("onboardslots","slot1",1);
					}
					bReturn &= SetSerialGateway("onboardslots","slot1",parameters);
					bReturn &= SetSerialTiming("onboardslots","slot1",parameters.timing);
					break;
				}
				// Second port of slot 1, following case 101 with 110 for the first port and 111
				// for the second.
				case 111: // Slot 1, port 2
				{
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 111))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), 
						                                  "pcd2.commsmodule.pcd2f2210f160");
						}
						else if ((pppParameters.bPPPUsed) && 
						         (pppParameters.iPPPPort == 110))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), 
						                                  "pcd2.commsmodule.pcd2f2210f110");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), 
						                                  "pcd2.commsmodule.pcd2f2210f110");
						}
						bReturn &= DevTool.SetStringProperty("onboardslots","slot1",
						                                    "serialsbus","port", 
						                                    "110");
						bReturn &= DevTool.SetStringProperty("onboardslots","slot1",
						                                    "modem","portmodem", 
						                                    "110");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot1",
						                                    "gatewayserialsbus","portgateway",
						                                    "110");
						bReturn &= DevTool.SetStringProperty("onboardslots","slot1",
						                                    "serialsbus2","port2", 
						                                    "111");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot1",
						                                    "gatewayserialsbus2","portgateway2",
						                                    "111");
						// Label index 1 matches slot1, as the index passed to UpdateLabelText
						// follows the slot number in every case.
						UpdateLabelText("onboardslots","slot1",1);
					}
					bReturn &= SetSerialGateway22("onboardslots","slot1",parameters);
					bReturn &= SetSerialTiming2("onboardslots","slot1",parameters.timing);
					break;
				}
				// Slot 2 follows case 100 with first port 120, second port 121 and label index 2.
				case 120: // Slot 2, port 1
				{
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot2")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 121))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), 
						                                  "pcd2.commsmodule.pcd2f2100f160");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot2",
							                                    "serialsbus2", "port2", 
							                                    "121");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot2",
							                                    "gatewayserialsbus2", "portgateway2",
							                                    "121");
						}
						else if ((pppParameters.bPPPUsed) && 
						         (pppParameters.iPPPPort == 121))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), 
						                                  "pcd2.commsmodule.pcd2f2100f121");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot2",
							                                    "serialsbus2", "port2", 
							                                    "121");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot2",
							                                    "modem2", "portmodem2", 
							                                    "121");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot2",
							                                    "gatewayserialsbus2", "portgateway2",
							                                    "121");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), 
						                                  "pcd2.commsmodule.pcd2f2100");
						}
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot2",
						                                    "serialsbus","port", 
						                                    "120");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot2",
						                                    "gatewayserialsbus","portgateway",
						                                    "120");
						UpdateLabelText("onboardslots","slot2",2);
					}
					bReturn &= SetSerialGateway("onboardslots","slot2",parameters);
					bReturn &= SetSerialTiming("onboardslots","slot2",parameters.timing);
					break;
				}
				// Second port of slot 2, following case 101 with 120 and 121.
				case 121: // Slot 2, port 2
				{
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot2")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 121))						
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), 
						                                  "pcd2.commsmodule.pcd2f2210f160");
						}
						else if ((pppParameters.bPPPUsed) && 
						         (pppParameters.iPPPPort == 120))						
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), 
						                                  "pcd2.commsmodule.pcd2f2210f110");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), 
						                                  "pcd2.commsmodule.pcd2f2210f110");
						}
						bReturn &= DevTool.SetStringProperty("onboardslots","slot2",
						                                    "serialsbus","port", 
						                                    "120");
						bReturn &= DevTool.SetStringProperty("onboardslots","slot2",
						                                    "modem","portmodem", 
						                                    "120");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot2",
						                                    "gatewayserialsbus","portgateway",
						                                    "120");
						bReturn &= DevTool.SetStringProperty("onboardslots","slot2",
						                                    "serialsbus2","port2", 
						                                    "121");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot2",
						                                    "gatewayserialsbus2","portgateway2",
						                                    "121");
						UpdateLabelText("onboardslots","slot2",2);
					}
					bReturn &= SetSerialGateway22("onboardslots","slot2",parameters);
					bReturn &= SetSerialTiming2("onboardslots","slot2",parameters.timing);
					break;
				}
				// Slot 3 follows case 100 with first port 130, second port 131 and label index 3.
				case 130: // Slot 3, port 1
				{
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot3")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 131))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), 
						                                  "pcd2.commsmodule.pcd2f2100f160");
							bReturn &= DevTool.SetStringProperty("onboardslots","slot3",
							                                    "serialsbus2", "port2", 
							                                    "131");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot3",
							                                    "gatewayserialsbus2", "portgateway2",
							                                    "131");
						}
						else if ((pppParameters.bPPPUsed) && 
						         (pppParameters.iPPPPort == 131))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), 
						                                  "pcd2.commsmodule.pcd2f2100f121");
							bReturn &= DevTool.SetStringProperty("onboardslots","slot3",
							                                    "serialsbus2", "port2", 
							                                    "131");
							bReturn &= DevTool.SetStringProperty("onboardslots","slot3",
							                                    "modem2", "portmodem2", 
							                                    "131");
							bReturn &= DevTool.SetStringProperty("onboardslots", "slot3",
							                                    "gatewayserialsbus2", "portgateway2",
							                                    "131");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), 
						                                  "pcd2.commsmodule.pcd2f2100");
						}
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot3",
						                                    "serialsbus","port", 
						                                    "130");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot3",
						                                    "gatewayserialsbus","portgateway",
						                                    "130");
						UpdateLabelText("onboardslots","slot3",3);
					}
					bReturn &= SetSerialGateway("onboardslots","slot3",parameters);
					bReturn &= SetSerialTiming("onboardslots","slot3",parameters.timing);
					break;
				}
				// Second port of slot 3, following case 101 with 130 and 131.
				case 131: // Slot 3, port 2
				{
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot3")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 131))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), 
						                                  "pcd2.commsmodule.pcd2f2210f160");
						}
						else if ((pppParameters.bPPPUsed) && 
						         (pppParameters.iPPPPort == 130))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), 
						                                  "pcd2.commsmodule.pcd2f2210f110");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), 
						                                  "pcd2.commsmodule.pcd2f2210f110");
						}
						bReturn &= DevTool.SetStringProperty("onboardslots","slot3",
						                                    "serialsbus","port", 
						                                    "130");
						bReturn &= DevTool.SetStringProperty("onboardslots","slot3",
						                                    "modem","portmodem", 
						                                    "130");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot3",
						                                    "gatewayserialsbus","portgateway",
						                                    "130");
						bReturn &= DevTool.SetStringProperty("onboardslots","slot3",
						                                    "serialsbus2","port2", 
						                                    "131");
						bReturn &= DevTool.SetStringProperty("onboardslots", "slot3",
						                                    "gatewayserialsbus2","portgateway2",
						                                    "131");
						UpdateLabelText("onboardslots","slot3",3);
					}
					bReturn &= SetSerialGateway22("onboardslots","slot3",parameters);
					bReturn &= SetSerialTiming2("onboardslots","slot3",parameters.timing);
					break;
				}
				// Port numbers outside the listed ones, such as 4, 102 or 140, land here and
				// return false after the optional trace.
				default:
				{ // Invalid port number
					Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo,string.Format("Info : Invalid S-Bus port number '{0}'",
							                                                                parameters.iPort.ToString()));
					bReturn = false;
					break;
				}
		    } // end switch
			return bReturn;
		}

		/// <summary>
		/// Port mapping here: 1 is socket A and 2 is onboard rs485. Unlike SetSBusGateway_PCD2M480,
		/// rs485 is port 2 in this method and port 0 is not accepted.
		/// </summary>
		public static bool SetSBusGateway_PCD3M20x0xx_PCD3M21x0xx()
		{
			if (iniConfig.GetValue("SbusGateway","GatewayUsed") != "1")
			{
				return true;
			}
			SerialGatewayParameters parameters = GetSBusGatewayInfos(); 
			// Only Bluetooth decides the module here; PPP is not consulted.
			BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);
			bool bReturn = true;
			switch (parameters.iPort)
			{			
				case 1: // Slot A
					// Socket A gets pcd7f160 when Bluetooth is configured on port 1, otherwise
					// pcd7f110, replacing any current contents.
					if (IsBluetoothUsedOnPort(bluetoothParameters, 1))
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f160");
					}
					else
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");
					}
					bReturn &= SetSerialGateway("onboardcomms","socketA",parameters);
					bReturn &= SetSerialTiming("onboardcomms","socketA",parameters.timing);
					break;
				// The onboard rs485 port needs no module placement.
				case 2: // RS-485 on CPU
					bReturn &= SetSerialGateway("onboardcomms","rs485",parameters);
					bReturn &= SetSerialTiming("onboardcomms","rs485",parameters.timing);
					break;
				default: // Invalid port number
					Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo,string.Format("Info : Invalid S-Bus port number '{0}'",
							                                                                parameters.iPort.ToString()));
					bReturn = false;
					break;
				}
			
			return bReturn;
		}

		/// <summary>
		/// Same port mapping as SetSBusGateway_PCD3M20x0xx_PCD3M21x0xx, except that socket A always
		/// receives pcd7f110 and Bluetooth settings are not read.
		/// </summary>
		public static bool SetSBusGateway_PCD3M22x0xx()
		{
			if (iniConfig.GetValue("SbusGateway","GatewayUsed") != "1")
			{
				return true;
			}
			SerialGatewayParameters parameters = GetSBusGatewayInfos(); 
			bool bReturn = true;
			switch (parameters.iPort)
			{			
				case 1: // Slot A
					// Socket A is overwritten with pcd7f110 whatever it currently holds.
					objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), 
                        "pcd7.commsmodule.pcd7f110");
					bReturn &= SetSerialGateway("onboardcomms","socketA",parameters);
					bReturn &= SetSerialTiming("onboardcomms","socketA",parameters.timing);
					break;
				case 2: // RS-485 on CPU
					bReturn &= SetSerialGateway("onboardcomms","rs485",parameters);
					bReturn &= SetSerialTiming("onboardcomms","rs485",parameters.timing);
					break;
				// Any value other than 1 or 2, including 0, is rejected with false.
				default: // Invalid port number
					Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus port number '{0}'",
						parameters.iPort.ToString()));
					bReturn = false;
					break;
			}
			return bReturn;
		}
		#endregion

	}//classIniToXmlTools
}
