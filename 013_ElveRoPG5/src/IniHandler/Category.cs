/*
 * A named ini section that owns the KeyValuePairList for its keys; the list is created empty in
 * the constructor and is never replaced.
 */
namespace ElveRo.PG5.IniHandler
{
	/// <summary>
	/// Ini Categories
	/// </summary>
	public class Category
	{
		private string sCategoryName;
		private KeyValuePairList keyPairValueList;

		public Category(string sCategoryName)
		{
			this.sCategoryName = sCategoryName;
			keyPairValueList = new KeyValuePairList();
		}

		public string CategoryName
		{
			get { return sCategoryName; }
			set { sCategoryName = value; }
		}

		public KeyValuePairList KeyValueList
		{
			get { return keyPairValueList; }
		}
	}
}
