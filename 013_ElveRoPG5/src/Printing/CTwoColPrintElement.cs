/*
 * Pairs a left and a right column for one printed row; a null right column makes the row a single
 * full-width column.
 */
using System.Drawing.Printing;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.Printing
{
	public sealed class CTwoColPrintElement
	{
		public CPrintColumn LeftColumn;
		public CPrintColumn RightColumn;

		public CTwoColPrintElement(CPrintColumn left, CPrintColumn right)
		{
			this.LeftColumn = left;
			this.RightColumn = right;
		}
	}
}
