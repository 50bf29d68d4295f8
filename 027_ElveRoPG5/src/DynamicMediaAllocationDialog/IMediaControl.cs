using ElveRo.PG5.DynamicMediaAllocation;

namespace ElveRo.PG5.DynamicMediaAllocationDialog
{
	/// <summary>
	/// Defines the interfaces for all child components used as 
	/// media attribute representation.
	/// </summary>
	internal interface IMediaControl
	{
		/// <summary>
		/// Sets the control to its default value.
		/// </summary>
		void SetDefault();

		ValidationResult GetValue( out string sMessage );
		string LabelText
		{
			set;
			get;
		}
		void SetReadOnly();
	}
}
