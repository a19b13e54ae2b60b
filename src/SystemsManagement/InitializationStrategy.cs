using System;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// Passed both to the outer retry helper and to the load it wraps, so both read the same count
    /// and sleep value.
    /// </summary>
    internal class JobRetryPolicy
    {
        public int MaxRetryCount { get; set; }
        public int SleepTime { get; set; }
    }

    /// <summary>
    ///     Handles the update process after initiating a connection with a minion via connection info and property bag.
    /// </summary>
    internal class InitializationStrategy : BaseUpdateStrategy
    {
        public InitializationStrategy(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager,
            ITraceLogger traceLogger)
            : base(dataStoreWrapper, systemsManager, traceLogger)
        {
        }

        public override async Task UpdateAsync(string minionId)
        {
            // Up to 10 attempts separated by a SleepTime of 10000 milliseconds. This gives a newly
            // connected system time to report its assets.
            var retryPolicy = new JobRetryPolicy()
            {
                MaxRetryCount = 10,
                SleepTime = 10000
            };
            // Fetched once, before the retries. Every attempt works on this same minion object
            // rather than refetching it.
            var minion = await SystemsManager.GetMinionAsync(minionId);

            await ActionHelpers.DoActionWithRetries(async () => {
                await GetAssetsFastAndSlowPropertiesAndUpdateDataStoreAsync(minion, retryPolicy);
            }, retryPolicy);
            
            // Runs only after the retry helper returns, so connection info is recorded after the
            // initial load is attempted.
            ProcessConnectionInfoUpdates(minionId, minion);
        }
    }
}
