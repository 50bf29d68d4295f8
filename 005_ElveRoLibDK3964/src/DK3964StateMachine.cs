/*
 * Runs a serial block protocol in both directions over an IPort. Send bids with STX and waits for
 * a DLE reply. It then writes the data with every DLE doubled, a DLE ETX trailer and an XOR check
 * byte, and waits for a second DLE, retrying within set attempt limits. While idle, an incoming
 * STX starts reception: the block is unescaped, checked and handed out through DataReceived. The
 * current state is the Dispatch delegate, which receives one DKStateMachineEvent per incoming byte
 * or timer expiry. The state methods take stateMutex, which the owning thread may re-enter, so
 * states can call each other directly while only one thread drives transitions at a time.
 */
using System;
using System.IO;
using System.Threading;

using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Logger;

namespace ElveRo.LibDK3964
{
	/// <summary>
	/// Summary description for DK3964StateMachine.
	/// </summary>
	public class DK3964StateMachine
	{
		const byte NAK = 0x15;
		const byte STX = 0x02;
		const byte ETX = 0x03;
		const byte DLE = 0x10;

		public event DKProgressEventHandler Progress;
		public event DKErrorEventHandler Error;
		public event	DKDataEventHandler DataReceived;

		delegate void State(DKStateMachineEvent e);

		private IPort														port;
		/// <summary>
		/// Setup attempt limit: how many STX bids are made within one transmission attempt before
		/// giving up with NAK; sacCurrent counts them starting at 1.
		/// </summary>
		private int															sac;
		private int															sacCurrent;
		/// <summary>
		/// Transmission attempt limit: how many times the whole data block may go unacknowledged
		/// before NAK; tacCurrent counts them starting at 1.
		/// </summary>
		private int															tac;
		private int															tacCurrent;
		/// <summary>
		/// Milliseconds to wait for a DLE reply after STX and after the data block (adt), and
		/// allowed between received chunks (cdt); both are passed straight to StartTimer.
		/// </summary>
		private int															adt;
		private int															cdt;
		/// <summary>
		/// Busy flags checked by Send and IsSendPossible; each is cleared when its path returns
		/// Dispatch to the idle state.
		/// </summary>
		private bool														receiving;
		private bool														sending;
		private bool														stxSent;
		/// <summary>
		/// Set when a received DLE is followed by a byte other than DLE or ETX; reception still
		/// runs to the check byte, then ends with NAK.
		/// </summary>
		private bool														nakNoted;
		private byte[]														dataToSend;
		/// <summary>
		/// Running XOR shared by the send and receive paths, which do not overlap: reception starts
		/// only from the idle state, and Send refuses while receiving.
		/// </summary>
		private byte														bcc;
		/// <summary>
		/// Previous received byte, used to detect DLE pairs; reset to 0 after a doubled DLE so the
		/// second DLE does not open a new pair.
		/// </summary>
		private byte														lastRecvByte;

		private MemoryStream												recvBuffer;
		/// <summary>
		/// The only timer whose expiry is acted on; OnTimeout ignores callbacks from any other
		/// timer instance.
		/// </summary>
		private Timer														timer;
		
		private State														Dispatch;
		private Mutex														stateMutex = new Mutex();

		private	ILogger														logger = null;

		//just so we only have 1 instance of each type of state
		private State														idleStateDelegate;
		private State														sendWaitDLE1StateDelegate;
		private State														sendNoReceiveStateDelegate;
		private State														sendWaitDLE2StateDelegate;
		private State														recvWaitDataStateDelegate;
		private State														recvWaitBCCStateDelegate; 
		
		private DKConnection												conn = null;

		/// <summary>
		/// The machine starts idle and subscribes to the port at once, so bytes flow into IdleState
		/// from construction on.
		/// </summary>
		internal DK3964StateMachine(DKConnection conn, IPort port, int sac, int tac, int adt, int cdt)
		{
			this.conn = conn;
			conn.Log(LogMessageType.SerialPortInfo, "DK: State machine create with SAC: {0}, TAC: {1}, ADT: {2}, CDT: {3}", sac, tac, adt, cdt);

			this.idleStateDelegate			= new State(this.IdleState);
			this.sendWaitDLE1StateDelegate	= new State(this.SendWaitDLE1State);
			this.sendNoReceiveStateDelegate	= new State(this.SendNoReceiveState);
			this.sendWaitDLE2StateDelegate	= new State(this.SendWaitDLE2State);
			this.recvWaitDataStateDelegate	= new State(this.RecvWaitDataState);
			this.recvWaitBCCStateDelegate	= new State(this.RecvWaitBCCState); 

			this.port = port;
			this.sac = sac;
			this.tac = tac;
			this.adt = adt;
			this.cdt = cdt;
			this.Dispatch = this.idleStateDelegate;

			port.DataReceived += new DataReceivedHandler(this.OnDataReceived);
		}

