/*
 * Holds a mutable key and value string pair. The constructor stores both arguments without
 * checking them.
 */
namespace ElveRo.PG5.IniHandler
{
	public class KeyValuePair
	{
		private string sKey;
		private string sValue;

		public KeyValuePair(string sKey, string sValue)
		{
			this.sKey = sKey;
			this.sValue = sValue;
		}

		public string Key
		{
			get{return sKey;}
			set{sKey = value;}
		}

		public string Value
		{
			get{return sValue;}
			set{sValue = value;}
		}




	}
}
