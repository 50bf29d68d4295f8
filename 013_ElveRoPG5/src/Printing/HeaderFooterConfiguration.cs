/*
 * Serializable settings for one header or footer: the left, center and right texts, the font, and
 * whether a separator line is printed. The defaults are empty texts, 10-point Courier New and no
 * separator. SetDefaultHeader and SetDefaultFooter fill only some slots with fixed codes and
 * switch the separator on.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;

namespace ElveRo.PG5.Printing
{
    /// <summary>Configuration class. Used to save or get configurations</summary>
	[Serializable]
    public class HeaderFooterConfiguration
    {
		/// <summary>left text</summary>
		public string sTextLeft;	
				
		/// <summary>center text</summary>
		public string sTextCenter;	
				
		/// <summary>right text</summary>
		public string sTextRight;	
				
        /// <summary>Font used to print header and footer</summary>
        public XmlFont textFont;

        /// <summary>Print separator Yes/No</summary>
        public bool bPrintSeparator;

        /// <summary>Constructor</summary>
        public HeaderFooterConfiguration()
        {
			sTextLeft=String.Empty;
			sTextCenter=String.Empty;
			sTextRight=String.Empty;
			textFont = new XmlFont(new Font("Courier New", 10));

			bPrintSeparator=false;
        }

		/// <summary>fill the command properties with "Freier Kopf" information</summary>
		public void SetDefaultHeader()
		{
			// copy text strings from memory
			sTextLeft = "%f";
			// The center text is not touched here, so it keeps whatever it held before.
			sTextRight = "%D";
			bPrintSeparator = true;
		}

		/// <summary>fill the command properties with "Freier Fuss" information</summary>
		public void SetDefaultFooter()
		{
			// copy text strings from memory
			sTextCenter = "%P";
			// The left and right texts are left as they were.
			bPrintSeparator = true;
		}
    }
}
