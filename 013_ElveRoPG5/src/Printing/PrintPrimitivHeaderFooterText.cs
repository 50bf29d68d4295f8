/*
 * Prints a single header or footer line made of three texts: one left-aligned at the left edge,
 * one centered on the middle and one right-aligned at the right edge of the element bounds. The
 * print engine asks CalculateHeight for the space to reserve and later calls Draw at the chosen y
 * position; tokens in the texts are replaced by the engine only when drawing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Printing;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// PrintPrimitivHeaderFooterText
	/// </summary>
	public class PrintPrimitivHeaderFooterText : IPrintPrimitive
	{
		// private data
		private string sTextLeft;
		private string sTextCenter;
		private string sTextRight;
		private Font printFont;

		public PrintPrimitivHeaderFooterText(string sTextLeft, string sTextCenter, string sTextRight, Font printFont)		
		{
			this.sTextLeft = sTextLeft;
			this.sTextCenter = sTextCenter;
			this.sTextRight = sTextRight;
			this.printFont = printFont;
		}

		#region IPrintPrimitive Members
		
		/// <summary>
		/// Always reports a full fit and a height of one line of the font, whatever the bounds,
		/// since the three texts share a single line.
		/// </summary>
		public float CalculateHeight(PrintEngine engine, Graphics graphics, RectangleF elementBounds, out DrawWithinBounds elementWithinBounds)
		{
			elementWithinBounds = DrawWithinBounds.FullFit;
			return this.printFont.GetHeight(graphics);
		}

		public void OnBeginDraw()
		{
		}

		public void Draw(PrintEngine engine, float yPos, Graphics graphics, RectangleF elementBounds)
		{
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;
			// Each text is drawn at a point, not in a rectangle, so the alignment is relative to
			// that x: Near starts the left text at the left edge, Center centers the middle text
			// on the midpoint and Far ends the right text at the right edge; with Left 50 and
			// Width 700 those x values are 50, 400 and 750.
			graphics.DrawString(engine.ReplaceTokens(this.sTextLeft), this.printFont, engine.PrintBrush, elementBounds.Left, yPos, sf);

			sf.Alignment = StringAlignment.Center;
			graphics.DrawString(engine.ReplaceTokens(this.sTextCenter), this.printFont, engine.PrintBrush, elementBounds.Left + (elementBounds.Width/2.0f), yPos, sf);

			sf.Alignment = StringAlignment.Far;
			graphics.DrawString(engine.ReplaceTokens(this.sTextRight), this.printFont, engine.PrintBrush, elementBounds.Right, yPos, sf);
			// One StringFormat serves all three calls by changing Alignment in between, and is
			// released here after the last one.
			sf.Dispose();
		}
		#endregion
	}
}
