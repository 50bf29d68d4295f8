using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ElveRo.CALLAREL.ExternalCore.Loader;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.SB_PluginUtils;
using ElveRo.CALLAREL.SBMaster_UdpPlugin;
using ElveRo.CALLAREL.SBMasterUtils;
using ElveRo.CALLAREL.SBMasterUtils.ClientsServerComm;
using ElveRo.CALLAREL.SBMasterUtils.Server;
using ElveRo.CALLAREL.SBSlave_UdpPlugin;
using ElveRo.CALLAREL.SBSlaveDrv;
using ElveRo.Tests.Core;
using Xunit;
using SlaveConnection = ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm.SBSlaveConnection;
using SlaveOpenData = ElveRo.CALLAREL.SBSlaveUtils.PcdOpenData;
using SlaveProxyClient = ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm.SBSlaveProxyClient;

namespace ElveRo.Tests.SBMaster
{
    /// <summary>
    /// The project's S-Bus slave as the controller: station 10 on a free UDP port of 127.0.0.1, its
    /// telegrams answered by handlers over the values below (a write outside them fails, which the
    /// slave answers with a NAK).
    /// </summary>
    public sealed class Slave : IDisposable
    {
        public readonly int UdpPort = FreePort(SocketType.Dgram, ProtocolType.Udp);
        readonly SlaveProxyClient client;
        readonly SlaveConnection conn;

        public PcdClock Clock = new PcdClock { WeekOfYear = 24, DayOfWeek = 3, Year = 2025, Month = 6, Day = 15, Hour = 12, Minute = 30, Second = 0 };
        public int[] Registers = Enumerable.Range(0, 100).ToArray();
        public int[] Timers = Enumerable.Range(1000, 10).ToArray();
        public int[] Counters = Enumerable.Range(2000, 10).ToArray();
        public BitArray Flags = new BitArray(200), Outputs = new BitArray(200), Inputs = new BitArray(Enumerable.Range(0, 200).Select(i => i % 3 == 0).ToArray());
        public string Text = "Hello S-Bus";
        public int[] Db = { 100, 200, 300, 400 };
        public int[] BlockSizes = { 0x120, 0x48, 0x300 };

        public Slave(int driverPort)
        {
            client = new SlaveProxyClient(new IPEndPoint(IPAddress.Loopback, driverPort), new LoggerProxy());
            conn = client.GetConnection();
            conn.OnPcdRdClock = () => Clock;
            conn.OnPcdWrClock = c => Clock = c;
            conn.OnPcdRdStatus = cpu => (byte)'H';
            conn.OnPcdRdVersion = () => "TEST 1.0";
            conn.OnPcdRdSBusStationNumber = address => address;
            conn.OnPcdRdRTC = (type, address, n) => Media(type).Skip(address).Take(n).ToArray();
            conn.OnPcdWrRTC = (type, address, values) => values.CopyTo(Media(type), address);
            conn.OnPcdRdIOF = (type, address, n) => new BitArray(Enumerable.Range(address, n).Select(i => Bits(type)[i]).ToArray());
            conn.OnPcdWrOF = (type, address, values) => { for (int i = 0; i < values.Count; i++) Bits(type)[address + i] = values[i]; };
            conn.OnPcdRdTextChar = (text, offset, n) => Text.Substring(offset, n);
            conn.OnPcdWrTextChar = (text, offset, chars) => Text = Text.Substring(0, offset) + chars + Text.Substring(offset + chars.Length);
            conn.OnPcdRdDBItem = (db, offset, n) => Db.Skip(offset).Take(n).ToArray();
            conn.OnPcdWrDBItem = (db, offset, items) => items.CopyTo(Db, offset);
            conn.OnPcdRdBlockSize = (type, block, n) => BlockSizes.Skip(block).Take(n).ToArray();
            SlaveOpenData open = new SlaveOpenData();
            open.InitTcpIp("127.0.0.1", UdpPort, new[] { 10 });
            conn.PcdComOpen(open, 0);
        }

        int[] Media(char type) => type == 'R' ? Registers : type == 'T' ? Timers : Counters;
        BitArray Bits(char type) => type == 'F' ? Flags : type == 'I' ? Inputs : Outputs;

