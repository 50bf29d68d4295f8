/*
 * Builds a read-only set of label-wide settings from one label's XML element. These are the label
 * type, its size, spacing and title width, whether it prints, and the common text and line
 * styling. The constructor runs four parsers, each reading fixed XPath locations under
 * PropertyList/Category. Any item that is missing or fails to parse is replaced by a default from
 * LE_Global, or by a literal such as true or center, so construction does not fail on incomplete
 * XML. The line elements read LineWidth, LineColor and LineVisible as fallbacks for their own
 * items.
 */
using ElveRo.PG5.XmlPropertyGrid;
using ElveRo.PG5.CustomDataType;

using System;
using System.CodeDom;
using System.Diagnostics;
using System.Drawing;
using System.Xml;

namespace ElveRo.PG5.ModuleLabelEditor
{
	/// <summary>
	/// Every field is written once, inside the constructor, and only read through getters
	/// afterwards.
	/// </summary>
	internal class CommonLabelProperties
	{
		private Label_Type labelType;

		/// <summary>
		/// Each Size is built from the two values returned by UintPair.GetValuesFromString, cast
		/// from uint to int.
		/// </summary>
		private System.Drawing.Size size;
		private System.Drawing.Size xySpace;
		private int iTitleWidth;

		private bool bPrintEnabled;

		private System.Drawing.Font font;
		private float fLineWidth;
		private System.Drawing.Color textColor;
		private int iTextHeight;
		private Text_Alignment textAligment;
		private System.Drawing.Color lineColor;
		private bool bLineVisible;

		/// <summary>
		/// The four parsers set separate fields, so their order does not change the result; each
		/// one catches its own failures.
		/// </summary>
		public CommonLabelProperties(XmlElement xLabel)
		{
			ParseType(xLabel);
			ParseSizeAndPosition(xLabel);
			ParsePrint(xLabel);
			ParseCommon(xLabel);
		}


		public Label_Type LabelType
		{
			get { return labelType; }
		}		
		public System.Drawing.Size LabelSize
		{
			get { return size; }
		}
		public System.Drawing.Size XYSpace
		{
			get { return xySpace; }
		}
		public int TitleWidth
		{
			get { return iTitleWidth; }
		}		


		public bool PrintEnabled
		{
			get { return bPrintEnabled; }
		}

		public System.Drawing.Font TextFont
		{
			get { return font; }
		}
		public float LineWidth
		{
			get { return fLineWidth; }
		}
		public System.Drawing.Color TextColor
		{
			get { return textColor; }
		}
		public int TextHeight
		{
			get { return iTextHeight; }
		}
		public Text_Alignment TextAlignment
		{
			get { return textAligment; }
		}
		public System.Drawing.Color LineColor
		{
			get { return lineColor; }
		}
		public bool LineVisible
		{
			get { return bLineVisible; }
		}
		

		/// <summary>
		/// The type defaults to pcd3label. It becomes pcd2label or pcd1label only when the item
		/// text exactly matches that enum name, so unknown text also yields pcd3label.
		/// </summary>
		private void ParseType(XmlElement xLabel)
		{
			// parse the label type - nessesary for coding the label data 
			// and for default values
			// defaults values for dafault label props
			labelType = Label_Type.pcd3label;
			
			string sXPath = "PropertyList/Category[@name='specifications']/Item[@name='type']";
			XmlNode typeNode = xLabel.SelectSingleNode(sXPath);
			if ( typeNode == null)
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo,"Info : label type not found");
				return;
			}

