using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ElveRo.BrariFen;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace ElveRo.QuaroLix
{
	/// <summary>
	/// Utility methods.
	/// </summary>
    [ComVisible(false)]
    public static class Utils
    {
		/// <summary>
		/// Normal ushort swap
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
        public static ushort Swap_2(ushort v)
        {
            return (ushort)((((v >> 8) & 0xff) | ((v << 8) & 0xff00)));
        }
		
		/// <summary>
		/// Normal uint swap
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
        public static uint Swap_4(uint v)
        {
            return (((v & 0xff) << 24) | 
                    ((v & 0xff00) << 8) | 
                    ((v & 0xff0000) >> 8) | 
                    ((v >> 24) & 0xff));
        }
	
		/// <summary>
		/// Normal ulong swap
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
        public static ulong Swap_8(ulong v)
        {
            return  (((v & 0xff) << 56) | 
                     ((v & 0xff00) << 40) | 
                     ((v & 0xff0000) << 24) | 
                     ((v & 0xff000000) << 8) | 
                     ((v & 0xff00000000) >> 8) | 
                     ((v & 0xff0000000000) >> 24) | 
                     ((v & 0xff000000000000) >> 40) | 
                     ((v >> 56) & 0xff));
        }

		/// <summary>
		/// Convert string to array of bytes
		/// </summary>
		/// <param name="s"></param>
		/// <param name="maxSize"></param>
		/// <returns></returns>
        public static byte[] StringToAsciiByteArray(string s, int maxSize)
        {
            if (maxSize > 0)
            {
                if (s.Length > maxSize)
                    s = s.Substring(0, maxSize);
            }
           return System.Text.Encoding.ASCII.GetBytes(s);
        }

		/// <summary>
		/// Convert an array of bytes to a string, ending at the first 0x00 or 0xFF
		/// </summary>
		/// <param name="byteArray"></param>
		/// <returns></returns>
        public static string AsciiByteArrayToString(byte[] byteArray)
        {
            if (byteArray == null)
                return string.Empty;
            int length = Array.FindIndex(byteArray, delegate(byte b) { return b == 0x00 || b == 0xFF; });
            return System.Text.Encoding.ASCII.GetString(byteArray, 0, length == -1 ? byteArray.Length : length);
        }
				
		/// <summary>
		/// convert the path string to a list
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
        public static List<string> SplitFileName(string fileName)
        {
            List<string> l = new List<string>();
            if (fileName.Length > 0)
            {
                string dirSeps = Path.GetPathRoot(fileName);
                l.Add(dirSeps);
                l.AddRange(fileName.TrimStart(dirSeps.ToCharArray()).Split('\\', '/'));
            }
            return l;
        }

		/// <summary>
		/// Make the data fit into a structure
		/// </summary>
		/// <param name="byteArray"></param>
		/// <param name="maxSize"></param>
		/// <returns></returns>
        public static byte[] AdjustArraySize(byte[] byteArray, int maxSize)
        {
            if (byteArray == null)
            {
                return new byte[maxSize];
            }
            int copyLength = Math.Min(maxSize, byteArray.Length);
            byte[] newArray = new byte[maxSize];
            Array.Copy(byteArray, 0, newArray, 0, copyLength);
            return newArray;
        }

		/// <summary>
		/// file path check
		/// </summary>
		/// <param name="pathName"></param>
		/// <returns></returns>
		public static bool IsValidSdPath(string pathName)
		{
            if (pathName.Length > (int)E_MISC.MAX_PATH_LEN)
                return false;
            Regex whiteSpace = new Regex(@"[ \t]+");
            if (whiteSpace.IsMatch(pathName))
                return false;
            var l = CFileInfo.SplitPathname(pathName);
            foreach (string component in l)
            {
                if (component.Length > (int)E_MISC.MAX_FILENAME_LEN)
                    return false;
            }
            return true;
		}

		/// <summary>
		/// ensure file name is short enough
		/// </summary>
		/// <param name="pathName"></param>
		/// <returns></returns>
		public static string MakeValidSdPath(string pathName)
		{
            Regex whiteSpace = new Regex(@"[ \t]+");
            string pn = whiteSpace.Replace(pathName, "_");
            var l = CFileInfo.SplitPathname(pn);
            string[] ps = new string[l.Count];
            int n = 0;
            int sz = 0;
            foreach (string component in l)
            {
                if (component.Length > (int)E_MISC.MAX_FILENAME_LEN)
                    ps[n] = component.Substring(0, (int)E_MISC.MAX_FILENAME_LEN);
                else
                    ps[n] = component;
                sz += ps[n].Length;
                n++;
            }
            pn = String.Join(Path.DirectorySeparatorChar.ToString(), ps);
            if (pn.Length > (int)E_MISC.MAX_PATH_LEN)
                pn = pn.Substring(0, (int)E_MISC.MAX_PATH_LEN);
            return pn;
		}

        public static string MakeBackupFileName()
        {
            string folderpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string dateTime = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            return Path.Combine(folderpath, "SDFS_"+dateTime+".backup");
        }

        /// <summary>
        /// hack for comparing arrays. No fooling C#, now.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        /// 
        public static bool IsArrayEqual(byte[] x, byte[] y)
        {
            if (x.Length != y.Length)
                return false;
            for (int n = 0; n < x.Length; n++)
                if (x[n] != y[n])
                    return false;
            return true;
        }

    }
}
