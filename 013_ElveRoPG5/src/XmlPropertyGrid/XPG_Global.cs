using System;
using System.Diagnostics;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// Declares global constants
	/// </summary>
	public sealed class XPG_Global
	{
		// trace switch
		public static TraceSwitch XPG_Switch = new TraceSwitch("XPG_TraceSwitch", "XML property grid trace switch");  

		public const string sPROP_FIRMWARE = "firmware";
		public const string sPROP_FIRMWAREVERSION = "firmwareversion";
		public const string sPROP_MAXFIRMWAREVERSION = "maxfirmwareversion";
		public const string sPROP_THIS = "this";

		public const string sTAG_PROPERTYLIST = "PropertyList";
		public const string sTAG_PROPERTYCATEGORY  = "Category";
		public const string sTAG_CATEGORYDESC = "Desc";
		public const string sTAG_PROPERTYITEM = "Item";
		public const string sTAG_DESC = "Desc";
		public const string sTAG_INFO = "Info";
		public const string sTAG_DEFAULT = "Default";
		public const string sTAG_VALUE = "Value";
		public const string sTAG_RANGE = "Range";
		public const string sTAG_LENGTH = "Length";
		public const string sTAG_STRINGLIST = "StringList";
		public const string sTAG_STRINGITEM = "StringItem";
		public const string sTAG_SETTINGS = "Settings";
		public const string sTAG_CUSTOMTEXT = "CustomText";
		public const string sTAG_DEFAULTTEXT = "DefaultText";
		public const string sTAG_BR = "br";

		// property attributes
		public const string sATTRIBUTE_NAME = "name";						// property name
		public const string sATTRIBUTE_TYPE = "type";						// property type 

		public const string sATTRIBUTE_READONLY = "ro";						// read only flag
		public const string sATTRIBUTE_VISIBLE = "visible";					// whether visible
		public const string sATTRIBUTE_SECTION = "section";					// whether section symbol
		public const string sATTRIBUTE_ATTRIB = "attrib";                   // allow user to access property thru mgd 
		public const string sATTRIBUTE_MINFWVER = "minfwver";				// mininmum firmware version to which property applies
		public const string sATTRIBUTE_MAXFWVER = "maxfwver";				// maximum firmware version to which property applies

		// numerical attributes 
		public const string sATTRIBUTE_MIN = "min";							// minimum numerical value
		public const string sATTRIBUTE_MAX = "max";							// maximum numerical value
		public const string sATTRIBUTE_VALUE = "value";						// value

		// uints should be displayed in hex / decimal
		public const string sATTRIBUTE_MASK = "mask";						// uint mask for storing multiple values

		// filename editor attributes
		public const string sATTRIBUTE_TITLE = "title";						// title for file browser dlg
		public const string sATTRIBUTE_EXIST = "fileexist";					// should file be verified to exist?

		// folders
		public const string sATTRIBUTE_ADDNEW = "addnew";					// additional attribute. allows folder creation

		// callback
		public const string sATTRIBUTE_METHOD = "method";					// assembly method to call	

		// customtext
		public const string sATTRIBUTE_FIXEDTEXT = "fixedtext";				// allow editing of custom text

		// defaulttext
		public const string sATTRIBUTE_DIRECTEDIT = "directedit";			// allow editing of default text

		// uintpair
		public const string sATTRIBUTE_SEPARATOR = "separator";				// char for separating uints in a uintpair

		// external editor
		public const string sATTRIBUTE_ASSEMBLYNAME = "assemblyname";		// name of external editor control
		public const string sATTRIBUTE_EDITORTYPE = "editortype";			// fw namespace class control

		// property types
		public const string sTYPE_INT = "int";								// 32 bit signed integer 
		public const string sTYPE_UINT = "uint";							// 32 bit unsigned integer
		public const string sTYPE_FLOAT = "float";
		public const string sTYPE_TEXT = "text";
		public const string sTYPE_STRINGLIST = "stringlist";
		public const string sTYPE_FILENAME = "filename";
		public const string sTYPE_FOLDER = "directory";												// select folder and allow folders to be created
		public const string sTYPE_CALLBACK = "callback";											// callback method for evaluating property
		public const string sTYPE_UINTPAIR = "uintpair";											// allow input for two uints
		public const string sTYPE_SYMBOL = "symbol";												// allows entering a min/ maxvalue
		public const string sTYPE_IPADDRESS = "ipaddress";											// device ip address
		public const string sTYPE_PASSWORD = "saiapassword" ;										// allow entering of device password
		public const string sTYPE_COLOR = "color";													// define colour in hex
		public const string sTYPE_FONT = "font";													// define font as a string
		
		// default min/max lengths
		public const int iSTRINGMINLENGTH = 0;														// minimum length of string
		public const int iSTRINGMAXLENGTH = 80;														// maximum length of string

		// filename editor attribs
		public const string sOPENFILE_TITLE = "Open file";											// title for file editor
		public const string sOPENFILE_FILTER = "All files (*.*)|*.*";								// filter for file browser
		public const bool bOPENFILE_EXIST = false;													// check file exists flag
		public const bool bFOLDER_ADDNEW = true;													// additional attribute. allows folder creation

		// password attribs
		public const int iPASSWORD_MAXLENGTH = 25;													// device password length
		public const string sPASSWORD_DEFAULT = "00000000";											// default ascii for empty password
		public const string sPASSWORD_DEFINED = "*****";											// password has been entered

		// font attribs
		public const string sFONT_DEFAULT = "Microsoft Sans Serif,9.75";							// application default font
		public const string sFONT_BOLD = "bold";													// bold font
		public const string sFONT_ITALIC = "italic";												// italic font
		public const string sFONT_UNDERLINE = "underline";											// underline font
		public const string sFONT_STRIKEOUT = "strikeout";											// strikeout font

		// propeditor
		public const string sPROPEDITOR_ASSEMBLYNAME = "SPropEditors52.dll";											// assembly name of external property editor
		public const string sPROPEDITOR_TYPENAME = "ElveRo.PG5.PropertyEditor.PropertyEditor";					// typename of external property editor

        // property history
        public const int iHISTORY_DEFAULTCAPACITY = 10;												// property history default cap

		// helptopic
		public const string sHELPTOPIC = "TPC_PropertyWindow";										// property window help topic
	}
}
