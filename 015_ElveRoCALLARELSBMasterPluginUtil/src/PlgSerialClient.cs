/*
 * Wraps a single serial port for request and reply exchanges with a device. Connect opens the port
 * and hooks its ErrorReceived event to the port-error callback. Send clears pending input and
 * writes a frame. Receive then polls the port for input against a deadline (Mono raises no
 * DataReceived event), hands each batch of read bytes to the receive callback, and calls the
 * no-response callback once the deadline passes. The expected order is Connect, Send, Receive.
 * Port numbers are taken from the end of the system's port names ("COM12", or "/dev/ttyS12" on
 * Linux), and a name "COM" plus a number that the system lacks opens its port of that number.
 */
using System;
using System.IO.Ports;
using System.Threading;

using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;

namespace ElveRo.CALLAREL.SBMaster_PluginUtil
{
	/// <summary>
	/// 串行端口客户端
	/// </summary>
	public class PlgSerialClient : IDisposable
	{
		/// <summary>
		/// 无响应事件委托,当某事件超过设定的超时时间都没有收到设备响应时发生
		/// </summary>
		public delegate void OnNoResponseDelegate();

		/// <summary>
		/// 接收完成事件委托,当接收到数据时发生
		/// </summary>
		/// <param name="aBytes"></param>
        /// <param name="aCount"></param>
        public delegate void OnReceiveDelegate(byte[] aBytes, int aCount);

		/// <summary>
		/// 串行端口错误事件委托,当串行端口发生异常时发生
		/// </summary>
		/// <param name="ErrorCode"></param>
		/// <param name="ErrorMsg"></param>
		public delegate void OnPortErrorDelegate(int ErrorCode, string ErrorMsg);

		#region 内部类成员

		IPcdOpenData m_IPcdOpenData;
		SerialPort m_SerialPort;
		/// <summary>
		/// Frame most recently passed to Send; SenderRun writes it whole.
		/// </summary>
		byte[] m_DataBuffer;
		int m_NoResponseTimeout;
		bool m_Disposed;
		/// <summary>
		/// Loop flag for Receive, accessed under a lock through IsDispatching, so another thread
		/// can clear it and end the loop after its current wait.
		/// </summary>
		bool m_IsDispatching;

		OnReceiveDelegate m_OnReceive;
		OnNoResponseDelegate m_OnNoResponse;
		OnPortErrorDelegate m_OnSerialPortError;

		#endregion

		#region 构造析构

		/// <summary>
		/// 构造函数
		/// </summary>
        /// <param name="OnReceive"></param>
        /// <param name="OnNoResponse"></param>
        /// <param name="OnPortError"></param>
        public PlgSerialClient(OnReceiveDelegate OnReceive, OnNoResponseDelegate OnNoResponse, OnPortErrorDelegate OnPortError)
		{
			// Only stores the callbacks; the port itself is not created until Connect. Any
			// callback may be null, because every call site checks it first.
			try
			{
				m_OnReceive = OnReceive;
				m_OnNoResponse = OnNoResponse;
				m_OnSerialPortError = OnPortError;
			}
			catch (System.Exception e)
			{
				Globals.Logger.Log(LogMessageType.Error, "PlgSerialClient -> Error:{0}", e.Message);
			}
		}

        /// <summary>
        /// 析构函数
        /// </summary>
		~PlgSerialClient()
		{
			// The finalizer releases the port.
			try
			{
				if (m_SerialPort != null)
				{
					m_SerialPort.Close();
					m_SerialPort.Dispose();
					m_SerialPort = null;
				}
			}
			catch (System.Exception e)
			{
				Globals.Logger.Log(LogMessageType.Error, "~PlgSerialClient -> Error:{0}", e.Message);
			}
		}

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

        /// <summary>
        /// 释放PlgSerialClient占用的资源
        /// </summary>
        /// <param name="disposing">释放标识</param>
        protected virtual void Dispose(bool disposing)
		{
			// m_Disposed is set on both paths, so a second call does nothing; with disposing
			// false, nothing is released here.
			if (!m_Disposed)
			{
				if (disposing)
				{
					try
					{
						if (m_SerialPort != null)
						{
							m_SerialPort.Close();
							m_SerialPort.Dispose();
							m_SerialPort = null;
						}
					}
					catch
					{
						Globals.Logger.Log(LogMessageType.Error, "COM Port Error: Fail to Close!");
					}		
				}
			}
			m_Disposed = true;
		}

		#endregion

		#region 连接管理

