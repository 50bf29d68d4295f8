using System;

namespace ElveRo.SCommWrapper
{
	/// <summary>
	/// Thrown when a function cannot be found in a loaded library.
	/// </summary>
	public class FunctionNotFoundException : Exception
	{
		private string   m_fName;    
		private string   m_dName;    
		public FunctionNotFoundException(CSComm api, int index)
		{
            m_dName = api[index];
            m_fName = api.CurrentFunctionName;
		}
		public override string ToString()
		{
			return String.Format("Function {0} not found in {1}",m_fName,m_dName);
		}
		public override string Message
		{
			get
			{
				return this.ToString();
			}
		}
	}
}
