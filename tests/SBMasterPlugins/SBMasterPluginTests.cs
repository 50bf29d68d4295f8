using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.SBMaster_ProfiPlugin;
using ElveRo.CALLAREL.SBMaster_SerialPlugin;
using ElveRo.CALLAREL.SBMaster_UsbPlugin;
using ElveRo.CALLAREL.SBMasterUtils;
using ElveRo.CALLAREL.SBMasterUtils.ClientsServerComm;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.Stubs.SBus;
using ElveRo.Tests.DK3964;
using ElveRo.Tests.SBMaster;
using Xunit;

namespace ElveRo.Tests.SBMasterPlugins
{
    /// <summary>
    /// The master server of MasterRig with the serial, Profi and USB plug-ins beside the UDP one in
    /// its plug-in folder (and the CoreDll stand-in that the USB plug-in calls); the project's slave
    /// (station 10) is the controller behind each plug-in's stand-in.
    /// </summary>
    public sealed class PluginRig : IDisposable
    {
        public readonly MasterRig Master = new MasterRig();

        public PluginRig()
        {
            MasterRig.CopyPlugin(typeof(SerialPlugin), "SBMaster Plugins");
            MasterRig.CopyPlugin(typeof(CSCProfiPlugin), "SBMaster Plugins");
            MasterRig.CopyPlugin(typeof(CSCUsbPlugin), "SBMaster Plugins");
            MasterRig.CopyPlugin(Path.Combine(ElveRo.CALLAREL.Core.Util.Environment.AppPath, "libCoreDll.so"), "SBMaster Plugins");
        }

        public IPEndPoint SlaveEndPoint => new IPEndPoint(IPAddress.Loopback, Master.Slave.UdpPort);

        public SBMasterConnection Open(SBMasterLocalClient client, PcdOpenData link)
        {
            link.NoResponseTimeout = 1000;
            return Master.Open(client, link);
        }

        public void Dispose()
        {
            Master.Dispose();
        }
    }

    /// <summary>
    /// The jobs of the Profi-S-Bus, USB and serial plug-ins: an application's connection through the
    /// master server and the plug-in to the stand-in of the plug-in's hardware, which passes the
    /// telegrams on to the project's slave.
    /// </summary>
    public class SBMasterPluginTests : IClassFixture<PluginRig>
    {
        readonly PluginRig rig;

        public SBMasterPluginTests(PluginRig rig)
        {
            this.rig = rig;
        }

        /// <summary>
        /// Writes registers and flags, reads them back with status and version, and closes.
        /// </summary>
        void Jobs(SBMasterConnection conn)
        {
            conn.PcdWrRTC('R', 60, new[] { 7, -8, 900000 });
            Assert.Equal(new[] { 7, -8, 900000 }, rig.Master.Slave.Registers.Skip(60).Take(3).ToArray());
            Assert.Equal(new[] { 7, -8, 900000, 63 }, conn.PcdRdRTC('R', 60, 4));
            conn.PcdWrOF('F', 30, new BitArray(new[] { true, false, true }));
            Assert.Equal(new[] { true, false, true }, new[] { rig.Master.Slave.Flags[30], rig.Master.Slave.Flags[31], rig.Master.Slave.Flags[32] });
            BitArray inputs = conn.PcdRdIOF('I', 0, 7);
            Assert.Equal(Enumerable.Range(0, 7).Select(i => i % 3 == 0), inputs.Cast<bool>());
            Assert.Equal(PCDStatus.Halt, conn.PcdRdStatus(0));
            Assert.Equal("TEST 1.0 ", conn.PcdRdVersion());
            conn.PcdComClose(0);
        }

        [Fact]
        public void ProfiPluginRunsTheJobsThroughAnFdlGateway()
        {
            SBMasterLocalClient client = rig.Master.Server.GetLocalClient();
            using (FdlGateway gateway = new FdlGateway(new IPEndPoint(IPAddress.Loopback, Globals.PCD_SOCKET_NETLINK_PORT_NUMBER), rig.SlaveEndPoint, 1000))
            {
                try
                {
                    PcdOpenData link = new PcdOpenData();
                    link.InitFdl("127.0.0.1", Globals.PCD_SOCKET_NETLINK_PORT_NUMBER, 5, 10);
                    Jobs(rig.Open(client, link));
                    Assert.Equal(6, gateway.Answered);
                }
                finally
                {
                    client.Close();
                }
            }
        }

