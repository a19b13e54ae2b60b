// Stand-in for the system API's presence values (NationalInstruments.SystemApi).
namespace NationalInstruments.SystemApi
{
    /// <summary>
    /// Whether a resource is present in its system: the value of
    /// <see cref="AttributeTag.IsPresentStatus"/>, stored in a property bag as its
    /// <see cref="int"/> value.
    /// </summary>
    public enum IsPresentStatus
    {
        /// <summary>
        /// The resource was in the system once and is gone now.
        /// </summary>
        NotPresent = 0,

        /// <summary>
        /// The resource is in the system.
        /// </summary>
        Present = 1
    }
}
