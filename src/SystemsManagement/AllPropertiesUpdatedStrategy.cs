/*
 * Handles a minion update event that reports the grains, connection info and property bag changes
 * together. It fetches the minion and passes each kind of change to the base strategy's helpers.
 */
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    internal class AllPropertiesUpdatedStrategy : BaseMinionUpdatedStrategy
    {
        public AllPropertiesUpdatedStrategy(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager, ITraceLogger traceLogger) : base(dataStoreWrapper, systemsManager, traceLogger)
        { }

        public override bool SupportsUpdate(MinionUpdatedEventArgs e)
        {
            // The count of 3 combined with the three Contains checks means a list holding a
            // duplicate, such as Grains twice plus ConnectionInfo, is rejected.
            return e.PropertiesUpdated.Count() == 3 &&
                   e.PropertiesUpdated.Contains(UpdatableMinionProperty.Grains) &&
                   e.PropertiesUpdated.Contains(UpdatableMinionProperty.ConnectionInfo) &&
                   e.PropertiesUpdated.Contains(UpdatableMinionProperty.PropertyBag);
        }

        public override async Task UpdateAsync(string minionId)
        {
            var minion = await SystemsManager.GetMinionAsync(minionId);
            if (minion != null)
            {
                //Can use file jobs, use them.
                if (MinionSupportsRefreshJobs(minion))
                {
                    // Slow and fast property refresh runs only for minions that pass
                    // MinionSupportsRefreshJobs, and is awaited before grains are processed.
                    await UpdateSlowAndFastPropertiesOnAssetAsync(minion);
                }

                ProcessGrainsUpdates(minion);
            }

            // Runs even when the minion lookup returned null, so the connection-info handler
            // receives the null minion.
            ProcessConnectionInfoUpdates(minionId, minion);
        }
    }
}
