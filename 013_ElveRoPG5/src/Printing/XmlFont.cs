/*
 * A serializable value copy of a Font, with family name, size, style and unit in public fields;
 * ToFont builds a new Font from them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

namespace ElveRo.PG5.Printing
{
    /// <summary>Serializable font class</summary>
	[Serializable]
	public struct XmlFont
    {
		/// <summary>Family definition</summary>
		public string sFontFamily;

		/// <summary>Unit</summary>
        public GraphicsUnit GraphicsUnit;

		/// <summary>Font size</summary>
        public float fSize;

		/// <summary>Style</summary>
        public FontStyle Style;

        /// <summary>Constructor</summary>
        /// <param name="f">Font</param>
        public XmlFont(Font f)
        {
            // Only the family name is stored, so a rebuilt font matches the original by name,
            // size, style and unit.
            this.sFontFamily = f.FontFamily.Name;
			this.GraphicsUnit = f.Unit;
			this.fSize = f.Size;
            this.Style = f.Style;
        }

        /// <summary>Create a font from all informations</summary>
        /// <returns>Font</returns>
        public Font ToFont()
        {
            // Every call creates a new Font, which is IDisposable and owned by the caller.
            return new Font(this.sFontFamily, this.fSize, this.Style, this.GraphicsUnit);
        }
    }
}
