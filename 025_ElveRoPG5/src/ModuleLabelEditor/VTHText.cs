/*
 * Draws one horizontal text of a pcd2 label, described by the Item children of its Category
 * element. GetPropertiesFromXMLPropertyCategory fills the text, vertical offset, height, font,
 * color and visibility. Missing optional values come from the label's common properties, and the
 * text is hidden when its content or offset is missing. Draw places the text in the band to the
 * right of the left title zone. When drawing inverted, it measures the offset up from the bottom
 * edge and swaps left and right alignment. All positions come from the shared
 * PositionAndSizeManager, so the text follows the label's origin.
 */
using System;
using System.Xml;
using System.Diagnostics;
using ElveRo.PG5.XmlPropertyGrid;
using System.Drawing;

namespace ElveRo.PG5.ModuleLabelEditor
{
    /// <summary>horizontal text pcd2 configuration </summary>
    class VTHText : LabelElement
    {
        #region members
        private string sText;
        /// <summary>
        /// Offset of the text band from the label's top edge, or from its bottom edge when drawn
        /// inverted.
        /// </summary>
        private int iYPosition;
        private int iHeight;
        private Font font;
        private Color textColor;
        private Text_Alignment textAlignment;
        /// <summary>
        /// False skips drawing entirely; it is also forced to false when the text or yposition item
        /// is missing.
        /// </summary>
        private bool bVisible;
        #endregion members

        /// <summary>constructor </summary>
        public VTHText(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, 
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
            StringFormat sfFormat = new StringFormat();
            // Center is the default on both axes; only left and right alignment change it below.
            sfFormat.Alignment = StringAlignment.Center;
            sfFormat.LineAlignment = StringAlignment.Center;

            if (!bDrawInverted)
            {
                // Normal layout: the band starts at the right edge of the left title zone and runs
                // to the label's right edge. With RefTopLeft (7,3), width 80 and title width 20
                // this gives x 27, width 60 and top 3 + iYPosition.
                rTextRectangle = new Rectangle(positionAndSizeManager.RefTopTitleLeft.X,
                                               positionAndSizeManager.RefTopLeft.Y + iYPosition,
                                               positionAndSizeManager.RefTopRight.X - positionAndSizeManager.RefTopTitleLeft.X,
                                               iHeight);
                if (textAlignment == Text_Alignment.left)
                {
                    sfFormat.Alignment = StringAlignment.Near;
                }
                else if (textAlignment == Text_Alignment.right)
                {
                    sfFormat.Alignment = StringAlignment.Far;
                }
            }
            else
            {
                // Inverted layout: the band's top is measured up from the bottom edge, and the
                // band begins at the label's left edge. With the bottom at 233, iYPosition 10 and
                // iHeight 15, the top is 233 - 10 - 15 + 2 = 210.
                rTextRectangle = new Rectangle(positionAndSizeManager.RefTopLeft.X,
                                               positionAndSizeManager.RefBottomLeft.Y - iYPosition - iHeight + LE_Global.iVTHTEXT_OFFSETWHENDRAWINVERTED,
                                               positionAndSizeManager.RefTopRight.X - positionAndSizeManager.RefTopTitleLeft.X,
                                               iHeight);
                if (textAlignment == Text_Alignment.left)
                {
                    // Alignment is mirrored together with the vertical position; center stays
                    // center.
                    sfFormat.Alignment = StringAlignment.Far;
                }
                else if (textAlignment == Text_Alignment.right)
                {
                    sfFormat.Alignment = StringAlignment.Near;
                }
            }
            
            // The brush is created for each call and released right after drawing; the font
            // belongs to the element and is not disposed here.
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
            bool bAlignmentInitialized = false;
            bool bTextVisibleInitialized = false;


            string line = "Item";
            // Only direct Item children are read; repeated items of the same kind overwrite
            // earlier values, so the last one wins.
            XmlNodeList xNodeList = xTextElement.SelectNodes(line);
            string nodeName;
   
            // Construct all parameters based on nodes -- horizontal text
            foreach (XmlNode xNode in xNodeList)
            {
                if (((XmlElement)xNode).HasAttribute("name"))
                {
                    nodeName = xNode.Attributes.GetNamedItem("name").Value;

                    // Names are tested by prefix in this order and the first match decides, so an
                    // item whose name begins with 'text' is always taken as the text.
                    if (nodeName.StartsWith("text"))
                    {
                        try
                        {
                            // The content is read as InnerText, so entities are decoded to plain
                            // characters.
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
                            // int.Parse throws on empty, non-numeric or out-of-range content; the
                            // catch leaves the flag false, which later hides the text.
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
                            // On a parse failure the height falls back to the common TextHeight
                            // below.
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
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : text color not valid ('{0}').", nodeName));
                        }
                    }
                    else if (nodeName.StartsWith("alignment"))
                    {
                        try
                        {
                            bAlignmentInitialized = true;
                        }
                        catch 
                        {
                        }
                    }
                    else if (nodeName.StartsWith("visible"))
                    {
                        try
                        {
                            // Only the exact content '1' makes the text visible; '0', 'true' or an
                            // empty item hide it.
                            bVisible = (xNode.InnerXml == "1");
                            bTextVisibleInitialized = true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : text visible not valid ('{0}').", nodeName));
                        }
                    }
                }


            } // end foreach

            if (!bTextInitialized)
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : no text found for text element."));
            // A missing text or position is only traced here; the visibility override at the end
            // is what hides the element.
            if (!bYPositionInitialized)
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : no position found for text element."));
            // Optional values fall back to the label-wide common properties, so one change there
            // affects every text that omits them.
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
            if (!bAlignmentInitialized)
            {
                textAlignment = commonLabelProperties.TextAlignment;
            }
            if (!bTextVisibleInitialized)
            { // default case
                // Without a visible item, the text is shown by default.
                bVisible = true;
            }
            // This runs last, so it wins over a visible item set to '1': a text without content or
            // position is never drawn.
            if ((!bTextInitialized) || (!bYPositionInitialized))
            {
                bVisible = false;
            }

        }
    }
}
