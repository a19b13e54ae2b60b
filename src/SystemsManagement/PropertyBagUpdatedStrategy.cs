/*
 * Handles a minion update whose only changed property is the property bag, choosing between a full
 * slow-and-fast asset refresh and a fast-only update, then updating presence for missing
 * resources.
 */
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    ///     Handles updates for property bag
    /// </summary>
    internal class PropertyBagUpdatedStrategy : BaseMinionUpdatedStrategy
    {
        public PropertyBagUpdatedStrategy(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager,
            ITraceLogger traceLogger)
            : base(dataStoreWrapper, systemsManager, traceLogger)
        {
        }

        public override bool SupportsUpdate(MinionUpdatedEventArgs e)
        {
            return e.PropertiesUpdated.Count() == 1 && e.PropertiesUpdated.First() == UpdatableMinionProperty.PropertyBag;
        }

        public override async Task UpdateAsync(string minionId)
        {
            var minion = await SystemsManager.GetMinionAsync(minionId);
            // The full refresh needs both an asset the store lacks for this minion and refresh-job
            // support; with no new assets, or no support, only fast properties are updated.
            if (AnyNewAssetsAdded(minion) && CanTriggerSlowPropertiesRefreshJob(minion))
            {
                await UpdateSlowAndFastPropertiesOnAssetAsync(minion);
            }
            else
            {
                UpdateAssetFastProperties(minion);
            }
            UpdatePresenceForMissingResources(minion);
        }
    }
}
