namespace ElveRo.CALLAREL.Core.Loader
{
    using System.Net.Sockets;
    using System.Text;

    /// <summary>
    /// Maintains state for a loader command request.
    /// </summary>
    public class StateObject
    {
        /// <summary> Buffer size. </summary>
        public const int BufferSize = 1024;

        /// <summary> Reciving socket. </summary>
        public Socket workSocket;

        /// <summary> Receive buffer. </summary>
        public byte[] buffer = new byte[BufferSize];

        // Increase this if you allow binary commands

        /// <summary> String buffer. </summary>
        public StringBuilder sb = new StringBuilder();
    }
}
