/*
 * Holds the trace switch that the serializer checks to decide which diagnostic messages to write.
 * The class keeps no instance state.
 */
using System.Diagnostics;

namespace ElveRo.PG5.Serialization
{
	/// <summary>
	/// This class contains constants and static variables shared by PG5 Serializer
	/// </summary>
	public sealed class SR_Global
	{
		#region Constructor

		public SR_Global()
		{
		}

		#endregion

		#region Static Variables

		/// <summary>
		/// Defines the trace switch
		/// </summary>
		public static TraceSwitch SerializerSwitch = new TraceSwitch("SerializerSwitch", "Serializer trace switch");

		#endregion
	}
}
