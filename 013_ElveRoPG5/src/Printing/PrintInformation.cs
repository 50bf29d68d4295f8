namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// This Structure contains the information stored in other programs then PrintView
	/// </summary>
	public class PrintInformation
	{
		private string sFileName;
		private string sProjectName;
		private string sUserName;
		private string sCPUName;

		/// <summary>
		/// Initalize all variables with emty values
		/// </summary>
		public PrintInformation()
		{
			sFileName		= string.Empty;
			sProjectName	= string.Empty;
			sUserName		= string.Empty;
			sCPUName		= string.Empty;
		}
		/// <summary>
		/// Filename of the file to print (PDF/XML/...)
		/// </summary>
		public string FileName
		{
			get {return sFileName;}
			set {sFileName = value;}
		}
		/// <summary>
		/// Projectname of the PACKML file
		/// </summary>
		public string ProjectName
		{
			get {return sProjectName;}
			set {sProjectName = value;}
		}
		/// <summary>
		/// Username of the PACKML file
		/// </summary>
		public string UserName
		{
			get {return sUserName;}
			set {sUserName = value;}
		}
		/// <summary>
		/// CPUname of the PACKML file
		/// </summary>
		public string CPUName
		{
			get {return sCPUName;}
			set {sCPUName = value;}
		}
	}
}
