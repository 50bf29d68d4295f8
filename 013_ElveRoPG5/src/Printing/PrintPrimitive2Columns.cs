/*
 * A print primitive that lays out one CTwoColPrintElement. With a null RightColumn it is one
 * full-width column; otherwise it is two equal columns separated by a fixed gap. CalculateHeight
 * measures each column's text against its width and the height left on the page. It reports
 * FullFit only when all text fits and otherwise NotFit, never PartialFit, so PrintElement moves
 * the whole row to the next page. Draw repeats the same width arithmetic, and the two must stay in
 * step or the drawn text will differ from what was measured.
 */
using System;
using System.Drawing;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.Printing
{
	public class PrintPrimitive2Columns : IPrintPrimitive
	{
		/// <summary>
		/// LeftColumn is used without a null check, so it must always be set.
		/// </summary>
		private CTwoColPrintElement Element = null;

		/// <summary>
		/// The width of one indent level, and the gap between the two columns. With width 600, each
		/// column is (600 - 40) / 2 = 280; indent level 2 takes 20 from that, leaving 260.
		/// </summary>
		private readonly float fIdent = 0;
		private readonly float fGap = 0.0f;
		

		public PrintPrimitive2Columns(CTwoColPrintElement element)
		{
			this.Element = element;
			this.fIdent = 10;
			this.fGap = 40;
		}


		private float CalculateHeight_helper(Graphics graphics, RectangleF elementBounds, CPrintColumn printColumn, bool oneCol, out DrawWithinBounds elementDrawWithinBounds)
		{
			int i1, i2;
			float fReturn = 0;

            RectangleF boundsRect; 
			if (oneCol)
				boundsRect = new RectangleF(elementBounds.X, elementBounds.Y, elementBounds.Width - printColumn.Ident*fIdent , elementBounds.Height);
			else
				boundsRect = new RectangleF(elementBounds.X, elementBounds.Y, (elementBounds.Width - fGap)/2 - printColumn.Ident*fIdent , elementBounds.Height);

			// i1 receives the number of characters that fit, which is compared with the text
			// length to detect truncation.
			SizeF paragraphSize = graphics.MeasureString( printColumn.Text, printColumn.Format.font, boundsRect.Size, printColumn.Format.stringFormat, out i1, out i2 );
			float fPhSpace = printColumn.Format.spaceBefore + printColumn.Format.spaceAfter;

			// Until proven otherwise the result is NotFit with height 0. PrintElement treats this
			// as a reason to start a new page.
			elementDrawWithinBounds = DrawWithinBounds.NotFit;
			if (i1 == printColumn.Text.Length)
			{
				// The comparison is strict, so text plus spacing that exactly fills the remaining
				// height counts as not fitting.
				if (paragraphSize.Height + fPhSpace < boundsRect.Size.Height)
				{
					fReturn = paragraphSize.Height + fPhSpace;
					elementDrawWithinBounds = DrawWithinBounds.FullFit;
				}
			}

			return fReturn;
		}

		/// <summary>
		/// Keeps no state between pages, so there is nothing to reset.
		/// </summary>
		public void OnBeginDraw()
		{
		}

		public float CalculateHeight( PrintEngine engine, Graphics graphics, RectangleF elementBounds, out DrawWithinBounds elementDrawWithinBounds )
		{
			float fReturn = 0;
			DrawWithinBounds fit1;
			if (this.Element.RightColumn == null)
			{
				fReturn = CalculateHeight_helper(graphics, elementBounds, this.Element.LeftColumn, true, out fit1);
				elementDrawWithinBounds = fit1;
			}
			else
			{
				DrawWithinBounds fit2;
				float fHeight1 = CalculateHeight_helper(graphics, elementBounds, this.Element.LeftColumn, false, out fit1);
				float fHeight2 = CalculateHeight_helper(graphics, elementBounds, this.Element.RightColumn, false, out fit2);

				// The row is as tall as its taller column: column heights of 30 and 45 give 45.
				fReturn = Math.Max(fHeight1, fHeight2);
				// If either column fails to fit, the whole row is reported as not fitting.
				elementDrawWithinBounds = fit1 == DrawWithinBounds.FullFit && fit2 == DrawWithinBounds.FullFit ? DrawWithinBounds.FullFit : DrawWithinBounds.NotFit;
			}
			return fReturn;
		}


		/// <summary>
		/// fYPos is not used. The position comes from elementBounds.Y, which PrintElement keeps
		/// equal to it.
		/// </summary>
		public void Draw( PrintEngine engine, float fYPos, Graphics graphics, RectangleF elementBounds )
		{
            RectangleF boundsRect;
			float w;
			if (this.Element.RightColumn == null)
			{
				w = elementBounds.Width - this.Element.LeftColumn.Ident * fIdent;
			}
			else
			{
				w = ((elementBounds.Width - fGap) / 2) - this.Element.LeftColumn.Ident * fIdent;
			}

			ParagraphFormat leftFormat = this.Element.LeftColumn.Format;
			// The text is shifted right by the indent and down by spaceBefore. spaceAfter affects
			// only the height reported by CalculateHeight.
			boundsRect = new RectangleF(elementBounds.X + this.Element.LeftColumn.Ident * fIdent, elementBounds.Y + leftFormat.spaceBefore, w, elementBounds.Height - leftFormat.spaceBefore);
			graphics.DrawString( this.Element.LeftColumn.Text, leftFormat.font, engine.PrintBrush, boundsRect, leftFormat.stringFormat );

			if (this.Element.RightColumn != null)
			{
				ParagraphFormat rightFormat = this.Element.RightColumn.Format;
				w = (((elementBounds.Width - fGap) / 2) - this.Element.RightColumn.Ident * fIdent);
				// The right column starts at X + (600 + 40) / 2 = X + 320, just after the 280-wide
				// left column and the 40 gap.
				boundsRect = new RectangleF(elementBounds.X + (elementBounds.Width + fGap)/2 + this.Element.RightColumn.Ident * fIdent, elementBounds.Y + rightFormat.spaceBefore, w, elementBounds.Height - rightFormat.spaceBefore);
				graphics.DrawString( this.Element.RightColumn.Text, rightFormat.font, engine.PrintBrush, boundsRect, rightFormat.stringFormat );
			}
		}
	}
}
