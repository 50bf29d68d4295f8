/*
 * A print element for a single line of text. It reports the font's line height as its height and
 * always claims to fit. It then draws the text at the left edge of its bounds after the print
 * engine replaces tokens in it. OnBeginDraw needs no preparation because nothing is measured or
 * cached.
 */
using System.Drawing;
using System.Diagnostics; // some logical preconditions

namespace ElveRo.PG5.Printing
{
    /// <summary>provides a one line text at a specific location</summary>
    public class PrintPrimitivShortText: IPrintPrimitive
	{
		/// <summary>Text to print</summary>
		private string sText;

		/// <summary>Font used to print the text</summary>
		private Font printFont;

        /// <summary>Constructor</summary>
		/// <param name="sBuf">string</param>
		/// <param name="printFont">Font</param>
        public PrintPrimitivShortText(string sBuf, Font printFont)
        {
			// The text is kept raw, and token replacement runs on every Draw, so substituted
			// values reflect the moment of drawing.
			this.sText = sBuf;
			this.printFont = printFont;
        }

		/// <summary>overrides the abtract method calculateheight</summary>
		/// <param name="engine">PrintEngine</param>
		/// <param name="graphics">Graphics</param>
		/// <param name="elementBounds">RectangleF</param>
		/// <param name="elementWithinBounds">output parameter: DrawWithinBounds</param>
		/// <returns>float</returns>
		public float CalculateHeight(PrintEngine engine, Graphics graphics, RectangleF elementBounds, out DrawWithinBounds elementWithinBounds)
		{
			//this is a one-line element, everything else is meaningless
			elementWithinBounds = DrawWithinBounds.FullFit;
            // The height depends only on the font and the graphics device, not on the text or the
            // bounds width. Long text is therefore not wrapped.
            return printFont.GetHeight(graphics);
        }


		/// <summary>implements IPrintPrimitive::OnBeginDraw()</summary>
		public void OnBeginDraw()
		{
			// nothing to do
		}

		/// <summary>implements IPrintPrimitive::Draw()</summary>
		/// <param name="engine">PrintEngine</param>
		/// <param name="yPos">float</param>
		/// <param name="graphics">Graphics</param>
		/// <param name="elementBounds">RectangleF</param>
		public void Draw(PrintEngine engine, float yPos, Graphics graphics, RectangleF elementBounds)
		{
			// draw single line
            using (StringFormat sf = new StringFormat())
                graphics.DrawString( engine.ReplaceTokens(sText), printFont, engine.PrintBrush, elementBounds.Left, yPos, sf );
		}
    }
}
