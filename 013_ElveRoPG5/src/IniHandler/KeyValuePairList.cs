using System;
using System.Collections;
using ElveRo.PG5.IniHandler;
using System.Diagnostics;

namespace ElveRo.PG5.IniHandler
{
	public class KeyValuePairList
	{

		private ArrayList innerList;

		public KeyValuePairList()
		{
			innerList = new ArrayList();
		}

		public int Count
		{
			get{return innerList.Count;}
		}
        
		public void Add(string sKey, string sValue)
		{
			if (sKey == null || sKey.Length == 0 || sValue == null)
			{ 
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceWarning,  "Warning: Key or value not valid.");
				return;
			}
            
			KeyValuePair pair = new KeyValuePair(sKey, sValue);
			innerList.Add(pair);
			
		}
        
		/// <summary>
		/// Modifies a key's value.
		/// </summary>
		/// <returns>True on success</returns>
		/// <param name="sKey">The key</param>
		/// <param name="sNewValue">The new value for the key to change</param>
		/// <param name="bCreateIfNotExist">Specifies if the key / value pair should be created 
		/// if the key does not exist.</param>
		public bool Modify(string sKey, string sNewValue, bool bCreateIfNotExist)
		{
			if (sKey == null || sKey.Length == 0 || sNewValue == null)
			{ 
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo,  "Info: Key or new value not valid.");
				return false;
			}

			KeyValuePair pair = this.GetKeyValuePair(sKey);

			if (pair == null)
			{ 
				if (bCreateIfNotExist) 
				{
					this.Add(sKey, sNewValue);
					return true;
				}
				else
				{
					Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, String.Format("Info: Key '{0}' not found !", sKey));
					return false;
				}
			}

			pair.Value = sNewValue;

			return true;
		}

		/// <summary>
		/// Modifies a key's value.
		/// </summary>
		/// <returns>True on success</returns>
		/// <param name="sKey">The key</param>
		/// <param name="sNewValue">The new value for the key to change</param>
		public bool Modify(string sKey, string sNewValue)
		{
			return this.Modify(sKey, sNewValue, false);
		}

		/// <summary>
		/// Indicates if the list contains the given key.
		/// </summary>
		/// <param name="sKeyName">Name of the key.</param>
		/// <returns>True if the key exists, false otherwise.</returns>
		public bool ContainsKey(string sKeyName)
		{
			if (sKeyName == null || sKeyName.Length == 0)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo,  "Info : Key name not valid !");
				return false;
			}

			KeyValuePair pair = this.GetKeyValuePair(sKeyName);
            
			if ( pair == null)
			{
				return false;
			}

			return true;

		}
        
		public void GetKeyValuePair(int iIndex, out string sKey, out string sValue)
		{
			sKey = null;
			sValue = null;

			if (iIndex < 0 || iIndex >= innerList.Count)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo,  String.Format("Info : Index '{0}' not valid !", iIndex.ToString()));
				return;
			}

			try
			{
				KeyValuePair pair = (KeyValuePair)innerList[iIndex];
				sKey = pair.Key;
				sValue = pair.Value;
			}
			catch
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceWarning,  String.Format("Warning: Index '{0}' not found !", iIndex.ToString()));
			}

		}
        
		/// <summary>
		/// Gets a Value for the given key.
		/// </summary>
		/// <param name="sKey">The key.</param>
		/// <returns>String vlaue representation of the key value.</returns>
		public string GetValue(string sKey)
		{
			if (sKey == null || sKey.Length == 0)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo,  String.Format("Info: Key not valid!", sKey));
				return null;
			}

			KeyValuePair pair = GetKeyValuePair(sKey);

			if (pair == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo,  String.Format("Info: Key value '{0}' not found !", sKey));
				return null;
			}
            
			return pair.Value;
		}

		/// <summary>
		/// Gets the Value from the list from the given index.
		/// </summary>
		/// <param name="iIndex">The index of the value.</param>
		/// <returns>A value from the list or null, in error occasion.</returns>
		public string GetValue(int iIndex)
		{
			if (iIndex < 0 || iIndex >= innerList.Count)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo,  "Info: Index not valid.");
				return null;
			}

			KeyValuePair pair = innerList[iIndex] as KeyValuePair;
			
			if (pair == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo,  "Info: Index not found.");
				return null;
			}

			return pair.Value;

		}

		public string GetKey(int iIndex)
		{
			if (iIndex < 0 || iIndex >= innerList.Count)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo,  "Info: Index not valid.");
				return null;
			}

			KeyValuePair pair = innerList[iIndex] as KeyValuePair;
			
			if (pair == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo,  "Info: Index not found.");
				return null;
			}

			return pair.Key;
		}
        
		/// <summary>
		/// Renames a key in the list.
		/// </summary>
		/// <param name="sKeyName">The key value to rename.</param>
		/// <param name="sNewKeyName">The new key value to set.</param>
		/// <returns>True on success or false if no key found or key could not be renamed.</returns>
		public bool RenameKey(string sKeyName, string sNewKeyName)
		{
			if ( sKeyName == null || sKeyName.Length == 0 || sNewKeyName == null || sNewKeyName.Length == 0)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo,  String.Format("Info: Key value '{0}' or new key value '{1}' not valid !", sKeyName, sNewKeyName ));
				return false;
			}

			KeyValuePair pair = GetKeyValuePair(sKeyName);

			if (pair == null)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo,  String.Format("Info: Key value '{0}' not found !", sKeyName));
				return false;
			}
            
			pair.Key = sNewKeyName;
            
			return true;
            
		}

		/// <summary>
		/// Removes a key and its value from the list.
		/// </summary>
		/// <returns>True on success or false if no key found.</returns>
		public bool Remove(string sKey)
		{
			KeyValuePair pair = GetKeyValuePair(sKey);
			if (pair == null)
				return false;
			innerList.Remove(pair);
			return true;
		}

		public string[] GetKeys()
		{
			string[] keys = new string[innerList.Count];
			for(int n = 0; n<innerList.Count; n++)
			{
				try
				{
					keys[n] = ((KeyValuePair)innerList[n]).Key;
				}
				catch
				{
					Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: Object is not KeyValuePair");
				}
			}
			return keys;
		}

		private KeyValuePair GetKeyValuePair(string sKey)
		{
			foreach (object o in innerList)
			{
				KeyValuePair pair = o as KeyValuePair;

				if (pair == null)
				{
					Trace.WriteLineIf(Ini_Global.IniSwitch.TraceInfo, "Info: object is not KeyValuePair.");
					continue;
				}
            
				if (pair.Key == sKey)
				{
					return pair;
				}
			}

			return null;
		}


	}//End of class

}
