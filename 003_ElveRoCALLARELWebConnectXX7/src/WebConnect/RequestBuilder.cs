using System;
using System.Text;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;

namespace ElveRo.CALLAREL.WebConnect
{
    /// <summary>
    /// How a request is written for a station.
    /// </summary>
    [Flags]
    public enum RequestFeatures
    {
        None = 0,

        /// <summary>
        /// The station's pages lie under /station name/ in WebConnect's URLs; the station gets the path
        /// without that part.
        /// </summary>
        HMD_URL = 1
    }

    /// <summary>
    /// Writes the HTTP request that a station gets for a web request to WebConnect.
    /// </summary>
    public static class RequestBuilder
    {
        public static byte[] BuildRequest(IHttpRequest request, RequestFeatures features, string stationName)
        {
            string path = request.Uri.AbsolutePath;
            if ((features & RequestFeatures.HMD_URL) != 0)
            {
                string prefix = "/" + Uri.EscapeDataString(stationName);
                if (path.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase))
                    path = path.Substring(prefix.Length);
                else if (string.Equals(path, prefix, StringComparison.OrdinalIgnoreCase))
                    path = "/";
            }
            return Encoding.ASCII.GetBytes("GET " + path + request.Uri.Query + " HTTP/1.0\r\n\r\n");
        }
    }
}