        public static int FreePort(SocketType type, ProtocolType protocol)
        {
            using (Socket s = new Socket(AddressFamily.InterNetwork, type, protocol))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        public static void WaitListening(int port)
        {
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            try { conn.PcdComClose(0); } catch (PcdException) { }
            client.Close();
        }
    }

    /// <summary>
    /// The master server and the slave driver started as the runtime starts them (a loader with a
    /// settings file: listeners on free ports of 127.0.0.1, plug-ins from "SBMaster Plugins" and
    /// "SBSlave Plugins" beside the program), and the slave's station 10.
    /// </summary>
    public sealed class MasterRig : IDisposable
    {
        readonly string configFile = Path.Combine(Path.GetTempPath(), "sbmaster-" + Guid.NewGuid().ToString("N") + ".xml");
        readonly RemoteLoader loader;
        readonly SBSlaveDrv slaveDriver = new SBSlaveDrv();
        public readonly SBMasterServer Server = new SBMasterServer();
        public readonly int ServerPort = Slave.FreePort(SocketType.Stream, ProtocolType.Tcp);
        public readonly Slave Slave;

        public MasterRig()
        {
            CopyPlugin(typeof(CSCUdpPlugin), "SBMaster Plugins");
            CopyPlugin(typeof(UdpPlugin), "SBSlave Plugins");
            int driverPort = Slave.FreePort(SocketType.Stream, ProtocolType.Tcp);
            File.WriteAllText(configFile, "<scssettings version=\"1.0\"><components>"
                + "<component id=\"ElveRo.CALLAREL.SBSlaveDrv\"><sbSlave_drv_settings DriverIpAddress=\"127.0.0.1\" DriverPort=\"" + driverPort + "\" PluginPath=\"SBSlave Plugins\" /></component>"
                + "<component id=\"ElveRo.CALLAREL.SBMasterServer\"><sbMaster_drv_settings DriverIpAddress=\"127.0.0.1\" DriverPort=\"" + ServerPort + "\" PluginPath=\"SBMaster Plugins\" /></component>"
                + "</components></scssettings>");
            loader = new RemoteLoader(new[] { "--configFile=" + configFile });
            loader.Start();
            slaveDriver.Start(loader);
            Server.Start(loader);
            Slave.WaitListening(driverPort);
            Slave = new Slave(driverPort);
        }

        public static void CopyPlugin(Type plugin, string folder)
        {
            CopyPlugin(plugin.Assembly.Location, folder);
        }

        public static void CopyPlugin(string file, string folder)
        {
            string dir = Path.Combine(ElveRo.CALLAREL.Core.Util.Environment.AppPath, folder);
            Directory.CreateDirectory(dir);
            string target = Path.Combine(dir, Path.GetFileName(file));
            // a plug-in (or libCoreDll.so) that a server of an earlier test loaded is mapped by this process: copying
            // over it truncates the file, and the kernel drops the mapped pages, the relocated ones too (calls then
            // jump to the file's unrelocated addresses). The same file stays; a changed one goes in as a new file.
            if (!File.Exists(target) || File.GetLastWriteTimeUtc(target) != File.GetLastWriteTimeUtc(file))
            {
                File.Delete(target);
                File.Copy(file, target);
            }
        }

        public static PcdOpenData Link(string address, int port, int station, int timeout = 1000, int retry = 3)
        {
            PcdOpenData open = new PcdOpenData();
            open.InitTcpIp(address, port, station);
            open.NoResponseTimeout = timeout;
            open.Retry = retry;
            return open;
        }

        public SBMasterConnection Open(SBMasterLocalClient client, PcdOpenData link)
        {
            SBMasterConnection conn = client.GetConnection();
            conn.TransactionTimeout = 10000;
            conn.PcdComOpen(link, 0);
            return conn;
        }

        public void Dispose()
        {
            Slave.Dispose();
            Assert.True(Task.Run(() => Server.Stop()).Wait(15000), "master server did not stop");
            Assert.True(Task.Run(() => slaveDriver.Stop()).Wait(15000), "slave driver did not stop");
            loader.Stop();
            File.Delete(configFile);
        }
    }

    /// <summary>
    /// The jobs of the S-Bus master: an application's connection (SBMasterConnection) through the
    /// master server and its UDP plug-in to the project's slave on loopback.
    /// </summary>
    public class SBMasterTests : IClassFixture<MasterRig>
    {
        readonly MasterRig rig;

