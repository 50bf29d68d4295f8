using System;

namespace ElveRo.PG5.DeviceConfigurator
{
	internal partial class PrintFormatter
	{
		/// <summary>
		/// Reformats a list value "name=value;name=value" (dynamic space) to one entry a line.
		/// </summary>
		private static string ReformatString(string sValue)
		{
			if (string.IsNullOrEmpty(sValue))
				return sValue;
			return string.Join("\n", sValue.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
		}
	}
}