        [Fact]
        public void ProfiPluginWithoutGatewayFailsToConnect()
        {
            SBMasterLocalClient client = rig.Master.Server.GetLocalClient();
            try
            {
                PcdOpenData link = new PcdOpenData();
                link.InitFdl("127.0.0.1", Globals.PCD_SOCKET_NETLINK_PORT_NUMBER, 5, 10);
                SBMasterConnection conn = rig.Open(client, link);
                PcdException ex = Assert.Throws<PcdException>(() => conn.PcdRdVersion());
                Assert.Equal("Cannot send the telegram", ex.Message);
                Assert.Contains("refused", ex.Detail);
                conn.PcdComClose(0);
            }
            finally
            {
                client.Close();
            }
        }

        [Fact]
        public void UsbPluginListsTheDeviceAndRunsTheJobs()
        {
            SBMasterLocalClient client = rig.Master.Server.GetLocalClient();
            Environment.SetEnvironmentVariable("USBPCD_DEVICES", "4711=127.0.0.1:" + rig.Master.Slave.UdpPort + ":10");
            try
            {
                SBMasterConnection lister = client.GetConnection();
                Assert.Equal(new Dictionary<string, int> { { "4711", 10 } }, lister.GetUSBDevices());
                PcdOpenData link = new PcdOpenData();
                link.InitUsb(10);
                link.PcdSerialNumber = "4711";
                Jobs(rig.Open(client, link));
            }
            finally
            {
                Environment.SetEnvironmentVariable("USBPCD_DEVICES", null);
                client.Close();
            }
        }

        [Fact]
        public void UsbPluginWithoutDeviceListsNoneAndFailsWithNoResponse()
        {
            SBMasterLocalClient client = rig.Master.Server.GetLocalClient();
            try
            {
                Assert.Empty(client.GetConnection().GetUSBDevices());
                PcdOpenData link = new PcdOpenData();
                link.InitUsb(10);
                SBMasterConnection conn = rig.Open(client, link);
                PcdException ex = Assert.Throws<PcdException>(() => conn.PcdRdVersion());
                Assert.Contains("No responses", ex.Message);
                conn.PcdComClose(0);
            }
            finally
            {
                client.Close();
            }
        }

        [Fact]
        public void SerialPluginWithoutPortFails()
        {
            SBMasterLocalClient client = rig.Master.Server.GetLocalClient();
            try
            {
                PcdOpenData link = new PcdOpenData();
                link.InitSerial(Path.Combine(Path.GetTempPath(), "no-such-tty"), BaudRates.CBR_9600, 10);
                SBMasterConnection conn = rig.Open(client, link);
                Assert.Throws<PcdException>(() => conn.PcdRdVersion());
                conn.PcdComClose(0);
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Mono's SerialPort cannot open a pseudo-terminal by itself (setting DTR fails), so the
        /// master example runs as its own process with the modem-line stand-in preloaded; its
        /// in-process master server loads the serial plug-in from the same plug-in folder.
        /// </summary>
        string Example(string port, string command)
        {
            string dir = ElveRo.CALLAREL.Core.Util.Environment.AppPath;
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "SBMasterExample.exe") + "\" -timeout 1000 -serial " + port + " 9600 10 " + command)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = dir
            };
            psi.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(dir, "libPtyLines.so");
            using (Process example = Process.Start(psi))
            {
                Task<string> output = example.StandardOutput.ReadToEndAsync();
                bool exited = example.WaitForExit(60000);
                if (!exited)
                    example.Kill();
                Assert.True(exited, "the example did not end");
                return output.Result;
            }
        }

        [Fact]
        public void SerialPluginRunsTheJobsOverAPseudoTerminal()
        {
            using (PtyPair pty = new PtyPair())
            using (SBusSerialPcd pcd = new SBusSerialPcd(pty.B, rig.SlaveEndPoint, 1000))
            {
                Assert.Contains("ok", Example(pty.A, "wr R 70 5 6"));
                Assert.Equal(new[] { 5, 6 }, rig.Master.Slave.Registers.Skip(70).Take(2).ToArray());
                Assert.Contains("1001001", Example(pty.A, "rdbits I 0 7"));
                Assert.Contains("TEST 1.0", Example(pty.A, "version"));
                Assert.Equal(3, pcd.Answered);
            }
        }
    }
}
