/*
 * Print settings holding one paragraph format per EheaderLevel value, a gap and two hide flags.
 * The constructor calls InitializeSpecificValue, which clears both flags, builds a fresh format
 * per level, sets the gap to 20 and then calls UpdateDefaultValues. That method takes the font
 * name from level 0 and sets the sizes to 14, 12 and 10, then 10 for all later levels, with less
 * space before and after each deeper level.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using ElveRo.PG5.Printing;

namespace ElveRo.PG5.DeviceConfigurator
{
	[Serializable]
	public class TESpecificPrintSettings: SpecificPrintSettings
	{
		public ParagraphFormat[] paraList;
		public float gap;
		public bool bHideDisabled;
		public bool bHideProperties;


		public TESpecificPrintSettings()
		{			
			InitializeSpecificValue();
		}

		override public void InitializeSpecificValue()
		{
			///sub level
			bHideDisabled		= false;
			bHideProperties		= false;

			List<ParagraphFormat> aPars = new List<ParagraphFormat>();
			foreach (EheaderLevel eLevel in Enum.GetValues(typeof(EheaderLevel)))
			{
				ParagraphFormat Par = new ParagraphFormat();
				aPars.Add(Par);
			}
			paraList = aPars.ToArray();

			gap				= 20f;

			UpdateDefaultValues();
		}

		public void UpdateDefaultValues()
		{
			Font tempFont = null;
			for (int i = 0; i < paraList.GetLength(0); i++)
			{
				ParagraphFormat parFormat = paraList[i];
				switch (i)
				{
					// Level 0 must be handled first, because it sets tempFont and the later cases
					// read the font name from it. An existing level-0 font keeps only its name;
					// its size is reset to 14.
					case 0:
						if (parFormat.font == null)
							tempFont = new Font("Arial", 14);
						else
							tempFont = (Font)parFormat.font.Clone();
						parFormat.font = new Font(tempFont.Name, 14);
						parFormat.spaceBefore = 20;
						parFormat.spaceAfter = 3;
						break;
					case 1:
						parFormat.font = new Font(tempFont.Name, 12);
						parFormat.spaceBefore = 15;
						parFormat.spaceAfter = 3;
						break;
					case 2:
						parFormat.font = new Font(tempFont.Name, 10);
						parFormat.spaceBefore = 10;
						parFormat.spaceAfter = 2;
						break;
					default:
						parFormat.font = new Font(tempFont.Name, 10);
						parFormat.spaceBefore = 1;
						parFormat.spaceAfter = 1;
						break;
				}
				parFormat.initStringFormat();
			}
			if (tempFont != null)
				tempFont.Dispose();
		}
	}
}
