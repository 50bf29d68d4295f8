using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.SCommDLL;
using ElveRo.CALLAREL.SCommUtil;
using ElveRo.CALLAREL.SCommUtil.Exceptions;
using Xunit;

namespace ElveRo.Tests.SComm
{
    /// <summary>One SCommClient on the test folder: it finds 023 SCommNative there, which compiles its P/Invoke class
    /// against the native stand-in SCommDll52.dll built beside the tests.</summary>
    public class SCommClientFixture
    {
        public readonly SCommClient Client = new SCommClient(AppDomain.CurrentDomain.BaseDirectory, new LoggerProxy());
    }

    public class SCommClientTests : IClassFixture<SCommClientFixture>, IDisposable
    {
        readonly SCommConnection conn;

        public SCommClientTests(SCommClientFixture fixture)
        {
            Assert.Equal("ElveRo.CALLAREL.SCommNative.SCommNativeClient", fixture.Client.SCommNativeClient.GetType().FullName);
            conn = fixture.Client.GetConnection();
            SCommPcdOpenData od = new SCommPcdOpenData { Channel = "PGU" };
            conn.PcdConnectChannel(ref od, 0, IntPtr.Zero);
            Assert.True(od.bConnected);
        }

        public void Dispose()
        {
            if (conn.Connected)
                conn.PcdComClose(0, IntPtr.Zero);
        }

        [Fact]
        public void Connection_CloseReopenAndClosedErrors()
        {
            Assert.True(conn.Connected);
            SCommPcdOpenData od = new SCommPcdOpenData();
            Assert.Contains("Connection already open", Assert.Throws<SCommException>(() => conn.PcdComOpen(ref od, 0, IntPtr.Zero)).Message);
            conn.PcdComClose(0, IntPtr.Zero);
            Assert.False(conn.Connected);

            var x = Assert.Throws<SCommException>(() => conn.PcdRdRTC('R', 0, 1));
            Assert.Equal("PcdRdRTC", x.Function);
            Assert.Equal(SCommComStatus.ComNoError, x.Status);
            Assert.Contains("Connection closed", x.Message);
            Assert.Throws<SCommException>(() => conn.PcdComClose(0, IntPtr.Zero));

            conn.PcdComOpen(ref od, 0, IntPtr.Zero);
            Assert.True(od.bPortOpen);
            Assert.NotEqual(0, conn.PcdConn);
            Assert.Equal(SCommPCDStatus.PCD_RUN, conn.PcdRdStatus(0));
        }

        [Fact]
        public void RegistersTimersCounters_WriteAndReadBack()
        {
            conn.PcdWrRTC('R', 3000, new[] { 1, -2, int.MaxValue });
            Assert.Equal(new[] { 0, 1, -2, int.MaxValue }, conn.PcdRdRTC('R', 2999, 4));
            conn.PcdWrRTC('T', 10, new[] { 250 });
            conn.PcdWrRTC('C', 10, new[] { 3 });
            Assert.Equal(new[] { 250 }, conn.PcdRdRTC('T', 10, 1));
            Assert.Equal(new[] { 3 }, conn.PcdRdRTC('C', 10, 1));
            var x = Assert.Throws<SCommException>(() => conn.PcdRdRTC('C', 1600, 1));
            Assert.Equal(SCommComStatus.PCD_BADPARM, x.Status);

            IAsyncResult pending = conn.BeginPcdRdRTC('R', 3000, 2, null, null);
            Assert.Equal(new[] { 1, -2 }, conn.EndPcdRdRTC(pending));
        }

        [Fact]
        public void InputsOutputsFlags_WriteAndReadBack()
        {
            conn.PcdWrOF('O', 64, new BitArray(new[] { true, false, true, true }));
            Assert.Equal(new[] { false, true, false, true, true, false }, conn.PcdRdIOF('I', 63, 6).Cast<bool>());
            conn.PcdWrOF('F', 500, new BitArray(new[] { true, true }));
            Assert.Equal(new[] { true, true, false }, conn.PcdRdIOF('F', 500, 3).Cast<bool>());
            Assert.Equal(SCommComStatus.PCD_BADPARM, Assert.Throws<SCommException>(() => conn.PcdWrOF('I', 0, new BitArray(1))).Status);
        }

