/*
 * Example of the S-Bus master library (006): opens a connection to a controller over Ether-S-Bus
 * (UDP), Profi-S-Bus (an FDL gateway), Serial-S-Bus or USB through SBMasterConnection and runs one
 * call from the command line, or lists the serial ports or USB controllers the server offers. The
 * connection goes through a master server started in this process (plug-ins from "SBMaster
 * Plugins" beside the exe), or with -server host:port through the server of a running runtime
 * (SBMasterProxyClient).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;

using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.SBMasterUtils;
using ElveRo.CALLAREL.SBMasterUtils.ClientsServerComm;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.SBMasterUtils.Server;

namespace SBMasterExample
{
    internal static class Program
    {
        private const string USAGE =
@"usage: SBMasterExample [-server host:port] [-n connections] [-timeout ms] [-retry n]
                       <link> <station> <command> [args]
       SBMasterExample [-server host:port] serialports | usbdevices
links: <pcd ip> <udp port> (Ether-S-Bus) | -fdl <gateway ip> <fdl station> (Profi-S-Bus, gateway port 1099)
  | -serial <port number or name> <baud rate> (Serial-S-Bus) | -usb <serial number or -> (USB)
commands: status [cpu] | version | rd R|T|C <addr> <n> | wr R|T|C <addr> <value>...
  rdbits F|I|O <addr> <n> | wrbits F|O <addr> <bits 0/1> | rdclock | wrclock now|yyyy-MM-ddTHH:mm:ss
  rdtext <text> <offset> <n> | wrtext <text> <offset> <chars> | rddb <db> <item> <n> | wrdb <db> <item> <value>...
  blocksize <type CXPFSTEDBIA> <block> <n> | web <rid> <pack> [hex data]";

        private static int Main(string[] args)
        {
            string server = null;
            int connections = 1, timeout = -1, retry = -1, i = 0;
            string[] links = { "-fdl", "-serial", "-usb" };
            for (; i + 1 < args.Length && args[i].StartsWith("-") && !links.Contains(args[i]); i += 2)
            {
                switch (args[i])
                {
                    case "-server": server = args[i + 1]; break;
                    case "-n": connections = int.Parse(args[i + 1]); break;
                    case "-timeout": timeout = int.Parse(args[i + 1]); break;
                    case "-retry": retry = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine(USAGE); return 2;
                }
            }
            bool list = args.Length - i == 1 && (args[i] == "serialports" || args[i] == "usbdevices");
            int linkArgs = i < args.Length && (args[i] == "-fdl" || args[i] == "-serial") ? 4 : 3;
            if (!list && args.Length - i < linkArgs + 1)
            {
                Console.Error.WriteLine(USAGE);
                return 2;
            }
            string[] cmd = args.Skip(i + linkArgs).ToArray();

            PcdOpenData openData = new PcdOpenData();
            int serialPort;
            switch (list ? "" : args[i])
            {
                case "":
                    break;
                case "-fdl":
                    openData.InitFdl(args[i + 1], Globals.PCD_SOCKET_NETLINK_PORT_NUMBER, int.Parse(args[i + 2]), int.Parse(args[i + 3]));
                    break;
                case "-serial":
                    if (int.TryParse(args[i + 1], out serialPort))
                        openData.InitSerial(serialPort, (BaudRates)int.Parse(args[i + 2]), int.Parse(args[i + 3]));
                    else
                        openData.InitSerial(args[i + 1], (BaudRates)int.Parse(args[i + 2]), int.Parse(args[i + 3]));
                    break;
                case "-usb":
                    openData.InitUsb(int.Parse(args[i + 2]));
                    if (args[i + 1] != "-")
                        openData.PcdSerialNumber = args[i + 1];
                    break;
                default:
                    openData.InitTcpIp(args[i], int.Parse(args[i + 1]), int.Parse(args[i + 2]));
                    break;
            }
            if (timeout >= 0) openData.NoResponseTimeout = timeout;
            if (retry >= 0) openData.Retry = retry;

            SBMasterServer localServer = null;
            SBMasterProxyClient proxy = null;
            SBMasterLocalClient local = null;
            int exitCode = 0;
            try
            {
                if (server != null)
                {
                    string[] hp = server.Split(':');
                    proxy = new SBMasterProxyClient(new IPEndPoint(IPAddress.Parse(hp[0]), int.Parse(hp[1])), new LoggerProxy());
                }
                else
                {
                    localServer = new SBMasterServer();
                    localServer.Start(null);
                    local = localServer.GetLocalClient();
                }
                if (list)
                {
                    SBMasterConnection conn = proxy != null ? proxy.GetConnection() : local.GetConnection();
                    if (args[i] == "serialports")
                        Console.WriteLine("serial ports: {0}", Join(conn.GetSerialPorts() ?? new int[0]));
                    else
                    {
                        Dictionary<string, int> devices = conn.GetUSBDevices();
                        Console.WriteLine("usb devices: {0}", devices.Count);
                        foreach (KeyValuePair<string, int> device in devices)
                            Console.WriteLine("serial number {0}, station {1}", device.Key, device.Value);
                    }
                    return exitCode;
                }
                SBMasterConnection[] conns = new SBMasterConnection[connections];
                for (int c = 0; c < connections; c++)
                {
                    conns[c] = proxy != null ? proxy.GetConnection() : local.GetConnection();
                    conns[c].PcdComOpen(openData, 0);
                    Console.WriteLine("opened pcdconn={0}", conns[c].PcdConn);
                }
                foreach (SBMasterConnection conn in conns)
                {
                    try
                    {
                        Console.WriteLine(Run(conn, cmd));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("error: {0}", ex.Message.Replace('\n', ' '));
                        exitCode = 1;
                    }
                }
                foreach (SBMasterConnection conn in conns)
                {
                    int pcdConn = conn.PcdConn;
                    conn.PcdComClose(0);
                    Console.WriteLine("closed pcdconn={0}", pcdConn);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: {0}", ex.Message.Replace('\n', ' '));
                exitCode = 1;
            }
            finally
            {
                if (proxy != null) proxy.Close();
                if (local != null) local.Close();
                if (localServer != null) localServer.Stop();
            }
            return exitCode;
        }

        private static string Run(SBMasterConnection conn, string[] cmd)
        {
            switch (cmd.Length == 0 ? "" : cmd[0])
            {
                case "status":
                    return conn.PcdRdStatus(cmd.Length > 1 ? int.Parse(cmd[1]) : 0).ToString();
                case "version":
                    return conn.PcdRdVersion();
                case "rd":
                    return Join(conn.PcdRdRTC(cmd[1][0], int.Parse(cmd[2]), int.Parse(cmd[3])));
                case "wr":
                    conn.PcdWrRTC(cmd[1][0], int.Parse(cmd[2]), Ints(cmd, 3));
                    return "ok";
                case "rdbits":
                    return Bits(conn.PcdRdIOF(cmd[1][0], int.Parse(cmd[2]), int.Parse(cmd[3])));
                case "wrbits":
                    conn.PcdWrOF(cmd[1][0], int.Parse(cmd[2]), new BitArray(cmd[3].Select(ch => ch == '1').ToArray()));
                    return "ok";
                case "rdclock":
                    {
                        PcdClock clock = conn.PcdRdClock();
                        return string.Format("{0:0000}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00} week {6} day {7}", clock.Year, clock.Month,
                            clock.Day, clock.Hour, clock.Minute, clock.Second, clock.WeekOfYear, clock.DayOfWeek);
                    }
                case "wrclock":
                    {
                        DateTime t = cmd[1] == "now" ? DateTime.Now : DateTime.Parse(cmd[1], CultureInfo.InvariantCulture);
                        PcdClock clock = new PcdClock();
                        clock.Year = (short)t.Year;
                        clock.Month = (short)t.Month;
                        clock.Day = (short)t.Day;
                        clock.Hour = (short)t.Hour;
                        clock.Minute = (short)t.Minute;
                        clock.Second = (short)t.Second;
                        clock.DayOfWeek = (short)(t.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)t.DayOfWeek);
                        clock.WeekOfYear = (short)CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(t, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
                        conn.PcdWrClock(clock);
                        return "ok";
                    }
                case "rdtext":
                    return Encoding.ASCII.GetString(conn.PcdRdTextChar(int.Parse(cmd[1]), int.Parse(cmd[2]), int.Parse(cmd[3])));
                case "wrtext":
                    conn.PcdWrTextChar(int.Parse(cmd[1]), int.Parse(cmd[2]), Encoding.ASCII.GetBytes(cmd[3]));
                    return "ok";
                case "rddb":
                    return Join(conn.PcdRdDBItem(int.Parse(cmd[1]), int.Parse(cmd[2]), int.Parse(cmd[3])));
                case "wrdb":
                    conn.PcdWrDBItem(int.Parse(cmd[1]), int.Parse(cmd[2]), Ints(cmd, 3));
                    return "ok";
                case "blocksize":
                    return Join(conn.PcdRdBlockSize(cmd[1][0], int.Parse(cmd[2]), int.Parse(cmd[3])));
                case "web":
                    {
                        int aid, apack;
                        byte[] data = cmd.Length > 3 ? Enumerable.Range(0, cmd[3].Length / 2).Select(k => Convert.ToByte(cmd[3].Substring(2 * k, 2), 16)).ToArray() : null;
                        byte[] answer = conn.PcdWebServer(int.Parse(cmd[1]), int.Parse(cmd[2]), data, out aid, out apack);
                        return string.Format("aid={0} pack={1} data={2}", aid, apack, BitConverter.ToString(answer).Replace("-", ""));
                    }
                default:
                    throw new ArgumentException(USAGE);
            }
        }

        private static int[] Ints(string[] cmd, int from)
        {
            return cmd.Skip(from).Select(int.Parse).ToArray();
        }

        private static string Join(int[] values)
        {
            return string.Join(" ", values);
        }

        private static string Bits(BitArray bits)
        {
            StringBuilder sb = new StringBuilder();
            foreach (bool b in bits)
                sb.Append(b ? '1' : '0');
            return sb.ToString();
        }
    }
}
