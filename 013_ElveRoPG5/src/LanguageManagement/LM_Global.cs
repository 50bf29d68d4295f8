using System.Diagnostics;

namespace ElveRo.PG5.LanguageManagement
{
	public sealed class LM_Global
	{
		public const string sLANGUAGETEXTHEADER = "ElveRo Controls  : Language file (do not edit)" ;
		public const string sCATEGORYMESSAGE = "Messages";
		public const string sCATEGORYLANGUAGE = "Languages";
		public const string sKEYLANGUAGESLIST = "LanguageList";
		public const string sBASISDICTIONARY = "Basis";
		public const string sLANGUAGEFILEEXTENSION = ".saiatext";
		public const string sTOOLTIP  = "TOOLTIP";
		public const string sDOCKLABEL   =  "DOCKLABEL";
		public const string sCONTEXTMENU = "_CM_";
		public const string sDEFAULTLANGUAGE= "en";

		public LM_Global()
		{
		}
		public static TraceSwitch LanguageManagerSwitch = new TraceSwitch("LanguageManagerSwitch","Language manager trace switch");
	}

}
