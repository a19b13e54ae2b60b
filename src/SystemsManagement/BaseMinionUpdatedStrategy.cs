/*
 * Base for strategies driven by minion property changes: each subclass says in SupportsUpdate
 * which set of changed properties it handles, and the checks below help pick a full or fast-only
 * refresh.
 */
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    internal abstract class BaseMinionUpdatedStrategy : BaseUpdateStrategy
    {
        protected BaseMinionUpdatedStrategy(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager,
            ITraceLogger traceLogger)
            : base(dataStoreWrapper, systemsManager, traceLogger)
        {
        }

        public abstract bool SupportsUpdate(MinionUpdatedEventArgs e);

        protected bool CanTriggerSlowPropertiesRefreshJob(Minion minion)
        {
            return MinionSupportsRefreshJobs(minion);
        }

        /// <summary>
        /// True only when the minion reports an asset identifier that the store lacks for this
        /// minion id; assets found only in the store do not count.
        /// </summary>
        protected bool AnyNewAssetsAdded(Minion minion)
        {
            var dataStoreAssetIds = GetAssetIdentifiersFromDataStore(minion.Id);
            return GetPresentAssetIdentifiersFromMinion(minion).Except(dataStoreAssetIds).Any();
        }
    }
}
