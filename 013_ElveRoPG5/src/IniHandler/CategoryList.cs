/*
 * Keeps an ordered list of Category entries and routes each key and value operation for an ini
 * section to that section's KeyValuePairList. Sections are found by exact name through the private
 * GetCategory scan. Name-based methods first validate their arguments, then look the category up,
 * and report failure by returning false, null or zero along with a trace line instead of throwing.
 * Index-based methods check the category index against the list count and leave the key index to
 * KeyValuePairList, catching whatever it throws. Add does not check for an existing name, so
 * duplicates can exist, and lookups then reach only the first one.
 */
using System;
using System.Collections;
using System.Diagnostics;

namespace ElveRo.PG5.IniHandler
{
	/// <summary>
	/// lista de Category
	/// </summary>
	public class CategoryList
	{
		/// <summary>
		/// Holds Category objects in insertion order; the index-based accessors rely on that order.
		/// </summary>
		private ArrayList innerList;

		public CategoryList()
		{
			innerList = new ArrayList();
		}

	
		public int Count
		{
			get { return innerList.Count; }
		}


		/// <summary>
		/// Appends a new, empty category; a null or empty name is ignored with a trace message and
		/// nothing is added.
		/// </summary>
		public void Add(string sCategoryName)
		{
			if (String.IsNullOrEmpty(sCategoryName) || String.IsNullOrEmpty(sCategoryName))
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category name not valid.");
				return;
			}

			Category category = new Category(sCategoryName);
			innerList.Add(category);
		}

