// Stand-in for the serial port under 005's DKConnection: Mono's SerialPort cannot open a pseudo-terminal (setting
// DTR fails with "Inappropriate ioctl for device"), so this port reads and writes the device file (e.g. one end of
// a socat pty pair in raw mode) as a plain stream, through 005's own internal port interface IPort. It reads and
// writes through two streams: Mono gives a FileStream one buffer for reads and writes, so a write from one thread
// while the reader thread waits in a read can send the bytes just read back out.
using System;
using System.IO;
using System.Threading;

namespace ElveRo.LibDK3964
{
    /// <summary>
    /// A DKConnection over a device file read and written as a stream.
    /// </summary>
    public class DKStreamConnection : DKConnection
    {
        private readonly DKStreamPort port;

        public DKStreamConnection(string path)
        {
            port = new DKStreamPort(path);
        }

        internal override IPort GetPort()
        {
            return port;
        }
    }

    internal class DKStreamPort : IPort
    {
        public event DataReceivedHandler DataReceived;

        private readonly string path;
        private FileStream stream;
        private FileStream output;
        private Thread reader;

        internal DKStreamPort(string path)
        {
            this.path = path;
        }

        public int OutBufferFreeCount
        {
            get { return 2000; }
        }

        public bool IsOpen
        {
            get { return stream != null; }
        }

        public void Open()
        {
            if (stream != null)
                throw new InvalidOperationException("Port is already open");
            stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            output = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            reader = new Thread(Reader);
            reader.IsBackground = true;
            reader.Start(stream);
        }

        public void Close()
        {
            if (stream == null)
                throw new InvalidOperationException("Port is not open");
            FileStream s = stream;
            stream = null;
            s.Close();
            output.Close();
            output = null;
            reader.Abort();
            reader = null;
        }

        private void Reader(object o)
        {
            FileStream s = (FileStream)o;
            byte[] buffer = new byte[2000];
            try
            {
                while (s == stream)
                {
                    int count = s.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                        break;
                    byte[] data = new byte[count];
                    Array.Copy(buffer, data, count);
                    if (DataReceived != null)
                        DataReceived(data);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void WriteByte(byte data)
        {
            Write(new byte[] { data }, 0, 1);
        }

        public void Write(byte[] data, int index, int count)
        {
            if (stream == null)
                throw new InvalidOperationException("Port not open");
            output.Write(data, index, count);
            output.Flush();
        }

        public void DiscardInBuffer()
        {
            // bytes are handed on as soon as they are read: nothing waits in a buffer here
        }
    }
}
