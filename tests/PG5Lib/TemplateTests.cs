using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ElveRo.PG5;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;

namespace ElveRo.Tests.PG5Lib
{
    public class TemplateTests
    {
        private static string[] Names(ArrayList objects) => objects.Cast<LanverexObjectData>().Select(o => o.Name).ToArray();

        [Fact]
        public void IndexListsControllersCardsAndWhatEachSlotAllows()
        {
            LanverexObjectManager manager = PG5.Manager();

            Assert.Equal(new[] { "pcd1.controller.pcd1m2120", "pcd2.controller.pcd2m5540", "pcd3.controller.pcd3m3330", "pcd3.controller.pcd3m5540" },
                Names(manager.GetMultipleObjectsData(string.Empty, "controller")).OrderBy(s => s));
            Assert.Equal(new[] { "pcd3.io.pcd3e110", "pcd3.io.pcd3a460", "pcd3.io.pcd3w340" }, Names(manager.GetMultipleObjectsData("pcd3", "io")));
            Assert.Equal("PCD3.E110, 8 digital inputs 24 VDC", manager.GetObjectData("pcd3.io.pcd3e110").Desc);

            // the type list comes from the controller templates
            Assert.Equal("PCD3_M5540", manager.controllerTypeList.GetPCDTypeConstantFromXml("pcd3m5540"));
            Assert.Equal(27, manager.controllerTypeList.GetPCDTypeNumberFromXml("pcd3m3330"));

            // slots: a category of the template allows all its objects, "ok=no" takes some away
            Assert.Equal(3, manager.GetObjectsAllowedInSlot("pcd3.controller.pcd3m3330", "onboardslots", "slot2").Length);
            Assert.Equal(new[] { "pcd3.io.pcd3e110", "pcd3.io.pcd3a460" }, manager.GetObjectsAllowedInSlot("pcd3.controller.pcd3m3330", "onboardslots", "slot3"));
            Assert.Equal("Slot 1", manager.GetSlotData("pcd3.controller.pcd3m5540", 2, 1).Desc);
            Assert.Equal(4, manager.GetSlotCount("pcd3.controller.pcd3m5540", 2, true));
            Assert.True(manager.IsFixedSlot("pcd3.controller.pcd3m5540", "onboardcomms.rs232"));
            Assert.Equal(64, manager.GetNumberOfIOs("pcd3.controller.pcd3m5540", "onboardslots"));
        }

        [Fact]
        public void BadTemplateIsRefusedWithTheManagersMessage()
        {
            string sBadFile = Path.Combine(LanverexLib.GetLanverexObjectTemplateDirectory(), "bad_test.saiaxml");
            LanverexObjectManager.ObjectManagerSwitch.Level = TraceLevel.Error;
            try
            {
                // an object name holding a dot can't be told from a family.category.object path
                File.WriteAllText(sBadFile, "<LanverexObjectTemplate><Family name=\"pcd9\"><Category name=\"io\">" +
                    "<Object name=\"e.110\"><Desc>bad</Desc></Object><Object name=\"e111\"><Desc>good</Desc></Object></Category></Family></LanverexObjectTemplate>");
                using (TraceCapture trace = new TraceCapture())
                {
                    LanverexObjectManager manager = PG5.Manager();
                    Assert.Contains("Error: Invlid object name in '" + sBadFile + "' ('e.110').", trace.Text);
                    Assert.Equal(new[] { "pcd9.io.e111" }, Names(manager.GetMultipleObjectsData("pcd9", "io")));
                }

                // a file that is no XML is left out of the index
                File.WriteAllText(sBadFile, "<LanverexObjectTemplate><Family name=\"pcd9\">");
                using (TraceCapture trace = new TraceCapture())
                {
                    LanverexObjectManager manager = PG5.Manager();
                    Assert.Contains("Error: load '" + sBadFile + "' XML document failed", trace.Text);
                    Assert.Empty(manager.GetMultipleObjectsData("pcd9", "io"));
                    Assert.Equal(4, manager.GetMultipleObjectsData(string.Empty, "controller").Count);
                }
            }
            finally
            {
                File.Delete(sBadFile);
                LanverexObjectManager.ObjectManagerSwitch.Level = TraceLevel.Off;
            }
        }
    }
}
