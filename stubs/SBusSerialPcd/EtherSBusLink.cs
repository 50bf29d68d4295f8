// Part of the stand-ins for the controllers behind an FDL gateway (016) and on a serial S-Bus line (010), which are
// not had here: they pass each S-Bus request on to an Ether-S-Bus controller over UDP (the project's S-Bus slave,
// say) and answer with its reply. An Ether-S-Bus frame: an 8-byte header (size of the whole frame, version,
// protocol, sequence; numbers big-endian), the attribute byte (0 request; 1 data, 2 ACK/NAK in a reply), the station
// and telegram or the reply's data, and the CRC-16 (polynomial 0x1021, high byte first) of everything before it.
using System;
using System.Net;
using System.Net.Sockets;

namespace ElveRo.Stubs.SBus
{
    public sealed class EtherSBusLink : IDisposable
    {
        private readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
        private readonly IPEndPoint pcd;
        private readonly int timeout;

        public EtherSBusLink(IPEndPoint pcd, int timeoutMs)
        {
            this.pcd = pcd;
            timeout = timeoutMs;
        }

        /// <summary>
        /// The controller's reply (header, attribute and data, without the CRC) to a request given as
        /// header, attribute, station and telegram; null when no valid reply came in time.
        /// </summary>
        public byte[] Exchange(byte[] request)
        {
            byte[] frame = new byte[request.Length + 2];
            Array.Copy(request, frame, request.Length);
            Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(frame.Length)), frame, 4);
            ushort crc = Crc(frame, request.Length);
            frame[frame.Length - 2] = (byte)(crc >> 8);
            frame[frame.Length - 1] = (byte)crc;
            while (udp.Available > 0)
            {
                IPEndPoint stale = null;
                udp.Receive(ref stale);
            }
            udp.Send(frame, frame.Length, pcd);
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            for (int left = timeout; left > 0; left = (int)(end - DateTime.Now).TotalMilliseconds)
            {
                if (!udp.Client.Poll(left * 1000, SelectMode.SelectRead))
                    break;
                IPEndPoint from = null;
                byte[] reply;
                try
                {
                    reply = udp.Receive(ref from);
                }
                catch (SocketException)
                {
                    continue;
                }
                if (from.Equals(pcd) && reply.Length >= 11 && Crc(reply, reply.Length) == 0 && reply[6] == frame[6] && reply[7] == frame[7])
                {
                    Array.Resize(ref reply, reply.Length - 2);
                    return reply;
                }
            }
            return null;
        }

        public static ushort Crc(byte[] bytes, int count)
        {
            int crc = 0;
            for (int i = 0; i < count; i++)
            {
                crc ^= bytes[i] << 8;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1;
            }
            return (ushort)crc;
        }

        public static IPEndPoint ParseEndPoint(string text)
        {
            string[] hp = text.Split(':');
            return new IPEndPoint(IPAddress.Parse(hp[0]), int.Parse(hp[1]));
        }

        public void Dispose()
        {
            udp.Close();
        }
    }
}
