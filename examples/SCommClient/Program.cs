// Example for 022 SCommDLL: SCommClient on a folder that holds SCommDll*.dll (by default this program's folder, where
// the build puts the native stand-in), found through 023 SCommNative in the program folder; then the commands of the
// command line in turn on one SCommConnection.
using System;
using System.Collections;
using System.Linq;
using System.Text;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.SCommDLL;
using ElveRo.CALLAREL.SCommUtil;
using ElveRo.CALLAREL.SCommUtil.Exceptions;

class Program
{
    const string Usage = @"usage: SCommClient.exe [<dll folder>] command...
  connect | open | close | status | version | modems
  rdrtc:<R|T|C>:<address>:<count>      wrrtc:<R|T|C>:<address>:<v1,v2,..>
  rdiof:<I|O|F>:<address>:<count>      wrof:<O|F>:<address>:<0101..>
  rdclock                               wrclock:<yyyy-MM-dd HH:mm:ss>
  wrtext:<n>:<offset>:<text>   rdtext:<n>:<offset>:<count>
  wrdb:<n>:<item>:<v1,v2,..>   rddb:<n>:<item>:<count>
  blocksize:<X|D>:<n>:<count>  (sizes of texts X or DBs D)
  web:<path>   (HTTP GET through web-server packets)";

    static SCommConnection conn;

    static int Main(string[] args)
    {
        if (args.Length == 0) { Console.WriteLine(Usage); return 2; }
        int first = 0;
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        if (System.IO.Directory.Exists(args[0])) { folder = System.IO.Path.GetFullPath(args[0]); first = 1; }

        SCommClient client;
        try
        {
            client = new SCommClient(folder, new LoggerProxy());
        }
        catch (SCommException x)
        {
            Console.WriteLine(x.Message);
            return 1;
        }
        Console.WriteLine("native client: " + client.SCommNativeClient.GetType().FullName);
        conn = client.GetConnection();
        int failed = 0;
        foreach (string command in args.Skip(first))
        {
            try
            {
                Console.WriteLine(command + " -> " + Run(command));
            }
            catch (SCommException x)
            {
                Console.WriteLine(command + " -> SCommException " + x.Status + ": " + x.Message);
                failed++;
            }
        }
        client.UnloadDrv(true);
        return failed == 0 ? 0 : 1;
    }

    static string Run(string command)
    {
        string[] a = command.Split(new[] { ':' }, 2);
        string verb = a[0];
        int parts = verb == "wrtext" ? 3 : verb == "web" ? 1 : 10;
        string[] p = a.Length > 1 ? a[1].Split(new[] { ':' }, parts) : new string[0];
        switch (verb)
        {
            case "connect":
            case "open":
                {
                    SCommPcdOpenData od = new SCommPcdOpenData();
                    od.Channel = "PGU";
                    od.Protocol = SCommProtocol.PCD_SBUS;
                    od.BaudRate = SCommBaudRate.PCD_9600;
                    if (verb == "open") conn.PcdComOpen(ref od, 0, IntPtr.Zero);
                    else conn.PcdConnectChannel(ref od, 0, IntPtr.Zero);
                    return string.Format("connection {0}, port open {1}, connected {2}", conn.PcdConn, od.bPortOpen, od.bConnected);
                }
            case "close":
                conn.PcdComClose(0, IntPtr.Zero);
                return "closed, connected " + conn.Connected;
            case "status":
                return conn.PcdRdStatus(0).ToString();
            case "version":
                return conn.PcdRdVersion();
            case "modems":
                return conn.FindAvailableModems().Length + " modems";
            case "rdrtc":
                return string.Join(",", conn.PcdRdRTC(p[0][0], int.Parse(p[1]), int.Parse(p[2])));
            case "wrrtc":
                conn.PcdWrRTC(p[0][0], int.Parse(p[1]), p[2].Split(',').Select(int.Parse).ToArray());
                return "written";
            case "rdiof":
                {
                    BitArray bits = conn.PcdRdIOF(p[0][0], int.Parse(p[1]), int.Parse(p[2]));
                    return new string(bits.Cast<bool>().Select(b => b ? '1' : '0').ToArray());
                }
            case "wrof":
                conn.PcdWrOF(p[0][0], int.Parse(p[1]), new BitArray(p[2].Select(c => c == '1').ToArray()));
                return "written";
            case "rdclock":
                {
                    SCommPcdClock c = conn.PcdRdClock();
                    return string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00} week {6} day {7}",
                        c.Year, c.Month, c.Day, c.Hour, c.Minute, c.Second, c.WeekOfYear, c.DayOfWeek);
                }
            case "wrclock":
                {
                    DateTime t = DateTime.Parse(a[1]);
                    SCommPcdClock c = new SCommPcdClock();
                    c.Year = (ushort)t.Year; c.Month = (ushort)t.Month; c.Day = (ushort)t.Day;
                    c.Hour = (ushort)t.Hour; c.Minute = (ushort)t.Minute; c.Second = (ushort)t.Second;
                    conn.PcdWrClock(c);
                    return "set";
                }
            case "wrtext":
                conn.PcdWrTextChar(int.Parse(p[0]), int.Parse(p[1]), Encoding.ASCII.GetBytes(p[2]));
                return "written";
            case "rdtext":
                return "\"" + Encoding.ASCII.GetString(conn.PcdRdTextChar(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]))) + "\"";
            case "wrdb":
                conn.PcdWrDBItem(int.Parse(p[0]), int.Parse(p[1]), p[2].Split(',').Select(int.Parse).ToArray());
                return "written";
            case "rddb":
                return string.Join(",", conn.PcdRdDBItem(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2])));
            case "blocksize":
                return string.Join(",", conn.PcdRdBlockSize(p[0][0], int.Parse(p[1]), int.Parse(p[2])));
            case "web":
                return Web(p[0]);
        }
        return "unknown command\n" + Usage;
    }

    // request id 1: packet 0 carries the request, then the answer comes packet by packet until an empty one
    static string Web(string path)
    {
        byte[] request = Encoding.ASCII.GetBytes("GET " + path + " HTTP/1.0\r\n\r\n");
        StringBuilder answer = new StringBuilder();
        int aid, apackN;
        for (int pack = 0; ; pack++)
        {
            byte[] data = conn.PcdWebServer(1, pack, pack == 0 ? request : null, out aid, out apackN);
            if (data.Length == 0) return string.Format("{0} packets, AID {1}:\n{2}", pack, aid, answer);
            answer.Append(Encoding.ASCII.GetString(data));
        }
    }
}
