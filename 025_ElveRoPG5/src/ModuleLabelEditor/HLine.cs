/*
 * Draws one horizontal line on a label, using offsets from the shared PositionAndSizeManager.
 * GetPropertiesFromXMLPropertyCategory reads the line's own Item children: y position, width,
 * colour and visibility. Anything it does not find is taken from CommonLabelProperties. Draw then
 * uses those fields, and does nothing while the line is invisible.
 */
using System;
using System.Diagnostics;
using System.Drawing;

using System.Xml;

using ElveRo.PG5.XmlPropertyGrid;

namespace ElveRo.PG5.ModuleLabelEditor
{
	internal class HLine: LabelElement
	{
		/// <summary>
		/// These initial values are overwritten by the property parse. Until then, the colour is
		/// the empty Color.
		/// </summary>
		private int iYPosition = 0;
		private float fLineWidth = 0;
		private Color lineColor = new System.Drawing.Color();
		private bool bVisible = false;

        public HLine(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties)
            :base(positionAndSizeManager, xLabelSubElement, commonLabelProperties)
        {
        }

        /// <summary>
        /// The line runs from the left reference point to the middle one, shifted down by
        /// iYPosition. For example, with RefTopLeft (10,5), RefTopMiddle (60,5) and iYPosition 20,
        /// it runs from (10,25) to (60,25).
        /// </summary>
        public override void Draw(Graphics graphic)
        {
            if (bVisible)
            {
                Pen pen = new Pen(lineColor, fLineWidth);
                graphic.DrawLine(pen,
                    positionAndSizeManager.RefTopLeft.X,
                    positionAndSizeManager.RefTopLeft.Y + iYPosition,
                    positionAndSizeManager.RefTopMiddle.X,
                    positionAndSizeManager.RefTopMiddle.Y + iYPosition);
                // A Pen holds a GDI+ handle, so it is released right after the single DrawLine
                // call.
                pen.Dispose();
            }
        }

        /// <summary>
        /// Scans every Item child once. A later item with the same prefix overwrites an earlier
        /// one. An item with bad text leaves its found flag false, so the fallback block below
        /// still applies to it.
        /// </summary>
        protected override void GetPropertiesFromXMLPropertyCategory(XmlElement xHLineElement, CommonLabelProperties commonLabelProperties)
        {
            bool bYPositionFound=false;
            bool bWidthFound=false;
            bool bColorFound = false;
            bool bVisibleFound = false;

            string sXPath = "Item";
            XmlNodeList xChildNodeList = xHLineElement.SelectNodes(sXPath) ;
            foreach (XmlElement childElement in xChildNodeList)
            {
                if ( childElement.HasAttribute( "name" ) )
                {
                    string sItemName = childElement.Attributes[ "name" ].Value;
                        
                    // YPOSITION
                    if ( sItemName.StartsWith("yposition"))
                    {
                        try
                        {
                            iYPosition = int.Parse(childElement.InnerXml);
                            bYPositionFound = true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : y position not valid ('{0}').", sItemName));
                        }
                        // continue stops one item from being tested against the remaining
                        // prefixes.
                        continue;
                    }
                    // WIDTH
                    if ( sItemName.StartsWith( "width" ) )
                    {
                        try
                        {
                            fLineWidth = float.Parse( childElement.InnerXml );
                            bWidthFound = true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : line width not valid ('{0}').", sItemName));
                        }
                        continue;
                    }
                    // COLOR
                    if ( sItemName.StartsWith("color"))
                    {
                        try
                        {
                            lineColor = ColorPropConverter.ColorFromXmlText(childElement.InnerXml, LE_Global.DEFAULT_LINECOLOR );
                            bColorFound=true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : line color not valid ('{0}').", sItemName));
                        }
                        continue;
                    }
                    // VISIBILITY
                    if(sItemName.StartsWith("visible"))
                    {
                        try
                        {
                            // Only "1" counts as visible; any other text hides the line but still
                            // counts as found.
                            bVisible = childElement.InnerXml == "1" ? true : false;
                            bVisibleFound=true;
                        }
                        catch
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : line visible not valid ('{0}').", sItemName));
                        }
                    }
                }
            }
            // default values
            if (!bYPositionFound)
            {
                iYPosition = 0;
                bVisible=false;
            }
            // Width and colour fall back to the label-wide values, not to LE_Global defaults.
            if (!bWidthFound)
            {
                fLineWidth = commonLabelProperties.LineWidth;
            }
            if (!bColorFound)
            {
                lineColor = commonLabelProperties.LineColor;
            }
            if (!bVisibleFound)
            {
                bVisible = commonLabelProperties.LineVisible;
            }
        }
    }
}
