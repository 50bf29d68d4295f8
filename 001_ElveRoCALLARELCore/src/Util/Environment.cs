using System;
using System.IO;

namespace ElveRo.CALLAREL.Core.Util
{
    public enum PlatformType
    {
        Framework_Full,
        Framework_Compact
    }

    /// <summary>
    /// Facts about the program's surroundings.
    /// </summary>
    public static class Environment
    {
        /// <summary>
        /// The program's folder, ending with a path separator.
        /// </summary>
        public static string AppPath
        {
            get
            {
                string path = AppDomain.CurrentDomain.BaseDirectory;
                if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    path += Path.DirectorySeparatorChar;
                return path;
            }
        }

        public static PlatformType Platform
        {
            get
            {
                return System.Environment.OSVersion.Platform == PlatformID.WinCE
                    ? PlatformType.Framework_Compact : PlatformType.Framework_Full;
            }
        }
    }
}
