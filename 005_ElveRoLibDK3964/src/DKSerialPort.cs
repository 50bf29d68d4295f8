/*
 * Adapts a System.IO.Ports.SerialPort to the IPort interface used by the state machine. A single
 * portLock serializes the calls that open, close, read and write the port. Open starts a
 * background reader thread that polls BytesToRead every 5 ms, reads what is there and raises
 * DataReceived with exactly the bytes read. Close stops that thread before closing the port.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Globalization;
using System.Threading;

using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Logger;

namespace ElveRo.LibDK3964
{
	/// <summary>
	/// Summary description for DKSerialPort.
	/// </summary>
	internal class DKSerialPort : IPort
	{
		public event DataReceivedHandler		DataReceived;

		private SerialPort				port;
		private object					portLock = new object();
		private DKConnection			conn;

		internal DKSerialPort(DKConnection conn, string name, int baudrate, int dataBits, Parity parity, StopBits stopBits, Handshake handShake)
		{
			this.conn = conn;
			this.port = new SerialPort(name);
			this.port.RtsEnable = true;
			this.port.ErrorReceived += new SerialErrorReceivedEventHandler(port_ErrorReceived);
			this.port.BaudRate = baudrate;
			this.port.Handshake = handShake;
			this.port.StopBits = stopBits;
			this.port.Parity = parity;
			this.port.DataBits = dataBits;
			try
			{
				this.port.ReceivedBytesThreshold = 1;
			}
			catch (NotImplementedException)
			{
				// Mono has no ReceivedBytesThreshold; the reader thread below polls the port instead
			}
		}

		/// <summary>
		/// Serial line errors are only written to the console; the state machine is not told of
		/// them.
		/// </summary>
		private void port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
		{
			Console.WriteLine("***************************************");
			Console.WriteLine("*** " + e.EventType + " " + e.ToString());
			Console.WriteLine("***************************************");
		}

		
		public void DiscardInBuffer()
		{
			lock (this.portLock)
			{
				try
				{
					// Exceptions are swallowed, so a failed discard does not stop the STX bid that
					// follows.
					this.port.DiscardInBuffer();
				}
				catch {}
			}
			conn.Log(LogMessageType.SerialPortInfo, "LibDK: DiscardInBuffer");
		}

		public int OutBufferFreeCount
		{
			get
			{
				// A fixed 2000 is reported whatever the port holds, so SendDataToPort writes in
				// chunks of at most 2000 bytes and never sleeps.
				int result;
				lock (this.portLock)
				{
					//
					// FOR SOME REASON, THE COMPACTLOGIX *ALWAYS* RETURNS 0
					// FROM OUTBUFFERFREECOUNT !!!!
					//

					result = 2000;
				}
				return result;
			}
		}

		public bool IsOpen
		{
			get
			{
				bool result;
				lock (this.portLock)
				{
					result = this.port != null && this.port.IsOpen; 
				}
				return result;
			}
		}		
		
		/// <summary>
		/// Throws if the port is already open. Pending input is discarded before the reader starts,
		/// so bytes from before opening never reach the state machine.
		/// </summary>
		public void Open()
		{
			lock (this.portLock)
			{
				if (this.port.IsOpen)
					throw new InvalidOperationException("Port is already open");
				try
				{
					this.port.Open();
					conn.Log(LogMessageType.SerialPortInfo, "LibDK: Serial port {0} open> Baudrate: {1}, DataBits: {2}, Parity: {3}, StopBits: {4}, Handshake: {5}", this.port.PortName, this.port.BaudRate, 
						this.port.DataBits, this.port.Parity, this.port.StopBits, this.port.Handshake);
					this.port.DiscardInBuffer();			
					this.StartReader();
				}
				catch
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Throws if the port is not open. The reader is stopped before closing, and errors from
		/// stopping or closing are swallowed.
		/// </summary>
		public void Close()
		{
			lock (this.portLock)
			{
				if (!this.port.IsOpen)
					throw new InvalidOperationException("Port is not open");
				try
				{
					this.StopReader();
					try
					{
						this.port.Close();
					}
					catch {}
					conn.Log(LogMessageType.SerialPortInfo, "LibDK: Serial port {0} closed", this.port.PortName);
				}
				catch
				{
				}
			}
		}

		#region Reader thread
		private	Thread reader;
		private void StartReader()
		{
			this.reader = new Thread(new ThreadStart(this.Reader));
			this.reader.Start();
		}

		private void StopReader()
		{
			try
			{
				// Any exception from Abort is ignored, and the reference is dropped either way.
				this.reader.Abort();
			}
			catch
			{
			}
			this.reader = null;
		}
		#endregion

		private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
		{			
			Console.WriteLine("Data Received event");
			byte[] buffer = new byte[2000];
			Console.WriteLine("Bytes to read: " + buffer.Length);
			int count = this.port.Read(buffer, 0, buffer.Length);
			byte[] data = new byte[count];
			Array.Copy(buffer, data, count);
			Console.WriteLine("Read done: " + data.Length);
		}

		/// <summary>
		/// Loops until the port is null or closed. A failed Read leaves count at 0, and that chunk
		/// is dropped. A short read is trimmed so handlers get only real bytes. DataReceived is
		/// raised outside the lock, so threads that write to the port are not blocked while the
		/// handlers run.
		/// </summary>
		private void Reader()
		{
			// Bounds how long a single Read can block while it holds the lock.
			this.port.ReadTimeout = 100;
			while (true)
			{
				int available = 0;
				int	count = 0;
				byte[] data;
				lock (this.portLock)
				{
					if (this.port == null || !this.port.IsOpen)
						break;
					available = this.port.BytesToRead;
				}
				if (available == 0)
				{
					Thread.Sleep(5);
				}
				else
				{
					lock (this.portLock)
					{
						data = new byte[available];
						try
						{
							count = this.port.Read(data, 0, data.Length);
						}
						catch
						{
						}
						conn.Log(LogMessageType.SerialPortDebug, "LibDK: Read done({0:x})", new Object[]{data});
					}
					if (count > 0)
					{
						if (count < data.Length)
							Array.Resize(ref data, count);
						this.FireDataReceived(data);
					}
				}
			}
		}

		private void FireDataReceived(byte[] data)
		{
			if (this.DataReceived != null)
				this.DataReceived(data);
		}

		public void WriteByte(byte data)
		{
			lock (this.portLock)
			{
				if (!this.port.IsOpen)
					throw new InvalidOperationException("Port not open");
				this.port.Write(new byte[]{data}, 0, 1);
			}			
			conn.Log(LogMessageType.SerialPortDebug, "LibDK: WriteByte ({0:x})", data);
		}

		public void Write(byte[] data, int index, int count)
		{
			lock (this.portLock)
			{
				if (!this.port.IsOpen)
					throw new InvalidOperationException("Port not open");

				// Logs the whole array, not just the slice from index that is actually written.
				conn.Log(LogMessageType.SerialPortDebug, "LibDK: Write ({0})", this.ByteArrayToString(data));

				this.port.Write(data, index, count);
			}
		}


		/// <summary>
		/// Returns the StringBuilder, which the logger formats by calling ToString. Each byte
		/// becomes unpadded lowercase hex followed by a space, so 02 10 gives "2 10 ".
		/// </summary>
		internal object ByteArrayToString(byte[] data)
		{
			StringBuilder hexBuffer  = new StringBuilder();
			foreach (byte b in data) 
				hexBuffer.AppendFormat(CultureInfo.InvariantCulture, "{0:x} ", b); 
			return hexBuffer;
		}
	}
}
