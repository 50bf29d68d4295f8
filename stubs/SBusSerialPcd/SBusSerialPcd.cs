// Stand-in for a controller on the serial S-Bus line of the Serial-S-Bus plug-in (010), which is not had here: it
// sits at the other end of a pseudo-terminal pair (socat), reads and writes its end as a file, and answers each
// request as the Ether-S-Bus controller it passes the request on to answers it (EtherSBusLink). A frame in data
// mode: FS (0xB5), the attribute byte (0 request; 1 data, 2 ACK/NAK in a reply), the station and telegram or the
// reply's data, and the CRC-16 of the line bytes before it; inside a frame FS goes as DLE (0xC5) 0 and DLE as
// DLE 1. A request is complete when a read ends with a valid CRC. The secure wrapper of frames is not served.
//   SBusSerialPcd <device, e.g. /tmp/pcd10> <controller host:udp port> [timeout ms]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace ElveRo.Stubs.SBus
{
    public sealed class SBusSerialPcd : IDisposable
    {
        private const byte FS = 0xB5, DLE = 0xC5;

        private readonly FileStream line;
        private readonly EtherSBusLink link;
        private readonly Thread reader;
        private ushort sequence;

        public SBusSerialPcd(string device, IPEndPoint pcd, int timeoutMs)
        {
            line = new FileStream(device, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            link = new EtherSBusLink(pcd, timeoutMs);
            reader = new Thread(Run);
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// Requests answered so far.
        /// </summary>
        public int Answered { get; private set; }

        private void Run()
        {
            List<byte> frame = new List<byte>();
            byte[] buffer = new byte[512];
            try
            {
                for (int n; (n = line.Read(buffer, 0, buffer.Length)) > 0; )
                {
                    for (int i = 0; i < n; i++)
                    {
                        if (buffer[i] == FS)
                            frame.Clear();
                        if (frame.Count > 0 || buffer[i] == FS)
                            frame.Add(buffer[i]);
                    }
                    byte[] request = Unframe(frame);
                    if (request != null)
                    {
                        frame.Clear();
                        Answer(request);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is ObjectDisposedException || ex is ThreadAbortException))
                    Console.Error.WriteLine("SBusSerialPcd: " + ex.Message);
            }
        }

        /// <summary>
        /// Attribute, station and telegram of a complete request frame (line bytes); null otherwise.
        /// </summary>
        private static byte[] Unframe(List<byte> wire)
        {
            List<byte> bytes = new List<byte>();
            List<int> at = new List<int>();
            for (int i = 1; i < wire.Count; i++)
            {
                at.Add(i);
                if (wire[i] != DLE)
                    bytes.Add(wire[i]);
                else if (++i < wire.Count)
                    bytes.Add(wire[i] == 0 ? FS : DLE);
                else
                    return null;
            }
            int n = bytes.Count;
            if (n < 5 || bytes[0] != 0)
                return null;
            ushort crc = EtherSBusLink.Crc(wire.ToArray(), at[n - 2]);
            if (crc != (bytes[n - 2] << 8 | bytes[n - 1]))
                return null;
            return bytes.GetRange(0, n - 2).ToArray();
        }

        private void Answer(byte[] request)
        {
            byte[] udp = new byte[8 + request.Length];
            udp[4] = 1;
            sequence++;
            udp[6] = (byte)(sequence >> 8);
            udp[7] = (byte)sequence;
            request.CopyTo(udp, 8);
            byte[] reply = link.Exchange(udp);
            if (reply == null)
                return;
            List<byte> wire = new List<byte> { FS };
            for (int i = 8; i < reply.Length; i++)
                Escape(wire, reply[i]);
            ushort crc = EtherSBusLink.Crc(wire.ToArray(), wire.Count);
            Escape(wire, (byte)(crc >> 8));
            Escape(wire, (byte)crc);
            line.Write(wire.ToArray(), 0, wire.Count);
            line.Flush();
            Answered++;
        }

        private static void Escape(List<byte> wire, byte b)
        {
            if (b == FS || b == DLE)
            {
                wire.Add(DLE);
                wire.Add(b == FS ? (byte)0 : (byte)1);
            }
            else
            {
                wire.Add(b);
            }
        }

        public void Dispose()
        {
            // the reader ends when the line goes away (no Thread.Abort: Mono may abort the process for a thread in a read)
            line.Close();
            link.Dispose();
        }

        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SBusSerialPcd <device> <controller host:udp port> [timeout ms]");
                return 2;
            }
            using (new SBusSerialPcd(args[0], EtherSBusLink.ParseEndPoint(args[1]), args.Length > 2 ? int.Parse(args[2]) : 1000))
            {
                Console.WriteLine("serving {0}, controller {1}", args[0], args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
