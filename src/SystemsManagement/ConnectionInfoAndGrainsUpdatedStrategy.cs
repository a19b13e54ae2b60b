/*
 * Handles a minion update whose changed properties are exactly connection info and grains, in
 * either order. It fetches the minion, runs the slow-and-fast asset refresh only when the minion
 * supports refresh jobs, applies grain changes, and then processes connection info.
 */
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    ///     Handles the update strategy when the minion's connection info and grains are updated
    /// </summary>
    internal class ConnectionInfoAndGrainsUpdatedStrategy : BaseMinionUpdatedStrategy
    {
        public ConnectionInfoAndGrainsUpdatedStrategy(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager,
            ITraceLogger traceLogger)
            : base(dataStoreWrapper, systemsManager, traceLogger)
        {
        }

        public override bool SupportsUpdate(MinionUpdatedEventArgs e)
        {
            // Count of two plus both Contains checks means a third property, or a repeated entry
            // in place of one of the two, makes this strategy decline.
            return e.PropertiesUpdated.Count() == 2 && e.PropertiesUpdated.Contains(UpdatableMinionProperty.ConnectionInfo)
                   && e.PropertiesUpdated.Contains(UpdatableMinionProperty.Grains);
        }

        public override async Task UpdateAsync(string minionId)
        {
            var minion = await SystemsManager.GetMinionAsync(minionId);
            if (minion != null)
            {
                if (MinionSupportsRefreshJobs(minion))
                {
                    await UpdateSlowAndFastPropertiesOnAssetAsync(minion);
                }
                ProcessGrainsUpdates(minion);
            }
            // Sits outside the null check, so connection info is still processed with a null
            // minion when the lookup finds nothing.
            ProcessConnectionInfoUpdates(minionId, minion);
        }
    }
}
