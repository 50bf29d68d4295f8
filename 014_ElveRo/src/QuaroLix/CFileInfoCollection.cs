/*
 * Exposes a list of ICFileInfo items for counting and enumeration; the public constructor starts
 * empty, while the internal one adopts a given list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace ElveRo.QuaroLix
{
	/// <summary>CFileInfoCollection</summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("E07F29D1-E5C2-4885-A119-C6F1C16CA763")]
	[ComVisible(false)]
	public class CFileInfoCollection : ICFileInfoCollection, IEnumerable<ICFileInfo>, System.Collections.IEnumerable
	{
		List<ICFileInfo> m_fileInfoList;

		/// <summary>
		/// Constructor for the file set object.
		/// </summary>
		public CFileInfoCollection()
		{
			m_fileInfoList = new List<ICFileInfo>();
		}

		/// <summary>
		/// Keeps the caller's list itself, not a copy, so later changes to it appear in Count and
		/// enumeration.
		/// </summary>
		internal CFileInfoCollection(List<ICFileInfo> p)
		{
			m_fileInfoList = p;
		}

		public int Count
		{
			get { return m_fileInfoList.Count; }
		}

		public System.Collections.Generic.IEnumerator<ICFileInfo> GetEnumerator()
		{
			return m_fileInfoList.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Reuses the generic enumerator, so both enumeration paths walk the same list.
			return this.GetEnumerator();
		}
	}
}
