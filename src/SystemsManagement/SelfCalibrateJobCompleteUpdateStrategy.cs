/*
 * Responds to a finished self-calibrate job by fetching the minion and refreshing its assets' slow
 * and fast properties.
 */
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    ///     Handles the update when the self calibrate job has completed.
    /// </summary>
    internal class SelfCalibrateJobCompleteUpdateStrategy : BaseUpdateStrategy
    {
        public SelfCalibrateJobCompleteUpdateStrategy(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager,
            ITraceLogger traceLogger)
            : base(dataStoreWrapper, systemsManager, traceLogger)
        {
        }

        public override async Task UpdateAsync(string minionId)
        {
            var minion = await SystemsManager.GetMinionAsync(minionId);
            // Unlike the minion-update strategies, this runs the refresh with no null or
            // refresh-job check first, and processes neither connection info nor grains.
            await UpdateSlowAndFastPropertiesOnAssetAsync(minion);
        }
    }
}
