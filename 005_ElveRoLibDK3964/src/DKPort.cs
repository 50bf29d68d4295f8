using System;
using System.IO.Ports;

namespace ElveRo.LibDK3964
{
    /// <summary>
    /// Port delegate.
    /// Is called when new data are available.
    /// </summary>
    /// <param name="data"></param>
    internal delegate void DataReceivedHandler(Byte[] data);
    
    /// <summary>
    /// Port interface.
    /// Connects the 3964 state machine and the HAL.
    /// </summary>
    internal interface IPort
    {
        /// <summary>
        /// Data received call back.
        /// </summary>
        event DataReceivedHandler DataReceived;

        /// <summary>
        /// The number of free bytes in the port's output buffer.
        /// </summary>
        int OutBufferFreeCount { get; }

        /// <summary>
        /// Open Port.
        /// </summary>
        void Open();

        /// <summary>
        /// Check if port is open.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Close port.
        /// </summary>
        void Close();

        /// <summary>
        /// Write a byte to port buffer.
        /// </summary>
        /// <param name="data"></param>
        void WriteByte(Byte data);

        /// <summary>
        /// Write an array of bytes to port buffer.
        /// </summary>
        /// <param name="data"></param>
        void Write(Byte[] data, int index, int count);

        /// <summary>
        /// Clear port buffer.
        /// </summary>
        void DiscardInBuffer();
    }
}
