using System.Text;

namespace ElveRo.PG5.IOHandlingDBxScript
{
	/// <summary>
	/// Wraps the IO handling from DBx script of a module into the class the runner calls:
	/// Script.IOHandlingScript.GenerateIOHandlingFromDBx (IOFromDBx_Global).
	/// </summary>
	internal class IOHandlingFromDBxScriptSourceBuilder
	{
		public string GetClassSourceCode(string sScriptCode)
		{
			if (string.IsNullOrEmpty(sScriptCode))
				return string.Empty;

			StringBuilder sb = new StringBuilder();
			sb.Append(IOFromDBx_Global.sSCRIPT_REFERENCES);
			sb.Append(IOFromDBx_Global.sSCRIPT_NAMESPACE);
			sb.Append(IOFromDBx_Global.sSCRIPT_CLASSHEADER);
			sb.Append(IOFromDBx_Global.sSCRIPT_GENERATION);
			sb.Append("#line 1\r\n");
			sb.Append(sScriptCode);
			sb.Append(IOFromDBx_Global.sSCRIPT_GENERATION_RET);
			sb.Append("}\r\n}\r\n");
			return sb.ToString();
		}
	}
}
