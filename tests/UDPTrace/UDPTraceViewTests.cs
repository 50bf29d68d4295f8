using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ElveRo.PG5.UDPTrace;
using Xunit;

namespace ElveRo.Tests.UDPTrace
{
    /// <summary>Runs one UDP Trace Capture window on its own STA thread, as Main does, in a scratch working folder.</summary>
    sealed class TraceWindow : IDisposable
    {
        public readonly string Folder;
        public UDPTraceView View;
        readonly Thread thread;
        readonly string oldFolder = Environment.CurrentDirectory;

        public TraceWindow(TracerSettings settings, string folder = null)
        {
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "udptrace-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            if (settings != null)
                Serializer.Serialize("config.XML", settings);
            var shown = new ManualResetEvent(false);
            thread = new Thread(() =>
            {
                View = new UDPTraceView();
                View.Shown += (s, e) => shown.Set();
                Application.Run(View);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(shown.WaitOne(20000), "window did not open");
        }

        public T Ui<T>(Func<T> f) => (T)View.Invoke(f);
        public void Ui(Action a) => View.Invoke(a);
        public T Field<T>(string name) => Ui(() => (T)typeof(UDPTraceView).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(View));
        public string Text => Ui(() => Field<RichTextBox>("richTextTrace").Text);
        public string Status => Ui(() => Field<StatusBarPanel>("sbStatus").Text);
        public void Click(string menu) => View.BeginInvoke((Action)(() => Field<MenuItem>(menu).PerformClick()));

        public TForm WaitForForm<TForm>(Func<Form, bool> match = null) where TForm : Form
        {
            for (int i = 0; i < 100; i++)
            {
                var f = Ui(() => Application.OpenForms.Cast<Form>().OfType<TForm>().FirstOrDefault(x => !x.InvokeRequired && (match == null || match(x))));
                if (f != null) return f;
                Thread.Sleep(100);
            }
            throw new TimeoutException("no " + typeof(TForm).Name);
        }

        public bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100; i++)
            {
                if (condition()) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        public void Close()
        {
            if (thread.IsAlive)
            {
                View.BeginInvoke((Action)(() => View.Close()));
                thread.Join(10000);
            }
        }

        public void Dispose()
        {
            Close();
            Environment.CurrentDirectory = oldFolder;
        }

        public static int FreePort()
        {
            while (true)
            {
                using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    int port = ((IPEndPoint)u.Client.LocalEndPoint).Port;
                    if (port <= 49151) return port;
                }
            }
        }

        public static void Send(int port, string text)
        {
            using (var u = new UdpClient())
                u.Send(Encoding.ASCII.GetBytes(text), text.Length, new IPEndPoint(IPAddress.Loopback, port));
        }
    }

    public class UDPTraceViewTests
    {
        static TracerSettings Settings(int port)
        {
            var s = new TracerSettings();
            s.Port = port;
            return s;
        }

        [Fact]
        public void CaptureAtStartShowsDatagramsInOrder()
        {
            int port = TraceWindow.FreePort();
            using (var w = new TraceWindow(Settings(port)))
            {
                Assert.Equal("Listening", w.Status);
                TraceWindow.Send(port, "first\n");
                Assert.True(w.WaitFor(() => w.Text.Contains("first")));
                TraceWindow.Send(port, "second\n");
                Assert.True(w.WaitFor(() => w.Text.Contains("second")));
                Assert.Equal("first\nsecond\n", w.Text);
            }
        }

        [Fact]
        public void StopShowsNothingUntilStart()
        {
            int port = TraceWindow.FreePort();
            using (var w = new TraceWindow(Settings(port)))
            {
                w.Click("menuStop");
                Assert.True(w.WaitFor(() => w.Status == "Stopped"));
                TraceWindow.Send(port, "lost\n");
                Thread.Sleep(500);
                Assert.Equal("", w.Text);
                w.Click("menuStart");
                Assert.True(w.WaitFor(() => w.Status == "Listening"));
                TraceWindow.Send(port, "again\n");
                Assert.True(w.WaitFor(() => w.Text == "again\n"));
            }
        }

        [Fact]
        public void ClearEmptiesAndSaveBufferAsWritesTheText()
        {
            int port = TraceWindow.FreePort();
            using (var w = new TraceWindow(Settings(port)))
            {
                TraceWindow.Send(port, "old\n");
                Assert.True(w.WaitFor(() => w.Text == "old\n"));
                w.Click("menuClear");
                Assert.True(w.WaitFor(() => w.Text == ""));
                TraceWindow.Send(port, "kept line\n");
                Assert.True(w.WaitFor(() => w.Text == "kept line\n"));

                string file = Path.Combine(w.Folder, "saved.txt");
                w.Click("menuItemSaveBufferAs");
                var dialog = w.WaitForForm<Form>(f => f != w.View);
                w.Ui(() =>
                {
                    var name = FindAll(dialog).OfType<ComboBox>().First(c => c.Text == "Trace.txt");
                    name.Text = file;
                    FindAll(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                });
                Assert.True(w.WaitFor(() => File.Exists(file)));
                Assert.True(w.WaitFor(() => { try { return File.ReadAllText(file).Contains("kept line"); } catch (IOException) { return false; } }));
            }
        }

        static System.Collections.Generic.IEnumerable<Control> FindAll(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (var d in FindAll(child)) yield return d;
            }
        }

