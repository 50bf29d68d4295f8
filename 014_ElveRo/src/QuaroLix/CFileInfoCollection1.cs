/*
 * Walks a list of ICFileInfo entries with one cursor kept in the object itself, so the collection
 * is its own enumerator: MoveNext advances the cursor, Current reads the entry under it, and Reset
 * rewinds it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ElveRo.QuaroLix
{
    /// <summary>
    /// list of file informations
    /// </summary>
    [Guid("0DA3BDFE-1509-499e-9EC3-E38B3A4EC0BE")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(false)]
    public class CFileInfoCollection1 : ICFileInfoCollection1, IEnumerator<ICFileInfo>, System.IDisposable, IEnumerator
    {
        public CFileInfoCollection1()
        {
            m_fileInfoList = new List<ICFileInfo>();
            // The value -1 means the cursor sits before the first entry, so the first MoveNext
            // moves to index 0.
            m_current = -1;
        }

        internal CFileInfoCollection1(List<ICFileInfo> p)
        {
            // Stores the caller's list reference, so later changes to that list show up during
            // enumeration.
            m_fileInfoList = p;
            m_current = -1;
        }


        #region IEnumerator<ICFileInfo> Members

        public ICFileInfo Current
        {
            get 
            {
                if (m_current < 0)
                    throw new System.InvalidOperationException();
                if (m_current > m_fileInfoList.Count - 1)
                    throw new System.InvalidOperationException();
                return m_fileInfoList[m_current];
            }
        }

        public bool MoveNext()
        {
            // The cursor advances even past the end. With 2 entries, the third call sets it to 2
            // and returns false. Current then throws until Reset is called.
            m_current++;
            if (m_current < m_fileInfoList.Count)
                return true;
            return false;
        }

        public void Reset()
        {
            m_current = -1;
        }

        #endregion
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
        #region IEnumerator

        object IEnumerator.Current
        {
            get { return Current; }
        }

        #endregion

        private List<ICFileInfo> m_fileInfoList;
        private int m_current;
    }
}
