// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using System.Collections.Generic;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// A resource's keywords and properties. A collection left null (absent in JSON) is not
    /// changed by the update that carries it.
    /// </summary>
    public class Metadata
    {
        /// <summary>
        /// The resource's keywords; null when they did not change.
        /// </summary>
        public List<string> Keywords { get; set; }

        /// <summary>
        /// The resource's properties by name; null when they did not change.
        /// </summary>
        public Dictionary<string, string> Properties { get; set; }
    }
}
