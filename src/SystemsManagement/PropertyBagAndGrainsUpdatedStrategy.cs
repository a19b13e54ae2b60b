/*
 * Handles a minion update whose changed properties are exactly property bag and grains. It runs
 * the full slow-and-fast refresh only for a minion that reports unstored assets and supports
 * refresh jobs, otherwise it updates fast properties only; either way it then updates presence and
 * applies grain changes.
 */
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    ///     Handles updates for property bag and grains
    /// </summary>
    internal class PropertyBagAndGrainsUpdatedStrategy : BaseMinionUpdatedStrategy
    {
        public PropertyBagAndGrainsUpdatedStrategy(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager,
            ITraceLogger traceLogger)
            : base(dataStoreWrapper, systemsManager, traceLogger)
        {
        }

        public override bool SupportsUpdate(MinionUpdatedEventArgs e)
        {
            return e.PropertiesUpdated.Count() == 2 && e.PropertiesUpdated.Contains(UpdatableMinionProperty.PropertyBag)
                   && e.PropertiesUpdated.Contains(UpdatableMinionProperty.Grains);
        }

        public override async Task UpdateAsync(string minionId)
        {
            var minion = await SystemsManager.GetMinionAsync(minionId);
            // Both conditions must hold; for example, one new asset on a minion without
            // refresh-job support still takes the fast-only branch.
            if (AnyNewAssetsAdded(minion) && CanTriggerSlowPropertiesRefreshJob(minion))
            {
                await UpdateSlowAndFastPropertiesOnAssetAsync(minion);
            }
            else
            {
                UpdateAssetFastProperties(minion);
            }
            UpdatePresenceForMissingResources(minion);
            ProcessGrainsUpdates(minion);
        }
    }
}
