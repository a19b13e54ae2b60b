using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Headers
{
    /// <summary>
    /// Http header utility
    /// </summary>
    internal static class HttpHeaderHelper
    {
        /// <summary>
        /// File name http header key
        /// </summary>
        public const string Filename = "Filename";

        /// <summary>
        /// Create a KeyValuePair with the specified key and value.
        /// </summary>
        /// <param name="httpHeaderKey">The http header key</param>
        /// <param name="value">The value</param>
        public static KeyValuePair<string, string> CreateHeader(string httpHeaderKey, string value)
        {
            // ToString on a string returns itself but throws if the key is null.
            return new KeyValuePair<string, string>(httpHeaderKey.ToString(), value);
        }
    }
}
