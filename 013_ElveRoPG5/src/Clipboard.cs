using System.Windows.Forms;

namespace ElveRo.PG5
{
	/// <summary>
	/// The clipboard of the device views (ViewForm) and of the selector window: a module copied from a slot or from
	/// the selector is pasted into another slot. Under Mono the system clipboard holds only text and images, so the
	/// data set last is also kept in the process and given back while the system clipboard holds nothing newer.
	/// </summary>
	public static class Clipboard
	{
		private static IDataObject dataObject;

		public static void SetDataObject(object data)
		{
			dataObject = data as IDataObject ?? new DataObject(data);
			System.Windows.Forms.Clipboard.SetDataObject(data);
		}

		public static IDataObject GetDataObject()
		{
			IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();
			if (data != null && data.GetFormats().Length > 0)
			{
				return data;
			}
			return dataObject ?? data;
		}
	}
}
