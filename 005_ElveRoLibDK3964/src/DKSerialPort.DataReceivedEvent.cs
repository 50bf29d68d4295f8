using System;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using System.IO.Ports;

namespace ElveRo.LibDK3964
{
    /// <summary>
    /// Serial port implementation of IPort interface.
    /// </summary>
    internal class DKSerialPort : IPort
    {
        /// <summary>
        /// The underlying serial port.
        /// </summary>
        private SerialPort sPort;

        private DKSerialConnection connection;

        private string comPort;
        private int baudrate;
        private int dataBits;
        private Parity parity;
        private StopBits stopBits;
        private Handshake handshake;

        /// <summary>
        /// Data received event.
        /// </summary>
        public event DataReceivedHandler DataReceived;

        /// <summary>
        /// Create a port.
        /// </summary>
        /// <param name="port">COM</param>
        /// <param name="baudRate">30 - 115200</param>
        /// <param name="parity"></param>
        /// <param name="dataBits">5, 6, 7, and 8.</param>
        /// <param name="stopBits"></param>
        public DKSerialPort(DKSerialConnection conn, string port, int baudRate, int dataBits, Parity parity, StopBits stopBits, Handshake handShake)
        {
            this.comPort = port;
            this.baudrate = baudRate;
            this.dataBits = dataBits;
            this.parity = parity;
            this.stopBits = stopBits;
            this.handshake = handShake;
            connection = conn;
            
        }

        /// <summary>
        /// Open the port.
        /// </summary>
        public void Open()
        {
            // Configure port
            sPort = new SerialPort(comPort, baudrate, parity, dataBits, stopBits);
            sPort.Handshake = this.handshake;

            sPort.DataReceived += port_DataReceived;

            // Open it.
            sPort.Open();
        }

        /// <summary>
        /// Check if the port is open.
        /// </summary>
        public bool IsOpen
        {
            get { return sPort != null && sPort.IsOpen; }
        }

        /// <summary>
        /// Close the port.
        /// </summary>
        public void Close()
        {
            if (sPort == null)
                return;

            sPort.DataReceived -= port_DataReceived;
            sPort.Close();
        }

        /// <summary>
        /// Write a byte.
        /// </summary>
        /// <param name="data"></param>
        public void WriteByte(Byte data)
        {
            sPort.Write(new Byte[] { data }, 0, 1);
        }

        public void FireSendByteLogMessage(Byte data)
        {
            connection.Log(LogMessageType.Debug, "Sending Byte {0} ({1}) over port {2}", (byte)data, Convert.ToChar(data).ToString(), sPort.PortName);
        }

        /// <summary>
        /// Write an array.
        /// </summary>
        /// <param name="data"></param>
        public void Write(Byte[] data, int index, int count)
        {
            sPort.Write(data, index, count);
        }

        public void FireSendMsgLogMessage(Byte[] data)
        {
            if (data.Length > 1)
            {
                String msgString = string.Empty;

                for (int count = 0; count < data.Length; count++)
                {
                    msgString = string.Concat(msgString, @"""");
                    msgString = string.Concat(msgString, Convert.ToChar(data[count]));

                    if (count < data.Length - 1)
                        msgString = string.Concat(msgString, @""", ");
                    else
                        msgString = string.Concat(msgString, @"""");
                }

                connection.Log(LogMessageType.Debug, "Sending Array of {0} bytes over port {1}. Message: {2}", data.Length, sPort.PortName, msgString);
            }
        }

        /// <summary>
        /// The number of free bytes in the port's output buffer.
        /// </summary>
        public int OutBufferFreeCount
        {
            get { return sPort.WriteBufferSize - sPort.BytesToWrite; }
        }

        /// <summary>
        /// Clear the input buffer.
        /// </summary>
        public void DiscardInBuffer()
        {
            sPort.DiscardInBuffer();
        }

        /// <summary>
        /// Data received callback. Bubble it up.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (sPort.BytesToRead > 0)
            {
                Byte[] data = new Byte[sPort.BytesToRead];

                sPort.Read(data, 0, data.Length);

                DataReceived(data);
            }
        }
    }
}
