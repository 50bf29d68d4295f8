/*
 * Holds the label editor's shared constants: drawing defaults for text, lines and label size, the
 * string ids of categories and properties, print layout numbers, help topic ids, the initial main
 * form placement and one trace switch. Every member is static or const, so values are read through
 * the class name without an instance.
 */
using System.Drawing;
using System.Windows.Forms;

using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.Xml.XPath;
using System.ComponentModel;

namespace ElveRo.PG5.ModuleLabelEditor
{
  class LE_Global
  {
    /// <summary>
    /// Its level is read by the name LabelEditorTraceSwitch from the application configuration,
    /// through the standard TraceSwitch mechanism.
    /// </summary>
    public static System.Diagnostics.TraceSwitch LabelEditorTraceSwitch = new System.Diagnostics.TraceSwitch("LabelEditorTraceSwitch", "Label Editor trace switch");

    #region defaults
    public static readonly Color DEFAULT_TEXTCOLOR = Color.Black;
    public static readonly Color DEFAULT_LINECOLOR = Color.Black;
    public const int iDEFAULT_XSPACE = 30;
    public const int iDEFAULT_YSPACE = 50;
    /// <summary>
    /// This single Font instance is shared by every reader of the default.
    /// </summary>
    public static readonly Font DEFAULT_TEXTFONT = new Font("Arial", 8f, FontStyle.Regular);
    public static readonly Text_Alignment DEFAULT_TEXTALIGNMENT = Text_Alignment.center;
    public const Label_Type DEFAULT_LABELTYPE = Label_Type.pcd3label;
    /// <summary>
    /// The half width is 98 / 2 = 49 and is kept as its own constant, so it must be changed
    /// together with iLABEL_WIDTH.
    /// </summary>
    public const int iLABEL_HEIGTH = 263;
    public const int iLABEL_WIDTH = 98;
    public const int iLABEL_HALFWIDTH = 49;
    public const int iLABEL_TITLEWIDTH = 16;
    public const float fDEFAULT_LINEWIDTH = 1.0f;
    public const int iSELECTIONBORDERWIDTH = 3;
    public const bool bDEFAULT_LINEVISIBLE = true;
    public const int iDEFAULT_TEXTHEIGHT = 12;
    public const int iSELECTEDBORDEROFFSET_HEIGHT = 6;
    public const int iSELECTEDBORDEROFFSET_WIDTH = 6;
    public static readonly Color SELECTION_LINECOLOR = Color.Black;
    public const float fSELECTION_LINEWIDTH = 1.0f;
    public const bool bDEFAULT_PRINTENABLED = true;
    public const bool bDEFAULT_PRINTINCOLUMNOF4LABELS = false;

    public const int iMARGIN_TOP = 32;
    public const int iMARGIN_LEFT = 33;
    public const int iMARGIN_BOTTOM = 59;
    public const int iMARGIN_RIGHT = 59;
    #endregion


    #region categories and properties, names and ids
    // Defines the various categories and the properties that belong to them.
    // Note that these entries are not language specific.  They are the
    // unique identifiers of all categories and properties.  Localisation is
    // performed in the Spec objects.

    public const string sCATID_BORDER = "border";
    public const string sCATID_HTEXT = "htext";
    public const string sCATID_VTEXT = "vtext";
    public const string sCATID_HLINE = "hline";
    public const string sCATID_VLINE = "vline";

    public const string sPROPID_VISIBLE = "visible";
    public const string sPROPID_WIDTH = "width";
    public const string sPROPID_TEXT = "text";
    public const string sPROPID_YPOSITION = "yposition";
    public const string sPROPID_XPOSITION = "xposition";
    public const string sPROPID_HEIGHT = "height";
    public const string sPROPID_FONT = "font";
    public const string sPROPID_COLOR = "color";
    public const string sPROPID_ALIGNMENT = "alignment";
    public const string sPROPID_INVERTYPOSITIONONDRAWINVERT = "invertypositionondrawinvert";