		/// <summary>
		/// 关闭端口
		/// </summary>
		public void ClosePort()
		{
			// Failures are swallowed; if Close throws, the field keeps the old port object.
			try
			{
				if (m_SerialPort != null)
				{
					m_SerialPort.Close();
					m_SerialPort.Dispose();
					m_SerialPort = null;
				}
			}
			catch
			{
			}
		}

        /// <summary>
        /// 连接设备
        /// </summary>
        /// <param name="aIPcdOpenData"></param>
		public void Connect(IPcdOpenData aIPcdOpenData)
		{
			// The settings are stored even when the port is already open and the method returns
			// early, so a new name or baud rate takes effect only after ClosePort and another
			// Connect.
			m_IPcdOpenData = aIPcdOpenData;
			try
			{
				//已经打开则返回
				if (m_SerialPort != null && m_SerialPort.IsOpen)
				{
					return;
				}

				Globals.Logger.Log(LogMessageType.Trace, "Connect : {0}", aIPcdOpenData.ToString());

				// Only the name and baud rate come from the settings; framing is fixed at 8 data
				// bits, no parity, one stop bit, DTR and RTS low and no flow control.
				m_SerialPort = new SerialPort(PortName(m_IPcdOpenData.SerialPortName));
				m_SerialPort.BaudRate = (int)m_IPcdOpenData.BaudRate;
				m_SerialPort.DataBits = 8;
				m_SerialPort.Parity = Parity.None;
				m_SerialPort.StopBits = StopBits.One;
				m_SerialPort.DtrEnable = false;
				m_SerialPort.Handshake = Handshake.None;
				m_SerialPort.RtsEnable = false;

				m_SerialPort.ErrorReceived += new SerialErrorReceivedEventHandler(this.OnSerialPortError);
				m_SerialPort.Open();
			}
			catch (PcdException e)
			{
				Globals.Logger.Log(LogMessageType.Error, "Connect -> Communication Error:{0}", e.Message);
				throw e;
			}
			catch (System.Exception e)
			{
				// Other failures are wrapped as S_Connect_Failed with the port name; the name is
				// empty only when no port object is held.
				Globals.Logger.Log(LogMessageType.Error, "Connect -> Error:{0}", e.Message);
				string strPortName = (m_SerialPort != null) ? m_SerialPort.PortName : string.Empty;
				PcdException e2 = new PcdException("Connect", ErrorCode.S_Connect_Failed, "Serial Port Open failed!\n" + strPortName, e.Message);
				throw e2;
			}
		}

        /// <summary>
        /// 是否已经连接
        /// </summary>
        public bool IsConnected
		{
			get
			{
				return m_SerialPort != null && m_SerialPort.IsOpen;
			}
		}

		#endregion

		#region 发送接收操作

        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="aBuffer"></param>
        public void Send(byte[] aBuffer)
		{
			try
			{
				// Send never throws; errors, including a PcdException rethrown by SenderRun, are
				// only logged here.
				m_DataBuffer = aBuffer;
				SenderRun();
			}
			catch(System.Exception e)
			{
				Globals.Logger.Log(LogMessageType.Error, "Send -> Error:{0}", e.Message);
			}
		}

        /// <summary>
        /// 接收
        /// </summary>
        /// <param name="iBufferSize"></param>
        /// <param name="iTimeout"></param>
        public void Receive(int iBufferSize, int iTimeout)
		{
			// The deadline counts from entry, and the remaining time is recomputed on each pass.
			// For example, with iTimeout 500 and 320 ms spent, the wait lasts at most 180 ms; at
			// 500 ms or more, the no-response path runs without waiting.
			DateTime dtBegin = System.DateTime.Now;
			this.IsDispatching = true;

			while(IsDispatching)
			{
				bool iTimeoutExpired = false;


				TimeSpan ts = System.DateTime.Now - dtBegin;
				int iSpentTime = (int)ts.TotalMilliseconds;

				int iRemainTime = iTimeout - iSpentTime;

				if(iRemainTime > 0)
				{
					//等待数据包事件过程中,当定时器未超时,收到数据包事件时读取数据并继续等待
					if(WaitForData(iRemainTime))
					{
						try
						{
							// Reads exactly what is buffered at that moment, so one reply may
							// reach the receive callback in several pieces.
							int iBytesToRead = m_SerialPort.BytesToRead;
							byte[] rcvBuffer = new byte[iBytesToRead];
							m_SerialPort.Read(rcvBuffer, 0, iBytesToRead);

							if(m_OnReceive!= null && rcvBuffer.Length > 0)
							{
								m_OnReceive(rcvBuffer, rcvBuffer.Length);
							}
						}
						catch(System.Exception e)
						{
							Globals.Logger.Log(LogMessageType.Error, "Receive -> Error:{0}", e.Message);
							PcdException e2 = new PcdException("Receive", ErrorCode.S_Receive_Failed, "Read failed!", e.Message);
							throw e2;
						}
					}
					else
					{
						iTimeoutExpired = true;
					}
				}
				else
				{
					iTimeoutExpired = true;
				}

				//等待加载数据包超时
				if(iTimeoutExpired)
				{
					try
					{
						if(m_OnNoResponse!= null)
						{
							m_OnNoResponse();
						}
					}
					catch(System.Exception e)
					{
						Globals.Logger.Log(LogMessageType.Error, "Receive -> Exception occured in OnNoResponse handler, Error:{0}", e.Message);
						PcdException e2 = new PcdException("Receive", ErrorCode.S_Receive_Failed, "Exception occured in OnNoResponse handler!", e.Message);
						throw e2;
					}

					break;
				}
			}
		}

