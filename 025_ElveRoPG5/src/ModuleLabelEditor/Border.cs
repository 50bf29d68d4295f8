/*
 * Draws a label's rectangular frame and, when the frame is selected, a dotted selection outline
 * around it. Both use the corner points held by the shared position manager. Visibility, line
 * width and colour are read from the "Item" children of the label's XML element by the
 * property-loading override. Width and colour fall back to the label's common properties when they
 * are missing or fail to be read.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Xml;
using ElveRo.PG5.Serialization;
using ElveRo.PG5.XmlPropertyGrid;



namespace ElveRo.PG5.ModuleLabelEditor
{
	class Border : LabelElement
	{
		/// <summary>
		/// Stays false unless a matching item holds exactly "1". There is no fallback from the
		/// common properties, so a border without that item is not drawn.
		/// </summary>
		private bool bVisible;
		private float fLineWidth;
		/// <summary>
		/// Used on its own, independent of bVisible, so a hidden border still shows its selection
		/// outline.
		/// </summary>
		private bool bSelected;
		private Color color;

		public Border(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties)
			: base(positionAndSizeManager, xLabelSubElement, commonLabelProperties)
		{
		}

		public bool Selected
		{
			get { return bSelected; }
			set { bSelected = value; }
		}

		public override void Draw(Graphics graphic)
		{
			Pen borderPen;

			if (bVisible)
			{
				borderPen = new Pen(color, fLineWidth);
				graphic.DrawLine(borderPen, positionAndSizeManager.RefTopLeft, positionAndSizeManager.RefBottomLeft);
				graphic.DrawLine(borderPen, positionAndSizeManager.RefBottomLeft, positionAndSizeManager.RefBottomRight);
				graphic.DrawLine(borderPen, positionAndSizeManager.RefBottomRight, positionAndSizeManager.RefTopRight);
				graphic.DrawLine(borderPen, positionAndSizeManager.RefTopRight, positionAndSizeManager.RefTopLeft);
				borderPen.Dispose();
			}
			if (bSelected)
			{
				//Pen à mettre au niveau de l'application
				Pen selPen = new Pen(LE_Global.SELECTION_LINECOLOR, LE_Global.fSELECTION_LINEWIDTH);

				selPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				// Each corner is pushed outwards by the offsets: left edges move left, right edges
				// move right, top edges move up and bottom edges move down. With offsets of 2 and
				// 3, a top-left corner at (10,10) is drawn at (8,7).
				graphic.DrawLine(selPen, positionAndSizeManager.RefTopLeft.X - LE_Global.iSELECTEDBORDEROFFSET_WIDTH, positionAndSizeManager.RefTopLeft.Y - LE_Global.iSELECTEDBORDEROFFSET_HEIGHT,
												positionAndSizeManager.RefBottomLeft.X - LE_Global.iSELECTEDBORDEROFFSET_WIDTH, positionAndSizeManager.RefBottomLeft.Y + LE_Global.iSELECTEDBORDEROFFSET_HEIGHT);
				graphic.DrawLine(selPen, positionAndSizeManager.RefBottomLeft.X - LE_Global.iSELECTEDBORDEROFFSET_WIDTH, positionAndSizeManager.RefBottomLeft.Y + LE_Global.iSELECTEDBORDEROFFSET_HEIGHT,
												positionAndSizeManager.RefBottomRight.X + LE_Global.iSELECTEDBORDEROFFSET_WIDTH, positionAndSizeManager.RefBottomRight.Y + LE_Global.iSELECTEDBORDEROFFSET_HEIGHT);
				graphic.DrawLine(selPen, positionAndSizeManager.RefBottomRight.X + LE_Global.iSELECTEDBORDEROFFSET_WIDTH, positionAndSizeManager.RefBottomRight.Y + LE_Global.iSELECTEDBORDEROFFSET_HEIGHT,
												positionAndSizeManager.RefTopRight.X + LE_Global.iSELECTEDBORDEROFFSET_WIDTH, positionAndSizeManager.RefTopRight.Y - LE_Global.iSELECTEDBORDEROFFSET_HEIGHT);
				graphic.DrawLine(selPen, positionAndSizeManager.RefTopRight.X + LE_Global.iSELECTEDBORDEROFFSET_WIDTH, positionAndSizeManager.RefTopRight.Y - LE_Global.iSELECTEDBORDEROFFSET_HEIGHT,
												positionAndSizeManager.RefTopLeft.X - LE_Global.iSELECTEDBORDEROFFSET_WIDTH, positionAndSizeManager.RefTopLeft.Y - LE_Global.iSELECTEDBORDEROFFSET_HEIGHT);
				selPen.Dispose();
			}

		}
		protected override void GetPropertiesFromXMLPropertyCategory(XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties)
		{

			bool bIsWidthSpecified = false;
			bool bIsColorSpecified = false;

			string sItemSelection = "Item";
			XmlNodeList lstProperties = xLabelSubElement.SelectNodes(sItemSelection);
			string sSelection;

			// Names are matched by prefix, so "width" also matches "widthTop". When several items
			// match, the last one that reads without error wins.
			foreach (XmlNode item in lstProperties)
			{
				if ((item as XmlElement).HasAttribute("name"))
				{
					sSelection = item.Attributes["name"].Value;
					if (sSelection.StartsWith("visible"))
					{
						try
						{
							// Any text other than exactly "1", such as "true" or "1 ", makes the
							// border invisible.
							bVisible = (item.InnerXml == "1");
						}
						catch
						{
							Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning,
								"Warning : line visible property not valid !");
						}
					}
					else if (sSelection.StartsWith("width"))
					{
						try
						{
							// Parsing follows the current culture's number format. If it throws,
							// both the earlier width and the flag keep their earlier values.
							fLineWidth = float.Parse(item.InnerXml);
							bIsWidthSpecified = true;
						}
						catch
						{
							Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning,
								 "Warning : line width property not valid !");
						}
					}
					else if (sSelection.StartsWith("color"))
					{
						try
						{
							// If the conversion throws, the colour keeps its earlier value and the
							// flag stays as it was, so the common colour can still be used below.
							color = ColorPropConverter.ColorFromXmlText(item.InnerXml, Color.Black);
							bIsColorSpecified = true;
						}
						catch
						{
							Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning,
								 "Warning : line color property not valid !");
						}
					}

				}
			}
			// The fallbacks run only after the loop, so any valid item overrides the common
			// properties whatever its position.
			if (!bIsWidthSpecified)
			{
				fLineWidth = commonLabelProperties.LineWidth;
			}
			if (!bIsColorSpecified)
			{
				color = commonLabelProperties.LineColor;
			}
		}
	}
}
