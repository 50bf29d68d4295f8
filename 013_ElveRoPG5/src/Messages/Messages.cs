using System.ComponentModel;     // for TypeConverter
using System.Drawing.Design;	 // for UITypeEditor

namespace ElveRo.PG5.Messages
{
	#region Enums
	/// <summary>
	/// Errors are assigned to one of three severity levels.
	/// (many enumerations)
	/// </summary>
	public enum MessageLevel : int
	{
		/// <summary>
		/// errors are linked up with missing symbols, unfillable math area as well as other issues
		/// that can be considered to be hard errors
		/// </summary>
		Error = 0,
		/// <summary>
		/// warnings are of two different types: informative and implicit warnings.
		/// </summary>
		Warning = 1,
		/// <summary>
		/// Notes are used to give useful tips and are most of the time related to crossing grouping
		/// in boolean areas.
		/// </summary>
		Note = 2,
		/// <summary>
		/// a default errorlevel 
		/// </summary>
		NotDefined = 3,
		/// <summary>
		/// Not a real error but a fixed value that can be written in XmlStandardError to indicate that no error occured
		/// </summary>
		NoError = 4
	}

	/// <summary>
	/// Errors can have three different types of contexts: by item, by ID and by both
	/// </summary>
	public enum MessageContext : int
	{
		/// <summary>
		/// link to a specific control
		/// </summary>
		ItemContext	= 0,
		/// <summary>
		/// link to a specific ID. errors on same ID are related to the same AWL instruction.
		/// </summary>
		IDContext	= 1,
		/// <summary>
		/// link to both item and ID.
		/// </summary>
		IDAndItemContext = 2
	}
	#endregion
}
