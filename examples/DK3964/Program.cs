// Example for 005 LibDK3964: opens a DKSerialConnection on each end of a serial line and sends 3964R telegrams
// from the first to the second, printing what each side's events report.
//   DK3964 [-sac n] [-tac n] [-adt ms] [-cdt ms] [-wait s] [-stream 1] <sendPort|-> <receivePort|-> [hex telegram ...]
// "-" leaves that end unopened (a peer that never answers, or a receiver alone for a raw peer, waiting -wait s).
// -stream 1 opens the ends with the stand-in port DKStreamConnection (stubs/DKStreamPort) instead of DKSerialConnection:
// Mono's SerialPort cannot open the pseudo-terminals of a socat pty pair.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.LibDK3964;

class Program
{
    static int Main(string[] args)
    {
        var settings = new Dictionary<string, int>();
        var rest = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i].Length > 1 && args[i][0] == '-' && i + 1 < args.Length)
                settings[args[i].Substring(1)] = int.Parse(args[++i]);
            else
                rest.Add(args[i]);
        }
        if (rest.Count < 2)
        {
            Console.WriteLine("usage: DK3964 [-sac n] [-tac n] [-adt ms] [-cdt ms] [-wait s] [-stream 1] <sendPort|-> <receivePort|-> [hex telegram ...]");
            return 2;
        }

        var sent = new AutoResetEvent(false);
        var received = new AutoResetEvent(false);
        DKConnection sender, receiver;
        try
        {
            sender = rest[0] == "-" ? null : Open("A", rest[0], settings, sent);
            receiver = rest[1] == "-" ? null : Open("B", rest[1], settings, received);
        }
        catch (Exception e)
        {
            Console.WriteLine("open failed: {0}", e.Message);
            return 1;
        }

        int failures = 0;
        for (int i = 2; i < rest.Count && sender != null; i++)
        {
            byte[] telegram = ParseHex(rest[i]);
            Console.WriteLine("A send: {0}", BitConverter.ToString(telegram));
            sender.Send(telegram);
            if (!sent.WaitOne(120000) || lastError.ContainsKey("A"))
                failures++;
            if (receiver != null && !received.WaitOne(5000))
                failures++;
            lastError.Remove("A");
        }
        if (sender == null && settings.ContainsKey("wait"))
            received.WaitOne(settings["wait"] * 1000);

        if (sender != null)
            sender.Close();
        if (receiver != null)
            receiver.Close();
        return failures == 0 && !lastError.ContainsKey("B") ? 0 : 1;
    }

    static readonly Dictionary<string, string> lastError = new Dictionary<string, string>();

    static DKConnection Open(string side, string portName, Dictionary<string, int> settings, AutoResetEvent done)
    {
        DKConnection conn = settings.ContainsKey("stream") && settings["stream"] != 0
            ? (DKConnection)new DKStreamConnection(portName)
            : new DKSerialConnection(portName, 9600, 8, Parity.None, StopBits.One, Handshake.None);
        if (settings.ContainsKey("sac")) conn.SetupAttemptCount = settings["sac"];
        if (settings.ContainsKey("tac")) conn.TransmissionAttemptCount = settings["tac"];
        if (settings.ContainsKey("adt")) conn.AttemptDelayTime = settings["adt"];
        if (settings.ContainsKey("cdt")) conn.CharDelayTime = settings["cdt"];
        conn.OpenEvent += (type, msg) => { Console.WriteLine("{0} open: {1} {2}", side, type, msg); return true; };
        conn.CloseEvent += (type, msg) => { Console.WriteLine("{0} close: {1} {2}", side, type, msg); return true; };
        conn.LogMessage += (lmt, msg, objs) =>
        {
            if (lmt != LogMessageType.dkLowDetails)
                Console.WriteLine("{0} log: {1}", side, string.Format(msg, objs));
        };
        conn.DataEvent += (type, obj) =>
        {
            byte[] data = obj as byte[];
            Console.WriteLine("{0} {1}: {2}", side, type, data != null ? BitConverter.ToString(data) : obj);
            if (type == EventType.Error)
                lastError[side] = (string)obj;
            // the sender is done on its progress or error; the receiver on a telegram or an error
            if (type == EventType.Error || (side == "A" ? type == EventType.Progress : type == EventType.Data))
                done.Set();
        };
        conn.Open();
        return conn;
    }

    static byte[] ParseHex(string hex)
    {
        hex = hex.Replace("-", "").Replace(" ", "");
        byte[] data = new byte[hex.Length / 2];
        for (int i = 0; i < data.Length; i++)
            data[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber);
        return data;
    }
}
