using System.IO;
using System.Xml;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.Messages;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;

namespace ElveRo.Tests.PG5Lib
{
    /// <summary>The object scripts of the templates, compiled at run time against TalbeNor.dll.</summary>
    public class ObjectScriptTests
    {
        [Fact]
        public void InsertionScriptRefusesACardInASlot()
        {
            LanverexObjectManager manager = PG5.Manager();
            XmlElement xDevice = PG5.NewDevice(manager, "pcd3.controller.pcd3m5540");

            Assert.True(manager.IsAllowedInSlot("pcd3.controller.pcd3m5540", "onboardslots.slot1", "onboardslots.slot1", "pcd3.io.pcd3w340", xDevice, null));
            Assert.False(manager.IsAllowedInSlot("pcd3.controller.pcd3m5540", "onboardslots.slot3", "onboardslots.slot3", "pcd3.io.pcd3w340", xDevice, null));
            Assert.True(manager.IsAllowedInSlot("pcd3.controller.pcd3m5540", "onboardslots.slot3", "onboardslots.slot3", "pcd3.io.pcd3e110", xDevice, null));
            // not in the slot's object list at all
            Assert.False(manager.IsAllowedInSlot("pcd3.controller.pcd3m5540", "onboardslots.slot0", "onboardslots.slot0", "pcd3.expansion.pcd3c100", xDevice, null));
        }

        [Fact]
        public void ValidationScriptReportsAnInvalidConfiguration()
        {
            LanverexObjectManager manager = PG5.Manager();
            XmlElement xDevice = PG5.NewDevice(manager, "pcd3.controller.pcd3m5540");
            Assert.Empty(manager.ScriptValidateDevice(xDevice).Messages);

            DevTool.xDeviceRoot = xDevice;
            DevTool.SetBoolProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus", true);
            DevTool.SetBoolProperty("this", "this", "sbus", "sbusenabled", false);
            MessageList messages = manager.ScriptValidateDevice(xDevice);

            MessageData message = Assert.Single(messages.Messages.ToArray()) as MessageData;
            Assert.Equal("ER_0001", message.MessageIDString);
            Assert.Equal(MessageLevel.Error, message.Level);
            Assert.Equal("Port 0, RS-232 : RS-232 port", message.Item);
            Assert.Equal("S-Bus PGU is enabled on the port while S-Bus is disabled on the device.", message.Description);
        }

        [Fact]
        public void XmlToIniConversionWritesTheDeviceSections()
        {
            LanverexObjectManager manager = PG5.Manager();
            XmlElement xDevice = PG5.NewDevice(manager, "pcd3.controller.pcd3m5540");
            DevTool.xDeviceRoot = xDevice;
            DevTool.SetStringProperty("this", "this", "system", "systemid", "7");
            DevTool.SetStringProperty("this", "this", "sbus", "sbusstation", "12");
            DevTool.SetBoolProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus", true);
            DevTool.SetStringProperty("onboardcomms", "rs232", "timingserialsbus", "baudrateserialsbus", "19200");

            IniStructure ini = new IniStructure();
            Assert.True(manager.ScriptXmlToIniConversion(xDevice, ini));
            string sFile = Path.Combine(PG5.TempDir(), "device.5hw");
            Assert.True(IniStructure.WriteIni(ini, sFile));

            IniStructure written = IniStructure.ReadIni(sFile);
            Assert.Equal("PCD3.M5540", written.GetValue("Pcd", "PcdType"));
            Assert.Equal("7", written.GetValue("Pcd", "SystemID"));
            Assert.Equal("12", written.GetValue("SbusPgu", "Station"));
            Assert.Equal("1", written.GetValue("SbusPgu", "SerialUsed"));
            Assert.Equal("0,-1,-1,-1,-1,-1,-1", written.GetValue("SbusPgu", "PguPorts"));
            Assert.Equal("8", written.GetValue("SbusPgu", "BaudRate"));
            Assert.Equal("0", written.GetValue("SbusPgu", "ModemUsed"));
        }
    }
}