        public SBMasterTests(MasterRig rig)
        {
            this.rig = rig;
        }

        PcdOpenData SlaveLink() => MasterRig.Link("127.0.0.1", rig.Slave.UdpPort, 10);

        [Fact]
        public void ASecondOpenOfTheSameLinkSharesThePluginUntilTheLastClose()
        {
            SBMasterLocalClient client = rig.Server.GetLocalClient();
            try
            {
                SBMasterConnection first = rig.Open(client, SlaveLink());
                SBMasterConnection second = rig.Open(client, SlaveLink());
                Assert.NotEqual(first.PcdConn, second.PcdConn);
                PcdConnectionList table = (PcdConnectionList)typeof(SBMasterServer).GetField("m_RoutingTable", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rig.Server);
                Assert.Same(table[first.PcdConn].Plugin, table[second.PcdConn].Plugin);

                first.PcdComClose(0);
                Assert.Equal("TEST 1.0 ", second.PcdRdVersion());
                second.PcdComClose(0);
                Assert.Equal(0, table.Count);

                SBMasterConnection again = rig.Open(client, SlaveLink());
                Assert.Equal("TEST 1.0 ", again.PcdRdVersion());
                again.PcdComClose(0);
            }
            finally
            {
                client.Close();
            }
        }

        [Fact]
        public void ReadsAndWritesEveryKindOfValueThroughTheSlavesHandlers()
        {
            Slave slave = rig.Slave;
            SBMasterLocalClient client = rig.Server.GetLocalClient();
            try
            {
                SBMasterConnection conn = rig.Open(client, SlaveLink());
                int[] values = Enumerable.Range(500, 70).ToArray();
                conn.PcdWrRTC('R', 20, values);
                Assert.Equal(values, slave.Registers.Skip(20).Take(70));
                Assert.Equal(values, conn.PcdRdRTC('R', 20, 70));
                conn.PcdWrRTC('T', 2, new[] { 7, 8 });
                Assert.Equal(new[] { 1001, 7, 8 }, conn.PcdRdRTC('T', 1, 3));
                Assert.Equal(new[] { 2005, 2006 }, conn.PcdRdRTC('C', 5, 2));

                conn.PcdWrOF('F', 130, new BitArray(new[] { true, false, true }));
                Assert.Equal("0101", Bits(conn.PcdRdIOF('F', 129, 4)));
                conn.PcdWrOF('O', 3, new BitArray(new[] { true, true }));
                Assert.Equal("00011", Bits(conn.PcdRdIOF('O', 0, 5)));
                Assert.Equal("1001001001", Bits(conn.PcdRdIOF('I', 0, 10)));

                conn.PcdWrClock(new PcdClock { WeekOfYear = 9, DayOfWeek = 4, Year = 2024, Month = 2, Day = 29, Hour = 13, Minute = 14, Second = 15 });
                PcdClock clock = conn.PcdRdClock();
                Assert.Equal(new short[] { 9, 4, 2024, 2, 29, 13, 14, 15 },
                    new[] { clock.WeekOfYear, clock.DayOfWeek, clock.Year, clock.Month, clock.Day, clock.Hour, clock.Minute, clock.Second });

                conn.PcdWrTextChar(0, 6, System.Text.Encoding.ASCII.GetBytes("WORLD"));
                Assert.Equal("Hello WORLD", System.Text.Encoding.ASCII.GetString(conn.PcdRdTextChar(0, 0, 11)));
                conn.PcdWrDBItem(0, 1, new[] { 11, 22 });
                Assert.Equal(new[] { 100, 11, 22, 400 }, conn.PcdRdDBItem(0, 0, 4));
                Assert.Equal(new[] { 0x48, 0x300 }, conn.PcdRdBlockSize('C', 1, 2));

                Assert.Equal(PCDStatus.Halt, conn.PcdRdStatus(0));
                Assert.Equal("TEST 1.0 ", conn.PcdRdVersion());
                Assert.Throws<PcdException>(() => conn.PcdRdStatus(8));
                Assert.Equal(PCDStatus.Halt, conn.EndPcdRdStatus(conn.BeginPcdRdStatus(0, null, null)));
                Assert.Throws<PcdException>(() => conn.EndPcdRdStatus(conn.BeginPcdRdStatus(8, null, null)));
                conn.PcdComClose(0);
            }
            finally
            {
                client.Close();
            }
        }

