/*
 * Converts the serial S-Bus and modem settings read from the INI data into device-configuration
 * properties, with one public method per PCD controller family. Each method fetches both parameter
 * sets through GetSerialSBUSParameters and GetModemParameters and returns true without writing
 * anything when neither set is in use. Otherwise it places comms-module objects into onboard
 * sockets or slots through objectManager and writes their properties through DevTool, SetModem,
 * SetSerialTiming and SetSerialTiming2. Every write folds its success into one bool with &=, so a
 * single failed write makes the result false while the remaining writes still run. Defining TRACE
 * keeps the Trace.WriteLineIf diagnostics compiled into this file, since Trace methods are
 * conditional on that symbol.
 */
#define TRACE

#region Using Directives

using System;
using System.Diagnostics;
using System.Windows.Forms;

using ElveRo.PG5;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;
#endregion

namespace ElveRo.PG5.DeviceConfigurationConversion
{
	public static partial class IniToXmlTools
	{
		//-----------------------------------------------------------------------------------------------------------
		// Function   : SetSBUSPGUAndModem_PCD2M1x0
		//              maps the serial S-bus and/or modem port settings
		//              from S-Config.ini file propertieces to config.xml file for a PCD1 / PCD2 base device type
		// Parameters :	(I-) none
		// Returns    : (-O) bool - true if succedded, false otherwise
		//-----------------------------------------------------------------------------------------------------------
		public static bool SetSBUSPGUAndModem_PCD2M1x0()
		{
			// Both parameter sets are read before any decision, because the early exit and every
			// branch below depend on the used flag of each set.
			IniToXmlTools.SerialSBusParameters iniSBusSerialSettings = GetSerialSBUSParameters();
			IniToXmlTools.ModemParameters iniModemSettings = GetModemParameters();

			// ========== If Serial S-Bus Port and Modem are not defined, just exit and return true (default config) ==========

			if (!iniSBusSerialSettings.bSerialUsed && !iniModemSettings.bModemUsed)
			{
				// When neither the S-Bus port nor a modem is in use, nothing is written, so the
				// device keeps its current configuration and the call counts as success.
				return true; // default
			}

			// ========== Serial S-Bus Port and/or Modem are defined ==========

			bool bResult = true;

			// The switch keys on the S-Bus port number, and cases 1 and 2 also handle the modem.
			// So when only a modem is in use, the value of iPort still decides which case runs.
			switch (iniSBusSerialSettings.iPort)
			{
				case 0: // COM1 is S-Bus defined (used = 1)
				{
					// Plain assignment starts the result from this first write. The onboard
					// RS-232/RS-485 port needs no module placed in a socket, only its enable flag,
					// port type and timing.
					bResult = DevTool.SetStringProperty("onboardcomms", "rs232rs485", "serialsbus", "enabledserialsbus", "1");
					// bPGUIsRS485 picks the port type string; false gives rs232.
					bResult &= DevTool.SetStringProperty("onboardcomms", "rs232rs485", "general", "porttype", iniSBusSerialSettings.bPGUIsRS485 ? "rs485" : "rs232");

					bResult &= SetSerialTiming("onboardcomms", "rs232rs485", iniSBusSerialSettings.timing);
					// With S-Bus on COM1, a modem can still sit on socketA or socketB1. Modem port
					// 2 jumps into case 2 and any other modem port jumps into case 1, which
					// accepts only port 1. For example, modem port 3 lands in case 1's
					// invalid-port branch and turns the result false.
					if (iniModemSettings.bModemUsed)
					{
						if (iniModemSettings.iModemPort == 2)
							goto case 2;
						goto case 1;
					}
					break;
				}

				case 1: // S_0 maps to socketA, only option : telephone line modem
				{
					// Inside case 1 the modem takes priority: with bModemUsed set, socketA holds a
					// modem module; without it, socketA gets F110 with S-Bus enabled.
					if (iniModemSettings.bModemUsed)
					{
						if (iniModemSettings.iModemPort == 1)
						{
							// sModemName must not be null here, since StartsWith is called on it.
							// A name starting with T8 puts the modem interface object into socketA
							// and the modem module itself into a slot; any other name puts F120
							// into socketA instead.
							if (iniModemSettings.sModemName.StartsWith("T8") == true) // T81/85x has been specified
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd2.commsmodule.modeminterface");
								// Any T8 name that does not start with T81 falls to the T851
								// module. The base address 64 for slot4 follows the same
								// 16-per-slot pairing seen elsewhere in this file (slot0 → 0,
								// slot1 → 16, slot6 → 96).
								if (iniModemSettings.sModemName.StartsWith("T81") == true)
								{
									objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot4"), "pcd2.commsmodule.pcd2t814"); 
									bResult &= DevTool.SetStringProperty("onboardslots", "slot4", "general", "baseaddress", "64");
								}
								else
								{
									objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot4"), "pcd2.commsmodule.pcd2t851");
									bResult &= DevTool.SetStringProperty("onboardslots", "slot4", "general", "baseaddress", "64");
								}
							}
							else
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f120");
							}

							// SetModem and SetSerialTiming both run on socketA whichever module
							// was placed, and the timing comes from the modem settings, not the
							// S-Bus ones.
							bResult &= SetModem("onboardcomms", "socketA", iniModemSettings);

							bResult &= SetSerialTiming("onboardcomms", "socketA", iniModemSettings.timing);

						}
						else
						{
							// A modem on any port other than 1 is rejected here; the result is set
							// to false outright, discarding earlier successes such as the COM1
							// writes reached through goto.
							Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid Modem port number '{0}'", iniModemSettings.iModemPort.ToString()));
							bResult = false;
						}
					}
					else
					{
						// Without a modem, socketA carries an F110 module and the S-Bus itself is
						// enabled there, timed from the S-Bus settings.
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketA", "serialsbus", "enabledserialsbus", "1");

						bResult &= SetSerialTiming("onboardcomms", "socketA", iniSBusSerialSettings.timing);
					}
					break;
				}

