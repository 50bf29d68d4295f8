/*
 * Stand-in for an Ether-S-Bus master (the remote controller tool, not available here): sends each
 * telegram given on the command line to a slave over UDP and prints the reply.
 * Usage: SBusUdpMaster [--host=127.0.0.1] [--port=5050] [--station=10] [--timeout=1000] HEX...
 * Each HEX argument is one S-Bus telegram (command byte and data, e.g. "06 01 0000" reads 2
 * registers from R 0). Frame: length (4 bytes, big-endian, whole frame), version 1, protocol 0,
 * sequence (2), attribute 0 (request), station, telegram, CRC-16 (polynomial 0x1021, high byte
 * first). A reply has attribute 1 (data) or 2 (ACK/NAK: 00 00 ACK, 00 01 NAK, 00 03 NAK reduced).
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace SBusUdpMaster
{
    class Program
    {
        static int Main(string[] args)
        {
            string host = "127.0.0.1";
            int port = 5050, station = 10, timeout = 1000, failures = 0;
            ushort sequence = 1;
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                udp.Client.ReceiveTimeout = timeout;
                foreach (string arg in args)
                {
                    if (arg.StartsWith("--"))
                    {
                        string[] kv = arg.Substring(2).Split('=');
                        if (kv[0] == "host") host = kv[1];
                        else if (kv[0] == "port") port = int.Parse(kv[1]);
                        else if (kv[0] == "station") station = int.Parse(kv[1]);
                        else if (kv[0] == "timeout") udp.Client.ReceiveTimeout = int.Parse(kv[1]);
                        continue;
                    }
                    byte[] telegram = Hex(arg);
                    byte[] frame = new byte[10 + telegram.Length + 2];
                    Put(frame, 0, frame.Length, 4);
                    frame[4] = 1;
                    Put(frame, 6, sequence++, 2);
                    frame[9] = (byte)station;
                    telegram.CopyTo(frame, 10);
                    Put(frame, frame.Length - 2, Crc(frame, frame.Length - 2), 2);
                    Console.WriteLine("> {0}", BitConverter.ToString(frame).Replace('-', ' '));
                    udp.Send(frame, frame.Length, host, port);
                    try
                    {
                        IPEndPoint from = null;
                        byte[] reply = udp.Receive(ref from);
                        bool ok = reply.Length >= 11 && Crc(reply, reply.Length) == 0
                            && Get(reply, 0, 4) == reply.Length && Get(reply, 6, 2) == Get(frame, 6, 2);
                        Console.WriteLine("< {0}", BitConverter.ToString(reply).Replace('-', ' '));
                        Console.WriteLine("  {0} data: {1}  ({2})",
                            reply.Length > 8 && reply[8] == 2 ? "ACK/NAK" : "answer",
                            reply.Length > 11 ? BitConverter.ToString(reply, 9, reply.Length - 11).Replace('-', ' ') : "",
                            ok ? "length, sequence and CRC ok" : "BAD FRAME");
                        if (!ok) failures++;
                    }
                    catch (SocketException)
                    {
                        Console.WriteLine("< no reply");
                        failures++;
                    }
                }
            }
            return failures == 0 ? 0 : 1;
        }

        static byte[] Hex(string text)
        {
            string hex = text.Replace(" ", "").Replace("-", "");
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return bytes;
        }

        static void Put(byte[] buffer, int offset, int value, int size)
        {
            for (int i = size - 1; i >= 0; i--, value >>= 8)
                buffer[offset + i] = (byte)value;
        }

        static int Get(byte[] buffer, int offset, int size)
        {
            int value = 0;
            for (int i = 0; i < size; i++)
                value = (value << 8) | buffer[offset + i];
            return value;
        }

        static int Crc(byte[] buffer, int length)
        {
            int crc = 0;
            for (int i = 0; i < length; i++)
            {
                crc ^= buffer[i] << 8;
                for (int b = 0; b < 8; b++)
                    crc = ((crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1) & 0xFFFF;
            }
            return crc;
        }
    }
}
