/*
 * Stands for a symbol name rather than a literal value: the value string is the name itself, the
 * XX7 value and type strings are empty, and the reported value size is fixed at 4.
 */
namespace ElveRo.PG5.DBBuilder
{
	public class SymbolElement : ADBElement
	{
		private string m_sSymbolName;

		public string SymbolName
		{
			get
			{
				return m_sSymbolName;
			}
			set
			{
				m_sSymbolName = value;
			}
		}
		
		
		public SymbolElement(string sSymbolName, string sComment) :
		base(sComment)
		{
			m_sSymbolName = sSymbolName;
		}
		
		
		public SymbolElement(string sSymbolName)
		{
			m_sSymbolName = sSymbolName;
		}
		
		
		public override string GetValueString()
		{
			return m_sSymbolName;
		}
		
		
		public override string GetValueStringXX7()
		{
			return "";
		}
		
		
		public override string GetTypeStringXX7()
		{
			return "";
		}
		
		
		public override int GetValueSize()
		{
			return 4;
		}		
	}
}