			// This uses ordinal, case-sensitive string equality on InnerXml, so "PCD2LABEL" or
			// text padded with spaces does not match.
			if (typeNode.InnerXml == Label_Type.pcd2label.ToString())
			{
				labelType = Label_Type.pcd2label;
				return;
			}
			if (typeNode.InnerXml == Label_Type.pcd1label.ToString() )
			{
				labelType = Label_Type.pcd1label;
			}
		}
		
		private void ParseSizeAndPosition(XmlElement xLabel)
		{
			string sXPath = "PropertyList/Category[@name='sizeandposition']/Item[@name='size']";

			UintPair uUintPair = new UintPair();
			uint[] uValues;
			try
			{
				// A missing node makes SelectSingleNode return null, and reading InnerXml then
				// throws. Fewer than two parsed values throws on the index. Both cases land in the
				// catch and use the default size.
				uValues = uUintPair.GetValuesFromString(xLabel.SelectSingleNode(sXPath).InnerXml);
				size = new System.Drawing.Size( (int)uValues[0], (int)uValues[1] );
			}
			catch(Exception e)
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : label size not valid ('{0}').", e.Message));
				// defaults values for dafault label props
				size = new System.Drawing.Size(LE_Global.iLABEL_WIDTH, LE_Global.iLABEL_HEIGTH);
			}

			//xySpace
			sXPath = "PropertyList/Category[@name='sizeandposition']/Item[@name='xyspace']";
			try
			{
				// Same scheme as size: any failure here falls back to the default X and Y spacing.
				uValues = uUintPair.GetValuesFromString(xLabel.SelectSingleNode(sXPath).InnerXml);
				xySpace = new System.Drawing.Size( (int)uValues[0], (int)uValues[1] );
			}
			catch(Exception e)
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : label size not valid ('{0}').", e.Message));
				// defaults values for dafault label props
				xySpace = new System.Drawing.Size( LE_Global.iDEFAULT_XSPACE, LE_Global.iDEFAULT_YSPACE );
			}

			//titlewidth
			sXPath = "PropertyList/Category[@name='sizeandposition']/Item[@name='titlewidth']";
			try
			{
				// int.Parse throws on empty, non-numeric or out-of-range text. Any of these gives
				// LE_Global.iLABEL_TITLEWIDTH.
				iTitleWidth = int.Parse(xLabel.SelectSingleNode(sXPath).InnerXml);
			}
			catch(Exception e)
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Info : title width not found ('{0}').", e.Message));
				iTitleWidth = LE_Global.iLABEL_TITLEWIDTH;
			}
		}

		private void ParsePrint(XmlElement xLabel)
		{
			string sXPath = "PropertyList/Category[@name='print']/Item[@name='printenabled']";

			try
			{
				// Only the exact text "1" enables printing; any other present text, such as "0",
				// "true" or "", disables it. A missing item throws and leaves printing enabled.
				bPrintEnabled = xLabel.SelectSingleNode(sXPath).InnerXml == "1" ? true : false;
			}
			catch
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo,"Info : no print enabled property found.");
				bPrintEnabled = true;
			}
		}


		private void ParseCommon(XmlElement xLabel)
		{
			// missing common properties sets default values
			string sXPath = "PropertyList/Category[@name='common']";
			XmlNode commonPropertiesNode = xLabel.SelectSingleNode(sXPath);
			// Without the common category, every styling field takes its default at once, and line
			// visibility becomes true.
			if ( commonPropertiesNode == null)
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo,"Info : no common properties found.");
				//comonfont
				font = LE_Global.DEFAULT_TEXTFONT;

				//commonwidth
				fLineWidth = LE_Global.fDEFAULT_LINEWIDTH;

				//commontextcolor
				textColor = LE_Global.DEFAULT_TEXTCOLOR;

				//commontextheight
				iTextHeight = LE_Global.iDEFAULT_TEXTHEIGHT;

				//commontextalignment
				textAligment = LE_Global.DEFAULT_TEXTALIGNMENT;

				lineColor = LE_Global.DEFAULT_LINECOLOR;
				//commonlinevisibl
				bLineVisible = true;

				return;
			}
			
			//comonfont
			try
			{
				// From here on, the XPaths are relative to the common category node, not to the
				// label element.
				sXPath = "Item[@name='commonfont']";
				font = FontPropConverter.FontObjectFromString( commonPropertiesNode.SelectSingleNode(sXPath).InnerXml); 
			}
			catch
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo,"Info : no default font defines in common properties.");
				// defaults values for dafault label props
				font = LE_Global.DEFAULT_TEXTFONT;
			}

			//commonwidth
			try
			{
				sXPath = "Item[@name='commonwidth']";
				// This reads InnerText, not InnerXml. float.Parse uses the current culture's
				// decimal separator, so "0.5" and "0,5" parse differently depending on locale.
				fLineWidth = float.Parse(commonPropertiesNode.SelectSingleNode(sXPath).InnerText);
			}
			catch
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo,"Info : no default line width defines in common properties.");
				fLineWidth = LE_Global.fDEFAULT_LINEWIDTH;
			}

			//commontextcolor
			sXPath = "Item[@name='commontextcolor']";
			try
			{
				// The converter receives the default colour as its own fallback. The catch also
				// covers a missing item, which throws before the converter is called.
				textColor = ColorPropConverter.ColorFromXmlText
					(commonPropertiesNode.SelectSingleNode(sXPath).InnerXml, LE_Global.DEFAULT_TEXTCOLOR );
			}
			catch
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : no default text color defines in common properties.");
				textColor = LE_Global.DEFAULT_TEXTCOLOR;
			}

			//commontextalignment
			sXPath = "Item[@name='commontextalignment']";
			// sText stays empty when the item is missing, and empty matches neither name below, so
			// alignment then stays center.
			string sText=string.Empty;
			try
			{
				sText = commonPropertiesNode.SelectSingleNode(sXPath).InnerXml;
			}
			catch 
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : no default text alignment defines in common properties.");
			}
			// Center is the result for anything other than the exact strings "right" or "left".
			textAligment = Text_Alignment.center;
			if(sText==Text_Alignment.right.ToString())
			{
				textAligment = Text_Alignment.right;
			}
			else if(sText==Text_Alignment.left.ToString())
			{
				textAligment = Text_Alignment.left;
			}
			
			//commontextheight
			try
			{
				sXPath = "Item[@name='commontextheight']";
				// A missing or non-integer item gives LE_Global.iDEFAULT_TEXTHEIGHT.
				iTextHeight = int.Parse( commonPropertiesNode.SelectSingleNode(sXPath).InnerXml );
			}
			catch
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo,"Info : no default text height defines in common properties.");
				iTextHeight = LE_Global.iDEFAULT_TEXTHEIGHT;
			}

			//commonlinecolor
			sXPath = "Item[@name='commonlinecolor']";
			try
			{
				lineColor = 
					ColorPropConverter.ColorFromXmlText(commonPropertiesNode.SelectSingleNode(sXPath).InnerXml, LE_Global.DEFAULT_LINECOLOR );
			}
			catch
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo,"Info : no default line color defines in common properties.");
				lineColor = LE_Global.DEFAULT_LINECOLOR;
			}

			//commonlinevisible
			sXPath = "Item[@name='commonlinevisible']";
			try
			{
				// As with printing, only "1" means visible. A missing item throws, and the catch
				// makes lines visible.
				bLineVisible = commonPropertiesNode.SelectSingleNode(sXPath).InnerXml == "1" ? true : false;
			}
			catch
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo,"Info : no default line color defines in common properties.");
				bLineVisible = true;
			}

		}

	}
}
