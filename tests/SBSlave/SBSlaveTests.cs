using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ElveRo.CALLAREL.ExternalCore.Loader;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.SBSlaveDll;
using ElveRo.CALLAREL.SBSlaveDrv;
using ElveRo.CALLAREL.SBSlave_UdpPlugin;
using ElveRo.CALLAREL.SBSlaveUtils;
using ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm;
using Xunit;

namespace ElveRo.Tests.SBSlave
{
    /// <summary>
    /// The S-Bus slave as the runtime joins it: the driver component started with a loader, the UDP
    /// plug-in found in "SBSlave Plugins", a client (008) that opened station 10 with handlers over
    /// the values below, and a UDP master on loopback. Ports are free ones, set in a settings file.
    /// </summary>
    public sealed class SlaveRig : IDisposable
    {
        public readonly int UdpPort;
        readonly string configFile = Path.Combine(Path.GetTempPath(), "sbslave-" + Guid.NewGuid().ToString("N") + ".xml");
        readonly RemoteLoader loader;
        readonly SBSlaveDrv driver = new SBSlaveDrv();
        public readonly SBSlaveClient Client;
        public readonly SBSlaveConnection Conn;

        public PcdClock Clock = new PcdClock { WeekOfYear = 24, DayOfWeek = 3, Year = 2025, Month = 6, Day = 15, Hour = 12, Minute = 30, Second = 0 };
        public int[] Registers = Enumerable.Range(0, 64).ToArray();
        public int[] Timers = Enumerable.Range(1000, 64).ToArray();
        public int[] Counters = Enumerable.Range(2000, 64).ToArray();
        public BitArray Flags = new BitArray(64), Outputs = new BitArray(64), Inputs = new BitArray(Enumerable.Range(0, 64).Select(i => i % 3 == 0).ToArray());
        public string Text0 = "Hello S-Bus";
        public int[] Db0 = { 100, 200, 300, 400 };
        public int[] BlockSizes = { 0x120, 0x48, 0x300 };

        public SlaveRig()
        {
            ElveRo.Tests.SBMaster.MasterRig.CopyPlugin(typeof(UdpPlugin), "SBSlave Plugins");

            int driverPort = FreePort(SocketType.Stream, ProtocolType.Tcp);
            UdpPort = FreePort(SocketType.Dgram, ProtocolType.Udp);
            File.WriteAllText(configFile,
                "<scssettings version=\"1.0\"><components>" +
                "<component id=\"ElveRo.CALLAREL.SBSlaveDrv\"><sbSlave_drv_settings DriverIpAddress=\"127.0.0.1\" DriverPort=\"" + driverPort + "\" PluginPath=\"SBSlave Plugins\" /></component>" +
                "<component id=\"ElveRo.CALLAREL.SBSlaveDll\"><sbSlave_dll_settings DriverIpAddress=\"127.0.0.1\" DriverPort=\"" + driverPort + "\" /></component>" +
                "</components></scssettings>");
            string[] args = { "--configFile=" + configFile };

            loader = new RemoteLoader(args);
            loader.Start();
            driver.Start(loader);
            for (int i = 0; i < 50 && !Listening(driverPort); i++)
                Thread.Sleep(100);

            Client = new SBSlaveClient(args);
            Conn = Open(10, true);
        }

