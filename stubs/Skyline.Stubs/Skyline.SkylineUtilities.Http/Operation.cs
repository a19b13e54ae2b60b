// Stand-in for the HTTP utilities (NationalInstruments.Skyline.SkylineUtilities.Http).
namespace NationalInstruments.Skyline.SkylineUtilities.Http
{
    /// <summary>
    /// One operation a service offers over HTTP, as its discovery endpoints list it: whether the
    /// caller may use it and the version of the operation.
    /// </summary>
    public class Operation
    {
        /// <summary>
        /// Whether the caller's privileges allow the operation.
        /// </summary>
        public bool Available { get; set; }

        /// <summary>
        /// The version of the operation.
        /// </summary>
        public int Version { get; set; }
    }
}
