/*
 * Serial form of DKConnection that builds a DKSerialPort from the given line settings and hands it
 * back through GetPort.
 */
using System;

namespace ElveRo.LibDK3964
{
    /// <summary>
    /// DK serial connection
    /// </summary>
    public class DKSerialConnection : DKConnection
    {
        #region Fields
        private DKSerialPort port;
        #endregion

        #region Constructors

        /// <summary>
        /// Defaults to 8 data bits, no parity, one stop bit and no handshake.
        /// </summary>
        public DKSerialConnection(String comPort, Int32 baudrate)
            : this(comPort, baudrate, 8, System.IO.Ports.Parity.None, System.IO.Ports.StopBits.One, System.IO.Ports.Handshake.None)
        {
            
        }

        public DKSerialConnection(String comPort, Int32 baudrate, Int32 dataBits, System.IO.Ports.Parity parity, System.IO.Ports.StopBits stopBits, System.IO.Ports.Handshake handShake)
            : base()
        {
            // The port is only configured here. Its SerialPort is created and opened later, when
            // DKConnection.Open calls Port.Open.
            port = new DKSerialPort(this, comPort, baudrate, dataBits, parity, stopBits, handShake);
        }

        #endregion

        #region Public methodes

        internal override IPort GetPort()
        {
            return port;
        }
        #endregion
    }
}
