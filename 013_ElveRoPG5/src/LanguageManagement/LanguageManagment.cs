using System.Resources;
using System.Reflection;

namespace ElveRo.PG5.LanguageManagement
{
	/// <summary>
	/// interface that is used by language management engine to ask if dialogs need to be reintialized with new dictionaries
	/// </summary>
	public interface ILanguage
	{
		void SetLanguage();
	}

	/// <summary>
	/// this enum is for the sDictionaryFolder parameter in the AssemblyStringLoader constructor
	/// </summary>
	public enum DictionarySource
	{
		/// <summary>
		/// basis mena Dictionaries has to read out of shared directory
		/// </summary>
		Basis =0,
		/// <summary>
		/// when Assembly dictionaries then these are read out of executable assembly
		/// </summary>
		Assembly = 1,
		/// <summary>
		///  BasisAndAssembly is also Assembly but shared Dictionaries are loaded first and assembly is loaded thereafter
		/// </summary>
		BasisAndAssembly = 2
	};
}