				case 2: // S_0 maps to socketB1, two options : telephone line modem or GSM modem
				{
					if (iniModemSettings.bModemUsed)
					{
						if (iniModemSettings.iModemPort == 2)
						{
							// For a modem, socketB1 always gets the F522 module. Only names
							// starting with T81 or T85 also put a module into slot0 at base
							// address 0; any other name leaves slot0 untouched.
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f522");
							if (iniModemSettings.sModemName.StartsWith("T81") == true) // T81x has been specified
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t814");
								bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "general", "baseaddress", "0");
							}
							else if (iniModemSettings.sModemName.StartsWith("T85") == true) // T85x has been specified
							{

								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t851");
								bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "general", "baseaddress", "0");
							}
							// fullrs232 is switched on for the socketB1 module before the modem
							// settings and timing are written.
							bResult &= DevTool.SetStringProperty("onboardcomms", "socketB1", "hwconfiguration", "fullrs232", "1");
							bResult &= SetModem("onboardcomms", "socketB1", iniModemSettings);

							bResult &= SetSerialTiming("onboardcomms", "socketB1", iniModemSettings.timing);						
						}
						else
						{
							Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid Modem port number '{0}'", iniModemSettings.iModemPort.ToString()));
							// Unlike case 1, an invalid modem port here returns false at once
							// instead of only marking the result.
							return false;
						}
					}
					else
					{
						// Without a modem, socketB1 gets F520 and the first S-Bus channel is
						// enabled there.
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f520");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB1", "serialsbus", "enabledserialsbus", "1");

						bResult &= SetSerialTiming("onboardcomms", "socketB1", iniSBusSerialSettings.timing);			
					}

					break;
				}

				case 3: // S_0 maps to socketB1 sbus2, only option : GSM modem
				{
					// Case 3 does not consult the modem settings at all. It enables the second
					// S-Bus channel on socketB1, so it uses the serialsbus2 property group and
					// SetSerialTiming2 rather than SetSerialTiming.
					objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f520");
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB1", "serialsbus2", "enabledserialsbus2", "1");

					bResult &= SetSerialTiming2("onboardcomms", "socketB1", iniSBusSerialSettings.timing);
					break;
				}

				default:
				{
					// Any S-Bus port outside 0 to 3 is logged when the TraceInfo switch is on and
					// makes the method fail; no property has been written by then.
					Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid S-Bus port number '{0}'", iniSBusSerialSettings.iPort.ToString()));
					bResult = false;
					break;
				}
			}

			// True only if every write made along the chosen path succeeded.
			return bResult;
		}

		//-----------------------------------------------------------------------------------------------------------
		// Function   : SetSBUSPGUAndModem_PCD2M170
		//              maps the serial S-bus and/or modem port settings
		//              from S-Config.ini file propertieces to config.xml file for a PCD1.M170
		// Parameters :	(I-) none
		// Returns    : (-O) bool - true if succedded, false otherwise
		//-----------------------------------------------------------------------------------------------------------
		public static bool SetSBUSPGUAndModem_PCD2M170()
		{
			// Same flow as SetSBUSPGUAndModem_PCD2M1x0, but T8 modem modules go to slot1 and
			// socketB2 adds S-Bus ports 4 and 5.
			IniToXmlTools.SerialSBusParameters iniSBusSerialSettings = GetSerialSBUSParameters();
			IniToXmlTools.ModemParameters iniModemSettings = GetModemParameters();

			// ========== If Serial S-Bus Port and Modem are not defined, just exit and return true (default config) ==========

			if (!iniSBusSerialSettings.bSerialUsed && !iniModemSettings.bModemUsed)
			{
				return true; // default
			}

			// ========== Serial S-Bus Port and/or Modem are defined ==========

			bool bResult = true;

			// The switch again keys on the S-Bus port, now accepting 0 to 5.
			switch (iniSBusSerialSettings.iPort)
			{
				case 0: // COM1 is S-Bus defined (used = 1)
				{
					bResult  = DevTool.SetStringProperty("onboardcomms", "rs232rs485", "serialsbus", "enabledserialsbus", "1");
					bResult &= DevTool.SetStringProperty("onboardcomms", "rs232rs485", "general", "porttype", iniSBusSerialSettings.bPGUIsRS485 ? "rs485" : "rs232");

					bResult &= SetSerialTiming("onboardcomms", "rs232rs485", iniSBusSerialSettings.timing);
					// As in the PCD2M1x0 variant, modem port 2 continues in case 2 and any other
					// modem port continues in case 1, which accepts only port 1.
					if (iniModemSettings.bModemUsed)
					{
						if (iniModemSettings.iModemPort == 2)
							goto case 2;
						goto case 1;
					}
					break;
				}

				case 1: // S_0 maps to socketA, only option : telephone line modem
				{
					if (iniModemSettings.bModemUsed)
					{
						if (iniModemSettings.iModemPort == 1)
						{
							if (iniModemSettings.sModemName.StartsWith("T8") == true) // T81/85x has been specified
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd2.commsmodule.modeminterface");
								if (iniModemSettings.sModemName.StartsWith("T81") == true) // T81x has been specified, mount component directly to baseplate slot
								{
									// Here the T8 module sits in slot1 at base address 16, where
									// the PCD2M1x0 variant uses slot4 at 64.
									objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2t814"); 
									bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "general", "baseaddress", "16");
								}
								else
								{
									objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2t851");
									bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "general", "baseaddress", "16");
								}
							}
							else
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f120");
							}

							bResult &= SetModem("onboardcomms", "socketA", iniModemSettings);

							bResult &= SetSerialTiming("onboardcomms", "socketA", iniModemSettings.timing);
						}
						else
						{
							Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid Modem port number '{0}'", iniModemSettings.iModemPort.ToString()));
							// An invalid modem port sets the result to false outright, discarding
							// any success from the COM1 writes before the goto.
							bResult = false;
						}
					}
					else
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketA", "serialsbus", "enabledserialsbus", "1");

						bResult &= SetSerialTiming("onboardcomms", "socketA", iniSBusSerialSettings.timing);
					}
					break;
				}

				case 2: // S_0 maps to socketB1, two options : telephone line modem or GSM modem
				{
					if (iniModemSettings.bModemUsed)
					{
						if (iniModemSettings.iModemPort == 2)
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f522");
							if (iniModemSettings.sModemName.StartsWith("T81") == true) // T81x has been specified
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t814");
								bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "general", "baseaddress", "0");
							}
							else if (iniModemSettings.sModemName.StartsWith("T85") == true) // T85x has been specified
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t851");
								bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "general", "baseaddress", "0");
							}
							bResult &= DevTool.SetStringProperty("onboardcomms", "socketB1", "hwconfiguration", "fullrs232", "1");
							bResult &= SetModem("onboardcomms", "socketB1", iniModemSettings);

							bResult &= SetSerialTiming("onboardcomms", "socketB1", iniModemSettings.timing);
						}
						else
						{
							Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid Modem port number '{0}'", iniModemSettings.iModemPort.ToString()));
							// Unlike the PCD2M1x0 variant, an invalid modem port here only marks
							// the result false, and the method still returns after the switch.
							bResult = false;
						}
					}
					else
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f520");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB1", "serialsbus", "enabledserialsbus", "1");

						bResult &= SetSerialTiming("onboardcomms", "socketB1", iniSBusSerialSettings.timing);			
					}

					break;
				}

				case 3: // S_0 maps to socketB1 sbus2, only option : GSM modem
				{
					// On this device, case 3 places F522 rather than F520 in socketB1 before
					// enabling the second S-Bus channel; the modem settings are not consulted.
					objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f522"); // change from F520 to F522
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB1", "serialsbus2", "enabledserialsbus2", "1");

					bResult &= SetSerialTiming2("onboardcomms", "socketB1", iniSBusSerialSettings.timing);
					break;
				}

				case 4: // S_0 maps to socketB2 for serialsbus, only option F522
				{
					// Cases 4 and 5 both place F522 in socketB2 and write the same four port
					// numbers: 4 for the first S-Bus channel and its gateway, 5 for the second
					// channel and its gateway. They differ only in which channel they enable and
					// which timing method they call. S-Bus port 4 enables serialsbus with
					// SetSerialTiming; port 5 enables serialsbus2 with SetSerialTiming2.
					objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd2.commsmodule.pcd2f522");
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus", "port", "4");
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus", "portgateway", "4");
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus2", "port2", "5");
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus2", "portgateway2", "5");
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus", "enabledserialsbus", "1");

					bResult &= SetSerialTiming("onboardcomms", "socketB2", iniSBusSerialSettings.timing);
					break;
				}

				case 5: // S_0 maps to socketB2 for serialsbus2, only option F522
				{
					objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd2.commsmodule.pcd2f522");
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus", "port", "4");
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus", "portgateway", "4");
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus2", "port2", "5");
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus2", "portgateway2", "5");
					bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus2", "enabledserialsbus2", "1");

					bResult &= SetSerialTiming2("onboardcomms", "socketB2", iniSBusSerialSettings.timing);
					break;
				}

				default:
				{
					// S-Bus ports outside 0 to 5 are logged and make the method fail.
					Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid S-Bus port number '{0}'", iniSBusSerialSettings.iPort.ToString()));
					bResult = false;
					break;
				}
			}

			return bResult;
		}

		//-----------------------------------------------------------------------------------------------------------
		// Function   : SetSBUSPGUAndModem_PCD2M480
		//              maps the serial S-bus and/or modem port settings
		//              from S-Config.ini file propertieces to config.xml file for a PCD1.M480
		// Parameters :	(I-) none
		// Returns    : (-O) bool - true if succedded, false otherwise
		//-----------------------------------------------------------------------------------------------------------
		public static bool SetSBUSPGUAndModem_PCD2M480()
		{
			// Here modem and S-Bus are handled in two separate passes instead of one switch on the
			// S-Bus port: first the modem, keyed on its own port, then the S-Bus, keyed on its
			// port.
			IniToXmlTools.SerialSBusParameters iniSBusSerialSettings = GetSerialSBUSParameters();
			IniToXmlTools.ModemParameters iniModemSettings = GetModemParameters();

			// ========== If Serial S-Bus Port and Modem are not defined, just exit and return true (default config) ==========

			if (!iniSBusSerialSettings.bSerialUsed && !iniModemSettings.bModemUsed)
			{
				return true; // default
			}

			// ========== Serial S-Bus Port and/or Modem are defined ==========

			bool bResult = true;

			if (iniModemSettings.bModemUsed)
			{
				// The modem pass accepts modem ports 1, 2 and 4. Each places its socket module and
				// optional slot module, then calls SetModem and SetSerialTiming with the modem
				// timing.
				switch (iniModemSettings.iModemPort)
				{
					case 1: // S_0 maps to socketA, only option : telephone line modem
					{
						if (iniModemSettings.sModemName.StartsWith("T8") == true) // T81/85x has been specified
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd2.commsmodule.modeminterface");
							if (iniModemSettings.sModemName.StartsWith("T81") == true) // T81x has been specified, mount component directly to baseplate slot
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2t814"); 
								bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "general", "baseaddress", "16");
							}
							else
							{
								objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2t851");
								bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "general", "baseaddress", "16");
							}
						}
						else
						{
							// Non-T8 modem names put F121 into socketA on this device, where the
							// other two variants use F120.
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f121");
						}

						bResult &= SetModem("onboardcomms", "socketA", iniModemSettings);

						bResult &= SetSerialTiming("onboardcomms", "socketA", iniModemSettings.timing);
						break;
					}

					case 2: // S_0 maps to socketB1, two options : telephone line modem or GSM modem
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f522");
						if (iniModemSettings.sModemName.StartsWith("T81") == true) // T81x has been specified
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t814");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "general", "baseaddress", "0");
						}
						else if (iniModemSettings.sModemName.StartsWith("T85") == true) // T85x has been specified
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2t851");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "general", "baseaddress", "0");
						}
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB1", "hwconfiguration", "fullrs232", "1");
						bResult &= SetModem("onboardcomms", "socketB1", iniModemSettings);

						bResult &= SetSerialTiming("onboardcomms", "socketB1", iniModemSettings.timing);
						break;
					}

					case 4: // S_0 maps to socketB2, two options : telephone line modem or GSM modem
					{
						// A modem on port 4 uses socketB2 with F522 and, for T81 or T85 names,
						// slot6 at base address 96.
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd2.commsmodule.pcd2f522");
						if (iniModemSettings.sModemName.StartsWith("T81") == true) // T81x has been specified
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot6"), "pcd2.commsmodule.pcd2t814");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot6", "general", "baseaddress", "96");
						}
						else if (iniModemSettings.sModemName.StartsWith("T85") == true) // T85x has been specified
						{
							objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot6"), "pcd2.commsmodule.pcd2t851");
							bResult &= DevTool.SetStringProperty("onboardslots", "slot6", "general", "baseaddress", "96");
						}
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "hwconfiguration", "fullrs232", "1");
						bResult &= SetModem("onboardcomms", "socketB2", iniModemSettings);

						bResult &= SetSerialTiming("onboardcomms", "socketB2", iniModemSettings.timing);
						break;
					}
					default:
					{
						Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid Modem port number '{0}'", iniModemSettings.iModemPort.ToString()));
						// An unknown modem port marks the result false but does not stop the S-Bus
						// pass below from running.
						bResult = false;
						break;
					}
				}
			}

			if (iniSBusSerialSettings.bSerialUsed)
			{
				// A modem and the S-Bus may not share a port number. The check runs after the
				// modem pass has already written its properties and returns false at once, so no
				// S-Bus setting is written. For example, modem port 2 with S-Bus port 2 ends here.
				if (iniModemSettings.bModemUsed && iniModemSettings.iModemPort == iniSBusSerialSettings.iPort)
				{
					Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Modem defined on same S-Bus port (port : '{0}').", iniSBusSerialSettings.iPort.ToString()));
					return false;
				}

				switch (iniSBusSerialSettings.iPort)
				{
					case 0: // COM1 is S-Bus defined (used = 1)
					{
						// On this device COM1 is the onboard rs232 object rather than rs232rs485,
						// and no port type is written.
						bResult &= DevTool.SetStringProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus", "1");
						bResult &= SetSerialTiming("onboardcomms", "rs232", iniSBusSerialSettings.timing);
						break;
					}

					case 1: // S_0 maps to socketA, only option : telephone line modem
					{
						// S-Bus on socketA is reached only when the modem is not on port 1,
						// because the shared-port check above returns first.
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketA", "serialsbus", "enabledserialsbus", "1");

						bResult &= SetSerialTiming("onboardcomms", "socketA", iniSBusSerialSettings.timing);
						break;
					}

					case 2: // S_0 maps to socketB1, two options : telephone line modem or GSM modem
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f520");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB1", "serialsbus", "enabledserialsbus", "1");

						bResult &= SetSerialTiming("onboardcomms", "socketB1", iniSBusSerialSettings.timing);
						break;
					}

					case 3: // S_0 maps to socketB1 sbus2, only option : GSM modem
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f520");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB1", "serialsbus2", "enabledserialsbus2", "1");

						bResult &= SetSerialTiming2("onboardcomms", "socketB1", iniSBusSerialSettings.timing);
						break;
					}

					case 4: // S_0 maps to socketB2 for serialsbus
					{
						// Cases 4 and 5 write the same port numbers as in the PCD2M170 variant,
						// but they place F520 in socketB2, not F522.
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd2.commsmodule.pcd2f520");

						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus", "port", "4");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus", "portgateway", "4");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus2", "port2", "5");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus2", "portgateway2", "5");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus", "enabledserialsbus", "1");

						bResult &= SetSerialTiming("onboardcomms", "socketB2", iniSBusSerialSettings.timing);
						break;
					}

					case 5: // S_0 maps to socketB2 for serialsbus2, only option F520
					{
						objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd2.commsmodule.pcd2f520");

						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus", "port", "4");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus", "portgateway", "4");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus2", "port2", "5");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "gatewayserialsbus2", "portgateway2", "5");
						bResult &= DevTool.SetStringProperty("onboardcomms", "socketB2", "serialsbus2", "enabledserialsbus2", "1");

						bResult &= SetSerialTiming2("onboardcomms", "socketB2", iniSBusSerialSettings.timing);
						break;
					}

					case 6: // S_0 maps to RS485 port of PCD's slot0
					{
						// Port 6 enables S-Bus on the onboard rs485 object; like port 0, it places
						// no module.
						bResult &= DevTool.SetStringProperty("onboardcomms", "rs485", "serialsbus", "enabledserialsbus", "1");
						bResult &= SetSerialTiming("onboardcomms", "rs485", iniSBusSerialSettings.timing);
						break;
					}

					default:
					{
						// S-Bus ports outside 0 to 6 are logged and mark the result false.
						Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid S-Bus port number '{0}'", iniSBusSerialSettings.iPort.ToString()));
						bResult = false;
						break;
					}
				}
			}
			// True only if every write in both passes succeeded and no port number was rejected.
			return bResult;
		}

	}
}
