using System;

namespace ElveRo.PG5.CommunicationWithSPM
{
	/// <summary>
	/// A message of the project manager (WM_COPYDATA with a DATASTRUCT): the message identifier
	/// (CW_Global.iMSG_CLOSE, iMSG_ISDEVICEOPEN, iMSG_SAVEDEVICE) and the device file it is about.
	/// </summary>
	public class MessageFromSPMEventArg : EventArgs
	{
		public MessageFromSPMEventArg(uint uiMessageID, string sFilePath)
		{
			MessageID = uiMessageID;
			FilePath = sFilePath;
		}

		public uint MessageID { get; }

		public string FilePath { get; }
	}
}
