/*
 * A serializable holder for the label editor's main window state, location and size, plus fixed
 * print layout values. The window values have getters and setters so they can be stored and
 * restored. The print values have only getters, and no member of the class changes them, so they
 * keep their initial values, such as a page scale of 0.8 and offsets of 30 and 31.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElveRo.PG5.ModuleLabelEditor
{
	/// <summary>
	/// Serializable lets the whole object, print values included, be written out together with the
	/// window state.
	/// </summary>
	[Serializable]
	class LESettings
	{
		// Main form
		private FormWindowState	mainFormState						= FormWindowState.Normal;
		/// <summary>
		/// The defaults come from LE_Global, so a new instance starts at that standard placement
		/// and size.
		/// </summary>
		private Point				mainFormLocation					= LE_Global.MAINFORM_LOCATION;
		private Size				mainFormSize						= LE_Global.MAINFORM_SIZE;

		// Print
		private float	fPrintPageScaleFactor		= LE_Global.fPRINT_PAGESCALE;
		private int		iXPrintOffset				= LE_Global.iPRINT_XOFFSET;
		private int		iYPrintOffset				= LE_Global.iPRINT_YOFFSET;
		private int		iXPrintOffsetPCD1Labels		= LE_Global.iPRINTPCD1LABEL_XOFFSET;
		private int		iYPrintOffsetPCD1Labels		= LE_Global.iPRINTPCD1LABEL_YOFFSET;
		private int		iYPrintIntervalBetweenPCD1AndFirstPCD2Label		= LE_Global.iPRINTPCD1LABEL_YINTERVALBETWEENPCD1ANDPCD2LABELS;
		private int		iXPrintIntervalBetweenColomnsOfPCD1Labels		= LE_Global.iPRINTPCD1LABEL_XINTERVALBETWEENCOLUMNS;


		internal LESettings()
		{}

		// Main form state
		internal FormWindowState MainFormState
		{
			set
			{
				mainFormState = value;
			}

			get
			{
				return mainFormState;
			}
		}

		// Main form location
		internal Point MainFormLocation
		{
			set
			{
				mainFormLocation = value;
			}

			get
			{
				return mainFormLocation;
			}
		}

		// Main form size
		internal Size MainFormSize
		{
			set
			{
				mainFormSize = value;
			}

			get
			{
				return mainFormSize;
			}
		}

		// Print page scale factor
		internal float PrintPageScaleFactor
		{
			get
			{
				return fPrintPageScaleFactor;
			}
		}

		// printer page offsets
		/// Gives the expansion modules a space to be printed of the border of the printer paper (the whole should be printed on one sheet)
		internal int XPrintOffset
		{
			get
			{
				return iXPrintOffset;
			}
		}

		internal int YPrintOffset
		{
			get
			{
				return iYPrintOffset;
			}
		}


		///// PCD1 PCD2 

		internal int XPrintOffsetPCD1Labels
		{
			get
			{
				return iXPrintOffsetPCD1Labels;
			}
		}

		internal int YPrintOffsetPCD1Labels
		{
			get
			{
				return iYPrintOffsetPCD1Labels;
			}
		}

		internal int YPrintIntervalBetweenPCD1AndFirstPCD2Label
		{
			get
			{
				return iYPrintIntervalBetweenPCD1AndFirstPCD2Label;
			}
		}

		internal int XPrintIntervalBetweenColomnsOfPCD1Labels
		{
			get
			{
				return iXPrintIntervalBetweenColomnsOfPCD1Labels;
			}
		}
	}
}