        static string Bits(BitArray bits) => string.Concat(bits.Cast<bool>().Select(b => b ? '1' : '0'));

        [Fact]
        public void ANakBecomesAPcdExceptionAndAnUnusableLinkAnError()
        {
            SBMasterLocalClient client = rig.Server.GetLocalClient();
            try
            {
                SBMasterConnection conn = rig.Open(client, SlaveLink());
                PcdException nak = Assert.Throws<PcdException>(() => conn.PcdWrRTC('R', 99, new[] { 1, 2 }));
                Assert.Equal(ErrorCode.PCD_NAK, nak.ErrorCode);
                Assert.Equal(new[] { 98, 99 }, conn.PcdRdRTC('R', 98, 2));
                conn.PcdComClose(0);

                // an address the plug-in can't send to: an error, not an answer
                SBMasterConnection bad = rig.Open(client, MasterRig.Link("no.such.address", rig.Slave.UdpPort, 10));
                Assert.Throws<PcdException>(() => bad.PcdRdVersion());
                bad.PcdComClose(0);
            }
            finally
            {
                client.Close();
            }
        }

        [Fact]
        public void NoAnswerGivesTheRetriesThenAnError()
        {
            SBMasterLocalClient client = rig.Server.GetLocalClient();
            using (UdpClient silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                try
                {
                    int port = ((IPEndPoint)silent.Client.LocalEndPoint).Port;
                    SBMasterConnection conn = rig.Open(client, MasterRig.Link("127.0.0.1", port, 10, 300, 3));
                    PcdException ex = Assert.Throws<PcdException>(() => conn.PcdRdVersion());
                    Assert.Equal(ErrorCode.BadProtocol, ex.ErrorCode);
                    int[] sequences = Received(silent, 3);
                    Assert.True(sequences.Distinct().Count() == 1, string.Join(",", sequences));

                    // F_NORETRY: one try, and the next request has the next sequence number
                    RequestFlags flags = Globals.m_RF;
                    Globals.m_RF = RequestFlags.F_NORETRY;
                    try
                    {
                        Assert.Throws<PcdException>(() => conn.PcdRdVersion());
                        Assert.Throws<PcdException>(() => conn.PcdRdVersion());
                    }
                    finally
                    {
                        Globals.m_RF = flags;
                    }
                    int[] next = Received(silent, 2);
                    Assert.Equal(new[] { sequences[0] + 1, sequences[0] + 2 }, next);
                    conn.PcdComClose(0);
                }
                finally
                {
                    client.Close();
                }
                silent.Client.ReceiveTimeout = 500;
                IPEndPoint from = null;
                Assert.Throws<SocketException>(() => silent.Receive(ref from));
            }
        }

        /// <summary>The sequence numbers of the next n frames a socket gets.</summary>
        static int[] Received(UdpClient udp, int n)
        {
            udp.Client.ReceiveTimeout = 5000;
            IPEndPoint from = null;
            return Enumerable.Range(0, n).Select(i => { byte[] f = udp.Receive(ref from); return (f[6] << 8) | f[7]; }).ToArray();
        }

