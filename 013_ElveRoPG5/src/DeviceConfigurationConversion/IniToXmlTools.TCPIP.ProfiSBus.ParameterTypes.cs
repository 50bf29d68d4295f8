/*
 * Turns communication settings read from iniConfig sections into string properties on
 * "onboardcomms" slot nodes through DevTool.SetStringProperty, with one public entry method per
 * device family. Each entry method first checks a "used" or "Enabled" key and returns true when it
 * is not "1", so a disabled feature counts as success. Property writes are joined with the
 * non-short-circuit &, so every write is attempted after a failure and the method returns false if
 * any write failed. Numeric codes from the INI become output strings through switch lookups that
 * fall back to defaults, and some IP methods first place a comms-module template in a socket
 * before writing its properties.
 */
using System;
using System.Diagnostics;
using System.Xml;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;
using static ElveRo.PG5.DeviceConfigurationConversion.DCC_Global;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
	public static partial class IniToXmlTools
	{
		#region PROPERTIES AND VARIABLES
        /// <summary>
        /// Raw INI strings for one IP module; they are written unchanged as tcpip properties by
        /// SetIPProperties.
        /// </summary>
        public struct TCPIPParameters
		{
			public string sIPPGUPort;
			public string sIPChannel;
			public string sDHCP;
			public string sIPSlot;
			public string sIPNode;
			public string sIPAddress;
			public string sIPSubnetMask;
			public string sIPGateway;
			public string sIPClientFlags;
			public string sIPServerFlags;
		}
        /// <summary>
        /// Reads the second module's settings from the "IPModule2" section into a fresh struct; the
        /// channel is not read here, because callers write a fixed channel number for the socket
        /// they choose.
        /// </summary>
        public static TCPIPParameters GetTCPIPParameters2()
        {
            TCPIPParameters tcpipParameters = new TCPIPParameters();
			// Read parameters from INI
			tcpipParameters.sIPPGUPort = iniConfig.GetValue("IPModule2","IPPguPort");
			tcpipParameters.sDHCP = iniConfig.GetValue("IPModule2","IPDHCP");
			tcpipParameters.sIPSlot = iniConfig.GetValue("IPModule2","IPSlot");
			tcpipParameters.sIPNode = iniConfig.GetValue("IPModule2","IPNode");
			tcpipParameters.sIPAddress = iniConfig.GetValue("IPModule2","IPAddress");
			tcpipParameters.sIPSubnetMask = iniConfig.GetValue("IPModule2","IPSubnetMask");
			tcpipParameters.sIPGateway = iniConfig.GetValue("IPModule2","IPGateway");
			tcpipParameters.sIPClientFlags = iniConfig.GetValue("IPModule2","IPClientFlags");
			tcpipParameters.sIPServerFlags = iniConfig.GetValue("IPModule2","IPServerFlags");
            return tcpipParameters;
        }

        /// <summary>
        /// Turns tcpip on for the slot by writing "1", then copies each field; &amp; instead of
        /// &amp;&amp; keeps later writes going after a failed one. The networkgroups value joins
        /// the client and server flags with ";", e.g. client "3" and server "5" give "3;5".
        /// </summary>
        private static bool SetIPProperties(string sSlot,TCPIPParameters tcpipParameters)
        {
            bool ok;
            ok = DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","enabledtcpip","1");
            ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","ipnode",tcpipParameters.sIPNode);
            ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","enableddhcp",tcpipParameters.sDHCP);
            ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","ipaddress",tcpipParameters.sIPAddress);
            ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","subnetmask",tcpipParameters.sIPSubnetMask);
            ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","defaultrouter",tcpipParameters.sIPGateway);
            ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","pgutcpip",tcpipParameters.sIPPGUPort);
            ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","networkgroups",tcpipParameters.sIPClientFlags + ";" + tcpipParameters.sIPServerFlags);
            return(ok);
        }
        /// <summary>
        /// Does the same writes, with the same keys and in the same order, as the struct overload,
        /// but takes each value as its own argument.
        /// </summary>
        private static bool SetIPProperties(string sSlot, string sIPNode, string sDHCP, string sIPAddress, string sIPSubnetMask, string sIPGateway, string sIPPGUPort, string sIPClientFlags, string sIPServerFlags)
		{
			bool ok;
			ok = DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","enabledtcpip","1");
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","ipnode",sIPNode);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","enableddhcp",sDHCP);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","ipaddress",sIPAddress);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","subnetmask",sIPSubnetMask);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","defaultrouter",sIPGateway);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","pgutcpip",sIPPGUPort);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"tcpip","networkgroups",sIPClientFlags+";"+sIPServerFlags);
			return (ok);
		}

		/// <summary>
		/// Places the pcd7f650 module template in socketB1 before writing any of its properties,
		/// then sets channel 9 and the tcpip values.
		/// </summary>
		public static bool SetIP_PCD1M13x_PCD2M150()
		{
			if (iniConfig.GetValue("IPModule","IPModuleUsed") != "1")
			{
                return true;
			}
            // Retrieve TCPIPParameters
            TCPIPParameters tcpipParameters = GetTCPIPParameters();
            // Copy the Port Template
            objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms","socketB1"),"pcd7.commsmodule.pcd7f650");
			// Set the ethernet port
            bool ok;

            // Across this file socketB1 is paired with channel 9 and socketB2 with channel 8.
            ok = DevTool.SetStringProperty("onboardcomms", "socketB1", "tcpip", "channel", "9");
            ok = ok & SetIPProperties("socketB1", tcpipParameters);
            return (ok);
		}
		/// <summary>
		/// Same sequence as the PCD1M13x variant, but it uses socketB2 with channel 8.
		/// </summary>
		public static bool SetIP_PCD2M170()
		{
			if (iniConfig.GetValue("IPModule","IPModuleUsed") != "1")
			{
                return true; 
			}
			// Retrieve TCPIPParameters
			TCPIPParameters tcpipParameters = GetTCPIPParameters();
			// Copy the Port Template
			objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms","socketB2"),"pcd7.commsmodule.pcd7f650");
            // Set the ethernet port
            bool ok;

            ok = DevTool.SetStringProperty("onboardcomms", "socketB2", "tcpip", "channel", "8");
            ok = ok & SetIPProperties("socketB2", tcpipParameters);

            return (ok);
		}
		/// <summary>
		/// Configures up to two IP modules in turn, and each module chooses its socket from its own
		/// IPSlot value. ok starts as true so that the &amp; chain collects the results of both
		/// modules.
		/// </summary>
		public static bool SetIP_PCD2M480()
		{
			if (iniConfig.GetValue("IPModule","IPModuleUsed") != "1")
			{
                return true;
			}
			// Retrieve TCPIPParameters
			TCPIPParameters tcpipParameters = GetTCPIPParameters();
            // Set the ethernet port
            bool ok = true;
			// IPSlot "1" selects socketB2 with channel 8; any other value falls through to
			// socketB1 with channel 9.
			if (tcpipParameters.sIPSlot == "1")
			{
				// Copy the Port Template
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms","socketB2"),"pcd7.commsmodule.pcd7f650");
                ok = ok & DevTool.SetStringProperty("onboardcomms", "socketB2", "tcpip", "channel", "8");
				ok = ok & SetIPProperties("socketB2",tcpipParameters);
			}
			else
			{
				// Copy the Port Template
				objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms","socketB1"),"pcd7.commsmodule.pcd7f650");
                // Set the ethernet port
                ok = ok & DevTool.SetStringProperty("onboardcomms", "socketB1", "tcpip", "channel", "9");
				ok = ok & SetIPProperties("socketB1",tcpipParameters);
	        }

            // Set the ethernet port
            if (iniConfig.GetValue("IPModule2", "IPModuleUsed") == "1")
            {
                // retrieve TCPIP Parameters
                TCPIPParameters tcpipParameters2 = GetTCPIPParameters2();
                // The second module follows the same rule, using the IPSlot read from the
                // "IPModule2" section.
                if (tcpipParameters2.sIPSlot == "1")
                {
                    // Copy the Port Template
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd7.commsmodule.pcd7f650");
                    ok = ok & DevTool.SetStringProperty("onboardcomms", "socketB2", "tcpip", "channel", "8");
                    ok = ok & SetIPProperties("socketB2", tcpipParameters2);
                }
                else
                {
                    // Copy the Port Template
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd7.commsmodule.pcd7f650");
                    // Set the ethernet port
                    ok = ok & DevTool.SetStringProperty("onboardcomms", "socketB1", "tcpip", "channel", "9");
                    ok = ok & SetIPProperties("socketB1", tcpipParameters2);
                }
            }

            // Returns false if any write for either module failed.
            return (ok);
		}
        /// <summary>
        /// No template is placed and no channel is set here; the tcpip properties go straight into
        /// the "ethernet" slot.
        /// </summary>
        public static bool SetIP_PCD3Mxxxx_PCD2M5xxx()
		{
			if (iniConfig.GetValue("IPModule","IPModuleUsed") != "1")
			{
                return true;
			}
			// Retrieve TCPIPParameters
			TCPIPParameters tcpipParameters = GetTCPIPParameters();
			// Set the ethernet port
			bool ok = SetIPProperties("ethernet",tcpipParameters);
			return (ok);
		}

		/// <summary>
		/// Turns the TCP/IP gateway on, then writes the first and last station and the timeout as
		/// the strings were read.
		/// </summary>
		private static bool SetIPGatewayProperties(string sSlot, string sFromStation, string sToStation, string sTimeout)
		{
			bool ok;
            ok = DevTool.SetStringProperty("onboardcomms", sSlot, "gatewaytcpip", "enabledgatewaytcpip", "1");
            ok = ok & DevTool.SetStringProperty("onboardcomms", sSlot, "gatewaytcpip", "firststntcpip", sFromStation);
            ok = ok & DevTool.SetStringProperty("onboardcomms", sSlot, "gatewaytcpip", "laststntcpip", sToStation);
            ok = ok & DevTool.SetStringProperty("onboardcomms", sSlot, "gatewaytcpip", "timeouttcpip", sTimeout);
            return (ok);
		}
        /// <summary>
        /// Uses the same slot rule as SetIP_PCD2M480: SlotNumber "1" gives socketB2, and any other
        /// value gives socketB1.
        /// </summary>
        public static bool SetTCPIPGateway_PCD2M480()
		{
			if (iniConfig.GetValue("TcpipGway","TcpipGwayUsed") != "1")
			{
                return true;
			}
			string sSlotNumber = iniConfig.GetValue("TcpipGway","SlotNumber");
			string sFromStation = iniConfig.GetValue("TcpipGway","FromStn");
			string sToStation = iniConfig.GetValue("TcpipGway","ToStn");
			string sTimeout = iniConfig.GetValue("TcpipGway","Timeout");
            if (sSlotNumber == "1")
			{
				return (SetIPGatewayProperties("socketB2",sFromStation,sToStation,sTimeout));
			}
			return (SetIPGatewayProperties("socketB1",sFromStation,sToStation,sTimeout));
		}
        /// <summary>
        /// Writes the gateway into the "ethernet" slot, whatever SlotNumber holds.
        /// </summary>
        public static bool SetTCPIPGateway_PCD2M5xx0_PCD3Mxxx0()
		{
			if (iniConfig.GetValue("TcpipGway","TcpipGwayUsed") != "1")
			{
                return true;
			}
			string sSlotNumber = iniConfig.GetValue("TcpipGway","SlotNumber");
			string sFromStation = iniConfig.GetValue("TcpipGway","FromStn");
			string sToStation = iniConfig.GetValue("TcpipGway","ToStn");
			string sTimeout = iniConfig.GetValue("TcpipGway","Timeout");
            return (SetIPGatewayProperties("ethernet",sFromStation,sToStation,sTimeout));
		}
		#endregion

		#region PROFISBUS

		/// <summary>
		/// Raw INI strings for one Profi-S-Bus port; the baud rate and the profile stay as codes
		/// until SetProfiSBusProperties translates them.
		/// </summary>
		public struct ProfiSBusProperties
		{
			public string sUseSNet;
			public string sSNetFileName;
			public string sPGUPort;
			public string sSlave;
			public string sSlotNumber;
			public string sFDLAddress;
			public string sBaudRate;
			public string sProfile;
		}

		/// <summary>
		/// Bus timing values, passed unchanged into the parametersprofisbus group.
		/// </summary>
		public struct ProfiSBusParametersProperties
		{
			public string sSlotTime;
			public string sMaxTsdr;
			public string sMinTsdr;
			public string sQuietTime;
			public string sSetupTime;
			public string sGAP;
			public string sHSA;
			public string sRetries;
		}
        
		/// <summary>
		/// The category names both the INI section to read and which program-name key holds the
		/// S-Net file: "ProfiSbus1" uses Cpu4, "ProfiSbus2" uses Cpu5, and any other category, such
		/// as "ProfiSbus3", uses Cpu6.
		/// </summary>
		public static ProfiSBusProperties GetProfiSBusProperties(string sCategory)
		{
            ProfiSBusProperties profiSBusProperties;
			profiSBusProperties = new ProfiSBusProperties();
			// Read the properties from INI
			profiSBusProperties.sUseSNet = iniConfig.GetValue(sCategory,"UseSnet");
			if (sCategory == "ProfiSbus1")
			{
				profiSBusProperties.sSNetFileName = iniConfig.GetValue("ProgramNames","Cpu4");
			}
			else if (sCategory == "ProfiSbus2")
			{
				profiSBusProperties.sSNetFileName = iniConfig.GetValue("ProgramNames","Cpu5");
			}
			else
			{
				profiSBusProperties.sSNetFileName = iniConfig.GetValue("ProgramNames","Cpu6");
			}
			profiSBusProperties.sPGUPort = iniConfig.GetValue(sCategory,"PguPort");
            profiSBusProperties.sSlave = iniConfig.GetValue(sCategory,"Slave");
            profiSBusProperties.sFDLAddress = iniConfig.GetValue(sCategory,"FDLAdds");
            profiSBusProperties.sBaudRate = iniConfig.GetValue(sCategory,"BaudRate");
            profiSBusProperties.sProfile = iniConfig.GetValue(sCategory,"Profile");
			return profiSBusProperties;
		}
		
        /// <summary>
        /// Reads all eight timing values from the same section that the caller used for the port
        /// properties.
        /// </summary>
        public static ProfiSBusParametersProperties GetProfiSBusParametersProperties(string sCategory)
		{
            ProfiSBusParametersProperties profiSBusParametersProperties;
			profiSBusParametersProperties = new ProfiSBusParametersProperties();
			// Read the Profibus Parameters
			profiSBusParametersProperties.sSlotTime = iniConfig.GetValue(sCategory,"SlotTime");
			profiSBusParametersProperties.sMaxTsdr = iniConfig.GetValue(sCategory,"MaxTsdr");
			profiSBusParametersProperties.sMinTsdr = iniConfig.GetValue(sCategory,"MinTsdr");
			profiSBusParametersProperties.sQuietTime = iniConfig.GetValue(sCategory,"QuietTime");
			profiSBusParametersProperties.sSetupTime = iniConfig.GetValue(sCategory,"SetupTime");
			profiSBusParametersProperties.sGAP = iniConfig.GetValue(sCategory,"GAP");
			profiSBusParametersProperties.sHSA = iniConfig.GetValue(sCategory,"HSA");
			profiSBusParametersProperties.sRetries = iniConfig.GetValue(sCategory,"Retries");
			return profiSBusParametersProperties;
		}
        
		/// <summary>
		/// "1" maps to "s-net" and "2" to "DP"; "0", any other code and null all end at "userdef",
		/// since a null string in a switch reaches the default case.
		/// </summary>
		public static string GetProfileFromProfileID(string sProfileID)
		{
			switch (sProfileID)
			{
				case "0":
					return ("userdef");
				case "1":
					return("s-net");
				case "2":
					return("DP");
				default:
					return ("userdef");
			}
		}
        
		/// <summary>
		/// Every SetProfiSBusN method has this shape and differs only in its INI section, its slot
		/// name and its channel; here ProfiSbus1 goes to the snet slot on channel 10. Port
		/// properties are written before the timing parameters.
		/// </summary>
		public static bool SetProfiSBus1_PCD2M480()
        {
			if (iniConfig.GetValue("ProfiSbus1","Enabled") != "1")
			{
				return true;
			}
			ProfiSBusProperties profiSBusProp = GetProfiSBusProperties("ProfiSbus1");
			ProfiSBusParametersProperties profiSBusParaProp = GetProfiSBusParametersProperties("ProfiSbus1");
			bool ok;
			ok = SetProfiSBusProperties("snet","10",profiSBusProp);
			ok = ok & SetProfiSBusParametersProperties("snet",profiSBusParaProp);
			return ok;
		}
		/// <summary>
		/// ProfiSbus1 goes to the snet slot on channel 2.
		/// </summary>
		public static bool SetProfiSBus1_PCD1M2xx0()
		{
			if (iniConfig.GetValue("ProfiSbus1","Enabled") != "1")
			{
				return true;
			}
			ProfiSBusProperties profiSBusProp = GetProfiSBusProperties("ProfiSbus1");
			ProfiSBusParametersProperties profiSBusParaProp = GetProfiSBusParametersProperties("ProfiSbus1");
			bool ok;
			ok = SetProfiSBusProperties("snet","2",profiSBusProp);
			ok = ok & SetProfiSBusParametersProperties("snet",profiSBusParaProp);
			return ok;
		}
		/// <summary>
		/// ProfiSbus1 goes to the rs485 slot on channel 2.
		/// </summary>
		public static bool SetProfiSBus1_PCD3M2xx0_PCD3M3xx0_PCD3M6xx0()
		{
			if (iniConfig.GetValue("ProfiSbus1","Enabled") != "1")
			{
				return true;
			}
			ProfiSBusProperties profiSBusProp = GetProfiSBusProperties("ProfiSbus1");
			ProfiSBusParametersProperties profiSBusParaProp = GetProfiSBusParametersProperties("ProfiSbus1");
			bool ok;
			ok = SetProfiSBusProperties("rs485","2",profiSBusProp);
			ok = ok & SetProfiSBusParametersProperties("rs485",profiSBusParaProp);
			return ok;
		}
		/// <summary>
		/// The slot name "rs485/snet" is passed as one string, on channel 2.
		/// </summary>
		public static bool SetProfiSBus1_PCD3M5340()
		{
			if (iniConfig.GetValue("ProfiSbus1","Enabled") != "1")
			{
				return true;
			}
			ProfiSBusProperties profiSBusProp = GetProfiSBusProperties("ProfiSbus1");
			ProfiSBusParametersProperties profiSBusParaProp = GetProfiSBusParametersProperties("ProfiSbus1");
			bool ok;
			ok = SetProfiSBusProperties("rs485/snet","2",profiSBusProp);
			ok = ok & SetProfiSBusParametersProperties("rs485/snet",profiSBusParaProp);
			return ok;
		}
		/// <summary>
		/// ProfiSbus1 goes to the snet slot on channel 10, the same as on the PCD2M480.
		/// </summary>
		public static bool SetProfiSBus1_PCD2M5440_PCD2M5540_PCD3M5440_PCD3M5540()
		{
			if (iniConfig.GetValue("ProfiSbus1","Enabled") != "1")
			{
				return true;
			}
			ProfiSBusProperties profiSBusProp = GetProfiSBusProperties("ProfiSbus1");
			ProfiSBusParametersProperties profiSBusParaProp = GetProfiSBusParametersProperties("ProfiSbus1");
			bool ok;
			ok = SetProfiSBusProperties("snet","10",profiSBusProp);
			ok = ok & SetProfiSBusParametersProperties("snet",profiSBusParaProp);
			return ok;
		}
		/// <summary>
		/// ProfiSbus2 uses socketB1 on channel 9, the same pairing the IP methods use for that
		/// socket.
		/// </summary>
		public static bool SetProfiSBus2_PCD2M480()
		{
			if (iniConfig.GetValue("ProfiSbus2","Enabled") != "1")
			{
				return true;
			}
			ProfiSBusProperties profiSBusProp = GetProfiSBusProperties("ProfiSbus2");
			ProfiSBusParametersProperties profiSBusParaProp = GetProfiSBusParametersProperties("ProfiSbus2");
			bool ok;
			ok = SetProfiSBusProperties("socketB1","9",profiSBusProp);
			ok = ok & SetProfiSBusParametersProperties("socketB1",profiSBusParaProp);
			return ok;
		}
		/// <summary>
		/// ProfiSbus2 goes to the profibusdp slot on channel 10.
		/// </summary>
		public static bool SetProfiSBus2_PCD3M6440_PCD3M6540()
		{
			if (iniConfig.GetValue("ProfiSbus2","Enabled") != "1")
			{
				return true;
			}
			ProfiSBusProperties profiSBusProp = GetProfiSBusProperties("ProfiSbus2");
			ProfiSBusParametersProperties profiSBusParaProp = GetProfiSBusParametersProperties("ProfiSbus2");
			bool ok;
			ok = SetProfiSBusProperties("profibusdp","10",profiSBusProp);
			ok = ok & SetProfiSBusParametersProperties("profibusdp",profiSBusParaProp);
			return ok;
		}
		/// <summary>
		/// ProfiSbus3 uses socketB2 on channel 8.
		/// </summary>
		public static bool SetProfiSBus3_PCD2M480()
		{
			if (iniConfig.GetValue("ProfiSbus3","Enabled") != "1")
			{
				return true;
			}
			ProfiSBusProperties profiSBusProp = GetProfiSBusProperties("ProfiSbus3");
			ProfiSBusParametersProperties profiSBusParaProp = GetProfiSBusParametersProperties("ProfiSbus3");
			bool ok;
			ok = SetProfiSBusProperties("socketB2","8",profiSBusProp);
			ok = ok & SetProfiSBusParametersProperties("socketB2",profiSBusParaProp);
			return ok;
		}
		/// <summary>
		/// ProfiSbus3 uses socketC on channel 8.
		/// </summary>
		public static bool SetProfiSBus3_PCD2M5xx0()
		{
			if (iniConfig.GetValue("ProfiSbus3","Enabled") != "1")
			{
				return true;
			}
			ProfiSBusProperties profiSBusProp = GetProfiSBusProperties("ProfiSbus3");
			ProfiSBusParametersProperties profiSBusParaProp = GetProfiSBusParametersProperties("ProfiSbus3");
			bool ok;
			ok = SetProfiSBusProperties("socketC","8",profiSBusProp);
			ok = ok & SetProfiSBusParametersProperties("socketC",profiSBusParaProp);
			return ok;
		}

        /// <summary>
        /// Turns the port on and sets the channel first, then copies the INI values; the
        /// slot-number field of the struct is not written.
        /// </summary>
        public static bool SetProfiSBusProperties(string sSlot, string sChannel, ProfiSBusProperties profiSBusProp)
		{
			bool ok;
			ok = DevTool.SetStringProperty("onboardcomms",sSlot,"profisbus","enabledprofisbus","1");
            ok = ok & DevTool.SetStringProperty("onboardcomms", sSlot, "profisbus", "channel", sChannel);
            ok = ok & DevTool.SetStringProperty("onboardcomms", sSlot, "profisbus", "pguprofisbus", profiSBusProp.sPGUPort);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"profisbus","slaveprofisbus",profiSBusProp.sSlave);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"profisbus","address",profiSBusProp.sFDLAddress);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"profisbus","usesnetconfig",profiSBusProp.sUseSNet);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"profisbus","snetfilename",profiSBusProp.sSNetFileName);
			// Baud codes are translated here, e.g. "2" becomes "93750", and an unknown code gives
			// "1500000".
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"profisbus","baudrateprofisbus",GetBaudRateProfiSBusFromCode(profiSBusProp.sBaudRate));
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"profisbus","busprofile",GetProfileFromProfileID(profiSBusProp.sProfile));
			return ok;
		}
        
		/// <summary>
		/// Writes the eight timing values into the parametersprofisbus group of the slot.
		/// </summary>
		public static bool SetProfiSBusParametersProperties(string sSlot,ProfiSBusParametersProperties profiSBusParaProp)
		{
			bool ok;
			ok = DevTool.SetStringProperty("onboardcomms",sSlot,"parametersprofisbus","slottime",profiSBusParaProp.sSlotTime);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"parametersprofisbus","mintsdr",profiSBusParaProp.sMinTsdr);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"parametersprofisbus","maxtsdr",profiSBusParaProp.sMaxTsdr);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"parametersprofisbus","quiettime",profiSBusParaProp.sQuietTime);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"parametersprofisbus","setuptime",profiSBusParaProp.sSetupTime);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"parametersprofisbus","gap",profiSBusParaProp.sGAP);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"parametersprofisbus","hsa",profiSBusParaProp.sHSA);
			ok = ok & DevTool.SetStringProperty("onboardcomms",sSlot,"parametersprofisbus","retries",profiSBusParaProp.sRetries);
			return ok;
		}
        
		/// <summary>
		/// Raw INI strings for the Profi-S-Bus gateway; only the *_PCD2M480 and *_PCD2M5xx0 entry
		/// methods use sSlotNumber.
		/// </summary>
		public struct ProfiSBusGateway
		{
			public string sSlotNumber;
			public string sFromStation;
			public string sToStation;
			public string sTimeout;
		}

		/// <summary>
		/// The struct is not created with new, and C# accepts returning it only because each field
		/// is assigned first, so any field added to the struct must also be read here.
		/// </summary>
		public static ProfiSBusGateway GetProfiSBusGatewayParameter()
		{
            ProfiSBusGateway profiSBusGateway;
            profiSBusGateway.sSlotNumber = iniConfig.GetValue("ProfiSbusGway", "SlotNumber");
            profiSBusGateway.sFromStation = iniConfig.GetValue("ProfiSbusGway", "FromStn");
            profiSBusGateway.sToStation = iniConfig.GetValue("ProfiSbusGway", "ToStn");
            profiSBusGateway.sTimeout = iniConfig.GetValue("ProfiSbusGway", "Timeout");
			return profiSBusGateway;
		}

        /// <summary>
        /// Writes the same four kinds of value as the TCP/IP gateway, but into the gatewayprofisbus
        /// group under its own key names.
        /// </summary>
        public static bool SetProfiSBusGatewayProperties(string sSlot, ProfiSBusGateway profiSBusGateway)
		{
			bool ok;
            // enable the gateway
            ok = DevTool.SetStringProperty("onboardcomms", sSlot, "gatewayprofisbus", "enabledgatewayprofisbus", "1");
            ok = ok & DevTool.SetStringProperty("onboardcomms", sSlot, "gatewayprofisbus", "firststnprofisbus", profiSBusGateway.sFromStation);
            ok = ok & DevTool.SetStringProperty("onboardcomms", sSlot, "gatewayprofisbus", "laststnprofisbus", profiSBusGateway.sToStation);
            ok = ok & DevTool.SetStringProperty("onboardcomms", sSlot, "gatewayprofisbus", "timeoutprofisbus", profiSBusGateway.sTimeout);
            return ok;
		}
        /// <summary>
        /// Unlike the TCP/IP gateway, there is no fallback slot: "2" means snet, "0" socketB1, "1"
        /// socketB2, and any other value fails.
        /// </summary>
        public static bool SetProfiSBusGateway_PCD2M480()
		{
			if (iniConfig.GetValue("ProfiSbusGway","ProfiSbusGwayUsed") != "1")
			{
                return true;
			}
            ProfiSBusGateway profiSBusGateway = GetProfiSBusGatewayParameter();
            bool ok = true;
            if (profiSBusGateway.sSlotNumber == "2")
			{
				ok = SetProfiSBusGatewayProperties("snet", profiSBusGateway);
			}
            else if (profiSBusGateway.sSlotNumber == "0")
			{
				ok = SetProfiSBusGatewayProperties("socketB1", profiSBusGateway);
			}
            else if (profiSBusGateway.sSlotNumber == "1")
            {
                ok = SetProfiSBusGatewayProperties("socketB2", profiSBusGateway);
            }
            else
			{
				// The trace depends on the switch, but the failure below is returned either way.
				if (ConfConvSwitch.TraceInfo)
				{
					Trace.WriteLine("Info : Slot number not valid '" + profiSBusGateway.sSlotNumber + "' for Profi-S-Bus gateway");
				}
                ok = false; // Return a failure if essential slot parameter is invalid.
			}
            return ok;
		}
		/// <summary>
		/// The slot is fixed at snet, and SlotNumber is not consulted.
		/// </summary>
		public static bool SetProfiSBusGateway_PCD1M2xx0()
		{
			if (iniConfig.GetValue("ProfiSbusGway","ProfiSbusGwayUsed") != "1")
			{
                return true;
			}
            ProfiSBusGateway profiSBusGateway = GetProfiSBusGatewayParameter();
            bool ok = SetProfiSBusGatewayProperties("snet", profiSBusGateway);
            return ok;
		}
		/// <summary>
		/// The slot is fixed at rs485.
		/// </summary>
		public static bool SetProfiSBusGateway_PCD3M2xx0_PCD3M3xx0_PCD3M6xx0()
		{
			if (iniConfig.GetValue("ProfiSbusGway","ProfiSbusGwayUsed") != "1")
			{
                return true;
			}
            ProfiSBusGateway profiSBusGateway = GetProfiSBusGatewayParameter();
            bool ok = SetProfiSBusGatewayProperties("rs485", profiSBusGateway);
            return ok;
		}
		/// <summary>
		/// The slot is fixed at snet.
		/// </summary>
		public static bool SetProfiSBusGateway_PCD3M5xx0()
		{
			if (iniConfig.GetValue("ProfiSbusGway","ProfiSbusGwayUsed") != "1")
			{
                return true;
			}
            ProfiSBusGateway profiSBusGateway = GetProfiSBusGatewayParameter();
            bool ok = SetProfiSBusGatewayProperties("snet", profiSBusGateway);
            return ok;
		}
		/// <summary>
		/// The slot is fixed at the combined "rs485/snet" name.
		/// </summary>
		public static bool SetProfiSBusGateway_PCD3M5340()
		{
			if (iniConfig.GetValue("ProfiSbusGway","ProfiSbusGwayUsed") != "1")
			{
                return true;
			}
            ProfiSBusGateway profiSBusGateway = GetProfiSBusGatewayParameter();
            bool ok = SetProfiSBusGatewayProperties("rs485/snet", profiSBusGateway);
            return ok;
		}
		/// <summary>
		/// Only "2" (snet) and "1" (socketC) are accepted; here "0" also fails.
		/// </summary>
		public static bool SetProfiSBusGateway_PCD2M5xx0()
		{
			if (iniConfig.GetValue("ProfiSbusGway","ProfiSbusGwayUsed") != "1")
			{
                return true;
			}
            ProfiSBusGateway profiSBusGateway = GetProfiSBusGatewayParameter();
            bool ok = true;
            if (profiSBusGateway.sSlotNumber == "2")
			{
				ok = SetProfiSBusGatewayProperties("snet", profiSBusGateway);
			}
            else if (profiSBusGateway.sSlotNumber == "1")
			{
				ok = SetProfiSBusGatewayProperties("socketC", profiSBusGateway);
			}
			else
			{
				if (ConfConvSwitch.TraceInfo)
				{
					Trace.WriteLine("Info : Slot number not valid '" + profiSBusGateway.sSlotNumber + "' for Profi-S-Bus gateway");
				}
                ok = false; // Return a failure if essential slot parameter is invalid.
			}
            return ok;
		}
		
		#endregion
		
		#region SBUS

		public struct PPPParameters
		{
			public bool bPPPUsed;
			public int iPPPPort;
		}

		/// <summary>
		/// Unlike the other S-Bus settings, the port is held as an int.
		/// </summary>
		public struct ModemParameters
		{
			public bool bModemUsed;
			public string sModemName;
			public string sModemInit;
			public string sModemReset;
			public int iModemPort;
			public SBusTiming timing;
		}
		
		
		/// <summary>
		/// Line timing shared by the modem, serial and gateway parameter structs; the baud rate and
		/// mode are kept as INI codes.
		/// </summary>
		public struct SBusTiming
		{
			public string sBaudRate;
			public string sMode;
			public string sTsDelay;
			public string sTnDelay;
			public string sTimeout;
		}

				
		public struct SerialSBusParameters
		{
			public bool bSerialUsed;
			public int iPort;
			public bool bPGUIsRS485;
			public SBusTiming timing;
		}
		
		
		public struct SerialGatewayParameters
		{
			public int iPort;
			public string sFromStn;
			public string sToStn;
			public string sBreakLength;
			public SBusTiming timing;
		}
		
		/// <summary>
		/// A class rather than a struct; both arrays stay null until assigned.
		/// </summary>
		public class BluetoothParameters
		{
			public bool[] bBluetoothUsed;
			public int[] iBluetoothPort;
		}
		
		/// <summary>
		/// PguPorts holds a comma-separated list, and the port is the text before the first comma,
		/// e.g. "1,2" gives 1. Without a comma IndexOf returns -1 and Substring throws, so "1"
		/// alone yields -1, as do a null or non-numeric value.
		/// </summary>
		public static int GetSBUSPGUPort()
		{
			string sPorts = iniConfig.GetValue("SbusPgu","PguPorts");
			try
			{
                int iCount = sPorts.IndexOf(",");
                string sPort = sPorts.Substring(0, iCount);
				return(int.Parse(sPort));
			}
			catch
			{
				if (ConfConvSwitch.TraceInfo)
				{
					Trace.WriteLine("Info : Invalid S-Bus port number '" + sPorts + "'");
				}
				return(-1);
			}
		}
		
		/// <summary>
		/// Uses the same first-item parsing as GetSBUSPGUPort, on SbusModem/ModemPorts; -1 means no
		/// valid port.
		/// </summary>
		public static int GetModemPort()
		{
			string sPorts = iniConfig.GetValue("SbusModem","ModemPorts");
			try
			{
                int iCount = sPorts.IndexOf(",");
                string sPort = sPorts.Substring(0, iCount);
                return(int.Parse(sPort));
			}
			catch
			{
				if (ConfConvSwitch.TraceInfo)
				{
					Trace.WriteLine("Info : Invalid S-Bus modem port number '" + sPorts + "'");
				}
				return(-1);
			}
		}
		
		
		/// <summary>
		/// Parses the whole value with no comma split, so "2" gives 2, while "2,3" fails and
		/// returns -1.
		/// </summary>
		public static int GetGatewayMasterPort()
		{
			string sPorts = iniConfig.GetValue("SbusGateway","MasterPort");
			try
			{
				return(int.Parse(sPorts));
			}
			catch
			{
				if (ConfConvSwitch.TraceInfo)
				{
					Trace.WriteLine("Info : Invalid S-Bus gateway port number '" + sPorts + "'");
				}
				return(-1);
			}
		}
		
		
		/// <summary>
		/// "0" maps to parity and "1" to break; "2" and any unknown code map to data.
		/// </summary>
		public static string GetMode(string sMode)
		{
			switch (sMode)
			{
				case "0":
					return("parity");
				case "1":
					return("break");
				case "2":
					return("data");
				default:
					return("data");
			}
		}
		
		
		/// <summary>
		/// Maps serial baud codes to rates, e.g. "8" gives "19200"; after code 9 the codes no
		/// longer follow the table's ascending order, because 11 and 12 are 57600 and 115200.
		/// </summary>
		public static string GetBaudRateFromCode(string sBaudRate)
		{
			switch (sBaudRate)
			{
				case "0":
					return("110");
				case "1":
					return("150");
				case "2":
					return("300");
				case "3":
					return("600");
				case "4":
					return("1200");
				case "5":
					return("2400");
				case "6":
					return("4800");
                case "7":
                    return ("9600");
                case "8":
                    return("19200");
				case "9":
					return("38400");
				case "10":
					// Code 10 is reported and replaced by 9600, the same rate that unknown codes
					// receive.
					Trace.WriteLineIf(ConfConvSwitch.TraceInfo,"Baud Rate 76800 is not valid (code 10)");
					return("9600");
				case "11":
					return("57600");
				case "12":
					return("115200");
				default:
					return("9600");
			}
		}

		/// <summary>
		/// Profi-S-Bus codes 0 to 8; an unknown code falls back to "1500000", the rate that code
		/// "5" gives.
		/// </summary>
		public static string GetBaudRateProfiSBusFromCode(string sBaudRate)
		{
			switch (sBaudRate)
			{
				case "0":
					return("9600");
				case "1":
					return("19200");
				case "2":
					return("93750");
				case "3":
					return("187500");
				case "4":
					return("500000");
				case "5":
					return("1500000");
				case "6":
					return("3000000");
				case "7":
					return("6000000");
				case "8":
                    return ("12000000");
                default:
					return("1500000");
			}
		}
		#endregion

		#region Node Tools
		/// <summary>
		/// Returns without change when there is no label node. Otherwise it points the static
		/// LabelTool.xLabel at the node before updating it, since LabelTool works on that shared
		/// field; the value passed is the slot number times 16, e.g. slot 3 gives 48. The cast
		/// throws if the node is not an element.
		/// </summary>
		private static void UpdateLabelText(string sSlotCategory, string sSlot, int iSlotNumber)
		{
			// Open the label node for the new module
			XmlNode node = DevTool.GetLabelNode(sSlotCategory,sSlot);
			// Update the Tag in the new Label
			if (node == null)
			{
				return;
			}
			LabelTool.xLabel = (XmlElement)node;
			// Update the label text
			LabelTool.UpdateLabelText(iSlotNumber * 16);
		}
		#endregion
	}
}
