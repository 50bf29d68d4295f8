/*
 * Draws one vertical text of a pcd2 label inside a title zone, described by the Item children of
 * its Category element. GetPropertiesFromXMLPropertyCategory sets the text, offset, height, font,
 * color, visibility and an inversion flag. It falls back to the label's common properties and
 * hides the text when the content or offset is missing. Draw fits the text to the title-zone width
 * with the glyphs running vertically. Normal drawing uses the left zone; when drawing inverted the
 * text moves to the right zone and, if the flag is set, the offset is measured from the bottom
 * edge.
 */
using System;
using System.Xml;
using System.Diagnostics;
using ElveRo.PG5.XmlPropertyGrid;
using System.Drawing;

namespace ElveRo.PG5.ModuleLabelEditor
{
    /// <summary>vertical text pcd2 configuration </summary>
    class VTVText : LabelElement
    {
        #region members
        private string sText;
        private int iYPosition;
        /// <summary>
        /// Length of the text band along the label's height; the band's width is always the title
        /// width.
        /// </summary>
        private int iHeight;
        private Font font;
        private Color textColor;
        private bool bVisible;
        /// <summary>
        /// Consulted only when drawing inverted: true measures iYPosition up from the bottom edge
        /// instead of down from the top.
        /// </summary>
        private bool bInvertYPositionForDrawInverted;
        #endregion members

        /// <summary>constructor </summary>
        public VTVText (PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, 
                     CommonLabelProperties commonLabelProperties) 
            : base (positionAndSizeManager, xLabelSubElement, commonLabelProperties)
        {
        }


        #region Paint
        /// <summary>   do draw the control </summary>
        public override void Draw(Graphics graphic)
        {
            if (!bVisible) return;
            Rectangle rTextRectangle;
            if (!bDrawInverted)
            {
                // Normal layout uses the left title zone. With RefTopLeft (7,3) and title width
                // 20, the band spans x 7 to 27 and runs from y 3 + iYPosition for iHeight pixels.
                rTextRectangle = new Rectangle(positionAndSizeManager.RefTopLeft.X,
                                               positionAndSizeManager.RefTopLeft.Y + iYPosition,
                                               positionAndSizeManager.RefTopTitleLeft.X - positionAndSizeManager.RefTopLeft.X,
                                               iHeight);
            }
            else
            {
                if (!bInvertYPositionForDrawInverted)
                {
                    // Inverted without the flag: same vertical placement, mirrored into the right
                    // title zone. With width 80 the band starts at x 7 + 80 - 20 = 67 and is 20
                    // wide.
                    rTextRectangle = new Rectangle(positionAndSizeManager.RefTopTitleRight.X,
                                                positionAndSizeManager.RefTopLeft.Y + iYPosition,
                                                positionAndSizeManager.RefTopRight.X - positionAndSizeManager.RefTopTitleRight.X,
                                                iHeight);
                }
                else
                {
                    // Inverted with the flag: the band ends iYPosition above the bottom edge. With
                    // the bottom at 233, iYPosition 40 and iHeight 100, the top is 233 - 40 - 100
                    // = 93.
                    rTextRectangle = new Rectangle(positionAndSizeManager.RefTopTitleRight.X,
                                                positionAndSizeManager.RefBottomLeft.Y - iYPosition - iHeight,
                                                positionAndSizeManager.RefTopRight.X - positionAndSizeManager.RefTopTitleRight.X,
                                                iHeight);
                }
            }
            // DirectionVertical lays the text out vertically, so it reads along the band's height;
            // the text is always centered both ways, because this element has no alignment item.
            StringFormat sfFormat = new StringFormat(StringFormatFlags.DirectionVertical);
            sfFormat.Alignment = StringAlignment.Center;
            sfFormat.LineAlignment = StringAlignment.Center;
           
                // The brush is created for each call and released after drawing; the font is left
                // to the element.
                Brush bTextBrush = new SolidBrush(textColor);
                graphic.DrawString(sText, font, bTextBrush, rTextRectangle, sfFormat);
                bTextBrush.Dispose();
            
            sfFormat.Dispose();
        }
        #endregion

