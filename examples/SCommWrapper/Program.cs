// Example for 024 SCommWrapper: CSComm.CreateObject on a folder that holds SCommDll52.dll and SCommUsr52.dll (by
// default this program's folder, where the build puts the native stand-ins), then runs the commands of its command
// line in turn on one connection. A non-zero native status shows as SCommErrorException with PcdMessage's text, a
// function the DLL lacks as FunctionNotFoundException.
using System;
using System.Linq;
using System.Text;
using ElveRo.SCommWrapper;

class Program
{
    const string Usage = @"usage: SCommWrapper.exe [<dll folder> | -] command...
  (- : no folder given: CreateObject takes AppsDir from PG5Global.ini, or else the current folder)
  open | connect | close | channels:<ini file>
  rdrtc:<R|T|C>:<address>:<count>      wrrtc:<R|T|C>:<address>:<v1,v2,..>
  rdiof:<I|O|F>:<address>:<count>      wrof:<O|F>:<address>:<0101..>
  rdclock                               wrclock:<yyyy-MM-dd HH:mm:ss>
  mktext:<n>:<size>   wrtext:<n>:<offset>:<text>   rdtext:<n>:<offset>:<count>
  mkdb:<n>:<size>     wrdb:<n>:<item>:<v1,v2,..>   rddb:<n>:<item>:<count>
  blocksize:<X|D>:<n>:<count>  (sizes of texts X or DBs D)
  wrblock:<type>:<n>:<address>:<data>  rdblock:<type>:<n>:<address>:<size>  blockinfo:<type>:<n>  delblock:<type>:<n>
  status | run | stop | version | diag
  download:<cpu>:<file>   upload:<cpu>:<file>   compare:<cpu>:<file>
  web:<path>   message:<status>   flasherase";

    static ISComm api;
    static CSComm csapi;
    static uint conn;

    static int Main(string[] args)
    {
        if (args.Length == 0) { Console.WriteLine(Usage); return 2; }
        int first = 0;
        string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        if (args[0] == "-") { folder = null; first = 1; }
        else if (System.IO.Directory.Exists(args[0])) { folder = System.IO.Path.GetFullPath(args[0]).TrimEnd('/'); first = 1; }

        api = CSComm.CreateObject(folder);
        if (api == null)
        {
            Console.WriteLine("no SCommDll52.dll in " + (folder ?? "the AppsDir of PG5Global.ini or the current folder"));
            return 1;
        }
        csapi = (CSComm)api;
        Console.WriteLine("DLL: " + csapi[0]);
        int failed = 0;
        foreach (string command in args.Skip(first))
        {
            try
            {
                Console.WriteLine(command + " -> " + Run(command));
            }
            catch (SCommErrorException x)
            {
                Console.WriteLine(command + " -> SCommErrorException " + x.Code + ": " + x.Message);
                failed++;
            }
            catch (FunctionNotFoundException x)
            {
                Console.WriteLine(command + " -> FunctionNotFoundException: " + x.Message);
                failed++;
            }
        }
        return failed == 0 ? 0 : 1;
    }

