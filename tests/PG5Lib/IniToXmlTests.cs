using System.Diagnostics;
using System.IO;
using System.Xml;
using ElveRo.PG5.DeviceConfigurationConversion;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;

namespace ElveRo.Tests.PG5Lib
{
    /// <summary>INI (.5hw) to XML: the IniToXmlTools functions run by the controller's conversion script.</summary>
    public class IniToXmlTests
    {
        private const string s5HW =
            "[Pcd]\r\nPcdType=PCD3.M5540\r\nSystemID=5\r\nSerialNumber=1234\r\nPassword=1A2B3C4D\r\nPasswordTimeout=5\r\n\r\n" +
            "[SbusPgu]\r\nSbusUsed=1\r\nStation=17\r\nSerialUsed=1\r\nPguPorts=0,-1,-1,-1,-1,-1,-1\r\nBaudRate=8\r\nMode=0\r\n" +
            "TsDelay=1\r\nTnDelay=2\r\nTimeout=100\r\nModemUsed=0\r\n\r\n[SbusModem]\r\nModemPorts=-1,-1,-1,-1,-1,-1,-1\r\n";

        private static IniStructure Read(string sText)
        {
            string sFile = Path.Combine(PG5.TempDir(), "device.5hw");
            File.WriteAllText(sFile, sText);
            return IniStructure.ReadIni(sFile);
        }

        [Fact]
        public void ConversionScriptFillsTheDeviceFromTheIni()
        {
            LanverexObjectManager manager = PG5.Manager();
            XmlElement xDevice = PG5.NewDevice(manager, "pcd3.controller.pcd3m5540");

            Assert.True(manager.ScriptIniToXmlConversion(Read(s5HW), null, xDevice));

            DevTool.xDeviceRoot = xDevice;
            Assert.Equal("5", DevTool.GetStringProperty("this", "this", "system", "systemid"));
            Assert.Equal("1234", DevTool.GetStringProperty("this", "this", "system", "serialnumber"));
            Assert.True(DevTool.GetBoolProperty("this", "this", "password", "passwordenabled"));
            Assert.Equal("1A2B3C4D", DevTool.GetStringProperty("this", "this", "password", "password"));
            Assert.Equal(17, DevTool.GetIntProperty("this", "this", "sbus", "sbusstation"));
            Assert.True(DevTool.GetBoolProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus"));
            Assert.Equal("19200", DevTool.GetStringProperty("onboardcomms", "rs232", "timingserialsbus", "baudrateserialsbus"));
            Assert.Equal("parity", DevTool.GetStringProperty("onboardcomms", "rs232", "timingserialsbus", "mode"));
            Assert.Equal("100", DevTool.GetStringProperty("onboardcomms", "rs232", "timingserialsbus", "timeoutserialsbus"));
        }

        [Fact]
        public void BadIniIsRefusedWithTheConversionsMessage()
        {
            LanverexObjectManager manager = PG5.Manager();
            XmlElement xDevice = PG5.NewDevice(manager, "pcd3.controller.pcd3m5540");
            // the modem on the port of the serial S-Bus PGU
            string sBad = s5HW.Replace("ModemUsed=0", "ModemUsed=1\r\nModemName=Test").Replace("ModemPorts=-1", "ModemPorts=0");

            DCC_Global.ConfConvSwitch.Level = TraceLevel.Info;
            try
            {
                using (TraceCapture trace = new TraceCapture())
                {
                    Assert.False(manager.ScriptIniToXmlConversion(Read(sBad), null, xDevice));
                    Assert.Contains("Info : Modem defined on same S-Bus port (port : '0').", trace.Text);
                }
            }
            finally
            {
                DCC_Global.ConfConvSwitch.Level = TraceLevel.Off;
            }
            Assert.Null(IniStructure.ReadIni(Path.Combine(PG5.TempDir(), "missing.5hw")));
        }

        [Fact]
        public void RemoveKeyRemovesThatKeyAlone()
        {
            CategoryList categories = new CategoryList();
            categories.Add("Pcd");
            categories.AddKeyAndValue("Pcd", "PcdType", "PCD3.M5540");
            categories.AddKeyAndValue("Pcd", "SystemID", "5");
            Assert.True(categories.RemoveKey("Pcd", "SystemID"));
            Assert.Equal(new[] { "PcdType" }, categories.GetKeys("Pcd"));
            Assert.False(categories.RemoveKey("Pcd", "SystemID"));
        }
    }
}