		/// <summary>
		/// Setters only; the new limits and delays apply at the next comparison or timer start,
		/// including during a transfer already in progress.
		/// </summary>
		public int SetupAttemptCount 
		{
			set 
			{
				this.sac = value;
			}
		}

		public int TransmissionAttemptCount 
		{
			set 
			{
				this.tac = value;
			}
		}

		public int AttemptDelayTime 
		{
			set 
			{
				this.adt = value;
			}
		}

		public int CharDelayTime 
		{
			set 
			{
				this.cdt = value;
			}
		}

		/// <summary>
		/// Defaults: 6 setup attempts, 6 transmission attempts, a 4000 ms acknowledge wait and a
		/// 1020 ms character delay.
		/// </summary>
		internal DK3964StateMachine(DKConnection conn, IPort port) : this(conn, port, 6, 6, 4000, 1020)
		{
		}


		internal void SetLogger(ILogger logger)
		{
			this.logger = logger;
		}

		/// <summary>
		/// A second call returns at the null check. A freshly built delegate removes the
		/// subscription because delegates compare equal by target and method.
		/// </summary>
		public void Dispose()
		{
			if (this.port == null)
				return;
			this.port.DataReceived -= new DataReceivedHandler(this.OnDataReceived);
			this.StopTimer();
			this.port = null;
		}


		/// <summary>
		/// Writes as much as OutBufferFreeCount allows per pass, sleeping 1 ms when it reports
		/// zero. For example, 4500 bytes with 2000 free go out as 2000, 2000 and then 500.
		/// </summary>
		private void SendDataToPort(byte[] data)
		{
			int	offset = 0;
			int freeCount;
			int count = data.Length;

			conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendDataToPort ({0} bytes)", count);

			while (true)
			{
				freeCount = this.port.OutBufferFreeCount;
				if (freeCount == 0)
					Thread.Sleep(1);
				if (freeCount != 0)
				{
					if (freeCount > count)
						freeCount = count;
					this.port.Write(data, offset, freeCount);
					count -= freeCount;
					offset += freeCount;
					if (count <= 0)
						break;
				}
			}

			conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendDataToPort");
		}

		
		/// <summary>
		/// Starts a new block with tacCurrent at 1; later retries re-enter at SendInitSACState, so
		/// tacCurrent keeps counting across them.
		/// </summary>
		private void SendInitTACState()
		{
			conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendInitTACState");

			this.tacCurrent = 1;

			try
			{
				this.SendInitSACState();
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendInitTACState");
			}
		}

		/// <summary>
		/// Each transmission attempt gets a fresh setup count before the STX bid.
		/// </summary>
		private void SendInitSACState()
		{
			conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendInitSACState");

			this.sacCurrent = 1;
			
			try
			{
				this.SendSendSTXState();
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendInitSACState");
			}
		}


		private void SendSendSTXState()
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendSendSTXState");