    static string Run(string command)
    {
        string[] a = command.Split(new[] { ':' }, 2);
        string verb = a[0];
        int parts = verb == "wrblock" ? 4 : verb == "wrtext" ? 3 : verb == "web" || verb == "channels" ? 1 : 10;
        string[] p = a.Length > 1 ? a[1].Split(new[] { ':' }, parts) : new string[0];
        switch (verb)
        {
            case "open":
            case "connect":
                {
                    tagPCDOPENDATA od = new tagPCDOPENDATA();
                    od.Reserved = new byte[70];
                    od.Channel = "PGU";
                    od.Protocol = (uint)enumProtocol.PCD_SBUS;
                    od.BaudRate = (uint)enumBaudRate.PCD_9600;
                    if (verb == "open") api.PcdComOpen(ref conn, ref od, 0, IntPtr.Zero);
                    else api.PcdConnectChannel(ref conn, ref od, 0, IntPtr.Zero);
                    return string.Format("connection {0}, port open {1}, connected {2}", conn, od.bPortOpen, od.bConnected);
                }
            case "close":
                api.PcdComClose(conn, 0, IntPtr.Zero);
                return "closed";
            case "channels":
                {
                    byte[] list = new byte[1024];
                    api.PcdGetChannelList(p[0], ref list[0], (uint)list.Length);
                    return string.Join(" | ", Encoding.ASCII.GetString(list).Split('\0').TakeWhile(s => s.Length > 0));
                }
            case "rdrtc":
                return string.Join(",", api.PcdRdRTC(conn, p[0][0], uint.Parse(p[1]), uint.Parse(p[2])).Select(v => (int)v));
            case "wrrtc":
                api.PcdWrRTC(conn, p[0][0], uint.Parse(p[1]), p[2].Split(',').Select(int.Parse).ToArray());
                return "written";
            case "rdiof":
                return api.PcdRdIOF(conn, p[0][0], uint.Parse(p[1]), uint.Parse(p[2]));
            case "wrof":
                api.PcdWrOF(conn, p[0][0], uint.Parse(p[1]), (uint)p[2].Length, p[2]);
                return "written";
            case "rdclock":
                {
                    tagPCDCLOCK c = api.PcdRdClock(conn);
                    return string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00} week {6} day {7}", c.DateTime.Year, c.DateTime.Month,
                        c.DateTime.Day, c.DateTime.Hour, c.DateTime.Minute, c.DateTime.Second, c.WeekOfYear, c.DayOfWeek);
                }
            case "wrclock":
                {
                    DateTime t = DateTime.Parse(a[1]);
                    tagPCDCLOCK c = new tagPCDCLOCK();
                    c.DateTime.Year = (ushort)t.Year; c.DateTime.Month = (ushort)t.Month; c.DateTime.Day = (ushort)t.Day;
                    c.DateTime.Hour = (ushort)t.Hour; c.DateTime.Minute = (ushort)t.Minute; c.DateTime.Second = (ushort)t.Second;
                    api.PcdWrClock(conn, ref c);
                    return "set";
                }
            case "mktext":
                api.PcdMakeText(conn, uint.Parse(p[0]), uint.Parse(p[1]));
                return "made";
            case "wrtext":
                api.PcdWrTextChar(conn, uint.Parse(p[0]), uint.Parse(p[1]), (uint)p[2].Length, p[2]);
                return "written";
            case "rdtext":
                {
                    uint length = uint.Parse(p[2]);
                    StringBuilder text = new StringBuilder((int)length);
                    api.PcdRdTextChar(conn, uint.Parse(p[0]), uint.Parse(p[1]), ref length, text);
                    return "\"" + text + "\" (" + length + " chars)";
                }
            case "mkdb":
                api.PcdMakeDB(conn, uint.Parse(p[0]), uint.Parse(p[1]));
                return "made";
            case "wrdb":
                {
                    int[] values = p[2].Split(',').Select(int.Parse).ToArray();
                    api.PcdWrDBItem(conn, uint.Parse(p[0]), uint.Parse(p[1]), (uint)values.Length, ref values[0]);
                    return "written";
                }
            case "rddb":
                {
                    uint items = uint.Parse(p[2]);
                    uint[] values = new uint[items];
                    api.PcdRdDBItem(conn, uint.Parse(p[0]), uint.Parse(p[1]), ref items, ref values[0]);
                    return string.Join(",", values.Take((int)items).Select(v => (int)v));
                }
            case "blocksize":
                {
                    uint[] sizes = new uint[uint.Parse(p[2])];
                    api.PcdRdBlockSize(conn, p[0][0], uint.Parse(p[1]), (uint)sizes.Length, ref sizes[0]);
                    return string.Join(",", sizes);
                }
            case "wrblock":
                api.PcdWRBData(conn, uint.Parse(p[0]), uint.Parse(p[1]), uint.Parse(p[2]), (uint)p[3].Length, p[3], 0, null);
                return "written";
            case "rdblock":
                {
                    uint size = uint.Parse(p[3]);
                    byte[] data = new byte[Math.Max(size, 1)];
                    api.PcdRDBData(conn, uint.Parse(p[0]), uint.Parse(p[1]), uint.Parse(p[2]), ref size, ref data[0], 0, null);
                    return "\"" + Encoding.ASCII.GetString(data, 0, (int)size) + "\"";
                }
            case "blockinfo":
                {
                    uint size = 0, crc = 0;
                    api.PcdBDataSize(conn, uint.Parse(p[0]), uint.Parse(p[1]), ref size, ref crc);
                    return string.Format("{0} bytes, CRC-32 {1:X8}", size, crc);
                }
            case "delblock":
                api.PcdBDataDelete(conn, uint.Parse(p[0]), uint.Parse(p[1]), 0, null);
                return "deleted";
            case "status":
                return ((enumPCDStatus)api.PcdRdStatus(conn, 0)).ToString();
            case "run":
                api.PcdRun(conn, 0);
                return "running";
            case "stop":
                api.PcdStop(conn, 0);
                return "stopped";
            case "version":
                return string.Format("controller {0}, DLL {1:X4}", api.PcdRdVersion(conn), api.PcdDllVersion());
            case "diag":
                {
                    tagPCDCOMSTATISTICS s = new tagPCDCOMSTATISTICS();
                    csapi.PcdGetComStatistics(conn, ref s, false);
                    uint errors = 0;
                    api.PcdGetDiagnostics(conn, 1, 0, "", ref errors);
                    return string.Format("requests {0}, errors {1}, last status {2}", s.requestCount, errors, (enumComStatus)s.lastStatusCode);
                }
            case "download":
                api.PcdDownload(conn, p[1], uint.Parse(p[0]), (uint)enumPcdDownLoadFlags.PCD_ALLSEGS, IntPtr.Zero);
                return "loaded";
            case "upload":
                api.PcdUpload(conn, uint.Parse(p[0]), p[1], 0, IntPtr.Zero);
                return "saved";
            case "compare":
                api.PcdCompare(conn, uint.Parse(p[0]), p[1]);
                return "same";
            case "web":
                return Web(p[0]);
            case "message":
                return api.PcdMessage(uint.Parse(p[0]));
            case "flasherase":
                api.PcdFlashErase(conn, (uint)enumFlashErase.PCD_FLASH_ERASE_ALL);
                return "erased";
        }
        return "unknown command\n" + Usage;
    }

    // one request id, packet 0 carries the request, then the answer comes packet by packet until an empty one
    static string Web(string path)
    {
        string request = "GET " + path + " HTTP/1.0\r\n\r\n";
        StringBuilder answer = new StringBuilder();
        for (uint pack = 0; ; pack++)
        {
            byte[] dest = new byte[250];
            uint aid = 0, size = (uint)dest.Length;
            api.PcdWebServerSComm(conn, 7, pack, pack == 0 ? request : "", pack == 0 ? (uint)request.Length : 0, ref aid, ref dest[0], ref size);
            if (size == 0) return string.Format("{0} packets, RID 7 AID {1}:\n{2}", pack, aid, answer);
            answer.Append(Encoding.ASCII.GetString(dest, 1, (int)size - 1));
        }
    }
}
