// Stand-in for the HTTP utilities (NationalInstruments.Skyline.SkylineUtilities.Http).
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SkylineUtilities.Http
{
    /// <summary>
    /// The operations one version of a service's HTTP API offers, by operation name. A service
    /// derives one map a version and fills it for the caller; in JSON it reads
    /// {"operations": {"name": {"available": ..., "version": ...}}}.
    /// </summary>
    public abstract class OperationMap
    {
        /// <summary>
        /// The operations by name.
        /// </summary>
        public abstract Dictionary<string, Operation> Operations { get; set; }
    }
}
