/*
 * Handles a minion update whose only changed property is grains by fetching the minion and passing
 * it straight to ProcessGrainsUpdates.
 */
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    ///     Handles the update process for grains
    /// </summary>
    internal class GrainsUpdatedStrategy : BaseMinionUpdatedStrategy
    {
        public GrainsUpdatedStrategy(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager,
            ITraceLogger traceLogger)
            : base(dataStoreWrapper, systemsManager, traceLogger)
        {
        }

        public override bool SupportsUpdate(MinionUpdatedEventArgs e)
        {
            return e.PropertiesUpdated.Count() == 1 &&
                   e.PropertiesUpdated.First() == UpdatableMinionProperty.Grains;
        }

        public override async Task UpdateAsync(string minionId)
        {
            // The fetched minion is passed on without a null check, so a minion the systems
            // manager cannot find reaches ProcessGrainsUpdates as null.
            ProcessGrainsUpdates(await SystemsManager.GetMinionAsync(minionId));
        }
    }
}
