/*
 * Declares the handler signature for the boolean control's change event.
 */
using ElveRo.PG5.DynamicMediaAllocation;

namespace ElveRo.PG5.DynamicMediaAllocationDialog
{
	public delegate void BoolChangeEventDelegate( object sender, System.EventArgs e );

}
