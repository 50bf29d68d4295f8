/*
 * Draws a separator rule. It always reports a full fit with a fixed height of five, then strokes a
 * one-unit line across the element bounds in the engine's print brush.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// Printable Horizontal Rule object.
	/// </summary>
	public class PrintPrimitiveRule : IPrintPrimitive
	{
		#region "IPrintPrimitive interface implementation"

		public float CalculateHeight(PrintEngine engine, Graphics graphics, RectangleF elementBounds, out DrawWithinBounds elementWithinBounds)
		{
			elementWithinBounds = DrawWithinBounds.FullFit;
			return 5;	//- Height of rule is 5 points
		}

		public void OnBeginDraw()
		{
		}

		public void Draw(PrintEngine engine, float yPos, Graphics graphics, RectangleF elementBounds)
		{
			// -- Draw line in middle of rule
			using (Pen pen = new Pen(engine.PrintBrush, 1))
			{
				// The offset of two puts the line near the middle of the five-unit height: a yPos of
				// 100 draws the line at 102.
				graphics.DrawLine(pen, elementBounds.Left, (float)(yPos + 2), elementBounds.Right, (float)(yPos + 2));
			}
		}

		#endregion
	}	// class PrintPrimitiveRule
}
