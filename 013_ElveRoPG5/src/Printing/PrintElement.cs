/*
 * Holds an ordered list of print primitives and draws them top to bottom into a page area, picking
 * up on the next page where the last one stopped. Draw measures each primitive from the saved
 * start index. A full fit is drawn and moves the top down. A partial fit is drawn and ends the
 * page. A non-fit ends the page so that the same primitive is tried first on the next one.
 * MorePages tells the caller whether another page is needed. OnBeginDraw must run before the first
 * page so that drawing starts again at the first primitive. The fit field remembers how the
 * previous call ended, so a primitive that fails on two pages in a row stops printing with a
 * message.
 */
using System.Drawing;
using ElveRo.PG5.LanguageManagement;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// Represents a group of print primitives.
	/// </summary>
	public class PrintElement
	{
		// more pages flag
		private bool bMorePages = false;

		// object that prints
		private IPrintable printObject;

		// list of print primitives to print
		private ArrayList printPrimitives = new ArrayList();

		// index of print primitive to start with when drawing
		private int iPrimitiveStartNumber = 0;

		// defines which part of content should be printed
		private DrawWithinBounds fit = DrawWithinBounds.FullFit;

		// langauge manager
		private LanguageManager languageManager = null;


		/// <summary>
		/// Constructor.
		/// </summary>
		public PrintElement( IPrintable printObject )
		{
			this.printObject = printObject;
		}

		/// <summary>
		/// Clears all primitives from the list.
		/// </summary>
		public void Clear()
		{
			printPrimitives.Clear();
		}

		/// <summary>
		/// Each two-column element is wrapped in its own PrintPrimitive2Columns and appended in
		/// list order, so an empty list adds nothing.
		/// </summary>
		public void AddElements(List<CTwoColPrintElement> printerElements)
		{
			foreach(CTwoColPrintElement element in printerElements)
			{
				PrintPrimitive2Columns primitiv = new PrintPrimitive2Columns(element);
				this.AddPrimitive(primitiv);
			}
		}

		/// <summary>
		/// Adds a short text primitive to the primitive list.
		/// </summary>
		public void AddShortText( string sText, Font printFont )
		{
			AddPrimitive( new PrintPrimitivShortText( sText, printFont ) );
		}

		/// <summary>
		/// Adds a text primitive to the primitive list.
		/// </summary>
		public void AddText( string sText, Font printFont )
		{
			AddPrimitive( new PrintPrimitiveText( sText, printFont ) );
		}
		/// <summary>
		/// Adds a primitive to the primitive list.
		/// </summary>
		public void AddPrimitive( IPrintPrimitive primitive )
		{
			printPrimitives.Add( primitive );
		}

		/// <summary>
		/// Adds a print primitive "horizontal rule" to the primitive list.
		/// </summary>
		public void AddHorizontalRule()
		{
			AddPrimitive( new PrintPrimitiveRule() );
		}

		/// <summary>
		/// Adds an empty text line (blank line).
		/// </summary>
		public void AddBlankLine(Font printFont)
		{
			// A blank line is a short-text primitive with no text, so it is measured and drawn
			// like any other short text in the given font.
			AddShortText( "", printFont );
		}

		/// <summary>
		/// Calculates the height of all primitives.
		/// </summary>
		public float CalculateHeight( PrintEngine engine, Graphics graphics, RectangleF pageBounds )
		{
			// Every primitive is measured against the same full page bounds and the fit result is
			// ignored, so the sum, for example 20 + 30 = 50, says nothing about whether the
			// primitives fit.
			DrawWithinBounds fit;
			float fHeight = 0.0f;
			foreach( IPrintPrimitive primitive in printPrimitives )
			{
				fHeight += primitive.CalculateHeight( engine, graphics, pageBounds, out fit );
			}
			return fHeight;
		}

		/// <summary>
		/// Called, when printing has begun.
		/// </summary>
		public void OnBeginDraw()
		{
			// Resetting the start index makes a new print run begin with the first primitive and
			// not where an earlier run stopped.
			iPrimitiveStartNumber = 0;
			this.fit = DrawWithinBounds.FullFit;
			foreach( IPrintPrimitive primitive in printPrimitives )
			{
				primitive.OnBeginDraw();
			}
		}

		/// <summary>
		/// Prints the primitives on the specified surface (printsurface as part of graphics object).
		/// Sets MorePages() indicator, if the whole primitivelist could not be printed.
		/// </summary>
		public void Draw( PrintEngine engine, float fYPos, Graphics graphics, RectangleF elementBounds )
		{
			IPrintPrimitive primitive = null;
			DrawWithinBounds fit;
			// Cleared on every call and set again only by a partial fit or a first non-fit, so a
			// page that takes all remaining primitives reports no more pages.
			bMorePages = false;

			for ( int i = iPrimitiveStartNumber ; i < printPrimitives.Count ; i++ )
			{
				primitive = (IPrintPrimitive)printPrimitives[i];
				float fHeight = primitive.CalculateHeight( engine, graphics, elementBounds, out fit );

				switch ( fit )
				{
					case DrawWithinBounds.FullFit:
						primitive.Draw( engine, fYPos, graphics, elementBounds );
						// The next primitive is measured against the space left: with Y = 100,
						// height 500 and a primitive 40 high, the bounds become Y = 140 and height
						// 460.
						fYPos += fHeight;
						elementBounds.Y = fYPos;
						elementBounds.Height -= fHeight;
						this.fit = DrawWithinBounds.FullFit;
						break;

					case DrawWithinBounds.PartialFit:
						primitive.Draw( engine, fYPos, graphics, elementBounds );
						// The next page starts with this same primitive.
						iPrimitiveStartNumber    = i;
						bMorePages               = true;
						this.fit							   = DrawWithinBounds.PartialFit;
						return;

					default:
						// Reached for NotFit. The index is saved so the next page retries this
						// primitive.
						iPrimitiveStartNumber = i;

						// This field is NotFit only when the previous call ended on this same
						// primitive not fitting, so the primitive has now failed on a fresh page
						// as well.
						if (this.fit == DrawWithinBounds.NotFit)
						{
							// primitiv doesn't fit to page; all pages are printed
							if (this.languageManager == null)
								this.languageManager = new LanguageManager(this);

							string sText = this.languageManager.GetMessage("@Print_ToManyDataInOnePage");
							MessageBox.Show(sText);
							// Printing stops here, and the remaining primitives are not printed.
							bMorePages = false;
							return;
						}
                        
						// The first failure only asks for a new page, where the primitive gets the
						// full page height.
						this.fit = DrawWithinBounds.NotFit;
						bMorePages = true;
						return;
				}
			}
		}

		/// <summary>
		/// Indicates whether there are still primitives to print.
		/// </summary>
		public bool MorePages
		{
			get { return bMorePages; }
		}
	}
}
