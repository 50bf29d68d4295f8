/*
 * Holds one column's text, header level, indent level and paragraph format. Ident counts indent
 * steps, which PrintPrimitive2Columns multiplies by its indent width.
 */
using System.Drawing.Printing;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.Printing
{
	public sealed class CPrintColumn
	{
		public EheaderLevel HeaderLevel;
		public string Text;
		public int Ident = 0;
		public ParagraphFormat Format = null;

		public CPrintColumn(EheaderLevel headerLevel, string text, int ident, ParagraphFormat format)
		{
			this.HeaderLevel = headerLevel;
			this.Text = text;
			this.Ident = ident;
			this.Format = format;
		}
	}
}
