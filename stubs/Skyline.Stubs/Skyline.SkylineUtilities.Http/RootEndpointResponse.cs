// Stand-in for the HTTP utilities (NationalInstruments.Skyline.SkylineUtilities.Http).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.SkylineUtilities.Http
{
    /// <summary>
    /// The body of a service's root HTTP endpoint: the service's version and, for each API version
    /// ("v1", ...), what that version offers. The versions are written beside "version" in the
    /// same JSON object: {"version": "1.0", "v1": {"operations": {...}}}.
    /// </summary>
    public class RootEndpointResponse
    {
        private Dictionary<string, object> _versionDictionary = new Dictionary<string, object>();

        /// <summary>
        /// The service's version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// What each API version offers, by version name ("v1"). Setting null leaves an empty
        /// dictionary.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, object> VersionDictionary
        {
            get { return _versionDictionary; }
            set { _versionDictionary = value ?? new Dictionary<string, object>(); }
        }
    }
}
