/*
 * Converts the S-Bus gateway settings of the old ini configuration into the XML device
 * configuration for one controller type by mapping the gateway's port number onto an onboard comms
 * interface or an onboard slot. The method reads the gateway, PPP and Bluetooth parameters first.
 * For the slot ports it inserts a comms module only when the slot is empty, writes port numbers
 * into that module's properties and refreshes the slot label. It then writes the gateway and
 * timing settings. Every step's boolean outcome is ANDed into one result, and it relies on the
 * class-level iniConfig, pcdConfig and objectManager objects.
 */
using System.Diagnostics;
using System.Windows.Forms;
using System.Resources;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;

using Syncfusion.Windows.Forms.Tools;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
	/// <summary>
	/// Defines the IniToXmlTools class. This class contains all the fields
	/// and methods which allows the migration between old 5 device
	/// configuration according to PG4 schema and new one according to PG5
	/// schema.
	/// This class has to be removed as soon as the new device icon selector
	/// will be able to work without the PG4 style ini file.
	/// This class is a temporary class which allows to migrate to new device
	/// configuration schema.
	/// This class is in the DeviceConfigurationConversion.cs file, which is temporary
	/// too, and which group together all stand-alone static methods to convert
	/// PG4 ini to PG5 XML.
	/// These two files will have to be integrated in the DeviceSelector.dll
	/// as soon as the new device icon selector will use the PG5 XML file to
	/// create the device config file for the PGU.
	/// </summary>
	public static partial class IniToXmlTools
	{
		/// <summary>
		/// Method used to configure S-Bus gateway for PCD3.M5340.
		/// In fact old firmware 'used' port 101 and 110, these port substituated the RS232
		/// port (real serial port) or emulates a modem using the PPP protocol.
		/// In new hardware port 101 applies to slot 0 and port 110 applies to slot 1.
		/// </summary>
		/// <returns></returns>
		static public bool SetSBusGateway_PCD3M5340()
		{
			// Does a S-Bus gateway exists?
			if (iniConfig.GetValue("SbusGateway", "GatewayUsed") != "1") return true;

			// All three parameter sets are read before the switch because later cases combine
			// them. The gateway port picks the target, while the PPP and Bluetooth settings decide
			// which module variant goes into an empty slot.
			SerialGatewayParameters serialGatewayInfos = GetSBusGatewayInfos();
			PPPParameters pppParameters = GetPPPParameters();
			BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);

			// The result starts true and is combined with the non-short-circuit &= operator. A
			// failed write therefore does not stop the later writes from running, but the method
			// still returns false at the end.
			bool result = true;

			// Ports 0 to 3 address the onboard comms interfaces. Ports 100 to 131 address slots,
			// where the tens digit picks the slot and the last digit picks the channel: 100/101 go
			// to slot0, 110/111 to slot1, 120/121 to slot2 and 130/131 to slot3. For example, 121
			// maps to slot2, and because it ends in 1 it uses the second-channel setters.
			switch (serialGatewayInfos.iPort)
			{
				// Port 0 and ports 2 and 3 write straight into existing onboard comms nodes, so no
				// module insertion or label update happens for them.
				case 0:
					result &= SetSerialGateway("onboardcomms", "rs232", serialGatewayInfos);
					result &= SetSerialTiming("onboardcomms", "rs232", serialGatewayInfos.timing);
					break;
				case 1:
					// Port 1 places one of two modules into slot0 depending only on whether
					// Bluetooth uses port 1. Unlike the 1xx cases, the slot's current contents are
					// not checked first.
					if (IsBluetoothUsedOnPort(bluetoothParameters, 1))
					{
						objectManager.SetObjectInSlotNode(
							DevTool.GetSlotObject("onboardslots", "slot0"),
							"pcd3.commsmodule.pcd3f160");
					}
					else
					{
						objectManager.SetObjectInSlotNode(
							DevTool.GetSlotObject("onboardslots", "slot0"),
							"pcd3.commsmodule.pcd3f110");
					}
					// After either module is placed, the gateway and timing values go to slot0
					// with the first-channel setters.
					result &= SetSerialGateway("onboardslots", "slot0", serialGatewayInfos);
					result &= SetSerialTiming("onboardslots", "slot0", serialGatewayInfos.timing);
					break;
				case 2:
					result &= SetSerialGateway("onboardcomms", "rs485/snet", serialGatewayInfos);
					result &= SetSerialTiming("onboardcomms", "rs485/snet", serialGatewayInfos.timing);
					break;
				case 3:
					result &= SetSerialGateway("onboardcomms", "rs422/rs485", serialGatewayInfos);
					result &= SetSerialTiming("onboardcomms", "rs422/rs485", serialGatewayInfos.timing);
					break;
				case 100:
					// A module is chosen and port properties are written only when slot0 holds
					// nothing. If the slot already contains something, its module and properties
					// stay as they are, and only the gateway and timing settings below are
					// applied.
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")))
					{
						// The order of the checks sets the precedence. Bluetooth on the companion
						// port 101 wins over PPP. PPP counts only when its used flag is set and
						// its port is 101. Otherwise the plain module is inserted.
						if (IsBluetoothUsedOnPort(bluetoothParameters, 101))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot0"),
								"pcd3.commsmodule.pcd3f210f160");

							// In the Bluetooth variant, the second-channel S-Bus and gateway
							// properties receive the odd companion port number.
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot0",
									"serialsbus2",
									"port", "101");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot0",
									"gatewayserialsbus2",
									"portgateway2", "101");
						}
						else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 101))
						{
							// In the PPP variant, the second channel also gets a modem property,
							// so three properties carry port 101.
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot0"),
								"pcd3.commsmodule.pcd3f210f121");

							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot0",
									"serialsbus2",
									"port", "101");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot0",
									"modem2",
									"portmodem2", "101");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot0",
									"gatewayserialsbus2",
									"portgateway2", "101");
						}
						else
						{
							// With neither Bluetooth nor PPP on port 101, no second-channel
							// properties are written.
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot0"),
								"pcd3.commsmodule.pcd3f210");
						}

						// Whichever module was chosen, the first-channel S-Bus and gateway
						// properties receive port 100.
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot0",
									"serialsbus", "port", "100");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot0",
								"gatewayserialsbus", "portgateway", "100");

						// The label is refreshed after the properties are set, and the index
						// passed matches the slot number.
						UpdateLabelText("onboardslots", "slot0", 0);
					}

					// This runs whether or not the slot was just filled, so an existing module
					// also receives the gateway and timing values.
					result &= SetSerialGateway("onboardslots", "slot0", serialGatewayInfos);
					result &= SetSerialTiming("onboardslots", "slot0", serialGatewayInfos.timing);
					break;
				case 101:
					// Port 101 means the gateway sits on the second channel of slot0. The slot is
					// filled only when empty, as in case 100.
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")))
					{
						// Here the Bluetooth check uses port 101 itself, while the PPP check looks
						// at the even partner port 100.
						if (IsBluetoothUsedOnPort(bluetoothParameters, 101))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot0"),
								"pcd3.commsmodule.pcd3f221f160");
						}
						else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 100))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot0"),
								"pcd3.commsmodule.pcd3f221f110");
						}
						else
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot0"),
								"pcd3.commsmodule.pcd3f221f110");
						}

						// Both channels are configured. Port 100 goes to the first channel's
						// S-Bus, modem and gateway properties, and port 101 goes to the second
						// channel's port2 and portgateway2 properties.
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot0",
								"serialsbus", "port", "100");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot0",
								"modem", "portmodem", "100");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot0",
								"gatewayserialsbus", "portgateway", "100");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot0",
								"serialsbus2", "port2", "101");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot0",
								"gatewayserialsbus2", "portgateway2", "101");

						UpdateLabelText("onboardslots", "slot0", 0);
					}

					// The second-channel setters SetSerialGateway22 and SetSerialTiming2 target
					// the channel that port 101 maps to.
					result &= SetSerialGateway22("onboardslots", "slot0", serialGatewayInfos);
					result &= SetSerialTiming2("onboardslots", "slot0", serialGatewayInfos.timing);
					break;
				// Case 110 follows the pattern of case 100 on slot1, with 110 as the first-channel
				// port and 111 as the companion port.
				case 110:
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 111))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot1"),
								"pcd3.commsmodule.pcd3f210f160");

							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot1",
									"serialsbus2",
									"port", "111");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot1",
									"gatewayserialsbus2",
									"portgateway2", "111");
						}
						else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 111))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot1"),
								"pcd3.commsmodule.pcd3f210f121");

							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot1",
									"serialsbus2",
									"port", "111");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot1",
									"modem2",
									"portmodem2", "111");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot1",
									"gatewayserialsbus2",
									"portgateway2", "111");
						}
						else
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot1"),
								"pcd3.commsmodule.pcd3f210");
						}

						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot1",
									"serialsbus", "port", "110");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot1",
								"gatewayserialsbus",
								"portgateway", "110");

						// The label index 1 matches slot1.
						UpdateLabelText("onboardslots", "slot1", 1);
					}

					result &= SetSerialGateway("onboardslots", "slot1", serialGatewayInfos);
					result &= SetSerialTiming("onboardslots", "slot1", serialGatewayInfos.timing);
					break;
				// Case 111 follows the pattern of case 101 on slot1. The Bluetooth check uses 111,
				// and the PPP check uses partner port 110.
				case 111:
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 111))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot1"),
								"pcd3.commsmodule.pcd3f221f160");
						}
						else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 110))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot1"),
								"pcd3.commsmodule.pcd3f221f110");
						}
						else
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot1"),
								"pcd3.commsmodule.pcd3f221f110");
						}

						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot1",
								"serialsbus", "port", "110");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot1",
								"modem", "portmodem", "110");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot1",
								"gatewayserialsbus",
								"portgateway", "110");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot1",
								"serialsbus2", "port2", "111");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot1",
								"gatewayserialsbus2",
								"portgateway2", "111");

						UpdateLabelText("onboardslots", "slot1", 1);
					}

					// Port 111 lives on the second channel, so the second-channel setters are
					// used.
					result &= SetSerialGateway22("onboardslots", "slot1", serialGatewayInfos);
					result &= SetSerialTiming2("onboardslots", "slot1", serialGatewayInfos.timing);
					break;
				// Case 120 follows the pattern of case 100 on slot2, with 120 as the first-channel
				// port and 121 as the companion port for Bluetooth or PPP.
				case 120:
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot2")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 121))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot2"),
								"pcd3.commsmodule.pcd3f210f160");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot2",
									"serialsbus2",
									"port", "121");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot2",
									"gatewayserialsbus2",
									"portgateway2", "121");
						}
						else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 121))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot2"),
								"pcd3.commsmodule.pcd3f210f121");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot2",
									"serialsbus2",
									"port", "121");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot2",
									"modem2",
									"portmodem2", "121");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot2",
									"gatewayserialsbus2",
									"portgateway2", "121");
						}
						else
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot2"),
								"pcd3.commsmodule.pcd3f210");
						}

						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot2",
									"serialsbus", "port", "120");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot2",
								"gatewayserialsbus",
								"portgateway", "120");

						UpdateLabelText("onboardslots", "slot2", 2);
					}

					result &= SetSerialGateway("onboardslots", "slot2", serialGatewayInfos);
					result &= SetSerialTiming("onboardslots", "slot2", serialGatewayInfos.timing);
					break;
				// Case 121 follows the pattern of case 101 on slot2. Port 120 fills the
				// first-channel properties and 121 fills the second-channel ones.
				case 121:
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot2")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 121))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot2"),
								"pcd3.commsmodule.pcd3f221f160");
						}
						else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 120))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot2"),
								"pcd3.commsmodule.pcd3f221f110");
						}
						else
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot2"),
								"pcd3.commsmodule.pcd3f221f110");
						}

						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot2",
								"serialsbus", "port", "120");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot2",
								"modem", "portmodem", "120");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot2",
								"gatewayserialsbus",
								"portgateway", "120");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot2",
								"serialsbus2", "port2", "121");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot2",
								"gatewayserialsbus2",
								"portgateway2", "121");

						UpdateLabelText("onboardslots", "slot2", 2);
					}

					result &= SetSerialGateway22("onboardslots", "slot2", serialGatewayInfos);
					result &= SetSerialTiming2("onboardslots", "slot2", serialGatewayInfos.timing);
					break;
				// Case 130 follows the pattern of case 100 on slot3, with 130 as the first-channel
				// port and 131 as the companion port.
				case 130:
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot3")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 131))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot3"),
								"pcd3.commsmodule.pcd3f210f160");
							// In this Bluetooth branch the second-channel S-Bus property is named
							// port2, whereas the matching branches of the other slots write a
							// property named port.
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot3",
									"serialsbus2",
									"port2", "131");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot3",
									"gatewayserialsbus2",
									"portgateway2", "131");
						}
						else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 131))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot3"),
								"pcd3.commsmodule.pcd3f210f121");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot3",
									"serialsbus2",
									"port", "131");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot3",
									"modem2",
									"portmodem2", "131");
							result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot3",
									"gatewayserialsbus2",
									"portgateway2", "131");
						}
						else
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot3"),
								"pcd3.commsmodule.pcd3f210");
						}

						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
									"onboardslots", "slot3",
									"serialsbus", "port", "130");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot3",
								"gatewayserialsbus",
								"portgateway", "130");

						UpdateLabelText("onboardslots", "slot3", 3);
					}

					result &= SetSerialGateway("onboardslots", "slot3", serialGatewayInfos);
					result &= SetSerialTiming("onboardslots", "slot3", serialGatewayInfos.timing);
					break;
				// Case 131 follows the pattern of case 101 on slot3, with the PPP check looking at
				// partner port 130.
				case 131:
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot3")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 131))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot3"),
								"pcd3.commsmodule.pcd3f221f160");
						}
						else if (pppParameters.bPPPUsed && (pppParameters.iPPPPort == 130))
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot3"),
								"pcd3.commsmodule.pcd3f221f110");
						}
						else
						{
							objectManager.SetObjectInSlotNode(
								DevTool.GetSlotObject("onboardslots", "slot3"),
								"pcd3.commsmodule.pcd3f221f110");
						}

						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot3",
								"serialsbus", "port", "130");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot3",
								"modem", "portmodem", "130");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot3",
								"gatewayserialsbus",
								"portgateway", "130");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot3",
								"serialsbus2", "port2", "131");
						result &= ElveRo.PG5.XMLTools.DevTool.SetStringProperty(
								"onboardslots", "slot3",
								"gatewayserialsbus2",
								"portgateway2", "131");

						UpdateLabelText("onboardslots", "slot3", 3);
					}

					// Port 131 maps to the second channel of slot3, so the second-channel gateway
					// and timing setters apply.
					result &= SetSerialGateway22("onboardslots", "slot3", serialGatewayInfos);
					result &= SetSerialTiming2("onboardslots", "slot3", serialGatewayInfos.timing);
					break;
				// Any other port number, for example 102 or 4, writes nothing to the
				// configuration. It emits an informational trace only when the conversion trace
				// switch enables it, and it forces the result to false.
				default:
					Trace.WriteLineIf(
						DCC_Global.ConfConvSwitch.TraceInfo,
						string.Format(
							"Info : Invalid S-Bus port number '{0}'",
							serialGatewayInfos.iPort.ToString()));
					result = false;
					break;
			}

			// True here means the gateway flag was set and every write in the chosen case reported
			// success. When the ini file does not mark the gateway as used, the method has already
			// returned true without touching anything.
			return result;
		}
	}
}
