/*
 * Describes how one paragraph is printed: font, spacing before and after, and a word-trimmed
 * StringFormat aligned top-left. The StringFormat is not serialized. After deserialization or the
 * parameterless constructor, initStringFormat must run before the format is used to measure or
 * draw.
 */
using System;
using System.Drawing;
using System.Text;
using System.Drawing.Printing;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.Printing
{	
	[Serializable]
	public class ParagraphFormat
	{
		public Font font;
		public float spaceBefore;
		public float spaceAfter;
		
		[NonSerialized()]
		public StringFormat stringFormat;


		public ParagraphFormat()
		{
		}

		public ParagraphFormat(Font font, float spaceBefore, float spaceAfter)
		{
			this.font = font;
			this.spaceBefore = spaceBefore;
			this.spaceAfter = spaceAfter;

			this.initStringFormat();
		}

		public void initStringFormat()
		{
			this.stringFormat = new StringFormat();
			this.stringFormat.Alignment = StringAlignment.Near; // horizontal
			this.stringFormat.Trimming = StringTrimming.Word;
			this.stringFormat.LineAlignment = StringAlignment.Near; // vertical
		}

		public static float ConvertFromMm(float value)
		{
			// Millimetres are multiplied by 10 to get tenths of a millimetre, then converted to
			// display units (hundredths of an inch): 25.4 mm gives 254 tenths, which gives 100.
			return (float)PrinterUnitConvert.Convert(value*10.0, System.Drawing.Printing.PrinterUnit.TenthsOfAMillimeter, System.Drawing.Printing.PrinterUnit.Display);
		}
	}
}
