/*
 * Holds a property-grid category's name and its read-only and visible flags. The flags can be set
 * directly or parsed from attribute text read from an XML file.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace ElveRo.PG5.XmlPropertyGrid
{
	public struct XMLPropertyCategory
	{
		private string sCategoryName;
		private bool bReadOnly;
		private bool bVisible;
		

		public XMLPropertyCategory( string sCategoryName, bool bReadOnly, bool bVisible)
		{		
			this.sCategoryName = sCategoryName;
			this.bReadOnly = bReadOnly;
			this.bVisible = bVisible;
		}


		public string CategoryName
		{
			get { return sCategoryName; } 
			set { sCategoryName = value; }
		}


		public bool ReadOnly
		{
			get { return bReadOnly; } 
			set { bReadOnly = value; }
		}

		public bool Visible
		{
			get { return bVisible; } 
			set { bVisible = value; }
		}

		// string is a string read from the XML file as an Attribute
		public void SetReadOnly( string sReadOnly )
		{
			// Read-only defaults to false. Only the exact strings "True", "true" or "1" set it, so
			// "TRUE", " true" or null leave the category editable.
			bReadOnly = false;

			if ( ( sReadOnly == "True" ) || 
                 ( sReadOnly == "true" ) || 
                 ( sReadOnly == "1" ) )
			{
				bReadOnly = true;
			}
		}


		// string is a string read from the XML file as an Attribute
		public void SetVisible( string sVisible )
		{
			// Visible defaults to true. Only "False", "false" or "0" clear it, so any other text
			// or null keeps the category shown.
			bVisible = true;

			if ( ( sVisible == "False" ) || 
                 ( sVisible == "false" ) || 
                 ( sVisible == "0" ) )
			{
				bVisible = false;
			}
		}
	} //XMLPropertyCategory
} //namespace ElveRo.PG5.XmlPropertyGrid