    /// <summary>
    /// Category and property names for the specification settings; these are kept separate from the
    /// CATID and PROPID ids above.
    /// </summary>
    public const string sCATNAME_SPECIFICATIONS = "specifications";
    public const string sPROPNAME_TYPE = "type";

    public const string sCATNAME_SIZEANDPOSITION = "sizeandposition";
    public const string sPROPNAME_SIZE = "size";
    public const string sPROPNAME_XYSPACE = "xyspace";
    public const string sPROPNAME_TITLEWIDTH = "titlewidth";
    public const string sCATNAME_PRINT = "print";
    public const string sPROPNAME_PRINTENABLED = "printenabled";
    public const string sPROPNAME_PRINTINCOLUMNOF4LABELS = "printincolumnof4";
    public const string sCATNAME_COMMON = "common";
    public const string sPROPNAME_COMMONFONT = "commonfont";
    public const string sPROPNAME_COMMONTEXTCOLOR = "commontextcolor";
    public const string sPROPNAME_COMMONTEXTHEIGHT = "commontextheight";
    public const string sPROPNAME_COMMONWIDTH = "commonwidth";
    public const string sPROPNAME_COMMONLINECOLOR = "commonlinecolor";
    public const string sPROPNAME_COMMONLINEVISIBLE = "commonlinevisible";
    public const string sPROPNAME_COMMONTEXTALIGNMENT = "commontextalignment";

    /// <summary>
    /// Name under which the specification settings are stored as an ini file.
    /// </summary>
    public const string sSPECSETTINGS_INIFILE = "LabelEditor";
    #endregion

    

    #region printing parameters

    /// <summary>
    /// Derived from the two constants below: 7 labels per line times 4 lines gives 28 labels per
    /// page, and changing either constant changes it.
    /// </summary>
    public static int NumberOfLabelsPerPage
    {
      get { return iPRINT_NUMBEROFLABELSPERLINE * iPRINT_NUMBEROFLINEPERPAGE; }
    }

    public const int iPRINT_NUMBEROFLABELSPERLINE = 7;
    public const int iPRINT_NUMBEROFLINEPERPAGE = 4;

    public const int iPRINTPCD1LABEL_NUMBEROFCOLUMNSINPAGE = 4;

    /// <summary>
    /// A scale of 0.8 prints the page at 80 percent of its drawn size.
    /// </summary>
    public const float fPRINT_PAGESCALE = 0.8f;
    public const int iPRINT_XOFFSET = 30;
    public const int iPRINT_YOFFSET = 31;
    
    /// <summary>
    /// The negative X offset shifts this column layout left of the default print origin.
    /// </summary>
    public const int iPRINTPCD1LABEL_XOFFSET = -64;
    public const int iPRINTPCD1LABEL_YOFFSET = 13;
    
    public const int iPRINTPCD1LABEL_YINTERVALBETWEENPCD1ANDPCD2LABELS = 132;
    public const int iPRINTPCD1LABEL_XINTERVALBETWEENCOLUMNS = 160;

    #endregion

    public const int iVTHTEXT_OFFSETWHENDRAWINVERTED = 2;

    #region help topics
    public const string sHELPTOPIC_PRINTCONTENT = "TPC_LabelEditor_PrintSettingsContents";
    public const string sHELPTOPIC_GENERAL = "TPC_LabelEditor_General";
    #endregion


    #region main form setting
    /// <summary>
    /// The main form starts at 50,50 with a size of 800 by 500 in the normal window state.
    /// </summary>
    public static readonly Point MAINFORM_LOCATION = new Point(50, 50);
    public static readonly Size MAINFORM_SIZE = new Size(800, 500);
    public const FormWindowState MAINFORM_STATE = System.Windows.Forms.FormWindowState.Normal;
    #endregion
  }
}
