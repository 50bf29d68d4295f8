/*
 * Wraps a plain string as a database element: both value-string overrides return the stored string
 * unchanged, while the XX7 type string is empty and the value size is zero.
 */
using ElveRo.PG5.CustomDataType;

namespace ElveRo.PG5.DBBuilder
{
	/// <summary>
	/// Summary description for TagElement.
	/// </summary>
	public class TagElement : ADBElement
	{
	#region local Members
		private	string	sValue;
	#endregion

	#region Access Properties
		public string Value
		{
			get
			{
				return sValue;
			}
			set
			{
				sValue = value;
			}
		}
	#endregion

		public TagElement(string sValue, string sComment)
			: base(sComment)
		{
			this.sValue = sValue;
		}
		
		/// <summary>
		/// With no comment given, the base class's parameterless constructor runs.
		/// </summary>
		public TagElement(string sValue)
		{
			this.sValue = sValue;
		}


		#region Base Methods
		public override string GetValueString()
		{
			return sValue;
		}

		public override string GetValueStringXX7()
		{
			return sValue;
		}

		public override string GetTypeStringXX7()
		{
			return "";
		}

		public override int GetValueSize()
		{
			return 0;
		}
		#endregion

	}
}
