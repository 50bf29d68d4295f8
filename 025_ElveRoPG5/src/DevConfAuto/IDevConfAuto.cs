/*
 * Declares the operations a client uses to drive device configuration through DevDocument objects.
 * A client first gets a document from CreateDevice (named from GetDeviceList), Open,
 * OpenFromDeviceIni or UploadDeviceSettings, then passes it to every later call. Later calls edit
 * slot occupation, communication channels (serial, modem, TCP/IP, Profi-S-Bus and their gateways),
 * properties and I/O mapping. The client then validates the configuration, saves it, or downloads
 * it to the device. Every setter returns bool. Several serial and modem setters come as two
 * overloads that differ only by an explicit port number.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.IOMap;
using ElveRo.PG5.Messages;
using ElveRo.PG5.PropertyHandling;
using ElveRo.PG5.UpDownloadManagement;

namespace ElveRo.PG5.DevConfAuto
{
    /// <summary>Automatic interface to SDevConf.exe.</summary>
    public interface IDevConfAuto
    {
        string[] GetDeviceList();
        DevDocument CreateDevice(string sDeviceTypeName);
        DevDocument Open(string sDeviceFilePath);
        /// <summary>
        /// bPCDTypeNotSupported is a separate out value, so the caller can tell an unsupported PCD
        /// type apart from other outcomes.
        /// </summary>
        DevDocument OpenFromDeviceIni(string sDeviceIniFilePath, out bool bPCDTypeNotSupported);
        bool Save(DevDocument deviceDocument, string sDeviceFileName);
        /// <summary>
        /// The two flags choose whether saving also produces the .ini and the source files. The
        /// shorter overload leaves that choice to the implementation.
        /// </summary>
        bool Save(DevDocument deviceDocument, string sDeviceFileName, bool bGeneratesIni, bool bGeneratesSourceFiles);
        bool SaveAsDefault(DevDocument deviceDocument);
        XmlElement GetXmlDeviceElement(DevDocument deviceDocument);
        string GetDeviceType(DevDocument deviceDocument);
        /// <summary>
        /// Slots are addressed by a complete slot path string, and this returns the object names
        /// offered for that path.
        /// </summary>
        string[] GetObjectListForSlot(DevDocument deviceDocument, string sCompleteSlotPath);
        Dictionary<string, string> GetSlotOccupationList(DevDocument deviceDocument);
        bool IsObjectAllowedInSlot(DevDocument deviceDocument, string sObjectName, string sCompleteSlotPath);
        /// <summary>
        /// IsObjectAllowedInSlot takes the same document, object name and slot path, so it can
        /// check a placement before this call makes it.
        /// </summary>
        bool PutObjectInSlot(DevDocument deviceDocument, string sObjectName, string sCompleteSlotPath);
        bool RemoveObjectFromSlot(DevDocument deviceDocument, string sCompleteSlotPath);
        bool SetSBusSettings(DevDocument deviceDocument, bool bEnabled, int iStation);
        bool SetSerialPGU(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled);
        bool SetSerialPGU(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled);
        bool SetModemPGU(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled, string sModemName);
        bool SetModemPGU(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled, string sModemName);
        string[] GetAvailableModem();
        bool SetSerialGateway(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled);
        bool SetSerialGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled);
        bool SetSerialCommunicationTiming(DevDocument devDocument, string sSlotCategory, string sSlot, string sMode, int iBaudRate, int iTimeout, int iTsDelay, int iTnDelay);
        bool SetSerialCommunicationTiming(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, string sMode, int iBaudRate, int iTimeout, int iTsDelay, int iTnDelay);
        bool SetSerialGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, int iFirstStation, int iLastStation);
        bool SetSerialGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation);
        bool SetTCPIP(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled);
        bool SetTCPIPSettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iIPNode, bool bEnabledDHCP, string sIPAddress, string sSubnetMask, string sDefaultRouter, bool bPGU);
        bool SetTCPIPGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled);
        bool SetTCPIPGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation, int iTimeout);
        bool SetProfiSBus(DevDocument deviceDocument, string sSlotCategory, string sSlot, bool bEnabled, bool bPGU, UInt32 iAddress, bool bUseSNetConfig, string sNetFileName, int iBaudRate, string sBusProfile);
        bool SetProfiSBusTiming(DevDocument deviceDocument, string sSlotCategory, string sSlot, UInt32 iSlotTime, UInt32 iMinTSDR, UInt32 iMaxTSDR, UInt32 iQuietTime, UInt32 iSetupTime, UInt32 iGap, UInt32 iHSA, UInt32 iRetries);
        bool SetProfiSBusGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled);
        bool SetProfiSBusGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation, int iTimeout);
        string[] GetProfiSBusSlotsName(DevDocument deviceDocument);
        /// <summary>
        /// Reads back, as out parameters, the same values SetProfiSBus takes. Valid sSlot names can
        /// come from GetProfiSBusSlotsName.
        /// </summary>
        bool GetProfiSBus(DevDocument deviceDocument, string sSlotCategory, string sSlot, out bool bEnabled, out bool bPGU, out UInt32 iAddress, out bool bUseSNetConfig, out string sSNetFileName, out int iBaudRate, out string sBusProfile);

        /// <summary>
        /// Besides the name/value dictionary, sObjectName reports which object sits at the given
        /// slot path.
        /// </summary>
        Dictionary<string, string> GetPropertyNameValueList(DevDocument deviceDocument, string sCompleteSlotPath, out string sObjectName);
        PropertyList GetPropertyList(DevDocument deviceDocument, string sCompleteSlotPath);
        MessageList CheckPowerConsumption(DevDocument deviceDocument);
        MessageList ValidateConfiguration(DevDocument deviceDocument);
        /// <summary>
        /// Download and upload take a device file path instead of a DevDocument. iErrorNumber is an
        /// out value that carries a numeric code next to the bool result.
        /// </summary>
        bool DownloadDeviceSettings(string sDeviceFilePath, UpDownloader.DownloadOptions downloadOptions, out int iErrorNumber);
        /// <summary>
        /// The uploaded configuration comes back through the deviceDocument out parameter.
        /// </summary>
        bool UploadDeviceSettings(string sDeviceFilePath, out DevDocument deviceDocument, out int iErrorNumber);
        bool DownloadDeviceSettingsWithDialog(string sDeviceFilePath);

        bool RIOSetIPAddress(DevDocument devDocument, string sIPAddress);
        string RIOGetIPAddress(DevDocument devDocument);

        bool GetMasterParameters(DevDocument devDocument, out string sIPAddress, out string sSubnetMask); 
        /// <summary>
        /// The two lists are passed by ref, so the implementation may fill the caller's lists or
        /// replace them outright.
        /// </summary>
        bool GetIOMapping(DevDocument devDocument, ref List<IOMapping> inputMappings, ref List<IOMapping> outputMappings);
        /// <summary>
        /// Returns the DBx content as a string, with its size in iDBxSize.
        /// </summary>
        bool GetIOConfigurationDBx(DevDocument devDocument, out string sDBx, out int iDBxSize);
    }
}
