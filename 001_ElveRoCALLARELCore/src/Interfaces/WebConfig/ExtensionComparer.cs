/*
 * Orders web configuration extensions by ascending priority through one shared comparer, which
 * sorting calls such as List.Sort can take as their IComparer.
 */
using System.Collections.Generic;

namespace ElveRo.CALLAREL.Core.Interfaces.WebConfig
{
    /// <summary>
    /// Comparer class used to automatically order WebConfigExtensions by the Priority property.
    /// This class implements the singleton pattern.
    /// </summary>
    public class ExtensionComparer : IComparer<WebConfigExtension>
    {
        private static ExtensionComparer instance;

        private ExtensionComparer() { }
        public static ExtensionComparer Instance
        {
            get
            {
                // The comparer is created on first access and then reused.
                if (instance == null)
                {
                    instance = new ExtensionComparer();
                }
                return instance;
            }
        }

        public int Compare(WebConfigExtension x, WebConfigExtension y)
        {
            // The result is negative when x has the lower priority, so x sorts first; for example,
            // priorities 2 and 5 give -3.
            return x.Priority - y.Priority;
        }
    }
}