        [Fact]
        public void Clock_SetAndRead()
        {
            conn.PcdWrClock(new SCommPcdClock { Year = 2032, Month = 2, Day = 29, Hour = 8, Minute = 15, Second = 0 });
            SCommPcdClock c = conn.PcdRdClock();
            Assert.Equal(new ushort[] { 2032, 2, 29, 8, 15 }, new[] { c.Year, c.Month, c.Day, c.Hour, c.Minute });
            Assert.Equal(7, c.DayOfWeek);
            Assert.Equal(9, c.WeekOfYear);
        }

        [Fact]
        public void TextsDBItemsAndBlockSizes()
        {
            conn.PcdWrTextChar(700, 0, Encoding.ASCII.GetBytes("ABCDEF"));
            conn.PcdWrTextChar(700, 2, Encoding.ASCII.GetBytes("xy"));
            Assert.Equal("BxyE", Encoding.ASCII.GetString(conn.PcdRdTextChar(700, 1, 4)));
            Assert.Equal("EF", Encoding.ASCII.GetString(conn.PcdRdTextChar(700, 4, 10)));
            Assert.Equal(SCommComStatus.PCD_NOTDEF, Assert.Throws<SCommException>(() => conn.PcdRdTextChar(701, 0, 1)).Status);
            // bytes above 127 in a text come back unchanged
            conn.PcdWrTextChar(700, 3, new byte[] { 0x41, 0xE9, 0x42 });
            Assert.Equal(new byte[] { 0x41, 0xE9, 0x42 }, conn.PcdRdTextChar(700, 3, 3));

            conn.PcdWrDBItem(700, 1, new[] { 5, -6 });
            Assert.Equal(new[] { 0, 5, -6 }, conn.PcdRdDBItem(700, 0, 3));
            Assert.Equal(new[] { 6, 0 }, conn.PcdRdBlockSize('X', 700, 2));
            Assert.Equal(new[] { 3 }, conn.PcdRdBlockSize('D', 700, 1));
        }

        [Fact]
        public void Version()
        {
            Assert.Equal("SIM 1.00", conn.PcdRdVersion());
        }

        [Fact]
        public void WebServer_PacketExchange()
        {
            byte[] request = Encoding.ASCII.GetBytes("GET /index.html HTTP/1.0\r\n\r\n");
            var answer = new MemoryStream();
            int aid, packN = -1, pack = 0;
            for (byte[] data = conn.PcdWebServer(9, 0, request, out aid, out packN); data.Length > 0;
                 data = conn.PcdWebServer(9, ++pack, null, out aid, out packN))
            {
                Assert.Equal(pack, packN);
                Assert.Equal(9, aid);
                answer.Write(data, 0, data.Length);
            }
            byte[] page = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www", "index.html"));
            Assert.True(pack > 1);
            Assert.Equal("HTTP/1.0 200 OK\r\nContent-Length: " + page.Length + "\r\n\r\n" + Encoding.ASCII.GetString(page),
                Encoding.ASCII.GetString(answer.ToArray()));
            Assert.Equal(SCommComStatus.PCD_BLKSEQ, Assert.Throws<SCommException>(() => conn.PcdWebServer(9, 5, null, out aid, out packN)).Status);
        }
    }

    /// <summary>Clients of their own: unloading the stand-in's driver closes every connection, so this stays apart from the shared fixture.</summary>
    public class SCommClientUnloadTests
    {
        [Fact]
        public void FolderWithoutTheDriver_ConstructorThrows()
        {
            string folder = Path.Combine(Path.GetTempPath(), "scomm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Assert.Throws<SCommException>(() => new SCommClient(folder, new LoggerProxy()));
        }

        [Fact]
        public void UnloadDrv_NextConnectionLoadsTheDriverAgain()
        {
            SCommClient client = new SCommClient(AppDomain.CurrentDomain.BaseDirectory, new LoggerProxy());
            client.UnloadDrv(false);
            // after an unload the driver is loaded again from the client's own folder, and the connection works
            SCommConnection conn = client.GetConnection();
            Assert.NotNull(conn);
            SCommPcdOpenData od = new SCommPcdOpenData { Channel = "PGU" };
            conn.PcdConnectChannel(ref od, 0, IntPtr.Zero);
            Assert.True(od.bConnected);
            Assert.Equal(SCommPCDStatus.PCD_RUN, conn.PcdRdStatus(0));
            conn.PcdComClose(0, IntPtr.Zero);
            client.UnloadDrv(true);
        }
    }
}