        /// <summary>
        /// 获取端口名称
        /// </summary>
        /// <param name="oPluginPorts"></param>
        /// <param name="oPluginPortNames"></param>
		public void GetPluginPorts(out int[] oPluginPorts, out string[] oPluginPortNames)
		{
            // Each name ends with its number; for example, "COM12" or "/dev/ttyS12" gives port 12.
            oPluginPortNames = SerialPort.GetPortNames();

			if(oPluginPortNames == null)
			{
				oPluginPorts = null;
				return;
			}

			try
			{
				oPluginPorts = new int[oPluginPortNames.Length];

				for(int i = 0; i < oPluginPortNames.Length; ++i)
				{
					oPluginPorts[i] = PortNumber(oPluginPortNames[i]);
				}
			}
			catch(System.Exception)
			{
				// Any name without a number at its end makes both arrays null, so callers get
				// every port or none.
				oPluginPortNames = null;
				oPluginPorts = null;
			}
		}

        /// <summary>
        /// 是否积极调度
        /// </summary>
		public bool IsDispatching
		{
			// lock(this) uses the same monitor as any outside code that locks on this instance.
			get { lock(this) { return m_IsDispatching;    } }
			set { lock(this) { m_IsDispatching = value; } }
		}

		#endregion

		#region 内部方法

        private void OnSerialPortError(object sender,SerialErrorReceivedEventArgs e)
        {
            if(m_OnSerialPortError != null)
            {
                // The error code passed is always 0, and the message is the ToString of the event
                // args.
                m_OnSerialPortError(0, e.ToString());
            }
        }


        /// <summary>
        /// Waits until the port holds input or iTimeout ms have passed.
        /// </summary>
        private bool WaitForData(int iTimeout)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(iTimeout);
            while (m_SerialPort.BytesToRead == 0)
            {
                if (DateTime.Now >= dtEnd)
                    return false;
                Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>
        /// The number at the end of a port name ("COM12" and "/dev/ttyS12" give 12); throws when
        /// the name ends without one.
        /// </summary>
        private static int PortNumber(string iName)
        {
            int i = iName.Length;
            while (i > 0 && char.IsDigit(iName[i - 1]))
                i--;
            return int.Parse(iName.Substring(i));
        }

        /// <summary>
        /// The system's port for a name: "COM" plus a number that the system does not have stands
        /// for its port of that number (e.g. "COM10" for "/dev/ttyS10"); other names stay.
        /// </summary>
        private static string PortName(string iName)
        {
            string[] names = SerialPort.GetPortNames();
            if (!iName.StartsWith("COM") || Array.IndexOf(names, iName) >= 0)
                return iName;
            foreach (string name in names)
            {
                if (name.Length > 0 && char.IsDigit(name[name.Length - 1]) && PortNumber(name) == PortNumber(iName))
                    return name;
            }
            return iName;
        }


        private void SenderRun() 
		{
			try
			{
				// Stale input is discarded before writing, so leftover bytes from an earlier
				// exchange are not taken as the reply to this frame.
				m_SerialPort.DiscardInBuffer();

				m_SerialPort.Write(m_DataBuffer, 0, m_DataBuffer.Length);
			}
			catch(PcdException e)
			{
				Globals.Logger.Log(LogMessageType.Error, "SenderRun -> Communication Error:{0}", e.Message);
				throw e;
			}
			catch(System.Exception e1)
			{
				// Other write failures, such as a closed port or a write timeout, are only logged
				// and not passed to the caller.
				Globals.Logger.Log(LogMessageType.Error, "SenderRun -> Error:{0}", e1.Message);
			}
		}
		#endregion
	}
}
