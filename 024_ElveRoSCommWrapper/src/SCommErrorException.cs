/*
 * Carries a failing function's name and its int status, cast to enumComStatus, and asks the CSComm
 * instance to turn that code into text.
 */
using System;

namespace ElveRo.SCommWrapper
{
	/// <summary>
	/// Thrown when a communication function returns an error status.
	/// </summary>
	public class SCommErrorException : Exception
	{
		private string   m_fName;    
		private enumComStatus m_comStatus;    
		private CSComm   m_api;    
		public SCommErrorException(CSComm api, string fName, int status)
		{
			m_fName     = fName;
			m_comStatus = (enumComStatus) status ;
			m_api       =  api;
		}
		public override string  Message
		{
			get
			{
				// Each read of Message makes a fresh PcdMessage call, and so does ToString; if the
				// lookup throws, that exception's message is returned instead.
				try					{return m_api.PcdMessage((uint)m_comStatus);}
				catch(Exception x)	{return x.Message;}
			}
		}

		public override string ToString()
		{
			return String.Format("{0}: {1}",m_fName, this.Message);
		}

		public enumComStatus Code
		{
			get {return m_comStatus;}
		}

		public bool IsNak
		{
			get {return m_comStatus == enumComStatus.PCD_NAK;}
		}


	}
}
