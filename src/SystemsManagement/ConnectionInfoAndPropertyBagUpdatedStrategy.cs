/*
 * Handles a minion update whose changed properties are exactly connection info and property bag.
 * When the minion is found and supports refresh jobs, it refreshes slow and fast asset properties
 * and then updates presence for missing resources; connection info is processed in every case.
 */
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    ///     Handles the update strategy when the minion's connection info and property bag are updated
    /// </summary>
    internal class ConnectionInfoAndPropertyBagUpdatedStrategy : BaseMinionUpdatedStrategy
    {
        public ConnectionInfoAndPropertyBagUpdatedStrategy(IDataStoreWrapper dataStoreWrapper,
            ISystemsManager systemsManager, ITraceLogger traceLogger)
            : base(dataStoreWrapper, systemsManager, traceLogger)
        {
        }

        public override bool SupportsUpdate(MinionUpdatedEventArgs e)
        {
            return e.PropertiesUpdated.Count() == 2 && e.PropertiesUpdated.Contains(UpdatableMinionProperty.ConnectionInfo)
                   && e.PropertiesUpdated.Contains(UpdatableMinionProperty.PropertyBag);
        }

        public override async Task UpdateAsync(string minionId)
        {
            var minion = await SystemsManager.GetMinionAsync(minionId);
            if (minion != null && MinionSupportsRefreshJobs(minion))
            {
                await UpdateSlowAndFastPropertiesOnAssetAsync(minion);
                // Unlike the property-bag-only strategy, presence is updated here only when
                // refresh jobs are supported.
                UpdatePresenceForMissingResources(minion);
            }

            // Reached even when the minion is null or cannot run refresh jobs.
            ProcessConnectionInfoUpdates(minionId, minion);
        }
    }
}
