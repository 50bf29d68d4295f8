namespace ElveRo.PG5.DeviceConfigurationConversion{
using System;
using System.Reflection;
using System.Diagnostics;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;

	public static partial class IniToXmlTools
	{
		#region SBUS/PGU + modem
		/// <summary>
		/// Setup SBUS, PGU, Modem configuration
		/// </summary>
		/// <returns>true if successful, false if any error occurs</returns>
		public static bool SetSBUSPGUAndModem_PCD1M1xx()
		{
			SerialSBusParameters	sbus	= GetSerialSBUSParameters();
			ModemParameters			modem	= GetModemParameters();

			// Configuration with or without serial port
			if (!(sbus.bSerialUsed || modem.bModemUsed))
				return true;

			bool res = true;

			// Serial Port
			switch(sbus.iPort)
			{
				case 0 : // PGU
					// Serial SBus
					res  = DevTool.SetStringProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus", "1");
					// Serial parameters
					res &= SetSerialTiming("onboardcomms", "rs232", sbus.timing);
					break;

				case 1 : // Port 1
					// comms module identification (depending of modem config)
					if(modem.bModemUsed)
					{
						if(modem.iModemPort == 1)
						{
							if(modem.sModemName.StartsWith("T8"))
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd2.commsmodule.modeminterface");

								if(modem.sModemName.StartsWith("T81"))
								{
									objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd2.commsmodule.pcd2t814");
									res &= DevTool.SetStringProperty("onboardslots", "slot2", "general", "baseaddress", "32");
								}
								else
								{
									objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd2.commsmodule.pcd2t851");
									res &= DevTool.SetStringProperty("onboardslots", "slot2", "general", "baseaddress", "32");
								}
							}
							else
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f120");
							}

							// Modem parameters !!
							res &= SetModem("onboardcomms", "socketA", modem);

							// Serial parameters
							res &= SetSerialTiming("onboardcomms", "socketA", modem.timing);
						}
						else
						{	// Modem port is not 1
							Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid Modem port number '{0}'",  modem.iModemPort.ToString()));
							res = false;
						}
					}
					else
					{	// no Modem
						// socket A uses PCD7.F110 for serial
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");

						// Serial SBus
						res  = DevTool.SetStringProperty("onboardcomms", "socketA", "serialsbus", "enabledserialsbus", "1");
						// Serial parameters
						res &= SetSerialTiming("onboardcomms", "socketA", sbus.timing);
					}
					break;
				default :	// Invalid port
					Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid S-Bus port number '{0}'",  sbus.iPort.ToString()));
					res = false;
					break;
			}

			return res;
		}

		/// <summary>
		/// Setup SBUS, PGU, Modem configuration
		/// </summary>
		/// <returns>true if successful, false if any error occurs</returns>
		public static bool SetSBUSPGUAndModem_PCD1M2xx0()
		{
			SerialSBusParameters	sbus			= GetSerialSBUSParameters();
			ModemParameters			modem			= GetModemParameters();

			// Configuration with or without serial port
			if (!(sbus.bSerialUsed || modem.bModemUsed))
				return true;

			bool					gatewayUsed		= iniConfig.GetValue("SbusGateway", "GatewayUsed")=="1";
			int						gatewayPort		= GetGatewayMasterPort();
			BluetoothParameters		bluetooth		= GetBluetoothParameters(pcdConfig);
			PPPParameters			ppp				= GetPPPParameters();

			bool res = true;

			if(modem.bModemUsed)
			{
				switch(modem.iModemPort)
				{
					case 1 :	// Modem port 1
						#region Comms Modules
						// comms module identification (depending of modem config)
						if(modem.sModemName.StartsWith("T8"))
						{
							if(modem.sModemName == "T813/T814")
							{
								// Modem module
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t813");
							}
							else
							{
								// Modem part on the top
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t850");
							}

							// T80x Modem interface
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd2.commsmodule.modeminterface");
						}
						else
						{	// GSM interface
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f121");
						}
						#endregion

						// Modem parameters
						res &= SetModem("onboardcomms", "socketA", modem);

						// Serial parameters
						res &= SetSerialTiming("onboardcomms", "socketA", modem.timing);
						break;

					// Use some extended port (existing only for 1M22 & 1M26 PCD)
					case 100 :	// On Slot0
								// Port 0
						if(IsBluetoothUsedOnPort(bluetooth, 101))
						{
							// Bluetooth Module
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f160");
						}
						else if(ppp.bPPPUsed && ppp.iPPPPort == 101)
						{
							// No bluetooth Module, TAPI modem but ppp connection on bluetooth port
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f121");
							// Set ppp to modem connection B
							res &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2",	"101");
						}
						else // No bluetooth Module, PCD-Master
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f110");

						// Port 1
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus",			"port",			"100");
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "modem",				"portmodem",	"100");
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus",	"portgateway",	"100");
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2",		"port2",		"101");
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2",	"portgateway2",	"101");
						UpdateLabelText("onboardslots", "slot0", 0); // Fix Text of 'Com Tx...' (format, Port nbr can be different)

						// Modem parameters
						res &= SetModem("onboardslots", "slot0", modem);

						// Serial parameters
						res &= SetSerialTiming("onboardslots", "slot0", modem.timing);
						break;

					case 101 :	// On Slot0
								// Port 1
						// Solve Port conflict for 1M22 (modem on 101 & ppp on 100 => modem on 100)
						if(ppp.bPPPUsed && ppp.iPPPPort == 100)
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f121");
							res &= DevTool.SetStringProperty("onboardslots", "slot0", "modem",	"portmodem",	"100");
						}
						else	// No conflict
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2100f121");

						// Port 0
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus",			"port",			"100");
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus",	"portgateway",	"100");
						// Port 1
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2",		"port2",		"101");
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2",				"portmodem2",	"101");
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2",	"portgateway2",	"101");
						UpdateLabelText("onboardslots", "slot0", 0); // Fix Text of 'Com Tx...' (format, Port nbr can be different)

						// Modem parameters
						res &= SetModem22("onboardslots", "slot0", modem);

						// Serial parameters
						res &= SetSerialTiming2("onboardslots", "slot0", modem.timing);
						break;

					case 110 :	// On Slot1
								// Port 0
						// Modem Module
						if(modem.sModemName.StartsWith("T8"))
						{
							if(modem.sModemName == "T813/T814")
							{
								// Modem module
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t813");
							}
							else
							{
								// Modem part on the top
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t850");
							}
						}

						// Port 1
						if(IsBluetoothUsedOnPort(bluetooth, 111))
						{
							// Bluetooth Module
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f160");
						}
						else if(ppp.bPPPUsed && ppp.iPPPPort == 111)
						{
							// No bluetooth Module, TAPI modem but ppp connection on bluetooth port
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f121");
							// Set ppp to modem connection B
							res &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2",	"111");
						}
						else	// No Bluetooth Module, PCD-Master
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f110");

						// Port 0
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus",			"port",			"110");
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "modem",				"portmodem",	"110");
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus",	"portgateway",	"110");
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2",		"port2",		"111");
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2",	"portgateway2",	"111");
						UpdateLabelText("onboardslots", "slot1", 1); // Fix Text of 'Com Tx...' (format, Port nbr can be different)

						// Modem parameters
						res &= SetModem("onboardslots", "slot1", modem);

						// Serial parameters
						res &= SetSerialTiming("onboardslots", "slot1", modem.timing);
						break;

					case 111 :	// On Slot1
						// Modem Module
						if(modem.sModemName.StartsWith("T8"))
						{
							if(modem.sModemName == "T813/T814")
							{
								// Modem module
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t813");
							}
							else
							{
								// Modem part on the top
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t850");
							}
						}

						// Port 1
						if(ppp.bPPPUsed && ppp.iPPPPort == 110)
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f121");
							res &= DevTool.SetStringProperty("onboardslots", "slot1", "modem",	"portmodem",	"110");
						}
						else	// No conflict
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2100f121");

						// Port 0
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus",			"port",			"110");
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus",	"portgateway",	"110");
						// Port 1
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2",		"port2",		"111");
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2",				"portmodem2",	"111");
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2",	"portgateway2",	"111");
						UpdateLabelText("onboardslots", "slot1", 1); // Fix Text of 'Com Tx...' (format, Port nbr can be different)

						// Modem parameters
						res &= SetModem22("onboardslots", "slot1", modem);

						// Serial parameters
						res &= SetSerialTiming2("onboardslots", "slot1", modem.timing);
						break;

					default :
						Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid Modem port number '{0}'",  modem.iModemPort.ToString()));
						res = false;
						break;
				}
			}

			// Serial Port configuration
			if(sbus.bSerialUsed)
			{
				// Check that Modem doesn't share the same communication port
				if(modem.bModemUsed && modem.iModemPort == sbus.iPort)
				{
					Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Modem defined on same S-Bus port (port : '{0}').",  sbus.iPort.ToString()));
					return false;
				}

				switch(sbus.iPort)
				{
					case 0 :	// on Serial interface PGU
									// Serial SBus
						res &= DevTool.SetStringProperty("onboardcomms", "snet", "serialsbus", "enabledserialsbus", "1");

						// Serial parameters
						res &= SetSerialTiming("onboardcomms", "snet", sbus.timing);
						break;

					case 1 :	// on Socket A
								// Check for Bluetooth Module
						if(IsBluetoothUsedOnPort(bluetooth, 1))
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f160");
						else	// Socket A uses PCD7.F110 for serial
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");

						// Serial SBus
						res &= DevTool.SetStringProperty("onboardcomms", "socketA", "serialsbus", "enabledserialsbus", "1");
						// Serial parameters
						res &= SetSerialTiming("onboardcomms", "socketA", sbus.timing);
						break;

					// Use some extended port (existing only for 1M22 & 1M26 PCD)
					case 100 :	// On Slot 0
						if(!modem.bModemUsed || modem.iModemPort != 101)
						{	// No modem on port 101
							if(IsBluetoothUsedOnPort(bluetooth, 101))
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2100f160");
								res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2",		"port2",		"101");
								res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2",	"portgateway2",	"101");
							}
							else if(ppp.bPPPUsed && ppp.iPPPPort == 101)
							{
								// No bluetooth Module, ppp connection on bluetooth port
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2100f121");
								res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2",		"port2",		"101");
								// Set ppp to modem connection B
								res &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2",				"portmodem2",	"101");
								res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2",	"portgateway2",	"101");
							}
							else if(gatewayUsed && gatewayPort == 101)
							{
								// will be used by another PCD
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2100f110");
								res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2",		"port2",		"101");
								res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2",	"portgateway2",	"101");
							}
							else
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2100");
							}

							res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus",			"port",			"100");
							res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus",	"portgateway",	"100");
							UpdateLabelText("onboardslots", "slot0", 0); // Fix Text of 'Com Tx...' (format, Port nbr can be different)
						}

						// for port 100
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "enabledserialsbus", "1");
						// Serial parameters
						res &= SetSerialTiming("onboardslots", "slot0", sbus.timing);
						break;

					case 101 :	// On Slot 0
						if(!modem.bModemUsed || modem.iModemPort != 100)
						{	// No modem on port 100
							if(IsBluetoothUsedOnPort(bluetooth, 101))
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2100f160");
							}
							else if(ppp.bPPPUsed && ppp.iPPPPort == 100)
							{	// No bluetooth Module, ppp connection on port 100
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f110");
								// Set ppp to modem connection A , normally on port 100
								res &= DevTool.SetStringProperty("onboardslots", "slot0", "modem",	"portmodem", "100");
							}
							else if(gatewayUsed && gatewayPort == 100)
							{
								// will be used by another PCD
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2100f110");
							}
							else
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f110");
								res &= DevTool.SetStringProperty("onboardslots", "slot0", "modem",	"portmodem",	"100");
							}

							res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus",			"port",			"100");
							res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus",	"portgateway",	"100");
							res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2",		"port2",		"101");
							res &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2",	"portgateway2",	"101");
							UpdateLabelText("onboardslots", "slot0", 0); // Fix Text of 'Com Tx...' (format, Port nbr can be different)
						}

						// for port 101
						res &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "enabledserialsbus2", "1");
						// Serial parameters
						res &= SetSerialTiming2("onboardslots", "slot0", sbus.timing);
						break;

					case 110 :	// On Slot 1
						if(!modem.bModemUsed || modem.iModemPort != 111)
						{	// No modem on port 111
							if(IsBluetoothUsedOnPort(bluetooth, 111))
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2100f160");
								res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2",		"port2",		"111");
								res &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2",	"portgateway2",	"111");
							}
							else if(ppp.bPPPUsed && ppp.iPPPPort == 111)
							{
								// No bluetooth Module, ppp connection on bluetooth port
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2100f121");
								res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2",		"port2",		"111");
								// Set ppp to modem connection B
								res &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2",				"portmodem2",	"111");
								res &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2",	"portgateway2",	"111");
							}
							else if(gatewayUsed && gatewayPort == 111)
							{
								// will be used by another PCD
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2100f110");
								res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2",		"port2",		"111");
								res &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2",	"portgateway2",	"111");
							}
							else
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2100");
							}
							res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus",			"port",			"110");
							res &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus",	"portgateway",	"110");
							UpdateLabelText("onboardslots", "slot1", 1); // Fix Text of 'Com Tx...' (format, Port nbr can be different)
						}

						// for Port 110
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "enabledserialsbus", "1");
						// Serial parameters
						res &= SetSerialTiming("onboardslots", "slot1", sbus.timing);
						break;

					case 111 :	// On Slot 1
						if(!modem.bModemUsed || modem.iModemPort != 110)
						{	// No modem on port 110
							if(IsBluetoothUsedOnPort(bluetooth, 111))
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2100f160");
							}
							else if(ppp.bPPPUsed && ppp.iPPPPort == 110)
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f110");
								// Set ppp to modem connection A , normally on port 110
								res &= DevTool.SetStringProperty("onboardslots", "slot1", "modem",	"portmodem", "110");
							}
							else if(gatewayUsed && gatewayPort == 110)
							{
								// will be used by another PCD
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2100f110");
							}
							else
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f110");
								res &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
							}

							res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus",			"port",			"110");
							res &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus",	"portgateway",	"110");
							res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2",		"port2",		"111");
							res &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2",	"portgateway2",	"111");
							UpdateLabelText("onboardslots", "slot1", 1); // Fix Text of 'Com Tx...' (format, Port nbr can be different)
						}

						// for Port 111
						res &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "enabledserialsbus2", "1");
						// Serial parameters
						res &= SetSerialTiming2("onboardslots", "slot1", sbus.timing);
						break;

					default :	// Invalid port
						Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid S-Bus port number '{0}'",  sbus.iPort.ToString()));
						res = false;
						break;
				}
			}

			return res;
		}


		/// <summary>
		/// Setup SBUS, PGU, Modem configuration
		/// </summary>
		/// <returns>true if successful, false if any error occurs</returns>
		public static bool SetSBUSPGUAndModem_PCD2M110()
		{
			SerialSBusParameters	sbus	= GetSerialSBUSParameters();
			ModemParameters			modem	= GetModemParameters();

			// Configuration with or without serial port
			if (!(sbus.bSerialUsed || modem.bModemUsed))
				return true;

			bool res = true;

			// Serial Port
			switch(sbus.iPort)
			{
				case 0 :	// PGU
							// Serial SBus Enabled
					res  = DevTool.SetStringProperty("onboardcomms", "rs232rs485", "serialsbus", "enabledserialsbus", "1");
					// Just in case (For Serial SBus)
					res &= DevTool.SetStringProperty("onboardcomms", "rs232rs485", "general", "porttype", (sbus.bPGUIsRS485 ? "rs485" : "rs232"));

					// Serial parameters
					res &= SetSerialTiming("onboardcomms", "rs232rs485", sbus.timing);
					break;

				case 1 :	// Port 1
							// comms module identification (depending of modem config)
					if(modem.bModemUsed)
					{
						if(modem.iModemPort == 1)
						{
							// socket A is used for modem
							if(modem.sModemName.StartsWith("T8"))
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd2.commsmodule.modeminterface");

								if(modem.sModemName.StartsWith("T81"))
								{
									objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot4"), "pcd2.commsmodule.pcd2t814");
									res &= DevTool.SetStringProperty("onboardslots", "slot4", "general", "baseaddress", "64");
								}
								else
								{
									objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot4"), "pcd2.commsmodule.pcd2t851");
									res &= DevTool.SetStringProperty("onboardslots", "slot4", "general", "baseaddress", "64");
								}
							}
							else
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f120");
							}

							// Modem parameters !!
							res &= SetModem("onboardcomms", "socketA", modem);

							// Serial parameters
							res &= SetSerialTiming("onboardcomms", "socketA", modem.timing);
						}
						else
						{
							Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid Modem port number '{0}'",  modem.iModemPort.ToString()));
							res = false;
						}
					}
					else
					{	// no Modem
						// socket A uses PCD7.F110 for serial
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");

						// Serial SBus enabled
						res  = DevTool.SetStringProperty("onboardcomms", "socketA", "serialsbus", "enabledserialsbus", "1");

						// Serial parameters
						res &= SetSerialTiming("onboardcomms", "socketA", sbus.timing);
					}
					break;

				default :	// Invalid port
					Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid S-Bus port number '{0}'",  sbus.iPort.ToString()));
					res = false;
					break;
			}
			return res;
		}

		#endregion
	}
}
