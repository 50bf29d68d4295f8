using System.Collections;
using System.Xml;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;

namespace ElveRo.Tests.PG5Lib
{
    public class DeviceTests
    {
        [Fact]
        public void DeviceBuiltFromTemplateTakesCardsAndProperties()
        {
            LanverexObjectManager manager = PG5.Manager();
            XmlElement xDevice = PG5.NewDevice(manager, "pcd3.controller.pcd3m5540");
            DevTool.xDeviceRoot = xDevice;

            // the device's own settings come from the default object of the "this" slot
            Assert.Equal("pcd3m5540", DevTool.GetDeviceName());
            Assert.Equal("controller", DevTool.GetDeviceCategory());
            Assert.Equal("pcd3.onboard.pcd3m5540", DevTool.GetSlotContents("this.this"));
            Assert.Equal(0, DevTool.GetIntProperty("this", "this", "sbus", "sbusstation"));
            Assert.Equal("pcd3.onboard.rs232", DevTool.GetSlotContents("onboardcomms.rs232"));
            Assert.Equal(4, DevTool.GetSlotList("onboardslots").Count);
            Assert.Equal(string.Empty, DevTool.GetSlotContents("onboardslots.slot1"));
            Assert.Null(DevTool.GetSlotContents("onboardslots.slot9"));

            // cards into slots, as the configurator puts them
            manager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.io.pcd3e110");
            manager.SetObjectInSlotNode(DevTool.GetSlotObject("slots.expansion"), "pcd3.expansion.pcd3c100");
            manager.SetObjectInSlotNode(DevTool.GetSlotObject("slots.expansion.slots.slot2"), "pcd3.io.pcd3w340");
            Assert.Equal("pcd3.io.pcd3e110", DevTool.GetSlotContents("onboardslots.slot0"));
            Assert.Equal("8", DevTool.GetPropertyValueStringFromSlot(DevTool.GetSlotObject("onboardslots.slot0"), "inputs.inputdelay"));
            Assert.NotNull(DevTool.GetLabelNode("onboardslots", "slot0"));
            Assert.Equal("pcd3", DevTool.GetLabelTypes());
            Assert.True(DevTool.DeviceHasIOModuleDefinedOnboard());
            Assert.True(DevTool.DeviceHasExpansionModuleDefined());
            Assert.Equal("slots.expansion.slots.expansion", DevTool.GetLastExpansionSlotFullPath());
            ArrayList expansions = new ArrayList();
            DevTool.GetExpansionInExpansion(xDevice, ref expansions);
            Assert.Equal(new object[] { "pcd3.expansion.pcd3c100" }, expansions.ToArray());

            XmlNode xAnalogSlot = DevTool.GetSlotObject("slots.expansion.slots.slot2");
            Assert.Equal("slots.expansion.slots.slot2", DevTool.GetSlotFullPathFromSlotNode(xAnalogSlot));
            Assert.Equal("pcd3.expansion.pcd3c100", DevTool.GetObjectThatContainsSlotFromSlot(xAnalogSlot));
            Assert.True(DevTool.SetPropertyValueIntOfSlot(xAnalogSlot, "filtertime", 20));
            Assert.Equal(20, DevTool.GetPropertyValueIntFromSlot(xAnalogSlot, "analog.filtertime"));

            // device settings read and written through the slot and property names
            Assert.True(DevTool.SetStringProperty("this", "this", "sbus", "sbusstation", "12"));
            Assert.True(DevTool.SetBoolProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus", true));
            Assert.False(DevTool.SetStringProperty("this", "this", "sbus", "nosuchproperty", "1"));
            Assert.Equal("12", xDevice.SelectSingleNode("SlotList/Category[@name='this']/Slot[@name='this']/Object/PropertyList/Category[@name='sbus']/Item[@name='sbusstation']").InnerText);
            Assert.True(DevTool.GetBoolPropertiesEx("onboardcomms", string.Empty, "serialsbus", "enabledserialsbus"));
            Assert.True(DevTool.GetSBusInfo(out int iPort, out uint uiBaudRate, out string sMode));
            Assert.Equal(0, iPort);
            Assert.Equal(38400u, uiBaudRate);
            Assert.Equal("data", sMode);

            // object IDs: each new one is one more than the highest of the document
            string sID = DevTool.GetObjectIdFromSlot(null, DevTool.GetSlotObject("onboardslots.slot0"), true);
            string sNextID = DevTool.GetObjectId(null, DevTool.GetObjectFromSlot(xAnalogSlot), true);
            Assert.Equal(int.Parse(sID) + 1, int.Parse(sNextID));
            Assert.Same(DevTool.GetObjectFromSlot(xAnalogSlot), DevTool.GetObjectFromObjectId(xDevice.OwnerDocument, sNextID));
        }

        [Fact]
        public void PowerConsumptionPastTheSupplyIsReportedAtTheSlot()
        {
            LanverexObjectManager manager = PG5.Manager();
            XmlElement xDevice = PG5.NewDevice(manager, "pcd3.controller.pcd3m5540");
            DevTool.xDeviceRoot = xDevice;
            manager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.io.pcd3w340");
            Assert.Equal(0, DevTool.CheckPowerConsumption(xDevice).Count);

            // 60 mA of V+ a card: the second analog card passes the 100 mA of the supply
            manager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.io.pcd3w340");
            ElveRo.PG5.Messages.MessageList messages = DevTool.CheckPowerConsumption(xDevice);
            Assert.Equal(1, messages.Count);
            ElveRo.PG5.Messages.MessageData message = (ElveRo.PG5.Messages.MessageData)messages.Messages[0];
            Assert.Equal("ER_0100", message.MessageIDString);
            Assert.Equal("pcd3.controller.pcd3m5540/onboardslots.slot1", message.Item);
            Assert.Equal("The modules draw more current than the controller supplies.", manager.GetObjectMessage("pcd3.controller.pcd3m5540", string.Empty, message.MessageIDString));
        }
    }
}
