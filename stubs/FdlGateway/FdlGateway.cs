// Stand-in for the FDL (PROFIBUS) gateway that the Profi-S-Bus plug-in (016) talks to over TCP (port 1099), and for
// the stations behind it, none of which are had here. A message is an 8-byte header (receiver, sender, length of the
// data after the header, number, answer, fault, command, extension) and its data. Commands served:
//  - SAP activate (0x97, data: the SAP first): confirmed with 9 bytes, the SAP and its status (0, or 0x13 while
//    another connection holds that SAP), last byte 0;
//  - send data with reply (0x82; 0x81 without): data SSAP, DSAP, station address, service, length, then an
//    Ether-S-Bus header, attribute, S-Bus station and telegram. A header of protocol 6 closes the S-Bus link and is
//    confirmed at once (answer 6, status 0). Otherwise the request goes to an Ether-S-Bus controller
//    (EtherSBusLink) and is confirmed with status 9 (a reply is waiting) or 3 (the station did not answer);
//  - empty message (0, a poll): answered with the waiting reply (command 0xC2): the station's SAP and six bytes of
//    FDL data, then the controller's reply (header, attribute, data).
//   FdlGateway <controller host:udp port> [listen host:port, default 127.0.0.1:1099] [timeout ms]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ElveRo.Stubs.SBus
{
    public sealed class FdlGateway : IDisposable
    {
        private const byte SAP_ACTIVATE = 0x97, SEND_DATA_REPLY = 0x82, SEND_DATA_NO_ACK = 0x81, DATA_REPLY_IND = 0xC2;
        private const byte EMPTY_MESSAGE = 0, CLOSE = 6, REPLY_WAITING = 9, NO_REPLY = 3, SAP_IN_USE = 0x13;

        private readonly TcpListener listener;
        private readonly IPEndPoint pcd;
        private readonly int timeout;
        private readonly HashSet<int> activeSaps = new HashSet<int>();

        public FdlGateway(IPEndPoint listen, IPEndPoint pcd, int timeoutMs)
        {
            this.pcd = pcd;
            timeout = timeoutMs;
            listener = new TcpListener(listen);
            listener.Start();
            Thread accept = new Thread(Accept);
            accept.IsBackground = true;
            accept.Start();
        }

        /// <summary>
        /// S-Bus requests answered so far.
        /// </summary>
        public int Answered { get; private set; }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Thread serve = new Thread(() => Serve(client));
                serve.IsBackground = true;
                serve.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            List<int> held = new List<int>();
            byte[] waiting = null;
            try
            {
                using (client)
                using (EtherSBusLink link = new EtherSBusLink(pcd, timeout))
                {
                    NetworkStream stream = client.GetStream();
                    for (byte[] header; (header = Read(stream, 8)) != null; )
                    {
                        byte[] data = Read(stream, header[2]);
                        if (data == null)
                            break;
                        switch (header[6])
                        {
                            case SAP_ACTIVATE:
                                {
                                    byte status = 0;
                                    lock (activeSaps)
                                    {
                                        if (!held.Contains(data[0]))
                                        {
                                            if (activeSaps.Add(data[0]))
                                                held.Add(data[0]);
                                            else
                                                status = SAP_IN_USE;
                                        }
                                    }
                                    Send(stream, header, SAP_ACTIVATE, new byte[] { data[0], status, 0, 0, 0, 0, 0, 0, 0 });
                                    break;
                                }
                            case SEND_DATA_REPLY:
                            case SEND_DATA_NO_ACK:
                                {
                                    byte[] sbus = new byte[data.Length - 5];
                                    Array.Copy(data, 5, sbus, 0, sbus.Length);
                                    if (sbus[5] == CLOSE)
                                    {
                                        Send(stream, header, CLOSE, new byte[] { 0 });
                                        break;
                                    }
                                    byte[] reply = link.Exchange(sbus);
                                    if (reply == null)
                                    {
                                        Send(stream, header, header[6], new byte[] { NO_REPLY });
                                        break;
                                    }
                                    waiting = new byte[7 + reply.Length];
                                    waiting[0] = data[1];
                                    reply.CopyTo(waiting, 7);
                                    Send(stream, header, header[6], new byte[] { REPLY_WAITING });
                                    break;
                                }
                            case EMPTY_MESSAGE:
                                if (waiting != null)
                                {
                                    Send(stream, header, DATA_REPLY_IND, waiting);
                                    waiting = null;
                                    Answered++;
                                }
                                break;
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (activeSaps)
                    activeSaps.ExceptWith(held);
            }
        }

        private static byte[] Read(NetworkStream stream, int count)
        {
            byte[] bytes = new byte[count];
            for (int n = 0, got; n < count; n += got)
            {
                got = stream.Read(bytes, n, count - n);
                if (got <= 0)
                    return null;
            }
            return bytes;
        }

        /// <summary>
        /// An answer to the message of header: receiver and sender swapped, same number.
        /// </summary>
        private static void Send(NetworkStream stream, byte[] header, byte answer, byte[] data)
        {
            byte[] message = new byte[8 + data.Length];
            message[0] = header[1];
            message[1] = header[0];
            message[2] = (byte)data.Length;
            message[3] = header[3];
            message[4] = answer;
            message[6] = answer;
            data.CopyTo(message, 8);
            stream.Write(message, 0, message.Length);
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: FdlGateway <controller host:udp port> [listen host:port] [timeout ms]");
                return 2;
            }
            IPEndPoint listen = EtherSBusLink.ParseEndPoint(args.Length > 1 ? args[1] : "127.0.0.1:1099");
            using (new FdlGateway(listen, EtherSBusLink.ParseEndPoint(args[0]), args.Length > 2 ? int.Parse(args[2]) : 1000))
            {
                Console.WriteLine("gateway on {0}, controller {1}", listen, args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
