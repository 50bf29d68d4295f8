/*
 * Builds a one-line description of a device file's online connection from the GoOnline section of
 * its INI file: the channel name, followed by the settings that matter for that channel type.
 */
using System;
using ElveRo.PG5.IniHandler;

namespace ElveRo.PG5.ConfigurationConversion
{
	public class SPM5hwInfo
	{
		// Get online channel definition from device description file defined in argument
		public static string GetOnlineChannel(string sDeviceFilePath)
		{
			IniStructure iniStructure = IniStructure.ReadIni(sDeviceFilePath);
			if (iniStructure == null)
				return string.Empty;
			string sOnlineChannel = iniStructure.GetValue("GoOnline", "Channel");
			string sAutoStation = iniStructure.GetValue("GoOnline", "AutoStation");
			// A file without a channel gives an empty string.
			if (string.IsNullOrEmpty(sOnlineChannel))
			{
				return string.Empty;
			}
			// Prefixes are tested from most to least specific, so "S-Bus USB" and "S-Bus Modem"
			// must come before the general "S-Bus" test, which would otherwise catch them. For
			// USB, a PguMode of "1" takes priority over AutoStation.
			if (sOnlineChannel.StartsWith("S-Bus USB"))
			{
				string sPguMode = iniStructure.GetValue("GoOnline", "PguMode");
				if (sPguMode == "1")
				{
					return string.Format("{0}, PGU", sOnlineChannel);
				}
				if (sAutoStation == "1")
				{
					return string.Format("{0}, Auto Station", sOnlineChannel);
				}
				string sStation = iniStructure.GetValue("GoOnline", "Station");
				return string.Format("{0}, Station :{1}", sOnlineChannel, sStation);
			}
			if (sOnlineChannel.StartsWith("S-Bus Modem"))
			{
				string sPhoneNumber = iniStructure.GetValue("GoOnline", "PhoneNumber");
				// A missing phone number is shown as "-".
				if (string.IsNullOrEmpty(sPhoneNumber))
					sPhoneNumber = "-";
				if (sAutoStation == "1")
				{
					return string.Format("{0}, Auto Station, Phone Number: {1}", sOnlineChannel, sPhoneNumber);
				}
				string sStation = iniStructure.GetValue("GoOnline", "Station");
				return string.Format("{0}, Station: {1}, Phone Number: {2}", sOnlineChannel, sStation, sPhoneNumber);
			}
			if (sOnlineChannel.StartsWith("S-Bus"))
			{
				if (sAutoStation == "1")
				{
					return string.Format("{0}, Auto Station", sOnlineChannel);
				}
				string sStation = iniStructure.GetValue("GoOnline", "Station");
				return string.Format("{0}, Station: {1}", sOnlineChannel, sStation);
			}
			// For example, Channel "SOCKET", AutoStation "0", Station "5" and DeviceName "plc1"
			// give "SOCKET, Station: 5, IP: plc1".
			if (sOnlineChannel.StartsWith("SOCKET"))
			{
				string sDeviceName = iniStructure.GetValue("GoOnline", "DeviceName");
				if (sAutoStation == "1")
				{
					return string.Format("{0}, Auto Station, IP : {1}", sOnlineChannel, sDeviceName);
				}
				string sStation = iniStructure.GetValue("GoOnline", "Station");
				return string.Format("{0}, Station: {1}, IP: {2}", sOnlineChannel, sStation, sDeviceName);
			}
			if (sOnlineChannel.StartsWith("Profi-S-Bus"))
			{
				string sFdlStation = iniStructure.GetValue("GoOnline", "FdlStation");
				if (sAutoStation == "1")
				{
					return string.Format("{0}, Auto Station, FDL Address: {1}", sOnlineChannel, sFdlStation);
				}
				string sStation = iniStructure.GetValue("GoOnline", "Station");
				return string.Format("{0}, Station: {1}, FDL Address: {2}", sOnlineChannel, sStation, sFdlStation);
			}
			// BUES always shows the station, because AutoStation is not checked for this channel.
			if (sOnlineChannel.StartsWith("BUES"))
			{
				string sStation = iniStructure.GetValue("GoOnline", "Station");
				return string.Format("{0}, Station: {1}", sOnlineChannel, sStation);
			}
			if (sOnlineChannel.StartsWith("PC104"))
			{
				if (sAutoStation == "1")
				{
					return string.Format("{0}, Auto Station", sOnlineChannel);
				}
				string sStation = iniStructure.GetValue("GoOnline", "Station");
				return string.Format("{0}, Station: {1}", sOnlineChannel, sStation);
			}
			// An unrecognized channel is returned unchanged.
			return sOnlineChannel;
		}
	}
}
