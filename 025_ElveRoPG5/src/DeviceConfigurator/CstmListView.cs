using System.Windows.Forms;

namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// List view of one slot category in the device view.
	/// </summary>
	public class CstmListView : ListView
	{
		public CstmListView()
		{
			// no flicker while the view is refilled
			DoubleBuffered = true;
		}
	}
}
