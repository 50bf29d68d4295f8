using System.Drawing;
using System.Drawing.Printing;

namespace ElveRo.PG5.Printing
{
	#region Enums
	/// <summary>
	/// Different fitting types used in the calculation of an item.
	/// (one enumeration)
	/// </summary>
	public enum DrawWithinBounds : int
	{
		/// <summary>
		/// Item cannot fit within bounds.
		/// </summary>
		NotFit = 0,

		/// <summary>
		/// Item can partially fit within bounds.
		/// </summary>
		PartialFit = 1,

		/// <summary>
		/// Item completely fits within bounds.
		/// </summary>
		FullFit = 2,

		// names used by 025
		Block = FullFit,
		Move = PartialFit
	}

	/// <summary>
	/// Header level to which an element belongs, i.e 1st, 2nd, etc.
	/// (one enumeration)
	/// </summary>
	public enum EheaderLevel : int
	{
		/// <summary>
		/// Header1 level.
		/// </summary>
		Header1 = 0,
		/// <summary>
		/// Header2 level.
		/// </summary>
		Header2 = 1,
		/// <summary>
		/// Header3 level.
		/// </summary>
		Header3 = 2,
		/// <summary>
		/// Normal text.
		/// </summary>
		Normal = 3,

		// names used by 025
		H1 = Header1,
		H2 = Header2,
		H3 = Header3,
		H4 = Normal
	}
	#endregion

	#region PrintPrimitive Interface
	public interface IPrintPrimitive
	{
		float CalculateHeight(PrintEngine engine,
			Graphics	graphics,
			RectangleF	elementBounds,
			out DrawWithinBounds elementDrawWithinBounds);

		void OnBeginDraw();

		void Draw(PrintEngine		engine,
			float			fYPos,
			Graphics		graphics,
			RectangleF	elementBounds);
	}
	#endregion

	#region IPrintable Interface
	/// <summary>
	/// Objects that can be printed via the print engine must implement
	/// this interface.
	/// </summary>
	public interface IPrintable
	{
		/// <summary>
		/// This method will be called by the print engine so that the object
		/// can prepare how to print itself.  The object will provide this
		/// information by calling one of the following methods: PrintText,
		/// PrintImage, or PrintLine.
		/// </summary>
		/// <param name="element">PrintElement to draw.</param>
		void Print(PrintElement element);
	}
	#endregion
}
