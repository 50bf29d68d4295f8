/*
 * Loads an S-Net network configuration from an INI-style text file into plain objects: the network
 * entry, bus timing values, one master device and a list of slave devices. Read drives the whole
 * load, calling GetNetworkSettings, GetBusSettings and GetMaster in that order and then GetSlave
 * once per slave count read from the network section, so the network section has to be parsed
 * before any slave. All helpers share the IniFile that Read creates and fill the reader's fields
 * in place. Any missing section or required entry, or an entry that does not parse as an integer,
 * stops the load with an error trace and a false result, and ConfigValid stays false.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace ElveRo.PG5.SNetConfigReading
{
	/// <summary>
	/// SNetConfigReader reads a firmware independent Lanverex PG5 SNet file.
	/// </summary>
	public class SNetConfigReader
	{

		public class Network 
		{
			/// <summary>
			/// Network directory; an empty or absent value makes the load fail.
			/// </summary>
			public string sPath;        // Network directory
			/// <summary>
			/// Decides how many SlaveN sections are read; zero or a negative count gives an empty
			/// slave list.
			/// </summary>
			public int iNumberOfSlaves; // Total number of slaves
		}

		public class SNetBusSetting
	  	{
			/// <summary>
			/// Each field is filled from the entry of the same name in the BusSettings section and
			/// every entry is required.
			/// </summary>
			public int iProfile;
			public int iBaudRate;
			public int iSlotTime;
			public int iMinTsdr;
			public int iMaxTsdr;
			public int iQuietTime;
			public int iSetupTime;
			public int iGAP;
			public int iHSA;
			public int iRetries;
			public int iDefWatchDog;
		}

		public class Device 
		{
			/// <summary>
			/// Required for the master, optional for a slave, so a slave may keep a null or empty
			/// path.
			/// </summary>
			public string sPath;				// <ProjectFolder>/<DevicePath>
			public int iAddress;
			public string sName;
			public string sModelName;
			public string sDeviceFile;
			public string sBitmapFile;
			public string sIdentNumber;
			public int iWatchDog;
			public int iNumPlugins;
		}

		private Network				network;
		private SNetBusSetting		busSettings;
		private Device				master;
		private List<Device>		slaveList;

		private IniFile				snetIni;

		/// <summary>
		/// Set false at the start of each Read and true only after every section parsed, so it
		/// reports whether the last Read completed.
		/// </summary>
		private bool                bConfigValid;

		public SNetConfigReader()
		{
			network = new Network();
			busSettings = new SNetBusSetting();
			master = new Device();
			slaveList = new List<Device>();
		}

		/// <summary>
		///  read SNet files
		/// </summary>
		/// <returns></returns>
		public bool Read(string sSNetProjectPath)
		{
            // sSNetProjectPath should be the path of the .snet file, not the whole networks file
            string sSNetFile = LanverexLib.ChangeFileExtension(sSNetProjectPath, ".txt");
            bConfigValid = false;
            // Only the slave list and the valid flag are reset; network, busSettings and master
            // are overwritten in place, so after a failed Read they can mix values from this and
            // earlier reads and ConfigValid should be checked first.
            slaveList.Clear();

            // A fresh IniFile per call means no section from a previous file is seen by the
            // helpers.
            snetIni = new IniFile();
            if(snetIni.Read(sSNetFile) == false)
            {
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error : Unable to open S-Net file '{0}'", sSNetFile));
                return false;   // unable to find file
            }
 
			// The order matters: the slave loop below needs iNumberOfSlaves from this step.
			if(this.GetNetworkSettings() == false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error : Unable to get network settings from '{0}'.", sSNetFile));
				return false;
			}
			if(this.GetBusSettings() == false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error : Unable to get bus settings from '{0}'.", sSNetFile));
				return false;
			}
			if(this.GetMaster()==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error : Unable to get master settings from '{0}'.", sSNetFile));
				return false;
			}
			// Slaves are read from sections numbered from zero, so a count of 3 reads Slave0,
			// Slave1 and Slave2; the first one missing or invalid aborts the load, leaving the
			// slaves read before it in the list.
			for(int i=0; i<network.iNumberOfSlaves; i++)
			{
				Device slave;
				if(this.GetSlave(i, out slave)==false)
				{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error : Unable to get slave settings from '{0}'.", sSNetFile));
				return false;
				}
				slaveList.Add(slave);
			}
			bConfigValid = true;
            return true;
		}

		private bool GetNetworkSettings()
		{
			// get section
			const string strSection = "Network";
			// A result of -1 means the section is not present.
			int iSection = snetIni.GetSectionIndex(strSection);
			if(iSection == (-1))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' section", strSection));
				return false;
			}

			// get path
			const string strPath = "Path";
			network.sPath = snetIni.GetEntryValue(iSection, strPath);
			if(String.IsNullOrEmpty(network.sPath))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strPath));
				return false;
			}

			// number of slaves
			const string strNumSlaves = "NumSlaves";
			// Int32.TryParse fails on a missing, empty or non-numeric value, so each of these
			// cases makes the network section invalid.
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strNumSlaves), out network.iNumberOfSlaves)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' section", strNumSlaves));
				return false;
			}
			return true;

		}
		/// <summary>
		/// Reads eleven required integer entries in a fixed order and stops at the first that fails
		/// to parse; fields set before the failure keep their new values.
		/// </summary>
		private bool GetBusSettings()
		{
			// get section
			const string strSection = "BusSettings";
			int iSection = snetIni.GetSectionIndex(strSection);
			if(iSection == (-1))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' section", strSection));
				return false;
			}
			// profile
			const string strEntry = "Profile";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strEntry), out busSettings.iProfile)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strEntry));
				return false;
			}
			// baudrate
			const string strBaudRate = "BaudRate";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strBaudRate), out busSettings.iBaudRate)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strBaudRate));
				return false;
			}
			// slottime
			const string strSlotTime = "SlotTime";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strSlotTime), out busSettings.iSlotTime)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strSlotTime));
				return false;
			}
			// mintsdr
			const string strMinTsdr = "MinTsdr";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strMinTsdr), out busSettings.iMinTsdr)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strMinTsdr));
				return false;
			}
			// maxtsdr
			const string strMaxTsdr = "MaxTsdr";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strMaxTsdr), out busSettings.iMaxTsdr)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strMaxTsdr));
				return false;
			}
			// quiettime
			const string strQuietTime = "QuietTime";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strQuietTime), out busSettings.iQuietTime)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strQuietTime));
				return false;
			}
			// setuptime
			const string strSetupTime = "SetupTime";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strSetupTime), out busSettings.iSetupTime)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strSetupTime));
				return false;
			}

			// gap
			const string strGAP = "GAP";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strGAP), out busSettings.iGAP)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strGAP));
				return false;
			}

			// hsa
			const string strHSA = "HSA";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strHSA), out busSettings.iHSA)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strHSA));
				return false;
			}
			// retries
			const string strRetries = "Retries";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strRetries), out busSettings.iRetries)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strRetries));
				return false;
			}
			// defwatchdog
			const string strDefWatchDog = "DefWatchDog";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strDefWatchDog), out busSettings.iDefWatchDog)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strDefWatchDog));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Requires Path, an integer Address, Name, ModelName, DevFile, BmpFile and IdentNumber,
		/// each non-empty; Watchdog and NumPlugins are not read for the master, so those fields
		/// keep their defaults.
		/// </summary>
		private bool GetMaster()
		{
			// get section
			const string strSection = "Master";
			int iSection = snetIni.GetSectionIndex(strSection);
			if(iSection == (-1))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' section", strSection));
				return false;
			}
			// path
			const string strPath = "Path";
			this.master.sPath = snetIni.GetEntryValue(iSection, strPath);
			if(String.IsNullOrEmpty(this.master.sPath))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strPath));
				return false;
			}
			// address
			const string strAddress = "Address";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strAddress), out this.master.iAddress)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strAddress));
				return false;
			}
			// name
			const string strName = "Name";
			this.master.sName = snetIni.GetEntryValue(iSection, strName);
			if(String.IsNullOrEmpty(this.master.sName))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strName));
				return false;
			}
			// modelname
			const string strModelName = "ModelName";
			this.master.sModelName = snetIni.GetEntryValue(iSection, strModelName);
			if(String.IsNullOrEmpty(this.master.sModelName))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strModelName));
				return false;
			}
			// devicefile
			const string strDeviceFile = "DevFile";
			this.master.sDeviceFile = snetIni.GetEntryValue(iSection, strDeviceFile);
			if(String.IsNullOrEmpty(this.master.sDeviceFile))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strDeviceFile));
				return false;
			}
			// bitmapfile
			const string strBitmapFile = "BmpFile";
			this.master.sBitmapFile = snetIni.GetEntryValue(iSection, strBitmapFile);
			if(String.IsNullOrEmpty(this.master.sBitmapFile))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strBitmapFile));
				return false;
			}
			// identnumber
			const string strIdentNumber = "IdentNumber";
			this.master.sIdentNumber = snetIni.GetEntryValue(iSection, strIdentNumber);
			if(String.IsNullOrEmpty(this.master.sIdentNumber))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strIdentNumber));
				return false;
			}

			return true;
		}
		/// <summary>
		/// Builds the section name from the index, e.g. 4 gives "Slave4". The out value is null
		/// only when the section is missing; on a later failure it holds a partly filled Device
		/// that Read does not keep.
		/// </summary>
		private bool GetSlave(int iSlaveNumber, out Device slave)
		{
			// get section
			String strSection = String.Format("Slave{0}", iSlaveNumber.ToString());
			int iSection = snetIni.GetSectionIndex(strSection);
			if(iSection == (-1))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' section", strSection));
				slave = null;
				return false;
			}
			slave = new Device();
			// path
			const string strPath = "Path";
			slave.sPath = snetIni.GetEntryValue(iSection, strPath);
			if(String.IsNullOrEmpty(slave.sPath))
			{
				// A missing slave path is logged at info level only and does not stop the load.
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceInfo, String.Format("Info: Unable to find '{0}' entry", strPath));
			}
			// address
			const string strAddress = "Address";
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strAddress), out slave.iAddress)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' section", strAddress));
				return false;
			}
			// name
			const string strName = "Name";
			slave.sName = snetIni.GetEntryValue(iSection, strName);
			if(String.IsNullOrEmpty(slave.sName))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strName));
				return false;
			}
			// modelname
			const string strModelName = "ModelName";
			slave.sModelName = snetIni.GetEntryValue(iSection, strModelName);
			if(String.IsNullOrEmpty(slave.sModelName))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strModelName));
				return false;
			}
			// devicefile
			const string strDeviceFile = "DevFile";
			slave.sDeviceFile = snetIni.GetEntryValue(iSection, strDeviceFile);
			if(String.IsNullOrEmpty(slave.sDeviceFile))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strDeviceFile));
				return false;
			}
			// bitmapfile
			const string strBitmapFile = "BmpFile";
			slave.sBitmapFile = snetIni.GetEntryValue(iSection, strBitmapFile);
			if(String.IsNullOrEmpty(slave.sBitmapFile))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strBitmapFile));
				return false;
			}
			// identnumber
			const string strIdentNumber = "IdentNumber";
			slave.sIdentNumber = snetIni.GetEntryValue(iSection, strIdentNumber);
			if(String.IsNullOrEmpty(slave.sIdentNumber))
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' entry", strIdentNumber));
				return false;
			}
			// watchdog
			const string strWatchDog = "Watchdog";
			// The entry is spelled "Watchdog" here, unlike "DefWatchDog" in the bus section;
			// IniFile lookup behaviour decides whether case matters.
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strWatchDog), out slave.iWatchDog)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' section", strWatchDog));
				return false;
			}
			// numplugins
			const string strNumPlugins = "NumPlugins";
			// NumPlugins is only stored; no plugin sections are read by this class.
			if(Int32.TryParse(snetIni.GetEntryValue(iSection, strNumPlugins), out slave.iNumPlugins)==false)
			{
				Trace.WriteLineIf(SNETCF_Global.SNetConfReaderSwitch.TraceError, String.Format("Error: Unable to find '{0}' section", strNumPlugins));
				return false;
			}
			return true;
		}


		//  Properties
		public bool ConfigValid 
		{
			// Read this before relying on the objects below, which are the same instances across
			// calls to Read.
			get {return bConfigValid;}
		}
		public Network NetworkSettings
		{
			get {return network;}
		}
		public SNetBusSetting BusSettings
		{
			get {return busSettings;}
		}
		public Device Master
		{
			get {return master;}
		}
		/// <summary>
		/// Returns the live list, so changes made by a caller, and the Clear at the start of the
		/// next Read, are seen by all holders of it.
		/// </summary>
		public List<Device> SlaveList
		{
			get {return slaveList;}
		}
	}
}
