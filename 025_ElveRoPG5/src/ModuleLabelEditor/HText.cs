using System;
using System.Diagnostics;
using System.Drawing;
using System.Xml;

using ElveRo.PG5.XmlPropertyGrid;

namespace ElveRo.PG5.ModuleLabelEditor
{
	/// <summary>
	/// Horizontal text of a pcd3 label: a text band at a vertical offset from the label's top,
	/// between the label's left edge and its middle, like the horizontal lines (HLine).
	/// </summary>
	internal class HText : LabelElement
	{
		private string sText = string.Empty;
		private int iYPosition;
		private int iHeight;
		private Font font;
		private Color textColor;
		private Text_Alignment textAlignment;
		private bool bVisible;

		public HText(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties)
			: base(positionAndSizeManager, xLabelSubElement, commonLabelProperties)
		{
		}

		public override void Draw(Graphics graphic)
		{
			if (!bVisible)
				return;
			Rectangle rTextRectangle = new Rectangle(positionAndSizeManager.RefTopLeft.X,
				positionAndSizeManager.RefTopLeft.Y + iYPosition,
				positionAndSizeManager.RefTopMiddle.X - positionAndSizeManager.RefTopLeft.X,
				iHeight);
			using (StringFormat sfFormat = new StringFormat())
			using (Brush bTextBrush = new SolidBrush(textColor))
			{
				sfFormat.LineAlignment = StringAlignment.Center;
				sfFormat.Alignment = textAlignment == Text_Alignment.left ? StringAlignment.Near :
					textAlignment == Text_Alignment.right ? StringAlignment.Far : StringAlignment.Center;
				graphic.DrawString(sText, font, bTextBrush, rTextRectangle, sfFormat);
			}
		}

		protected override void GetPropertiesFromXMLPropertyCategory(XmlElement xTextElement, CommonLabelProperties commonLabelProperties)
		{
			bool bTextFound = false;
			bool bYPositionFound = false;
			bool bHeightFound = false;
			bool bFontFound = false;
			bool bColorFound = false;
			bool bAlignmentFound = false;
			bool bVisibleFound = false;

			foreach (XmlElement childElement in xTextElement.SelectNodes("Item"))
			{
				if (!childElement.HasAttribute("name"))
					continue;
				string sItemName = childElement.Attributes["name"].Value;
				try
				{
					if (sItemName.StartsWith("text"))
					{
						sText = childElement.InnerText;
						bTextFound = true;
					}
					else if (sItemName.StartsWith("yposition"))
					{
						iYPosition = int.Parse(childElement.InnerXml);
						bYPositionFound = true;
					}
					else if (sItemName.StartsWith("height"))
					{
						iHeight = int.Parse(childElement.InnerXml);
						bHeightFound = true;
					}
					else if (sItemName.StartsWith("font"))
					{
						font = FontPropConverter.FontObjectFromString(childElement.InnerXml);
						bFontFound = true;
					}
					else if (sItemName.StartsWith("color"))
					{
						textColor = ColorPropConverter.ColorFromXmlText(childElement.InnerXml, LE_Global.DEFAULT_TEXTCOLOR);
						bColorFound = true;
					}
					else if (sItemName.StartsWith("alignment"))
					{
						textAlignment = (Text_Alignment)Enum.Parse(typeof(Text_Alignment), childElement.InnerXml);
						bAlignmentFound = true;
					}
					else if (sItemName.StartsWith("visible"))
					{
						bVisible = childElement.InnerXml == "1";
						bVisibleFound = true;
					}
				}
				catch
				{
					Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : text item not valid ('{0}').", sItemName));
				}
			}
			// default values
			if (!bHeightFound)
				iHeight = commonLabelProperties.TextHeight;
			if (!bFontFound)
				font = commonLabelProperties.TextFont;
			if (!bColorFound)
				textColor = commonLabelProperties.TextColor;
			if (!bAlignmentFound)
				textAlignment = commonLabelProperties.TextAlignment;
			if (!bVisibleFound)
				bVisible = true;
			if (!bTextFound || !bYPositionFound)
				bVisible = false;
		}
	}
}