		/// <summary>
		/// Hands out the stored key/value list itself, so edits made through keyValuePairList
		/// change the category; an out-of-range index sets both outputs to null.
		/// </summary>
		public void Get(int iIndex, out string sCategory, out KeyValuePairList keyValuePairList)
		{
			if (iIndex < 0 || iIndex >= innerList.Count)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceError, "Category index not valid.");
				sCategory = null;
				keyValuePairList = null;
				return;
			}

			Category category = (Category)innerList[iIndex];
			sCategory = category.CategoryName;
			keyValuePairList = category.KeyValueList;
		}

		/// <summary>
		/// True only when GetCategory finds a category whose name equals sCategoryName exactly.
		/// </summary>
		public bool ContainsKey(string sCategoryName)
		{
			if (String.IsNullOrEmpty(sCategoryName))
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category name not valid.");
				return false;
			}

			if (GetCategory(sCategoryName) != null)
				return true;

			return false;
		}

		/// <summary>
		/// Removes only the first category with this name; if duplicates were added, the later ones
		/// remain.
		/// </summary>
		public bool Remove(string sCategoryName)
		{
			if (String.IsNullOrEmpty(sCategoryName))
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category name not valid.");
				return false;
			}

			Category category = GetCategory(sCategoryName);
			if (category == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, String.Format("Info: Category '{0}' not found.", sCategoryName));
				return false;
			}

			// Category does not override Equals, so ArrayList.Remove matches by reference and
			// removes exactly the instance just found.
			innerList.Remove(category);
			return true;
		}

		/// <summary>
		/// Renames in place; the new name is not checked against existing names, so a rename can
		/// leave two categories with the same name.
		/// </summary>
		public bool RenameCategory(string sActualCategoryName, string sNewCategoryName)
		{
			if (String.IsNullOrEmpty(sActualCategoryName) || String.IsNullOrEmpty(sNewCategoryName))
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Current or new category name not valid.");
				return false;
			}

			Category category = GetCategory(sActualCategoryName);
			if (category == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, String.Format("Info: Category '{0}' not found.", sActualCategoryName));
				return false;
			}

			category.CategoryName = sNewCategoryName;
			return true;
		}

		/// <summary>
		/// Builds a name array parallel to the list, e.g. categories "A" and "B" give {"A", "B"}.
		/// An element that is not a Category makes the as-cast yield null, and the property access
		/// then throws; that exception is caught and an empty string is stored in its place.
		/// </summary>
		public string[] GetCategoriesNames()
		{
			string[] sRes = new string[innerList.Count];
			for (int i = 0; i < innerList.Count; i++)
			{
				try
				{
					sRes[i] = (innerList[i] as Category).CategoryName;
				}
				catch
				{
					sRes[i] = String.Empty;
					Trace.WriteLineIf(Ini_Global.IniSwitch.TraceWarning, "Warning: List member is not a Category}");
				}
			}
			return sRes;
		}

		/// <summary>
		/// Returns the name at iIndex, or null when the index is outside 0..Count-1.
		/// </summary>
		public string GetCategoryName(int iIndex)
		{
			if (iIndex < 0 || iIndex >= innerList.Count)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Index not valid.");
				return null;
			}

			Category category = (Category)innerList[iIndex];
			if (category == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, String.Format("Info: Index '{0}' not found.", iIndex.ToString()));
				return null;
			}

			return category.CategoryName;
		}

		/// <summary>
		/// Adds the pair only to an existing category; an empty value is accepted and only a null
		/// value is rejected.
		/// </summary>
		public bool AddKeyAndValue(string sCategoryName, string sNewKey, string sNewKeyValue)
		{
			if (String.IsNullOrEmpty(sCategoryName) || String.IsNullOrEmpty(sNewKey) || sNewKeyValue == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category name, new key or new value not valid.");
				return false;
			}

			Category category = GetCategory(sCategoryName);
			if (category == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, String.Format("Info: Category '{0}' not found.", sCategoryName));
				return false;
			}

			category.KeyValueList.Add(sNewKey, sNewKeyValue);
			return true;
		}

		/// <summary>
		/// Returns null when either name is empty or the category is missing; otherwise it returns
		/// whatever KeyValuePairList.GetValue gives for the key.
		/// </summary>
		public string GetValue(string sCategoryName, string sKeyName)
		{
			if (String.IsNullOrEmpty(sCategoryName) || String.IsNullOrEmpty(sKeyName))
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category name or key name not valid.");
				return null;
			}

			Category category = GetCategory(sCategoryName);
			if (category == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, String.Format("Info: Category '{0}' not found.", sCategoryName));
				return null;
			}

			return category.KeyValueList.GetValue(sKeyName);
		}

		/// <summary>
		/// Looks up a value by position, e.g. (0, 2) is the third key of the first category. A bad
		/// key index or a non-Category element is caught and yields null.
		/// </summary>
		public string GetValue(int iCatIndex, int iKeyIndex)
		{
			if (iCatIndex < 0 || iCatIndex >= innerList.Count)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category index not valid.");
				return null;
			}

			// try entry assignment
			try
			{
				Category cat = (Category)innerList[iCatIndex];
				return cat.KeyValueList.GetValue(iKeyIndex);
			}
			catch
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceWarning, String.Format("Warning: Value not found for Category index '{0}' and Key index '{1}'.", iCatIndex.ToString(), iKeyIndex.ToString()));
				return null;
			}
		}

		/// <summary>
		/// Same positional lookup as GetValue(int, int), but it returns the key name.
		/// </summary>
		public string GetKey(int iCatIndex, int iKeyIndex)
		{
			if (iCatIndex < 0 || iCatIndex >= innerList.Count)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category index not valid.");
				return null;
			}

			// try entry assignment
			try
			{
				Category cat = (Category)innerList[iCatIndex];
				return cat.KeyValueList.GetKey(iKeyIndex);
			}
			catch
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceWarning, String.Format("Warning: Category index '{0}' and Key index '{1}' not found.", iCatIndex.ToString(), iKeyIndex.ToString()));
				return null;
			}
		}

		/// <summary>
		/// Removal itself and its result come from the category's KeyValuePairList.Remove.
		/// </summary>
		public bool RemoveKey(string sCategory, string sKey)
		{
			if (String.IsNullOrEmpty(sCategory) || String.IsNullOrEmpty(sKey))
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category or key not valid.");
				return false;
			}

			Category category = GetCategory(sCategory);
			if (category == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, String.Format("Info: Category '{0}' not found.", sCategory));
				return false;
			}

			return category.KeyValueList.Remove(sKey);
		}

		/// <summary>
		/// Validates all three names and then leaves the rename, including any name clash, to
		/// KeyValuePairList.RenameKey.
		/// </summary>
		public bool RenameKey(string sCategoryName, string sKeyName, string sNewKeyName)
		{
			if (String.IsNullOrEmpty(sCategoryName) || String.IsNullOrEmpty(sKeyName) || String.IsNullOrEmpty(sNewKeyName))
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category, key or new key not valid.");
				return false;
			}

			Category category = GetCategory(sCategoryName);
			if (category == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, String.Format("Info: Category '{0}' not found.", sCategoryName));
				return false;
			}

			return category.KeyValueList.RenameKey(sKeyName, sNewKeyName);
		}

		/// <summary>
		/// bCreateIfNotExist is passed on to KeyValuePairList.Modify; it never creates a missing
		/// category, which makes the method return false.
		/// </summary>
		public bool ModifyValue(string sCategoryName, string sKeyName, string sNewValue, bool bCreateIfNotExist)
		{
			if (String.IsNullOrEmpty(sCategoryName) || String.IsNullOrEmpty(sKeyName) || sNewValue == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category, key or new value not valid.");
				return false;
			}

			Category category = GetCategory(sCategoryName);
			if (category == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, String.Format("Info: Category '{0}' not found.", sCategoryName));
				return false;
			}

			return category.KeyValueList.Modify(sKeyName, sNewValue, bCreateIfNotExist);
		}

		/// <summary>
		/// Overload that passes false, so a missing key is not created.
		/// </summary>
		public bool ModifyValue(string sCategoryName, string sKeyName, string sNewValue)
		{
			return ModifyValue(sCategoryName, sKeyName, sNewValue, false);
		}

		/// <summary>
		/// Returns null rather than an empty array when the name is empty or unknown, so callers
		/// must test for null.
		/// </summary>
		public string[] GetKeys(string sCategoryName)
		{
			if (String.IsNullOrEmpty(sCategoryName))
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category not valid.");
				return null;
			}

			Category category = GetCategory(sCategoryName);
			if (category == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, String.Format("Info: Category '{0}' not found.", sCategoryName));
				return null;
			}

			return category.KeyValueList.GetKeys();
		}

		/// <summary>
		/// Returns 0 for an empty or unknown name, which a caller cannot tell apart from a category
		/// that has no keys.
		/// </summary>
		public int GetKeysCount(string sCategoryName)
		{
			if (String.IsNullOrEmpty(sCategoryName))
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Category not valid.");
				return 0;
			}

			Category category = GetCategory(sCategoryName);
			if (category == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, String.Format("Info: Category '{0}' not found.", sCategoryName));
				return 0;
			}

			return category.KeyValueList.Count;
		}

		/// <summary>
		/// Index overload; it also returns 0 for an out-of-range index or a failed cast.
		/// </summary>
		public int GetKeysCount(int iIndex)
		{
			if (iIndex < 0 || iIndex >= innerList.Count)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceWarning, String.Format("Warning: Index '{0}' not valid .", iIndex.ToString()));
				return 0;
			}

			// try entry assignment
			try
			{
				Category cat = (Category)innerList[iIndex];
				return cat.KeyValueList.Count;
			}
			catch
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceWarning, String.Format("Warning: Key count not found for Category index '{0}'.", iIndex.ToString()));
				return 0;
			}
		}


		/// <summary>
		/// Linear scan that returns the first Category whose name equals sCategoryName under
		/// ordinal string equality, or null. Non-Category elements are skipped with a trace line.
		/// Every name-based public method depends on it, so each lookup costs time proportional to
		/// the number of categories.
		/// </summary>
		private Category GetCategory(string sCategoryName)
		{
			if (String.IsNullOrEmpty(sCategoryName))
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceWarning, "Warning: Category not valid.");
				return null;
			}

			foreach (object category in innerList)
			{
				Category temp = category as Category;
				if (temp == null)
				{
					Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: InnerList member is not a Category object.");
					continue;
				}

				if (temp.CategoryName == sCategoryName)
					return temp;
			}
			return null;
		}
	}
}
