// Stand-in for the systems management client's minion property names (NationalInstruments.SystemsManagement).
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// A part of a minion that an update can change; <see cref="MinionUpdatedEventArgs"/> lists
    /// the parts that changed. In JSON it is written as its name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UpdatableMinionProperty
    {
        /// <summary>
        /// The connection information, such as the connection state.
        /// </summary>
        ConnectionInfo,

        /// <summary>
        /// The property bags of the minion's resources.
        /// </summary>
        PropertyBag,

        /// <summary>
        /// The grains, such as the host name.
        /// </summary>
        Grains
    }
}
