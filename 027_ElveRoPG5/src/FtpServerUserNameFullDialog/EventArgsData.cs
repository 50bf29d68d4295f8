using System;

namespace ElveRo.PG5.FtpServerUserNameFullDialog {
	/// <summary>
	/// Summary description for EventArgsData.
	/// </summary>
	public class EventArgsData: EventArgs
	{
		public object oldValue;
		public EventArgsData(object oldValue)
		{
			this.oldValue = oldValue;
		}
	}
}
