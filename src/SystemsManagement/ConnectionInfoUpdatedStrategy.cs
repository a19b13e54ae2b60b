/*
 * Handles a minion update whose only changed property is connection info. When the minion exists
 * and supports refresh jobs, it refreshes slow and fast asset properties and updates presence for
 * missing resources; connection info is processed whether or not that branch runs.
 */
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    ///     Handles updating BIOT connection info for a particular minion entry in a data store.
    /// </summary>
    internal class ConnectionInfoUpdatedStrategy : BaseMinionUpdatedStrategy
    {
        public ConnectionInfoUpdatedStrategy(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager,
            ITraceLogger traceLogger)
            : base(dataStoreWrapper, systemsManager, traceLogger)
        {
        }

        public override bool SupportsUpdate(MinionUpdatedEventArgs e)
        {
            // Exactly one entry is required, so a batch that also names another property is left
            // to a combined strategy.
            return e.PropertiesUpdated.Count() == 1 &&
                   e.PropertiesUpdated.First() == UpdatableMinionProperty.ConnectionInfo;
        }

        public override async Task UpdateAsync(string minionId)
        {
            var minion = await SystemsManager.GetMinionAsync(minionId);
            if (minion != null && MinionSupportsRefreshJobs(minion))
            {
                await UpdateSlowAndFastPropertiesOnAssetAsync(minion);
                UpdatePresenceForMissingResources(minion);
            } 

            ProcessConnectionInfoUpdates(minionId, minion);
        }
    }
}
