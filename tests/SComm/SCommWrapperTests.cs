using System;
using System.IO;
using System.Linq;
using System.Text;
using ElveRo.SCommWrapper;
using Xunit;

namespace ElveRo.Tests.SComm
{
    /// <summary>024 CSComm over the native SComm stand-in built beside the tests (one simulated controller per process).</summary>
    public class SCommWrapperTests : IDisposable
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        readonly ISComm api = CSComm.CreateObject(Folder);
        uint conn;

        public SCommWrapperTests()
        {
            tagPCDOPENDATA od = new tagPCDOPENDATA { Reserved = new byte[70], Channel = "PGU" };
            api.PcdConnectChannel(ref conn, ref od, 0, IntPtr.Zero);
            Assert.True(od.bConnected);
        }

        public void Dispose()
        {
            try { api.PcdComClose(conn, 0, IntPtr.Zero); } catch (SCommErrorException) { }
        }

        [Fact]
        public void Connection_ListsChannelsAndClosedHandleIsRefused()
        {
            Assert.NotEqual(0u, conn);
            Assert.EndsWith("SCommDll52.dll", ((CSComm)api)[0]);
            string ini = Path.GetTempFileName();
            try
            {
                File.WriteAllText(ini, "[PGU]\nPort=0\n; comment\n  [TCP 5]\nPort=5\n");
                byte[] list = new byte[64];
                api.PcdGetChannelList(ini, ref list[0], (uint)list.Length);
                Assert.Equal("PGU\0TCP 5\0\0", Encoding.ASCII.GetString(list, 0, 11));
                byte[] small = new byte[5];
                var full = Assert.Throws<SCommErrorException>(() => api.PcdGetChannelList(ini, ref small[0], (uint)small.Length));
                Assert.Equal(enumComStatus.PCD_OVRFLOW, full.Code);
            }
            finally { File.Delete(ini); }

            api.PcdComClose(conn, 0, IntPtr.Zero);
            var x = Assert.Throws<SCommErrorException>(() => api.PcdRdStatus(conn, 0));
            Assert.Equal(enumComStatus.PCD_NOTOPEN, x.Code);
            Assert.Equal("PcdRdStatus: Connection not open", x.ToString());
        }

        [Fact]
        public void ControllerData_WrittenValuesReadBack()
        {
            api.PcdWrRTC(conn, 'R', 2000, new[] { 7, -8, 9 });
            Assert.Equal(new[] { 7, -8, 9, 0 }, api.PcdRdRTC(conn, 'R', 2000, 4).Select(v => (int)v));
            api.PcdWrRTC(conn, 'C', 1599, new[] { 42 });
            Assert.Equal(42u, api.PcdRdRTC(conn, 'C', 1599, 1)[0]);
            Assert.Equal(enumComStatus.PCD_BADPARM, Assert.Throws<SCommErrorException>(() => api.PcdRdRTC(conn, 'T', 1599, 2)).Code);

            api.PcdWrOF(conn, 'O', 300, 3, "101");
            Assert.Equal("01010", api.PcdRdIOF(conn, 'I', 299, 5));
            api.PcdWrOF(conn, 'F', 300, 2, "11");
            Assert.Equal("0110", api.PcdRdIOF(conn, 'F', 299, 4));
            Assert.Equal(enumComStatus.PCD_BADPARM, Assert.Throws<SCommErrorException>(() => api.PcdWrOF(conn, 'I', 0, 1, "1")).Code);

            tagPCDCLOCK clock = new tagPCDCLOCK();
            clock.DateTime = new tagDateTime { Year = 2031, Month = 12, Day = 31, Hour = 23, Minute = 59, Second = 0 };
            api.PcdWrClock(conn, ref clock);
            tagPCDCLOCK read = api.PcdRdClock(conn);
            Assert.Equal(new ushort[] { 2031, 12, 31, 23, 59 }, new[] { read.DateTime.Year, read.DateTime.Month, read.DateTime.Day, read.DateTime.Hour, read.DateTime.Minute });
            Assert.Equal(3, read.DayOfWeek);
            clock.DateTime.Month = 13;
            Assert.Throws<SCommErrorException>(() => api.PcdWrClock(conn, ref clock));

            api.PcdMakeText(conn, 200, 8);
            api.PcdWrTextChar(conn, 200, 2, 3, "abc");
            uint length = 20;
            StringBuilder text = new StringBuilder(20);
            api.PcdRdTextChar(conn, 200, 1, ref length, text);
            Assert.Equal(" abc   ", text.ToString());
            Assert.Equal(7u, length);
            Assert.Equal(enumComStatus.PCD_NOTDEF, Assert.Throws<SCommErrorException>(() => api.PcdRdTextChar(conn, 201, 0, ref length, text)).Code);

            int[] items = { 10, 20 };
            api.PcdWrDBItem(conn, 300, 3, 2, ref items[0]);
            uint count = 10;
            uint[] db = new uint[10];
            api.PcdRdDBItem(conn, 300, 2, ref count, ref db[0]);
            Assert.Equal(3u, count);
            Assert.Equal(new uint[] { 0, 10, 20 }, db.Take(3));
            uint[] sizes = new uint[2];
            api.PcdRdBlockSize(conn, (uint)enumPcdBlockType.PCD_BLOCK_DB, 300, 2, ref sizes[0]);
            Assert.Equal(new uint[] { 5, 0 }, sizes);

            api.PcdWRBData(conn, (uint)enumPCDBLOCKRWTYPES.PCDBLOCK_DBX, 3, 0, 5, "hello", 0, null);
            uint size = 0, crc = 0;
            api.PcdBDataSize(conn, (uint)enumPCDBLOCKRWTYPES.PCDBLOCK_DBX, 3, ref size, ref crc);
            Assert.Equal(5u, size);
            Assert.Equal(0x3610A686u, crc);
            byte[] data = new byte[8];
            uint got = 8;
            api.PcdRDBData(conn, (uint)enumPCDBLOCKRWTYPES.PCDBLOCK_DBX, 3, 1, ref got, ref data[0], 0, null);
            Assert.Equal("ello", Encoding.ASCII.GetString(data, 0, (int)got));
            api.PcdBDataDelete(conn, (uint)enumPCDBLOCKRWTYPES.PCDBLOCK_DBX, 3, 0, null);
            Assert.Equal(enumComStatus.PCD_NOTDEF, Assert.Throws<SCommErrorException>(() => api.PcdBDataSize(conn, (uint)enumPCDBLOCKRWTYPES.PCDBLOCK_DBX, 3, ref size, ref crc)).Code);
        }

