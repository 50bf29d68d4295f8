/*
 * Holds an array of paragraph formats of the given size, all null until filled, and a gap value.
 */
using System.Drawing.Printing;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.Printing
{
	public class CPrintSettings
	{ 
		public ParagraphFormat[] ParagraphList = null;
		public float Gap = 0;

		public CPrintSettings(int size, float gap)
		{
			ParagraphList = new ParagraphFormat[size];
			Gap = gap;
		}
	}
}