        [Fact]
        public void OptionsAreUsedAtOnceSavedAndReadBackAtNextStart()
        {
            int oldPort = TraceWindow.FreePort(), newPort = TraceWindow.FreePort();
            string folder;
            using (var w = new TraceWindow(Settings(oldPort)))
            {
                folder = w.Folder;
                w.Click("menuStop");
                Assert.True(w.WaitFor(() => w.Status == "Stopped"));
                w.Click("menuOptions");
                var d = w.WaitForForm<SettingsDialog>();
                w.Ui(() =>
                {
                    d.SourcePort = newPort;
                    d.LimitBufferLength = true;
                    d.MaxBufferLength = 4000;
                    ((Button)d.AcceptButton).PerformClick();
                });
                Assert.True(w.WaitFor(() => w.Ui(() => !d.Visible)));
                Assert.Equal(newPort.ToString(), w.Ui(() => w.Field<StatusBarPanel>("sbPanelPort").Text));
                w.Click("menuStart");
                Assert.True(w.WaitFor(() => w.Status == "Listening"));
                TraceWindow.Send(newPort, "on new port\n");
                Assert.True(w.WaitFor(() => w.Text == "on new port\n"));
            }
            var saved = (TracerSettings)Serializer.Deserialize(Path.Combine(folder, "config.XML"));
            Assert.Equal(newPort, saved.Port);
            Assert.True(saved.LimitBufferLength);
            Assert.Equal(4000, saved.MaxBufferLength);
            using (var w = new TraceWindow(null, folder))
            {
                TraceWindow.Send(newPort, "read back\n");
                Assert.True(w.WaitFor(() => w.Text == "read back\n"));
            }
        }

        [Fact]
        public void PortOutsideTheAcceptedRangeIsRefused()
        {
            int port = TraceWindow.FreePort();
            using (var w = new TraceWindow(Settings(port)))
            {
                w.Click("menuStop");
                Assert.True(w.WaitFor(() => w.Status == "Stopped"));
                w.Click("menuOptions");
                var d = w.WaitForForm<SettingsDialog>();
                w.Ui(() => { d.SourcePort = 80; });
                d.BeginInvoke((Action)(() => ((Button)d.AcceptButton).PerformClick()));
                var box = w.WaitForForm<Form>(f => f != w.View && f != d);
                w.Ui(() => box.Close());
                Assert.True(w.Ui(() => d.Visible));
                w.Ui(() => ((Button)d.CancelButton).PerformClick());
                Assert.True(w.WaitFor(() => w.Ui(() => !d.Visible)));
                Assert.Equal(port.ToString(), w.Ui(() => w.Field<StatusBarPanel>("sbPanelPort").Text));
            }
        }

        [Fact]
        public void LogToFileKeepsEveryLineAfterTheWindowCloses()
        {
            int port = TraceWindow.FreePort();
            var s = Settings(port);
            s.LogToFile = true;
            s.LogFileName = Path.Combine(Path.GetTempPath(), "udptrace-" + Guid.NewGuid().ToString("N") + ".log");
            using (var w = new TraceWindow(s))
            {
                TraceWindow.Send(port, "logged one");
                Assert.True(w.WaitFor(() => w.Text.Contains("logged one")));
                TraceWindow.Send(port, "logged two");
                Assert.True(w.WaitFor(() => w.Text.Contains("logged two")));
                Thread.Sleep(300); // the receive callback writes the log line just after it shows the text
            }
            string log = File.ReadAllText(s.LogFileName);
            Assert.Contains("logged one", log);
            Assert.Contains("logged two", log);
        }

        [Fact]
        public void BufferLimitKeepsTheNewestCharacters()
        {
            int port = TraceWindow.FreePort();
            var s = Settings(port);
            s.LimitBufferLength = true;
            s.MaxBufferLength = 12;
            using (var w = new TraceWindow(s))
            {
                TraceWindow.Send(port, "aaaaaaaaa\n");
                Assert.True(w.WaitFor(() => w.Text == "aaaaaaaaa\n"));
                TraceWindow.Send(port, "bbbbbbbbb\n");
                Assert.True(w.WaitFor(() => w.Text.EndsWith("bbbbbbbbb\n")));
                Assert.Equal("a\nbbbbbbbbb\n", w.Text);
            }
        }

        [Fact]
        public void AboutOpensAndCloses()
        {
            using (var w = new TraceWindow(Settings(TraceWindow.FreePort())))
            {
                w.Click("menuItemAbout");
                var about = w.WaitForForm<AboutForm>();
                w.Ui(() => ((Button)about.AcceptButton).PerformClick());
                Assert.True(w.WaitFor(() => w.Ui(() => !about.Visible)));
            }
        }
    }
}