        [Fact]
        public void StatusVersionAndDiagnostics()
        {
            api.PcdStop(conn, 2);
            Assert.Equal((uint)enumPCDStatus.PCD_STOP, api.PcdRdStatus(conn, 2));
            api.PcdRun(conn, 2);
            Assert.Equal((uint)enumPCDStatus.PCD_RUN, api.PcdRdStatus(conn, 2));
            Assert.Equal("SIM 1.00", api.PcdRdVersion(conn));
            Assert.Throws<SCommErrorException>(() => api.PcdRdStatus(conn, 7));
            uint errors = 0, requests = 0;
            api.PcdGetDiagnostics(conn, 1, 0, "", ref errors);
            api.PcdGetDiagnostics(conn, 0, 0, "", ref requests);
            Assert.Equal(1u, errors);
            Assert.Equal(6u, requests);
            Assert.Equal("Differences found", api.PcdMessage((uint)enumComStatus.PCD_DIFF));
        }

        [Fact]
        public void Program_DownloadUploadAndCompare()
        {
            string image = Path.GetTempFileName(), other = Path.GetTempFileName(), uploaded = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(image, new byte[] { 1, 2, 0, 255, 9 });
                File.WriteAllBytes(other, new byte[] { 1, 2, 0, 255, 8 });
                api.PcdRun(conn, 3);
                Assert.Equal(enumComStatus.PCD_RUNNING, Assert.Throws<SCommErrorException>(
                    () => api.PcdDownload(conn, image, 3, (uint)enumPcdDownLoadFlags.PCD_NOSTOP, IntPtr.Zero)).Code);
                api.PcdDownload(conn, image, 3, (uint)(enumPcdDownLoadFlags.PCD_ALLSEGS | enumPcdDownLoadFlags.PCD_NORUN), IntPtr.Zero);
                Assert.Equal((uint)enumPCDStatus.PCD_STOP, api.PcdRdStatus(conn, 3));
                api.PcdCompare(conn, 3, image);
                Assert.Equal(enumComStatus.PCD_DIFF, Assert.Throws<SCommErrorException>(() => api.PcdCompare(conn, 3, other)).Code);
                api.PcdUpload(conn, 3, uploaded, 0, IntPtr.Zero);
                Assert.Equal(File.ReadAllBytes(image), File.ReadAllBytes(uploaded));
                Assert.Equal(enumComStatus.PCD_NOTPROG, Assert.Throws<SCommErrorException>(() => api.PcdUpload(conn, 4, uploaded, 0, IntPtr.Zero)).Code);
            }
            finally { File.Delete(image); File.Delete(other); File.Delete(uploaded); }
        }

        [Fact]
        public void MissingFunction_GivesFunctionNotFound()
        {
            var x = Assert.Throws<FunctionNotFoundException>(() => api.PcdFlashErase(conn, 0));
            Assert.Equal("Function PcdFlashErase not found in " + Path.Combine(Folder, "SCommDll52.dll"), x.Message);
            Assert.Null(CSComm.CreateObject(Path.GetTempPath()));
        }
    }
}
