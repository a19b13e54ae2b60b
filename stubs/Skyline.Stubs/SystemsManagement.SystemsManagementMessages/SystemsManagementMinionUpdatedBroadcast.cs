// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// Tells that a minion changed, and which of its parts changed. Published by the systems
    /// management service; raises <see cref="ISystemsManager.MinionUpdated"/>.
    /// </summary>
    public class SystemsManagementMinionUpdatedBroadcast : BroadcastMessage
    {
        /// <summary>
        /// Creates an empty broadcast, to be filled in.
        /// </summary>
        public SystemsManagementMinionUpdatedBroadcast()
        {
        }

        /// <summary>
        /// Tells that a minion changed.
        /// </summary>
        /// <param name="minionId">The minion that changed.</param>
        /// <param name="propertiesUpdated">The parts of it that changed.</param>
        public SystemsManagementMinionUpdatedBroadcast(string minionId, IEnumerable<UpdatableMinionProperty> propertiesUpdated)
        {
            MinionId = minionId;
            PropertiesUpdated = (propertiesUpdated ?? Enumerable.Empty<UpdatableMinionProperty>()).ToList();
        }

        /// <summary>
        /// The identifier of the minion that changed.
        /// </summary>
        public string MinionId { get; set; }

        /// <summary>
        /// The parts of the minion that changed, written by name: ConnectionInfo, PropertyBag,
        /// Grains, Keywords.
        /// </summary>
        public List<UpdatableMinionProperty> PropertiesUpdated { get; set; } = new List<UpdatableMinionProperty>();
    }
}
