/*
 * Prints a block of text that may run over several pages. OnBeginDraw resets the remaining text.
 * Each CalculateHeight call then measures what is left against the available bounds, picks the
 * part to print now and keeps the rest. Draw prints that chosen part, so the engine must call
 * these three in that order for each page.
 */
using System.Drawing;

namespace ElveRo.PG5.Printing
{
    public class PrintPrimitiveText : IPrintPrimitive
    {
        #region Constructor
        public PrintPrimitiveText(string sText, Font printFont) 
        {
            this.sText = sText;
            this.printFont = printFont;
            this.stringFormat = new StringFormat();
            this.SetStringFormat();
        }
        #endregion

        #region IPrintPrimitive Members
        public float CalculateHeight(PrintEngine engine, Graphics graphics, RectangleF elementBounds, out DrawWithinBounds elementWithinBounds)
        {
            int nChars;
            int nLines;
            float fHeight = 0;
            elementWithinBounds = DrawWithinBounds.FullFit;

            // Empty text, or text not yet reset by OnBeginDraw, reports one line of font height as
            // a full fit.
            if (string.IsNullOrEmpty(this.sOverflowText) == false)
            {
                SizeF size = graphics.MeasureString(this.sOverflowText, this.printFont, elementBounds.Size, this.stringFormat, out nChars, out nLines);
                {
                    // A full fit needs every character measured in and a height strictly below the
                    // bounds. A height equal to the bounds falls through to NotFit.
                    if (nChars == this.sOverflowText.Length)
                    {
                        if (size.Height < elementBounds.Size.Height)
                        {
                            this.sPrintText = this.sOverflowText;
                            fHeight = size.Height;
                            return fHeight;
                        }
                    }
                    if (nChars < this.sOverflowText.Length && nLines > 0)
                    {
                        if (size.Height < elementBounds.Size.Height)
                        {
                            elementWithinBounds = DrawWithinBounds.PartialFit;
                            // Example: 100 characters remain and 60 fit in 3 lines. The fitted
                            // part is printed now, and the overflow becomes characters 60 to 99
                            // for the next page's call.
                            this.sPrintText = this.sOverflowText.Substring(0, nChars);
                            this.sOverflowText = this.sOverflowText.Substring(nChars);
                            fHeight = size.Height;
                            return fHeight;
                        }
                    }
                    // No text is consumed here, so the same remaining text is measured again on
                    // the next call.
                    elementWithinBounds = DrawWithinBounds.NotFit;
                }
            }
            else
            {
                fHeight = this.printFont.GetHeight(graphics);
            }
            return fHeight;
        }

        public void OnBeginDraw()
        {
            sOverflowText = sText;
        }

        public void Draw(PrintEngine engine, float fYPos, Graphics graphics, RectangleF elementBounds)
        {
            graphics.DrawString(this.sPrintText, printFont, engine.PrintBrush, elementBounds, this.stringFormat);
        }
        #endregion

        #region Methods
        private void SetStringFormat()
        {
            stringFormat.Alignment = StringAlignment.Near;
            // LineLimit makes MeasureString count only whole lines, so the fitted characters end
            // at a complete line that the next page can resume from.
            stringFormat.FormatFlags = StringFormatFlags.LineLimit | StringFormatFlags.NoClip;
            stringFormat.Trimming = StringTrimming.Word;
        }
        #endregion

        #region Member variables
        private string sText;
        private Font printFont;
        private StringFormat stringFormat;
        private string sOverflowText;
        private string sPrintText;
        #endregion
    }
}