        static int FreePort(SocketType type, ProtocolType protocol)
        {
            using (Socket s = new Socket(AddressFamily.InterNetwork, type, protocol))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        static bool Listening(int port)
        {
            try { using (TcpClient c = new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        /// <summary>Opens a station through a new connection of the client, with or without handlers.</summary>
        public SBSlaveConnection Open(int station, bool handlers)
        {
            SBSlaveConnection conn = Client.GetConnection();
            conn.TransactionTimeout = 5000;
            if (handlers)
                SetHandlers(conn);
            PcdOpenData open = new PcdOpenData();
            open.InitTcpIp("127.0.0.1", UdpPort, new[] { station });
            open.NoResponseTimeout = 2000;
            conn.PcdComOpen(open, 0);
            return conn;
        }

        void SetHandlers(SBSlaveConnection conn)
        {
            conn.OnPcdRdClock = () => Clock;
            conn.OnPcdWrClock = c => Clock = c;
            conn.OnPcdRdStatus = cpu => (byte)'R';
            conn.OnPcdRdVersion = () => "TEST 1.0";
            conn.OnPcdRdSBusStationNumber = address => address;
            conn.OnPcdRdRTC = (type, address, n) => Media(type).Skip(address).Take(n).ToArray();
            conn.OnPcdWrRTC = (type, address, values) => values.CopyTo(Media(type), address);
            conn.OnPcdRdIOF = (type, address, n) => new BitArray(Enumerable.Range(address, n).Select(i => Bits(type)[i]).ToArray());
            conn.OnPcdWrOF = (type, address, values) => { for (int i = 0; i < values.Count; i++) Bits(type)[address + i] = values[i]; };
            conn.OnPcdRdTextChar = (text, offset, n) => Text0.Substring(offset, n);
            conn.OnPcdWrTextChar = (text, offset, chars) => Text0 = Text0.Substring(0, offset) + chars + Text0.Substring(offset + chars.Length);
            conn.OnPcdRdDBItem = (db, offset, n) => Db0.Skip(offset).Take(n).ToArray();
            conn.OnPcdWrDBItem = (db, offset, items) => items.CopyTo(Db0, offset);
            conn.OnPcdRdBlockSize = (type, block, n) => BlockSizes.Skip(block).Take(n).ToArray();
            conn.OnPcdRdBlockAddress = (type, block, n) => Enumerable.Range(block, n).Select(b => BlockSizes.Take(b).Sum()).ToArray();
        }

        int[] Media(char type) => type == 'R' ? Registers : type == 'T' ? Timers : Counters;
        BitArray Bits(char type) => type == 'F' ? Flags : type == 'I' ? Inputs : Outputs;

        public void Dispose()
        {
            try { Conn.PcdComClose(0); } catch (PcdException) { }
            Client.Dispose();
            Assert.True(Task.Run(() => driver.Stop()).Wait(15000), "driver did not stop");
            loader.Stop();
            File.Delete(configFile);
        }
    }

    /// <summary>A loopback Ether-S-Bus master: frames, CRC (0x1021, high byte first) and replies written here on their own.</summary>
    static class Master
    {
        static ushort sequence;

        public static byte[] Frame(int station, string hex)
        {
            byte[] telegram = Hex(hex);
            byte[] frame = new byte[12 + telegram.Length];
            Put(frame, 0, frame.Length, 4);
            frame[4] = 1;
            Put(frame, 6, ++sequence, 2);
            frame[9] = (byte)station;
            telegram.CopyTo(frame, 10);
            Put(frame, frame.Length - 2, Crc(frame, frame.Length - 2), 2);
            return frame;
        }

        /// <summary>Sends a frame and returns the reply (attribute byte and data, checked), or null when none comes.</summary>
        public static string Send(int port, byte[] frame, int timeout = 3000)
        {
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                udp.Client.ReceiveTimeout = timeout;
                udp.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, port));
                byte[] reply;
                try
                {
                    IPEndPoint from = null;
                    reply = udp.Receive(ref from);
                }
                catch (SocketException)
                {
                    return null;
                }
                Assert.Equal(reply.Length, Get(reply, 0, 4));
                Assert.Equal(Get(frame, 6, 2), Get(reply, 6, 2));
                Assert.Equal(0, Crc(reply, reply.Length));
                return BitConverter.ToString(reply, 8, reply.Length - 10).Replace("-", " ");
            }
        }

        public static string Ask(int port, int station, string hex, int timeout = 3000) => Send(port, Frame(station, hex), timeout);

        static byte[] Hex(string hex)
        {
            hex = hex.Replace(" ", "");
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }

        static void Put(byte[] b, int offset, int value, int size)
        {
            for (int i = size - 1; i >= 0; i--, value >>= 8)
                b[offset + i] = (byte)value;
        }

        static int Get(byte[] b, int offset, int size)
        {
            int value = 0;
            for (int i = 0; i < size; i++)
                value = (value << 8) | b[offset + i];
            return value;
        }

        static int Crc(byte[] b, int length)
        {
            int crc = 0;
            for (int i = 0; i < length; i++)
            {
                crc ^= b[i] << 8;
                for (int k = 0; k < 8; k++)
                    crc = ((crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1) & 0xFFFF;
            }
            return crc;
        }
    }

    [CollectionDefinition("SBSlave")]
    public class SBSlaveCollection : ICollectionFixture<SlaveRig> { }

    [Collection("SBSlave")]
    public class SBSlaveTests
    {
        const string ACK = "02 00 00", NAK = "02 00 01", NAK_REDUCED = "02 00 03";
        readonly SlaveRig rig;

        public SBSlaveTests(SlaveRig rig)
        {
            this.rig = rig;
        }

        [Fact]
        public void OpenGivesAConnectionCloseReleasesItAndASecondOpenOfAStationIsRefused()
        {
            Assert.NotEqual(0, rig.Conn.PcdConn);

            SBSlaveConnection conn = rig.Open(20, true);
            Assert.NotEqual(0, conn.PcdConn);
            Assert.NotEqual(rig.Conn.PcdConn, conn.PcdConn);
            Assert.Equal("01 14", Master.Ask(rig.UdpPort, 20, "1D"));

            PcdException refused = Assert.Throws<PcdException>(() => rig.Open(20, true));
            Assert.Equal(ErrorCode.PCD_ALREADYOPEN, refused.ErrorCode);

            conn.PcdComClose(0);
            Assert.Equal(0, conn.PcdConn);
            Assert.Null(Master.Ask(rig.UdpPort, 20, "1D", 500));
            rig.Open(20, false).PcdComClose(0);
            Assert.Equal("01 0A", Master.Ask(rig.UdpPort, 10, "1D"));
        }

        [Fact]
        public void EachTelegramKindIsAnsweredFromTheClientsValues()
        {
            string[,] exchanges =
            {
                { "04", "01 24 03 25 06 15 12 30 00" },
                { "0C 01 02 24 01 02 03 04 05", ACK },
                { "04", "01 01 02 24 01 02 03 04 05" },
                { "14", "01 52" },
                { "20", "01 54 45 53 54 20 31 2E 30 20" },
                { "1D", "01 0A" },
                { "06 01 0002", "01 00 00 00 02 00 00 00 03" },
                { "07 00 0005", "01 00 00 03 ED" },
                { "00 00 0002", "01 00 00 07 D2" },
                { "0E 09 0000 0000002A FFFFFFFF", ACK },
                { "06 01 0000", "01 00 00 00 2A FF FF FF FF" },
                { "0A 05 0001 00000063", ACK },
                { "00 00 0001", "01 00 00 00 63" },
                { "0F 05 0000 00000007", ACK },
                { "07 00 0000", "01 00 00 00 07" },
                { "02 0F 0000", "01 00 00" },
                { "03 0F 0000", "01 49 92" },
                { "05 07 0000", "01 00" },
                { "0B 03 0000 07 A5", ACK },
                { "02 0F 0000", "01 A5 00" },
                { "0D 03 0008 07 FF", ACK },
                { "05 0F 0000", "01 00 FF" },
                { "21 04 0000 0000", "01 48 65 6C 6C 6F" },
                { "25 06 0000 0006 41 42 43", ACK },
                { "21 08 0000 0000", "01 48 65 6C 6C 6F 20 41 42 43" },
                { "96 01 0000 0001", "01 00 00 00 C8 00 00 01 2C" },
                { "97 0B 0000 0002 00000011 00000022", ACK },
                { "96 01 0000 0002", "01 00 00 00 11 00 00 00 22" },
                { "9C 01 01 0000", "01 00 01 20 00 00 48" },
                { "9B 01 01 0001", "01 00 01 20 00 01 68" },
            };
            for (int i = 0; i < exchanges.GetLength(0); i++)
                Assert.Equal(exchanges[i, 0] + " -> " + exchanges[i, 1], exchanges[i, 0] + " -> " + Master.Ask(rig.UdpPort, 10, exchanges[i, 0]));
        }

        [Fact]
        public void UnknownCommandsWrongTelegramsAndMissingHandlersAreRefusedAndOtherStationsGetNoReply()
        {
            Assert.Equal(NAK_REDUCED, Master.Ask(rig.UdpPort, 10, "FF"));
            Assert.Equal(NAK, Master.Ask(rig.UdpPort, 10, "04 00"));
            Assert.Equal(NAK, Master.Ask(rig.UdpPort, 10, "06 20 0000"));
            Assert.Equal(NAK, Master.Ask(rig.UdpPort, 10, "21 0F 0000 0000"));
            // offset and address 0x8000 are past the rig's values, not item or register 0
            Assert.Equal(NAK, Master.Ask(rig.UdpPort, 10, "96 00 0000 8000"));
            Assert.Equal(NAK, Master.Ask(rig.UdpPort, 10, "06 00 8000"));

            SBSlaveConnection bare = rig.Open(30, false);
            Assert.Equal(NAK, Master.Ask(rig.UdpPort, 30, "04"));
            bare.PcdComClose(0);

            Assert.Null(Master.Ask(rig.UdpPort, 11, "04", 500));
            byte[] badCrc = Master.Frame(10, "04");
            badCrc[badCrc.Length - 1] ^= 1;
            Assert.Null(Master.Send(rig.UdpPort, badCrc, 500));
        }

        [Fact]
        public void TheDriverListsThePluginsOfItsFolderAndTheirPorts()
        {
            int[] plugins = null;
            new CRequestDecoderEx(SpecialCommand((short)SpecialCommands.SCMD_PLUGINS)).pop(ref plugins);
            Assert.Equal(new[] { (int)PCDPort.PCD_ETHER_SBUS }, plugins);

            int id = 0;
            int[] ports = { 0 };
            CRequestDecoderEx decoder = new CRequestDecoderEx(SpecialCommand((short)SpecialCommands.SCMD_PLUGIN_PORTS, (int)PCDPort.PCD_ETHER_SBUS));
            decoder.pop(ref id);
            decoder.pop(ref ports);
            Assert.Equal((int)PCDPort.PCD_ETHER_SBUS, id);
            Assert.Null(ports);

            PcdException unknown = Assert.Throws<PcdException>(() => SpecialCommand(7));
            Assert.Equal(ErrorCode.DRV_UNKNOWNSCMD, unknown.ErrorCode);
        }

        IRequest SpecialCommand(short command, params int[] arguments)
        {
            IRequest request = new CRequest(RequestType.SCMD, 0, RequestFlags.F_NONE, null);
            CRequestBuilderEx builder = new CRequestBuilderEx(request);
            builder.push(command);
            foreach (int argument in arguments)
                builder.push(argument);
            builder.update();
            return rig.Conn.SBSlaveClient.SendRequest(rig.Conn, request);
        }
    }
}
