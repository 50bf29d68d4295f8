using System.ComponentModel;
using System.Xml;
using ElveRo.PG5.Messages;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;

namespace ElveRo.Tests.PG5Lib
{
    /// <summary>The property scripts of a card, run by the property grid on a property change.</summary>
    public class PropertyScriptTests
    {
        [Fact]
        public void PropertyChangeRunsNotificationAndValidation()
        {
            LanverexObjectManager manager = PG5.Manager();
            XmlElement xDevice = PG5.NewDevice(manager, "pcd3.controller.pcd3m5540");
            DevTool.xDeviceRoot = xDevice;
            manager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.io.pcd3w340");
            XmlNode xData = DevTool.GetPropertyListFromSlot(DevTool.GetSlotObject("onboardslots", "slot0"));
            XmlElement xProperties = (XmlElement)manager.MergePropertiesAndData("pcd3.io.pcd3w340", xData);

            using (ElveRo.PG5.XmlPropertyGrid.XmlPropertyGrid grid = new ElveRo.PG5.XmlPropertyGrid.XmlPropertyGrid())
            {
                grid.xPropManager.SetLanguage(); // as the grid's SetLanguage does when the host translates it
                XmlElement xChanged = null;
                grid.PropertyValueChanged += (s, e) => xChanged = e.Properties;
                grid.SetProperties("pcd3.io.pcd3w340", "onboardslots.slot0", xProperties, xDevice, "device.saiadev");

                object bag = grid.property_Grid.SelectedObject;
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(bag);
                Assert.Equal("0..10 V", properties["Input type"].GetValue(bag));
                Assert.True(properties["Unit"].IsReadOnly);

                // the notification script follows the input type with the unit
                properties["Input type"].SetValue(bag, "0..20 mA");
                Assert.NotNull(xChanged);
                Assert.Equal("current", xChanged.SelectSingleNode("Category/Item[@name='inputtype']/Value").InnerText);
                Assert.Equal("mA", xChanged.SelectSingleNode("Category/Item[@name='unit']/Value").InnerText);
                Assert.True(grid.CanUndo);

                // the validation script checks the filter time
                Assert.Equal("OK_0000", ((MessageData)grid.xPropManager.ValidationRequest("pcd3.io.pcd3w340", "onboardslots.slot0").Messages[0]).MessageIDString);
                TypeDescriptor.GetProperties(grid.property_Grid.SelectedObject)["Filter time (ms)"].SetValue(grid.property_Grid.SelectedObject, 5000);
                MessageList messages = grid.xPropManager.ValidationRequest("pcd3.io.pcd3w340", "onboardslots.slot0");
                MessageData message = Assert.Single(messages.Messages.ToArray()) as MessageData;
                Assert.Equal("ER_0201", message.MessageIDString);
                Assert.Equal("The filter time is from 1 to 1000 ms.", message.Description);
            }
        }
    }
}
