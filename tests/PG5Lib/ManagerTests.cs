using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using ElveRo.PG5;
using ElveRo.PG5.Diagnostics;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.Serialization;
using ElveRo.PG5.SettingsManagement;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;

namespace ElveRo.Tests.PG5Lib
{
    /// <summary>Language, help, settings, serialization and the UDP trace listener.</summary>
    public class ManagerTests
    {
        [Fact]
        public void LanguageManagerTranslatesMessagesAndControls()
        {
            ModemListTests.UseShippedDictionary();
            LanguageManager languageManager = new LanguageManager("TalbeNor.saiatext");

            Assert.Equal("Delete the modem '{0}'?", languageManager.GetMessage("@Modem_AskDelete"));
            Assert.Equal("Not_A_Message", languageManager.GetMessage("@Not_A_Message"));
            Assert.Equal("plain text", languageManager.GetMessage("plain text"));
            // a key with no translation in its category comes back whole
            Assert.Equal("Not_A_Message", languageManager.GetMessage("Messages", "Not_A_Message"));

            using (Form form = new Form { Name = "EditModemDialog" })
            {
                Label label = new Label { Name = "label2", Text = "init" };
                form.Controls.Add(label);
                languageManager.SetControlLanguage(form);
                Assert.Equal("&Initialisation String:", label.Text);
                Assert.Equal("Edit Modem", form.Text);
            }
        }

        [Fact]
        public void ContextMenusOfTwoControlsKeepTheirOwnTexts()
        {
            LanguageManager languageManager = new LanguageManager("ContextMenus.saiatext");
            using (Form form = new Form { Name = "TwoMenusForm" })
            {
                form.Controls.Add(new TextBox { Name = "textBox1", ContextMenu = new ContextMenu(new[] { new MenuItem("Cu&t") }) });
                TextBox second = new TextBox { Name = "textBox2", ContextMenu = new ContextMenu(new[] { new MenuItem("&Open") }) };
                form.Controls.Add(second);
                // the first call writes the form's texts into the dictionary, the second reads them back
                languageManager.SetControlLanguage(form);
                languageManager.SetControlLanguage(form);
                Assert.Equal("&Open", second.ContextMenu.MenuItems[0].Text);
            }
        }

        [Fact]
        public void HelpManagerFallsBackToTheDefaultLanguageAndShowsNothingWithoutAFile()
        {
            string sDir = PG5.TempDir();
            File.WriteAllText(Path.Combine(sDir, "configuratoren.chm"), "help");
            HelpManager help = new HelpManager(Path.Combine(sDir, "configuratorde.chm"), "de");
            Assert.EndsWith("configuratoren.chm", help.HelpFiles);
            help.ShowTopic("TPC_ModemListDialog");

            using (TraceCapture trace = new TraceCapture())
            {
                // the help manager's own switch (private): its warnings on
                TraceSwitch helpSwitch = (TraceSwitch)typeof(HelpManager).GetField("HelpTraceSwitch", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                helpSwitch.Level = TraceLevel.Warning;
                new HelpManager().ShowTopic("TPC_ModemListDialog");
                Assert.Contains("Warning: Help file not defined", trace.Text);
            }
        }

        [Fact]
        public void SettingsAreReadAndSavedInTheUsersSettingsFile()
        {
            // the settings of a program are those named after its assembly, in the user's PG5 folder
            string sFile = Path.Combine(LanverexLib.GetUserLocalAppDataDir(), "ElveRo.Tests.saiaopt");
            File.WriteAllText(sFile, "<Settings><PropertyList><Category name=\"view\">" +
                "<Item name=\"zoom\"><Value>100</Value></Item><Item name=\"grid\"><Value>1</Value></Item><Item name=\"size\" type=\"uintpair\"><Settings separator=\",\"/><Value>640,480</Value></Item>" +
                "</Category></PropertyList></Settings>");
            try
            {
                Assert.True(SettingsManager.Init(this, "ElveRo.Tests"));
                Assert.Equal("100", SettingsManager.Read("zoom"));
                Assert.True(SettingsManager.ReadBool("grid"));
                Assert.Equal(new System.Drawing.Size(640, 480), SettingsManager.ReadSize("size"));

                Assert.True(SettingsManager.Edit("zoom", "150"));
                Assert.Contains("<Value>150</Value>", File.ReadAllText(sFile));
            }
            finally
            {
                File.Delete(sFile);
            }
        }

        [Fact]
        public void SerializerRoundTrip()
        {
            string sFile = Path.Combine(PG5.TempDir(), "object.soap");
            LanverexObjectData data = new LanverexObjectData { Name = "pcd3.io.pcd3e110", Desc = "PCD3.E110", Info = "8 inputs", Help = "e110" };
            Serializer.Serialize(sFile, data);
            LanverexObjectData read = (LanverexObjectData)Serializer.Deserialize(sFile);
            Assert.Equal(new[] { data.Name, data.Desc, data.Info, data.Help }, new[] { read.Name, read.Desc, read.Info, read.Help });
            Assert.Null(Serializer.Deserialize(Path.Combine(PG5.TempDir(), "missing.soap")));
        }

        [Fact]
        public void UdpListenerSendsTraceLinesAsDatagrams()
        {
            using (UdpClient capture = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (SUDPListener listener = new SUDPListener("127.0.0.1;" + ((IPEndPoint)capture.Client.LocalEndPoint).Port))
            {
                capture.Client.ReceiveTimeout = 5000;
                Trace.Listeners.Add(listener);
                try
                {
                    Trace.WriteLine("device saved");
                }
                finally
                {
                    Trace.Listeners.Remove(listener);
                }
                IPEndPoint from = null;
                string sLine = Encoding.ASCII.GetString(capture.Receive(ref from));
                Assert.Matches(@"^\d\d/\d\d/\d\d \d\d:\d\d:\d\d : device saved", sLine);
            }
            Assert.Throws<Exception>(() => new SUDPListener("127.0.0.1;6008;1"));
        }
    }
}
