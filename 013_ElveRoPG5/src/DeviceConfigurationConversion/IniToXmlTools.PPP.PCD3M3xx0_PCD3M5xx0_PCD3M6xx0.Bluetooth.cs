/*
 * Places communication modules into the empty onboard slots and sockets of a device configuration,
 * based on the PPP port and the Bluetooth ports found in the INI configuration.
 * GetBluetoothParameters reads four BT_CONFIG sections into parallel arrays of used flags and port
 * numbers. IsBluetoothUsed and IsBluetoothUsedOnPort query those arrays, and each device family's
 * SetPPP or SetBluetooth method uses them to choose which module goes into which slot. A slot or
 * socket is only written when its current contents are empty, so an existing assignment is never
 * replaced. Property writes are combined with &=, so one failed write turns the result false while
 * the remaining writes still run. GetTCPIPParameters separately copies the IPModule entries of
 * iniConfig as raw strings.
 */
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
	public static partial class IniToXmlTools
	{
		/// <summary>
		/// Returns true when PPP is unused, when the port is 0, or when every property write
		/// succeeds. Returns false for an unknown port number or for any failed write. The module
		/// goes into the slot that serves the PPP port, and a Bluetooth variant is chosen when a
		/// Bluetooth entry targets that slot's second port.
		/// </summary>
		public static bool SetPPP_PCD3M3xx0_PCD3M5xx0_PCD3M6xx0()
		{
			PPPParameters pppParameters = GetPPPParameters();

			// With PPP switched off, no slot is touched and the method reports success.
			if (!pppParameters.bPPPUsed)
				return true;

			// Bluetooth settings are read only once PPP is known to be in use, because they decide
			// between the f160 and f121 module variants below.
			BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);

			// Because the &= operator does not short-circuit, SetStringProperty is still called
			// after an earlier write has failed; only the final result records the failure.
			bool bResult = true;

			// Apart from ports 0 and 1, the ports come in pairs n0/n1 that share one slot with
			// index (n − 100) / 10. For example, 121 gives (121 − 100) / 10 = 2 with integer
			// division, which is slot2.
			switch (pppParameters.iPPPPort)
			{
				// COM1/COM2
				case 0:
					// Port 0 needs no module, so nothing is placed and bResult stays true.
					break;

				case 1:
					// If slot0 already holds something, it is kept as it is and no property is
					// written.
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")))
					{
						// Bluetooth on port 1 selects the f160 module for slot0; otherwise the
						// f121 module is used.
						if (IsBluetoothUsedOnPort(bluetoothParameters, 1))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f160");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f121");
						}
					}
					break;

				// COM3/COM4
				case 100:
					// Cases 100 and 101 run identical code. In both cases Bluetooth is tested on
					// the odd port 101, so PPP on 100 combined with Bluetooth on 101 still yields
					// the Bluetooth variant.
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 101))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f160");
						}
						else
						{
							// Only the non-Bluetooth variant binds a second modem, on the odd
							// port; the f160 variant gets no modem2 property.
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f121");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
						}
						// These bindings run for both variants. The first-channel S-Bus, modem and
						// gateway use the even port, here 100, and the second-channel S-Bus and
						// gateway use the odd port, here 101.
						bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
						// The last argument is the slot index, and it must match the digit in the
						// slot name passed alongside it.
						UpdateLabelText("onboardslots", "slot0", 0);
					}
					break;

				// Same body as case 100: port 101 sits on the same slot0 module, so the same
				// module and port bindings apply.
				case 101:
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 101))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f160");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f121");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
						}
						bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
						UpdateLabelText("onboardslots", "slot0", 0);
					}
					break;

				// COM5/COM6
				case 110:
					// Ports 110 and 111 map to slot1, following the same pattern as slot0 with 110
					// as the even port and 111 as the odd port.
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 111))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f160");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f121");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
						}
						bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
						UpdateLabelText("onboardslots", "slot1", 1);
					}
					break;

				// Same body as case 110, because port 111 shares the slot1 module.
				case 111:
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 111))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f160");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f121");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
						}
						bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
						UpdateLabelText("onboardslots", "slot1", 1);
					}
					break;

				// COM7/COM8
				case 120:
					// Ports 120 and 121 map to slot2, with Bluetooth tested on 121.
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot2")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 121))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f160");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f121");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
						}
						bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
						UpdateLabelText("onboardslots", "slot2", 2);
					}
					break;

				// Same body as case 120, because port 121 shares the slot2 module.
				case 121:
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot2")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 121))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f160");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f121");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
						}
						bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
						UpdateLabelText("onboardslots", "slot2", 2);
					}
					break;

				// COM9/COM10
				case 130:
					// Ports 130 and 131 map to slot3, with Bluetooth tested on 131.
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot3")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 131))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f160");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f121");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
						}
						bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
						UpdateLabelText("onboardslots", "slot3", 3);
					}
					break;

				// Same body as case 130, because port 131 shares the slot3 module.
				case 131:
					if (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot3")))
					{
						if (IsBluetoothUsedOnPort(bluetoothParameters, 131))
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f160");
						}
						else
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f121");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
						}
						bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
						bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
						UpdateLabelText("onboardslots", "slot3", 3);
					}
					break;

				// Any other port number, such as 140 or 2, leaves every slot unchanged, writes an
				// info trace and returns false.
				default:
					Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, 
						string.Format("Info : Invalid PPP port number '{0}'", pppParameters.iPPPPort.ToString()));
					bResult = false;
					break;
			}
			return bResult;
		}

		/// <summary>
		/// Always returns four-element arrays. With a null configuration, every flag is false and
		/// every port is 0. Entry i comes from section BT_CONFIGi, key PortID.
		/// </summary>
		public static BluetoothParameters GetBluetoothParameters(IniStructure pcdConfig)
		{
			BluetoothParameters bluetoothParameters = new BluetoothParameters();

			// The arrays are allocated before the null check, so callers can always index 0 to 3,
			// even without a configuration.
			bluetoothParameters.bBluetoothUsed = new bool[4];
			bluetoothParameters.iBluetoothPort = new int[4];

			if (pcdConfig == null)
				return bluetoothParameters;

			for (int i = 0; i < 4; i++)
			{
				string sPort = pcdConfig.GetValue(string.Format("BT_CONFIG{0}", i.ToString()), "PortID");

				// A PortID of "-1" marks the entry as unused and leaves its port at the array
				// default of 0.
				if (sPort == "-1")
				{
					bluetoothParameters.bBluetoothUsed[i] = false;
				}
				else if (!int.TryParse(sPort, out bluetoothParameters.iBluetoothPort[i]))
				{
					bluetoothParameters.bBluetoothUsed[i] = false;
				}
				else
				{
					bluetoothParameters.bBluetoothUsed[i] = true;
				}
			}

			return bluetoothParameters;
		}

		/// <summary>
		/// Scans the four entries in order and stops at the first used entry whose port equals
		/// iPort. The used flag must be checked because unused entries hold port 0, so a call with
		/// iPort 0 would otherwise match them. The method expects arrays built by
		/// GetBluetoothParameters, since fewer than four elements would make the indexing throw.
		/// </summary>
		public static bool IsBluetoothUsedOnPort(BluetoothParameters bluetoothParameters, int iPort)
		{
			for (int i = 0; i < 4; i++)
			{
				if (bluetoothParameters.bBluetoothUsed[i] && (iPort == bluetoothParameters.iBluetoothPort[i]))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when any of the four flags is set. The SetBluetooth methods use this to return
		/// early without reading any slot.
		/// </summary>
		public static bool IsBluetoothUsed(BluetoothParameters bluetoothParameters)
		{
			return ((bluetoothParameters.bBluetoothUsed[0] == true) ||
					(bluetoothParameters.bBluetoothUsed[1] == true) ||
					(bluetoothParameters.bBluetoothUsed[2] == true) ||
					(bluetoothParameters.bBluetoothUsed[3] == true));
		}

		/// <summary>
		/// Port 1 is served by onboardcomms.socketA, port 101 by slot0 and port 111 by slot1.
		/// Bluetooth entries on any other port are ignored. Unlike the PPP method, no modem
		/// properties or labels are set here.
		/// </summary>
		public static bool SetBluetooth_PCD1M2xx0()
		{
			BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);

			if (!IsBluetoothUsed(bluetoothParameters))
				return true;

			bool bResult = true;

			// A socket that is already occupied keeps its module. Placing an object writes no
			// properties here, so bResult is unaffected.
			if ((IsBluetoothUsedOnPort(bluetoothParameters, 1)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketA"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f160");
			}

			if ((IsBluetoothUsedOnPort(bluetoothParameters, 101)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0"))))
			{
				// Slot0 pairs port 100 with 101: the first-channel S-Bus and gateway take the even
				// port and the second channel takes the odd port.
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f160");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
			}

			if ((IsBluetoothUsedOnPort(bluetoothParameters, 111)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1"))))
			{
				// Slot1 follows the same pattern with ports 110 and 111.
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f160");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
			}

			return bResult;
		}

		/// <summary>
		/// This family has two onboard sockets, A1 for port 1 and A2 for port 2, and four slots for
		/// ports 101, 111, 121 and 131. Each slot pairs its odd Bluetooth port with the even port
		/// below it.
		/// </summary>
		public static bool SetBluetooth_PCD2M5xx0()
		{
			BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);

			if (!IsBluetoothUsed(bluetoothParameters))
				return true;

			bool bResult = true;

			// Sockets receive only the module and no property writes, so they never affect the
			// returned value.
			if ((IsBluetoothUsedOnPort(bluetoothParameters, 1)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketA1"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA1"), "pcd7.commsmodule.pcd7f160");
			}

			if ((IsBluetoothUsedOnPort(bluetoothParameters, 2)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketA2"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA2"), "pcd7.commsmodule.pcd7f160");
			}

			if ((IsBluetoothUsedOnPort(bluetoothParameters, 101)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f160");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
			}

			if ((IsBluetoothUsedOnPort(bluetoothParameters, 111)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f160");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
			}

			// Slot2 binds ports 120 and 121, in the same way as the other slots.
			if ((IsBluetoothUsedOnPort(bluetoothParameters, 121)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot2"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd2.commsmodule.pcd2f2210f160");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
			}

			// Slot3 binds ports 130 and 131.
			if ((IsBluetoothUsedOnPort(bluetoothParameters, 131)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot3"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd2.commsmodule.pcd2f2210f160");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
			}

			return bResult;
		}

		/// <summary>
		/// Only socketA for port 1 is handled, and nothing here can fail, so the method always
		/// returns true.
		/// </summary>
		public static bool SetBluetooth_PCD3M20x0_PCD3M21x0()
		{
			BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);

			if (!IsBluetoothUsed(bluetoothParameters))
				return true;

			if ((IsBluetoothUsedOnPort(bluetoothParameters, 1)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketA"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f160");
			}

			return true;
		}

		/// <summary>
		/// Port 1 and port 101 both target slot0, and the port 1 check runs first. When both are
		/// Bluetooth ports, whether the port 101 block also runs depends on slot0 reading as
		/// non-empty after the first placement.
		/// </summary>
		public static bool SetBluetooth_PCD3M3xx0_PCD3M5xx0_PCD3M6xx0()
		{
			BluetoothParameters bluetoothParameters = GetBluetoothParameters(pcdConfig);

			if (!IsBluetoothUsed(bluetoothParameters))
				return true;

			bool bResult = true;

			// For port 1, the single-port f160 module is used and no port properties are written.
			if ((IsBluetoothUsedOnPort(bluetoothParameters, 1)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f160");
			}

			if ((IsBluetoothUsedOnPort(bluetoothParameters, 101)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0"))))
			{
				// For port 101, the two-channel f221f160 module is used, with ports 100 and 101
				// bound as in the PPP method.
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f160");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
			}

			if ((IsBluetoothUsedOnPort(bluetoothParameters, 111)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f160");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
			}

			if ((IsBluetoothUsedOnPort(bluetoothParameters, 121)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot2"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f160");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
			}

			if ((IsBluetoothUsedOnPort(bluetoothParameters, 131)) && (string.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot3"))))
			{
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f160");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
				bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
			}

			return bResult;
		}




		/// <summary>
		/// Copies nine IPModule entries from iniConfig, not pcdConfig, into the result as strings.
		/// The values are not parsed or validated, so any conversion or range check is left to the
		/// caller.
		/// </summary>
		public static TCPIPParameters GetTCPIPParameters()
		{
			TCPIPParameters tcpipParameters = new TCPIPParameters();

			tcpipParameters.sIPPGUPort = iniConfig.GetValue("IPModule", "IPPguPort");
			tcpipParameters.sDHCP = iniConfig.GetValue("IPModule", "IPDHCP");
			tcpipParameters.sIPSlot = iniConfig.GetValue("IPModule", "IPSlot");
			tcpipParameters.sIPNode = iniConfig.GetValue("IPModule", "IPNode");
			tcpipParameters.sIPAddress = iniConfig.GetValue("IPModule", "IPAddress");
			tcpipParameters.sIPSubnetMask = iniConfig.GetValue("IPModule", "IPSubnetMask");
			tcpipParameters.sIPGateway = iniConfig.GetValue("IPModule", "IPGateway");
			tcpipParameters.sIPClientFlags = iniConfig.GetValue("IPModule", "IPClientFlags");
			tcpipParameters.sIPServerFlags = iniConfig.GetValue("IPModule", "IPServerFlags");

			return tcpipParameters;

		}
	}
}