        /// <summary>   called by constructor to initialize </summary>
        protected override void GetPropertiesFromXMLPropertyCategory(XmlElement xTextElement, CommonLabelProperties commonLabelProperties)
        {
            bool bTextInitialized = false;
            bool bYPositionInitialized = false;
            bool bHeightInitialized = false;
            bool bFontInitialized = false;
            bool bColorInitialized = false;
            bool bTextVisibleInitialized = false;
            bool bInvertYPositionForDrawInvertedInitialized = false;


            string line = "Item";
            // Only direct Item children are read; for repeated items of the same kind the last one
            // wins.
            XmlNodeList xNodeList = xTextElement.SelectNodes(line);
            string nodeName;
   
            // Construct all parameters based on nodes -- vertical text
            foreach (XmlNode xNode in xNodeList)
            {
                if (((XmlElement)xNode).HasAttribute("name"))
                {
                    nodeName = xNode.Attributes.GetNamedItem("name").Value;

                    // Names are tested by prefix in this order and the first match decides;
                    // 'invertypositionondrawinvert' is tested last, but none of the earlier
                    // prefixes matches it.
                    if (nodeName.StartsWith("text"))
                    {
                        try
                        {
                            sText = xNode.InnerText;
                            bTextInitialized = true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : text not valid ('{0}').", nodeName));
                        }
                    }
                    else if (nodeName.StartsWith("yposition"))
                    {
                        try
                        {
                            // A parse failure leaves the flag false, which hides the text at the
                            // end.
                            iYPosition = int.Parse(xNode.InnerXml);
                            bYPositionInitialized = true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : y position not valid ('{0}').", nodeName));
                        }
                    }
                    else if (nodeName.StartsWith("height"))
                    {
                        try
                        {
                            iHeight = int.Parse(xNode.InnerXml);
                            bHeightInitialized = true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : text height not valid ('{0}').", nodeName));
                        }
                    }
                    else if (nodeName.StartsWith("font"))
                    {
                        try
                        {
                            font = FontPropConverter.FontObjectFromString(xNode.InnerXml);
                            bFontInitialized = true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : line width not valid ('{0}').", nodeName));
                        }
                    }
                    else if (nodeName.StartsWith("color"))
                    {
                        try
                        {
                            textColor = ColorPropConverter.ColorFromXmlText(xNode.InnerXml, LE_Global.DEFAULT_TEXTCOLOR);
                            bColorInitialized = true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : line color not valid ('{0}').", nodeName));
                        }
                    }
                    else if (nodeName.StartsWith("visible"))
                    {
                        try
                        {
                            // Only the exact content '1' makes the text visible.
                            bVisible = (xNode.InnerXml == "1");
                            bTextVisibleInitialized = true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : text visible not valid ('{0}').", nodeName));
                        }
                    }
                    else if (nodeName.StartsWith("invertypositionondrawinvert"))
                    {
                        try
                        {
                            // The same rule applies here: only '1' turns the flag on.
                            bInvertYPositionForDrawInverted = (xNode.InnerXml == "1");
                            bInvertYPositionForDrawInvertedInitialized = true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : invert y position for draw inverted property value not valid ('{0}').", nodeName));
                        }
                    }
                }


            } // end foreach

            if (!bTextInitialized)
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : no text found for text element."));
            if (!bYPositionInitialized)
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : no position found for text element."));
            // Optional values fall back to the label-wide common properties.
            if (!bHeightInitialized)
            {
                iHeight = commonLabelProperties.TextHeight;
            }
            if (!bFontInitialized)
            {
                font = commonLabelProperties.TextFont;
            }
            if (!bColorInitialized)
            {
                textColor = commonLabelProperties.TextColor;
            }
            if (!bTextVisibleInitialized)
            { // default case
                bVisible = true;
            }
            // Without this item the offset is always measured from the top, even when drawing
            // inverted.
            if (!bInvertYPositionForDrawInvertedInitialized)
            { // default case
                bInvertYPositionForDrawInverted = false;
            }
            // This runs last, so it overrides a visible item: a text without content or position
            // is never drawn.
            if ((!bTextInitialized) || (!bYPositionInitialized))
            {
                bVisible = false;
            }

        }
    }
}