				// Dispatch is set and stale input discarded before STX goes out, so the next byte
				// read is taken as the reply to this STX.
				this.Dispatch = this.sendWaitDLE1StateDelegate;
				this.port.DiscardInBuffer();
				this.port.WriteByte(STX);
				this.stxSent = true;
				this.SendStartADT1State();
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendSendSTXState");
				this.stateMutex.ReleaseMutex();
			}
		}

		private void SendStartADT1State()
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendStartADT1State");

				// Expiry reaches SendWaitDLE1State as a Timeout event.
				this.StartTimer(this.adt);
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendStartADT1State");
				this.stateMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Handles the reply to STX. DLE moves on to writing the data. STX from the peer re-arms
		/// the wait without counting an attempt. Any other byte, or a timeout, counts a setup
		/// attempt. With sac 6, sacCurrent runs 2 through 6 resending STX, and at 7 NAK is sent and
		/// Error raised.
		/// </summary>
		private void SendWaitDLE1State(DKStateMachineEvent evnt)
		{
			this.stateMutex.WaitOne();
			conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendWaitDLE1State ({0})", evnt);

			try
			{
				// Stopped first so the pending timer cannot fire while this event is handled or a
				// retry is set up.
				this.StopTimer();
				if (!evnt.Timeout)
				{
					if (evnt.DataByte == DLE)
					{
						conn.Log(LogMessageType.dkLowDetails, "LibDK: Received DLE");

						// Any byte that arrives while the block is still being prepared is routed
						// to SendNoReceiveState and aborts the send.
						this.Dispatch = this.sendNoReceiveStateDelegate;
						this.SendSendDataState();
						return;
					}
					else if (evnt.DataByte == STX)
					{
						conn.Log(LogMessageType.dkInfo1, "LibDK: Received STX");

						this.SendStartADT1State();
						return;
					}
					else 
						conn.Log(LogMessageType.dkInfo2, "LibDK: Received invalid character ({0})", evnt.DataByte);
				}

				this.sacCurrent++;
				conn.Log(LogMessageType.dkInfo2, "LibDK: SAC now{0}", this.sacCurrent);
				if (this.sacCurrent <= this.sac)
				{
					this.SendSendSTXState();
				}
				else
				{
					conn.Log(LogMessageType.dkInfo1, "LibDK: Exeeded setup attempt count, send NAK");

					this.SendSendNAKState();
					this.FireErrorEvent("Setup attempt count exeeded.");
				}
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendWaitDLE1State");
				this.stateMutex.ReleaseMutex();
			}
		}

		private void SendSendDataState()
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendSendDataState");

				// Sized for the worst case, in which every byte is DLE and is doubled.
				byte[]	buffer = new byte[this.dataToSend.Length * 2];
				int index = 0;
				this.bcc = 0;
				// The check byte covers both copies of a doubled DLE and the DLE ETX trailer,
				// matching the receiver, which XORs every byte it sees. For data 41 10 the frame
				// is 41 10 10 10 03 52, because 41^10^10^10^03 = 52.
				for (int i = 0; i < this.dataToSend.Length; i++)
				{
					byte b = this.dataToSend[i];
					this.bcc ^= b;
					buffer[index] = b;
					index++;
					if (b == DLE)
					{
						this.bcc ^= b;
						buffer[index] = b;
						index++;
					}
				}
				byte[] real = new byte[index + 3];
				Array.Copy(buffer, real, index);
				real[index] = DLE;
				this.bcc ^= DLE;
				real[index + 1] = ETX;
				this.bcc ^= ETX;
				real[index + 2] = this.bcc;
				// The timer and Dispatch are switched before writing, so the acknowledgement is
				// handled by SendWaitDLE2State.
				this.SendStartADT2State();
				this.SendDataToPort(real);
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendSendDataState");
				this.stateMutex.ReleaseMutex();
			}
		}

		private void SendEndDataState()
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendEndDataState");

				// Appends the DLE ETX trailer and the check byte to whatever bcc holds at the time
				// of the call.
				byte[] buffer = new byte[3];
				buffer[0] = DLE;
				this.bcc ^= DLE;
				buffer[1] = ETX;
				this.bcc ^= ETX;
				buffer[2] = this.bcc;
				this.SendStartADT2State();
				this.SendDataToPort(buffer);
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendEndDataState");
				this.stateMutex.ReleaseMutex();
			}
		}

		private void SendStartADT2State()
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendStartADT2State");

				this.StartTimer(this.adt);
				this.Dispatch = this.sendWaitDLE2StateDelegate;
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendStartADT2State");
				this.stateMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// DLE completes the send and returns to idle. Anything else, or a timeout, counts a
		/// transmission attempt and restarts from the STX bid. With tac 6, at most 6 blocks are
		/// written before NAK and Error.
		/// </summary>
		private void SendWaitDLE2State(DKStateMachineEvent evnt)
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendWaitDLE2StateDelegate");

				if (evnt.DataByte == DLE)
				{
					this.Dispatch = this.idleStateDelegate;
					this.stxSent = false;
					this.sending = false;
					this.FireProgressEvent("Data sent successfully.");
					return;
				}
				else 
				{
					if (!evnt.Timeout)
						this.StopTimer();
					this.tacCurrent++;
					conn.Log(LogMessageType.dkInfo2, "LibDK: Transmission attempt count now: {0}", this.tacCurrent);

					if (this.tacCurrent <= this.tac)
						this.SendInitSACState();
					else 
					{
						this.SendSendNAKState();
						this.FireErrorEvent("Transmission attempt count exeeded");
					}
				}
			}

			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendWaitDLE2StateDelegate");
				this.stateMutex.ReleaseMutex();
			}
		}

		private void SendSendNAKState()
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendSendNAKState");

				// Returning to idle lets a later STX from the peer start reception.
				this.Dispatch = this.idleStateDelegate;
				this.port.WriteByte(NAK);
				this.sending = false;
			}
			finally
			{
				this.stateMutex.ReleaseMutex();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendSendNAKState");
			}
		}

		/// <summary>
		/// Copies the data, so later changes to the caller's array don't alter the frame. The STX
		/// bid and timer start run on the caller's thread, and the rest continues on the port and
		/// timer threads. A true result therefore means the send started, not that it was
		/// delivered; the outcome arrives through Progress or Error.
		/// </summary>
		public bool Send(byte[] data)
		{
			bool	result = true;

			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering Send ({0} bytes)", data.Length);

				this.stxSent = false;
				if (this.sending)
				{
					this.FireErrorEvent("Send not allowed, another send in progress.");
					result = false;
				}
				else if (this.receiving)
				{
					this.FireErrorEvent("Send not allowed, receiving data.");
					result = false;
				}
				else
				{
					this.dataToSend = new byte[data.Length];
					data.CopyTo(this.dataToSend, 0);
					this.sending = true;
					this.SendInitTACState();
				}
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving Send ({0} bytes)", data.Length);
				this.stateMutex.ReleaseMutex();
			}

			return result;
		}

		public bool IsSendPossible()
		{
			// A snapshot only; another thread may change either flag right after the mutex is
			// released.
			this.stateMutex.WaitOne();
			bool result = !this.sending && !this.receiving;
			this.stateMutex.ReleaseMutex();
			return result;
		}

		/// <summary>
		/// Reached by any byte that arrives after the peer's DLE but before the data block has been
		/// written.
		/// </summary>
		private void SendNoReceiveState(DKStateMachineEvent evnt)
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering SendNoReceiveState");

				this.SendSendNAKState();
				this.FireErrorEvent("Received unexpeced charackter");
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving SendNoReceiveState");
				this.stateMutex.ReleaseMutex();
			}
		}


		private void IdleState(DKStateMachineEvent evnt)
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering IdleState");

				// Only STX leaves the idle state; other bytes and timeouts are ignored.
				if (evnt.DataByte == STX)
				{
					this.nakNoted = false;
					this.receiving = true;
					this.RecvSendDLE1State();
				}
			}
			finally
			{
				this.stateMutex.ReleaseMutex();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving IdleState");
			}
		}

		private void RecvSendDLE1State()
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering RecvSendDLE1State");

				// Resets the unescaping state, buffer and check sum, acknowledges the peer's STX
				// with DLE and arms the character-delay timer.
				this.lastRecvByte = 0;
				this.Dispatch = this.recvWaitDataStateDelegate;
				this.recvBuffer = new MemoryStream(100);
				this.bcc = 0;
				this.port.WriteByte(DLE);
				this.StartTimer(this.cdt);
				
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving RecvSendDLE1State");
				this.stateMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// XORs every byte, including escapes. A lone DLE is held back; DLE DLE stores one DLE, and
		/// DLE ETX switches to waiting for the check byte. For example, 41 10 10 10 03 stores 41 10
		/// and leaves bcc at 52. Later bytes of the same chunk go to the new state, because
		/// Dispatch is read per byte.
		/// </summary>
		private void RecvWaitDataState(DKStateMachineEvent evnt)
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering RecvSWaitDataState");

				if (evnt.Timeout)
				{
					this.RecvSendNAKState();
					this.FireErrorEvent("Timeout while receiving data.");
					return;
				}

				this.bcc ^= evnt.DataByte;

				byte previousByte = this.lastRecvByte;
				this.lastRecvByte = evnt.DataByte;
				if (previousByte == DLE)
				{
					if (evnt.DataByte == ETX)
					{
						this.Dispatch = this.recvWaitBCCStateDelegate;
					}
					else if (evnt.DataByte == DLE)
					{
						this.recvBuffer.WriteByte(DLE);
						this.lastRecvByte = 0;
					}
					else 
					{
						this.nakNoted = true;
					}
				}
				else if (evnt.DataByte != DLE)
				{
					this.recvBuffer.WriteByte(evnt.DataByte);			
				}

				// OnDataReceived stopped the timer once for the whole chunk, so it is re-armed
				// only after the chunk's last byte.
				if (evnt.IsLastByte)
					this.StartTimer(this.cdt);
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving RecvSWaitDataState");
				this.stateMutex.ReleaseMutex();
			}
		}

		private void RecvWaitBCCState(DKStateMachineEvent evnt)
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering RecvWaitBCCState");

				// XORing the check byte into the running sum gives 0 when they match, for example
				// 52 ^ 52; the old value is kept so it can be logged as the expected byte.
				byte oldBCC = this.bcc;
				this.StopTimer();
				if (evnt.Timeout)
				{
					this.RecvSendNAKState();
					this.FireErrorEvent("Timeout while receiving data.");
					return;
				}
				this.bcc ^= evnt.DataByte;
				if (this.bcc != 0)
					conn.Log(LogMessageType.dkInfo1, "LibDK: BCC failure, should be {0} is {1}", oldBCC, evnt.DataByte);

				if (this.bcc != 0 || this.nakNoted)
				{
					this.RecvSendNAKState();
					if (this.nakNoted)
						this.FireErrorEvent("NAK noted");
					else
						this.FireErrorEvent("BCC failure");
				}
				else
				{
					byte[] data = this.recvBuffer.ToArray();
					this.recvBuffer = null;
					conn.Log(LogMessageType.dkLowDetails, "LibDK: Finished receiving {0} bytes", data.Length);
					// The DLE acknowledgement goes out and the state returns to idle before
					// DataReceived handlers run.
					this.RecvSendDLE2State();
					this.FireDataReceivedEvent(data);
				}
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving RecvWaitBCCState");
				this.stateMutex.ReleaseMutex();
			}
		}

		private void RecvSendDLE2State()
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering RecvSendDLE2State");

				// Ends a successful reception, leaving the state idle with the receiving flag
				// cleared.
				this.Dispatch = this.idleStateDelegate;
				this.receiving = false;
				this.port.WriteByte(DLE);
				this.FireProgressEvent("Ready");
			}
			finally
			{
				this.stateMutex.ReleaseMutex();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving RecvSendDLE2State");
			}
		}

		private void RecvSendNAKState()
		{
			try
			{
				this.stateMutex.WaitOne();
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Entering RecvSendNAKState");

				// Ends a failed reception the same way as a successful one, except that NAK
				// replaces DLE; the partial buffer is not delivered.
				this.Dispatch = this.idleStateDelegate;
				this.port.WriteByte(NAK);
				this.receiving = false;
				this.FireProgressEvent("Ready");
			}
			finally
			{
				conn.Log(LogMessageType.dkLowDetails, "LibDK: Leaving RecvSendNAKState");
				this.stateMutex.ReleaseMutex();
			}
		}


		/// <summary>
		/// called when data is received on the serial port.
		/// </summary>
		private void OnDataReceived(byte[] data)
		{
			// Stopped once for the chunk, and re-armed by whichever state expects more input. Each
			// byte is dispatched separately, and an exception from one byte is swallowed so the
			// following bytes are still processed.
			this.StopTimer();
			DKStateMachineEvent evnt = new DKStateMachineEvent();
			evnt.Timeout = false;
			for (int i = 0, l = data.Length; i < l; i++)
			{
				evnt.DataByte = data[i];
				evnt.IsLastByte = i == l - 1;
				try
				{
					try
					{
						this.stateMutex.WaitOne();
						this.Dispatch(evnt);
					}
					finally
					{
						try
						{
							this.stateMutex.ReleaseMutex();
						}
						catch
						{
							//make sure event processing can continue when locking fails.
						}
					}
				}
				catch
				{
					//keep reading new data
				}
			}
		}


		/// <summary>
		/// called when the timer->thread has timed out. 
		/// </summary>
		private void OnTimeout(object o)
		{
			// Runs on a thread-pool thread and takes the mutex like any port event.
			DKStateMachineEvent e = new DKStateMachineEvent();
			e.Timeout = true;
			try
			{
				this.stateMutex.WaitOne();
				try
				{
					// A stale timer that was replaced or stopped fails this comparison, so only
					// the current wait produces a Timeout event.
					if (o == this.timer)
						this.Dispatch(e);
				}
				finally
				{
					this.stateMutex.ReleaseMutex();
				}
			}
			catch
			{
				//make sure changing or dispatching the event doesn't raise an exception.
			}
		}

		/// <summary>
		/// Creates a one-shot timer. This Timer constructor passes the timer itself as the callback
		/// state, which OnTimeout compares with this.timer.
		/// </summary>
		private void StartTimer(int msec)
		{
			this.timer = new Timer(new TimerCallback(this.OnTimeout));
			this.timer.Change(msec, Timeout.Infinite);
		}

		private void StopTimer()
		{
			if (this.timer != null)
			{
				this.timer.Dispose();
				this.timer = null;
			}
		}

		/// <summary>
		/// The event helpers raise events synchronously on the calling thread while stateMutex is
		/// held, so other threads' bytes and timeouts wait until the handlers return.
		/// </summary>
		private void FireDataReceivedEvent(byte[] data)
		{
			if (this.DataReceived != null)
				this.DataReceived(data);
		}

		private void FireProgressEvent(string msg)
		{
			if (this.Progress != null)
				this.Progress(msg);
		}

		private void FireErrorEvent(string msg)
		{
			if (this.Error != null)
				this.Error(msg);
		}
	}
}
