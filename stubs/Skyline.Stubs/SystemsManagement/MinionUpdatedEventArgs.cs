// Stand-in for the systems management client's minion update event data (NationalInstruments.SystemsManagement).
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// Tells that a minion changed, and which of its parts changed.
    /// </summary>
    public class MinionUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data.
        /// </summary>
        /// <param name="minionId">The identifier of the minion that changed.</param>
        /// <param name="propertiesUpdated">The parts that changed; each is listed once.</param>
        public MinionUpdatedEventArgs(string minionId, IEnumerable<UpdatableMinionProperty> propertiesUpdated)
        {
            MinionId = minionId;
            PropertiesUpdated = (propertiesUpdated ?? Enumerable.Empty<UpdatableMinionProperty>()).Distinct().ToList();
        }

        /// <summary>
        /// The identifier of the minion that changed.
        /// </summary>
        public string MinionId { get; }

        /// <summary>
        /// The parts of the minion that changed, each once; empty when the update named none.
        /// </summary>
        public IEnumerable<UpdatableMinionProperty> PropertiesUpdated { get; }
    }
}