        [Fact]
        public void WebServerPacketComesBackWithItsVariableLength()
        {
            // the project's slave serves no web-server telegram: a loopback controller answers it here
            using (UdpClient pcd = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                string telegram = null;
                Thread answer = new Thread(() =>
                {
                    pcd.Client.ReceiveTimeout = 10000;
                    IPEndPoint from = null;
                    byte[] req;
                    try { req = pcd.Receive(ref from); }
                    catch (SocketException) { return; }
                    telegram = BitConverter.ToString(req, 10, req.Length - 12);
                    byte[] data = { 5, 9, 3, 0x41, 0x42, 0x43 }; // length, AID, packet, "ABC"
                    byte[] reply = new byte[] { 0, 0, 0, (byte)(11 + data.Length), 0, 0, req[6], req[7], 1 }.Concat(data).Concat(new byte[2]).ToArray();
                    ushort crc = PlgGlobals.SCCrcCalc(0, reply, 0, reply.Length - 2);
                    reply[reply.Length - 2] = (byte)(crc >> 8);
                    reply[reply.Length - 1] = (byte)crc;
                    pcd.Send(reply, reply.Length, from);
                });
                answer.Start();
                SBMasterLocalClient client = rig.Server.GetLocalClient();
                try
                {
                    SBMasterConnection conn = rig.Open(client, MasterRig.Link("127.0.0.1", ((IPEndPoint)pcd.Client.LocalEndPoint).Port, 10));
                    int aid, pack;
                    byte[] result = conn.PcdWebServer(5, 2, new byte[] { 0x61, 0x62, 0x63 }, out aid, out pack);
                    Assert.True(answer.Join(10000));
                    Assert.Equal("AF-04-05-02-61-62-63", telegram);
                    Assert.Equal(new object[] { 9, 3, "ABC" }, new object[] { aid, pack, System.Text.Encoding.ASCII.GetString(result) });
                    conn.PcdComClose(0);
                }
                finally
                {
                    client.Close();
                }
            }
        }
    }

    /// <summary>
    /// Remote access: the master server and the slave driver in the runtime (CALLARELFF.exe), an
    /// application's connection through SBMasterProxyClient to the server's TCP listener.
    /// </summary>
    public class SBMasterRuntimeTests
    {
        static readonly string[] FILES = { "ElveRoCALLARELNorviLix.dll", "ElveRoCALLARELSBMasterUtils.dll", "ElveRoCALLARELSBMasterPluginUtil.dll",
            "ElveRoCALLARELSBSlaveDrv.dll", "ElveRoCALLARELSBSlaveUtils.dll", "ElveRoCALLARELSBSlavePluginUtil.dll" };

        [Fact]
        public void ARemoteClientRunsTheCallsThroughTheServersListener()
        {
            using (Runtime rt = new Runtime())
            {
                foreach (string f in FILES)
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(rt.Dir, f));
                foreach (Type plugin in new[] { typeof(CSCUdpPlugin), typeof(UdpPlugin) })
                {
                    string dir = Path.Combine(rt.Dir, plugin == typeof(UdpPlugin) ? "SBSlave Plugins" : "SBMaster Plugins");
                    Directory.CreateDirectory(dir);
                    File.Copy(plugin.Assembly.Location, Path.Combine(dir, Path.GetFileName(plugin.Assembly.Location)));
                }
                int serverPort = Slave.FreePort(SocketType.Stream, ProtocolType.Tcp), driverPort = Slave.FreePort(SocketType.Stream, ProtocolType.Tcp);
                rt.WriteSettings("<component id=\"ElveRo.CALLAREL.SBSlaveDrv\"><sbSlave_drv_settings DriverIpAddress=\"127.0.0.1\" DriverPort=\"" + driverPort + "\"/></component>"
                    + "<component id=\"ElveRo.CALLAREL.SBMasterServer\"><sbMaster_drv_settings DriverIpAddress=\"127.0.0.1\" DriverPort=\"" + serverPort + "\"/></component>");
                rt.StartAndWait("--configFile=" + rt.SettingsFile + " --httpPort=" + rt.HttpPort);
                Slave.WaitListening(driverPort);
                Slave.WaitListening(serverPort);

                using (Slave slave = new Slave(driverPort))
                {
                    SBMasterProxyClient client = new SBMasterProxyClient(new IPEndPoint(IPAddress.Loopback, serverPort), new LoggerProxy());
                    try
                    {
                        SBMasterConnection conn = client.GetConnection();
                        conn.TransactionTimeout = 10000;
                        conn.PcdComOpen(MasterRig.Link("127.0.0.1", slave.UdpPort, 10), 0);
                        conn.PcdWrRTC('R', 10, Enumerable.Range(1, 40).ToArray());
                        Assert.Equal(Enumerable.Range(1, 40), conn.PcdRdRTC('R', 10, 40));
                        Assert.Equal("TEST 1.0 ", conn.PcdRdVersion());
                        Assert.Equal(ErrorCode.PCD_NAK, Assert.Throws<PcdException>(() => conn.PcdWrDBItem(0, 3, new[] { 1, 2 })).ErrorCode);
                        conn.PcdComClose(0);
                    }
                    finally
                    {
                        client.Close();
                    }
                }
            }
        }
    }
}
