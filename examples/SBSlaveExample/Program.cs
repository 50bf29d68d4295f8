/*
 * Example of an outside application of the S-Bus slave (008 SBSlaveClient): it opens an S-Bus
 * station on the driver that runs in the runtime and answers the masters' telegrams from its own
 * values (clock, registers, timers, counters, flags, inputs, outputs, texts, DB items, program
 * blocks, version, status) until Ctrl-C.
 * Arguments: --station=N (default 10), --udpAddress=A and --udpPort=P (where the UDP plug-in
 * answers, default 127.0.0.1:5050); the client itself takes --configFile=F (its settings: the
 * driver's address, default 127.0.0.1:1752).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.SBSlaveDll;
using ElveRo.CALLAREL.SBSlaveUtils;
using ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm;

namespace SBSlaveExample
{
    class Program
    {
        static TimeSpan clockOffset = TimeSpan.Zero;
        static int[] registers = new int[(int)MediaMaxSize.PCD_MAXREG + 1];
        static int[] timers = new int[(int)MediaMaxSize.PCD_MAXTMR + 1];
        static int[] counters = new int[(int)MediaMaxSize.PCD_MAXCTR + 1];
        static BitArray flags = new BitArray((int)MediaMaxSize.PCD_MAXFLAG + 1);
        static BitArray inputs = new BitArray((int)MediaMaxSize.PCD_MAXIO + 1);
        static BitArray outputs = new BitArray((int)MediaMaxSize.PCD_MAXIO + 1);
        static Dictionary<int, string> texts = new Dictionary<int, string>();
        static Dictionary<int, int[]> dbs = new Dictionary<int, int[]>();
        static int[] blockSizes = { 0x120, 0x48, 0x300, 0x64 };

        static int Main(string[] args)
        {
            int station = int.Parse(Arg(args, "station", "10"));
            string udpAddress = Arg(args, "udpAddress", "127.0.0.1");
            int udpPort = int.Parse(Arg(args, "udpPort", "5050"));

            for (int i = 0; i < registers.Length; i++) registers[i] = i;
            for (int i = 0; i < timers.Length; i++) timers[i] = 1000 + i;
            for (int i = 0; i < counters.Length; i++) counters[i] = 2000 + i;
            for (int i = 0; i < inputs.Length; i += 3) inputs[i] = true;
            texts[0] = "Hello from the S-Bus slave example";
            dbs[0] = new int[] { 100, 200, 300, 400, 500, 600, 700, 800 };

            using (SBSlaveClient client = new SBSlaveClient(args))
            {
                SBSlaveConnection conn = client.GetConnection();
                SetHandlers(conn, station);

                PcdOpenData openData = new PcdOpenData();
                openData.InitTcpIp(udpAddress, udpPort, new int[] { station });
                openData.NoResponseTimeout = 2000;
                try
                {
                    conn.PcdComOpen(openData, 0);
                }
                catch (PcdException e)
                {
                    Console.WriteLine("Station {0} not opened: {1}", station, e.Message);
                    return 1;
                }
                Console.WriteLine("Station {0} open on {1}:{2} (connection {3})", station, udpAddress, udpPort, conn.PcdConn);
                ShowPlugins(conn);

                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e) { e.Cancel = true; stop.Set(); };
                stop.WaitOne();

                conn.PcdComClose(0);
                Console.WriteLine("Station {0} closed", station);
            }
            return 0;
        }

        static string Arg(string[] args, string key, string def)
        {
            foreach (string arg in args)
                if (arg.StartsWith("--" + key + "="))
                    return arg.Substring(key.Length + 3);
            return def;
        }

        static void SetHandlers(SBSlaveConnection conn, int station)
        {
            conn.OnPcdRdClock = delegate
            {
                DateTime now = DateTime.Now + clockOffset;
                PcdClock clock = new PcdClock();
                clock.WeekOfYear = (short)System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(
                    now, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
                clock.DayOfWeek = (short)(now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek);
                clock.Year = (short)now.Year;
                clock.Month = (short)now.Month;
                clock.Day = (short)now.Day;
                clock.Hour = (short)now.Hour;
                clock.Minute = (short)now.Minute;
                clock.Second = (short)now.Second;
                return clock;
            };
            conn.OnPcdWrClock = delegate(PcdClock c)
            {
                clockOffset = new DateTime(c.Year, c.Month, c.Day, c.Hour, c.Minute, c.Second) - DateTime.Now;
                Console.WriteLine("Clock set to {0}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", c.Year, c.Month, c.Day, c.Hour, c.Minute, c.Second);
            };
            conn.OnPcdRdStatus = delegate(byte cpu) { return (byte)'R'; };
            conn.OnPcdRdVersion = delegate { return "EXMPL 1.0"; };
            conn.OnPcdRdSBusStationNumber = delegate(byte address) { return (byte)station; };
            conn.OnPcdRdRTC = delegate(char type, int address, int nbr)
            {
                int[] values = new int[nbr];
                Array.Copy(Media(type), address, values, 0, nbr);
                return values;
            };
            conn.OnPcdWrRTC = delegate(char type, int address, int[] values)
            {
                Array.Copy(values, 0, Media(type), address, values.Length);
                Console.WriteLine("{0} {1}..{2} written", type, address, address + values.Length - 1);
            };
            conn.OnPcdRdIOF = delegate(char type, int address, int nbr)
            {
                BitArray bits = Bits(type), values = new BitArray(nbr);
                for (int i = 0; i < nbr; i++) values[i] = bits[address + i];
                return values;
            };
            conn.OnPcdWrOF = delegate(char type, int address, BitArray values)
            {
                BitArray bits = Bits(type);
                for (int i = 0; i < values.Count; i++) bits[address + i] = values[i];
                Console.WriteLine("{0} {1}..{2} written", type, address, address + values.Count - 1);
            };
            conn.OnPcdRdTextChar = delegate(int text, int offset, int nbr)
            {
                return texts[text].PadRight(offset + nbr).Substring(offset, nbr);
            };
            conn.OnPcdWrTextChar = delegate(int text, int offset, string chars)
            {
                string old = texts.ContainsKey(text) ? texts[text] : "";
                old = old.PadRight(offset);
                texts[text] = old.Substring(0, offset) + chars + (old.Length > offset + chars.Length ? old.Substring(offset + chars.Length) : "");
                Console.WriteLine("Text {0} is now \"{1}\"", text, texts[text]);
            };
            conn.OnPcdRdDBItem = delegate(int db, int offset, int nbr)
            {
                int[] values = new int[nbr];
                Array.Copy(dbs[db], offset, values, 0, nbr);
                return values;
            };
            conn.OnPcdWrDBItem = delegate(int db, int offset, int[] items)
            {
                Array.Copy(items, 0, dbs[db], offset, items.Length);
                Console.WriteLine("DB {0} items {1}..{2} written", db, offset, offset + items.Length - 1);
            };
            conn.OnPcdRdBlockSize = delegate(int type, int block, int nbr)
            {
                int[] values = new int[nbr];
                Array.Copy(blockSizes, block, values, 0, nbr);
                return values;
            };
            conn.OnPcdRdBlockAddress = delegate(int type, int block, int nbr)
            {
                int[] values = new int[nbr];
                for (int i = 0; i < nbr; i++)
                    for (int b = 0; b < block + i; b++)
                        values[i] += blockSizes[b];
                return values;
            };
        }

        static int[] Media(char type)
        {
            return type == 'R' ? registers : type == 'T' ? timers : counters;
        }

        static BitArray Bits(char type)
        {
            return type == 'F' ? flags : type == 'I' ? inputs : outputs;
        }

        /// <summary>
        /// Asks the driver which comm plug-ins it has and the ports of each.
        /// </summary>
        static void ShowPlugins(SBSlaveConnection conn)
        {
            IRequest request = new CRequest(RequestType.SCMD, 0, RequestFlags.F_NONE, null);
            CRequestBuilderEx builder = new CRequestBuilderEx(request);
            builder.push((short)SpecialCommands.SCMD_PLUGINS);
            builder.update();
            int[] plugins = null;
            new CRequestDecoderEx(conn.SBSlaveClient.SendRequest(conn, request)).pop(ref plugins);
            foreach (int plugin in plugins)
            {
                request = new CRequest(RequestType.SCMD, 0, RequestFlags.F_NONE, null);
                builder = new CRequestBuilderEx(request);
                builder.push((short)SpecialCommands.SCMD_PLUGIN_PORTS);
                builder.push(plugin);
                builder.update();
                int id = 0;
                int[] ports = null;
                string[] names = null;
                CRequestDecoderEx decoder = new CRequestDecoderEx(conn.SBSlaveClient.SendRequest(conn, request));
                decoder.pop(ref id);
                decoder.pop(ref ports);
                decoder.pop(ref names);
                Console.WriteLine("Driver plug-in {0} ({1}), ports: {2}", id, (PCDPort)id,
                    ports == null ? "none listed" : string.Join(", ", names));
            }
        }
    }
}
