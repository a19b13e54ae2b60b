/*
 * Synchronizes the assets a minion reports into the data store and keeps their stored location
 * history current. Concrete strategies implement UpdateAsync and combine the protected helpers.
 * Asset lists come from a MinionWrapper, with fast properties only or with fast and slow
 * properties fetched under a retry policy, and are filtered by ShouldUpdateAsset before the asset,
 * its location and any newer calibration are written. The other helpers change only the latest
 * location of assets already stored: they mark missing assets not present, rename the system, or
 * set the connection state. Each of these goes through UpdateAssetLocation, which appends a
 * history entry and patches the asset's Location to match.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    internal abstract class BaseUpdateStrategy
    {
        /// <summary>
        /// Each concrete strategy implements the work for one minion id by combining the protected
        /// helpers below.
        /// </summary>
        public abstract Task UpdateAsync(string minionId);

        protected BaseUpdateStrategy(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager, ITraceLogger traceLogger)
        {
            DataStoreWrapper = dataStoreWrapper;
            SystemsManager = systemsManager;
            TraceLogger = traceLogger;
        }

        protected IDataStoreWrapper DataStoreWrapper { get; }

        protected ISystemsManager SystemsManager { get; }

        public ITraceLogger TraceLogger { get; }

        protected void UpdateAssetFastProperties(Minion minion)
        {
            var assetsFromMinion = GetAssetsWithFastProperties(minion);
            InsertOrUpdateAssetsInDataStore(assetsFromMinion);
        }

        protected async Task UpdateSlowAndFastPropertiesOnAssetAsync(Minion minion)
        {
            // A fixed policy of 3 retries with a sleep time of 30000 is used here.
            // GetAssetsFastAndSlowPropertiesAndUpdateDataStoreAsync lets the caller supply its own
            // policy instead.
            var retryPolicy = new JobRetryPolicy { MaxRetryCount = 3, SleepTime = 30000 };
            var assets = await GetAssetsFastAndSlowPropertiesAsync(minion, retryPolicy);
            InsertOrUpdateAssetsInDataStore(assets);
        }

        protected IEnumerable<AssetEntry> GetAssetsWithFastProperties(Minion minion)
        {
            var minionWrapper = new MinionWrapper(minion, SystemsManager, TraceLogger);
            return minionWrapper.GetAllAssetsWithFastProperties();
        }

        /// <summary>
        /// Assets are checked and written one at a time. An asset that fails ShouldUpdateAsset is
        /// skipped without any log or error.
        /// </summary>
        protected void InsertOrUpdateAssetsInDataStore(IEnumerable<AssetEntry> assets)
        {
            foreach (var assetFromMinion in assets)
            {
                if (ShouldUpdateAsset(assetFromMinion))
                {
                    InsertOrUpdateAssetInDataStore(assetFromMinion);
                }
            }
        }

        /// <summary>
        /// An asset not yet in the store is always written. A stored asset is written only if its
        /// reported location passes the presence rule below.
        /// </summary>
        private bool ShouldUpdateAsset(AssetEntry assetFromMinion)
        {
            var storedAsset = DataStoreWrapper.AssetDataStore.GetByIdentifier(assetFromMinion.AssetIdentifier);
            if (storedAsset == null)
            {
                return true;
            }

            return ShouldUpdateAssetLocation(assetFromMinion, storedAsset);
        }

        private bool ShouldUpdateAssetLocation(AssetEntry assetFromMinion, AssetEntry storedAsset)
        {
            var assetLocation = storedAsset.Location;
            var updatedLocation = assetFromMinion.Location;
            var newPresence = updatedLocation.AssetState.AssetPresence;
            return IsNewAssetNotPresentInSameMinionAndSameSlotWithSameParent(assetLocation, updatedLocation, newPresence);
        }

        /// <summary>
        /// A report that is not NotPresent always updates. A NotPresent report updates only when
        /// minion, slot and parent all match the stored location. For example, if the stored asset
        /// is on minion A slot 2 and minion B reports it NotPresent in slot 2, isSameMinion is
        /// false and the report is dropped, so the current location is not overwritten.
        /// </summary>
        private bool IsNewAssetNotPresentInSameMinionAndSameSlotWithSameParent(
            LocationHistoryEntry storedAssetLocation,
            LocationHistoryEntry assetFromMinionLocation,
            IsPresentStatus newPresence)
        {
            if (newPresence == IsPresentStatus.NotPresent)
            {
                var isSameMinion = IsSameMinion(storedAssetLocation, assetFromMinionLocation);
                var isSameSlotNumber = IsSameSlotNumber(storedAssetLocation, assetFromMinionLocation);
                var isSameParent = IsSameParent(storedAssetLocation, assetFromMinionLocation);
                return isSameMinion && isSameSlotNumber && isSameParent;
            }

            return true;
        }

        private bool IsSameMinion(LocationHistoryEntry existingLocation, LocationHistoryEntry updatedLocation)
        {
            return existingLocation.MinionId == updatedLocation.MinionId;
        }

        private bool IsSameSlotNumber(LocationHistoryEntry existingLocation, LocationHistoryEntry updatedLocation)
        {
            return existingLocation.SlotNumber == updatedLocation.SlotNumber;
        }

        private bool IsSameParent(LocationHistoryEntry existingLocation, LocationHistoryEntry updatedLocation)
        {
            return existingLocation.Parent == updatedLocation.Parent;
        }

        /// <summary>
        /// The asset is passed by ref, so PatchResourceUri may replace it before anything is
        /// stored. A location entry is inserted on every call, even if the location is unchanged.
        /// Each calibration is inserted only when its date is newer than the latest one stored, so
        /// repeated syncs do not duplicate it.
        /// </summary>
        private void InsertOrUpdateAssetInDataStore(AssetEntry asset)
        {
            SystemResourceUriResolver.PatchResourceUri(DataStoreWrapper, ref asset);
            DataStoreWrapper.AssetDataStore.InsertOrUpdate(asset);
            DataStoreWrapper.LocationHistoryDataStore.Insert(asset.Location);
            if (CalibrationHistoryEntryHelper.IsCalibrationDateNewerThanLatestCalibration(asset.SelfCalibration, DataStoreWrapper.CalibrationHistoryDataStore))
            {
                DataStoreWrapper.CalibrationHistoryDataStore.Insert(asset.SelfCalibration);
            }

            if (CalibrationHistoryEntryHelper.IsCalibrationDateNewerThanLatestCalibration(asset.ExternalCalibration, DataStoreWrapper.CalibrationHistoryDataStore))
            {
                DataStoreWrapper.CalibrationHistoryDataStore.Insert(asset.ExternalCalibration);
            }
        }

        protected void UpdatePresenceForMissingResources(Minion minion)
        {
            // The identifiers are materialized once with ToList before being handed to the set
            // difference.
            var presentAssetIdentifiers = GetPresentAssetIdentifiersFromMinion(minion).ToList();
            // Only assets whose class is Discovered may be marked missing here.
            UpdatePresenceForMissingResources(DataStoreWrapper, presentAssetIdentifiers, minion.Id, IsAssetDiscovered);
        }

        protected IEnumerable<string> GetPresentAssetIdentifiersFromMinion(Minion minion)
        {
            var minionWrapper = new MinionWrapper(minion, SystemsManager, TraceLogger);
            return minionWrapper.GetAllAssetsIdentifiers(true);
        }

        private static bool IsAssetDiscovered(AssetEntry assetEntry)
        {
            return assetEntry.AssetClass == AssetClassEntry.Discovered;
        }

        /// <summary>
        /// The stored identifiers for the minion minus those it reports are treated as missing. For
        /// example, stored {a, b, c} and present {a, c} leaves {b}. Being internal and static, this
        /// can be called without a strategy instance and with another filter.
        /// </summary>
        internal static void UpdatePresenceForMissingResources(IDataStoreWrapper dataStoreWrapper, IEnumerable<string> presentAssetIdentifiers, string minionId, System.Func<AssetEntry, bool> assetEntryFilter)
        {
            var storedAssetIdentifiers = dataStoreWrapper.LocationHistoryDataStore.GetIdentifiersForAllAssetsInMinion(minionId);
            var missingAssetIdentifiers = storedAssetIdentifiers.Except(presentAssetIdentifiers);
            SetAssetsNotPresent(dataStoreWrapper, missingAssetIdentifiers, minionId, assetEntryFilter);
        }

        private static void SetAssetsNotPresent(
            IDataStoreWrapper dataStoreWrapper,
            IEnumerable<string> assetIdentifiers,
            string minionId,
            System.Func<AssetEntry, bool> assetEntryFilter)
        {
            // The filter is applied after the entries are loaded, so only matching assets are
            // considered.
            var assetEntries = dataStoreWrapper.AssetDataStore.GetByIdentifiers(assetIdentifiers).Where(assetEntryFilter);
            foreach (var asset in assetEntries)
            {
                var oldLocation = dataStoreWrapper.LocationHistoryDataStore.GetLatestLocationForAsset(asset.AssetIdentifier);
                // The update happens only if the latest location still points at this minion and
                // is not already NotPresent. This skips assets that have since moved elsewhere and
                // avoids adding another NotPresent history entry on every sync.
                if (IsPresentInMinionWithId(oldLocation, minionId))
                {
                    // The existing connection state is carried over, so only the presence changes.
                    var systemConnection = oldLocation.AssetState.SystemConnection;
                    var newLocation = LocationHistoryEntry.CreateBuilder()
                        .From(oldLocation)
                        .WithState(new AssetStateEntry(systemConnection, IsPresentStatus.NotPresent))
                        .Build();
                    UpdateAssetLocation(dataStoreWrapper, asset.AssetIdentifier, newLocation);
                }
            }
        }

        /// <summary>
        /// A null location means the asset has no history and counts as not present.
        /// </summary>
        private static bool IsPresentInMinionWithId(LocationHistoryEntry location, string minionId)
        {
            return location != null && location.MinionId == minionId && location.AssetState.AssetPresence != IsPresentStatus.NotPresent;
        }

        private static void UpdateAssetLocation(
            IDataStoreWrapper dataStoreWrapper,
            string identifier,
            LocationHistoryEntry newLocation)
        {
            // The history entry is appended first, then the asset's Location property is set to
            // the same entry so both stores agree.
            dataStoreWrapper.LocationHistoryDataStore.Insert(newLocation);

            var propertiesToUpdate = UpdatableAssetPropertyHelper.CreateSingleAssetUpdate(UpdatableAssetProperty.Location, newLocation);
            dataStoreWrapper.AssetDataStore.UpdateAssetProperties(identifier, propertiesToUpdate);
        }

        protected void ProcessGrainsUpdates(Minion minion)
        {
            var allAssetsFromMinion = GetAssetsWithFastProperties(minion);
            // The new name comes from MinionWrapper.TryGetSystemName and is applied as is to each
            // matching asset.
            UpdateSystemNameForAssetsInDataStore(allAssetsFromMinion, MinionWrapper.TryGetSystemName(minion));
        }

        private void UpdateSystemNameForAssetsInDataStore(IEnumerable<AssetEntry> assetsInMinion, string newSystemName)
        {
            foreach (var assetFromMinion in assetsInMinion)
            {
                var assetId = assetFromMinion.AssetIdentifier;
                var currentLocation = DataStoreWrapper.LocationHistoryDataStore.GetLatestLocationForAsset(assetId);
                // Assets with no history, or whose latest entry belongs to a different minion than
                // the one that reported them, are left unchanged.
                if (currentLocation != null && IsSameMinion(currentLocation, assetFromMinion.Location))
                {
                    var newLocation = LocationHistoryEntry.CreateBuilder().From(currentLocation).WithSystemName(newSystemName).Build();
                    UpdateAssetLocation(DataStoreWrapper, assetId, newLocation);
                }
            }
        }

        protected async Task GetAssetsFastAndSlowPropertiesAndUpdateDataStoreAsync(Minion minion, JobRetryPolicy retryPolicy)
        {
            var assetsFromMinion = await GetAssetsFastAndSlowPropertiesAsync(minion, retryPolicy);
            InsertOrUpdateAssetsInDataStore(assetsFromMinion);
        }

        protected async Task<IEnumerable<AssetEntry>> GetAssetsFastAndSlowPropertiesAsync(Minion minion, JobRetryPolicy retryPolicy)
        {
            var minionWrapper = new MinionWrapper(minion, SystemsManager, TraceLogger);
            return await minionWrapper.GetAllAssetsFastAndSlowPropertiesAsync(retryPolicy);
        }

        protected void ProcessConnectionInfoUpdates(string minionId, Minion minion)
        {
            // Assets are read from the data store rather than from the minion, so this still works
            // when the minion is gone.
            var assetsInMinionFromDataStore = GetAssetsInMinionFromDataStore(minionId);
            // A null minion is treated as Disconnected. Otherwise the minion's reported connection
            // state is used.
            var newSystemConnection = minion == null ? ConnectionState.Disconnected : minion.ConnectionInformation.State;
            UpdateSystemConnectionForAssetsInDataStore(assetsInMinionFromDataStore, newSystemConnection);
        }

        private void UpdateSystemConnectionForAssetsInDataStore(IEnumerable<AssetEntry> assetsFromMinion, ConnectionState newSystemConnection)
        {
            foreach (var assetFromMinion in assetsFromMinion)
            {
                var assetId = assetFromMinion.AssetIdentifier;
                var currentLocation = DataStoreWrapper.LocationHistoryDataStore.GetLatestLocationForAsset(assetId);
                // Here the asset comes from the store, so this checks that its stored Location and
                // its latest history entry name the same minion before the entry is rewritten.
                if (currentLocation != null && IsSameMinion(currentLocation, assetFromMinion.Location))
                {
                    // Presence is kept from the current entry, and only the connection state is
                    // replaced.
                    var presenceStatus = currentLocation.AssetState.AssetPresence;
                    var newLocation = LocationHistoryEntry.CreateBuilder().From(currentLocation).WithState(
                            new AssetStateEntry(newSystemConnection, presenceStatus))
                        .Build();
                    UpdateAssetLocation(DataStoreWrapper, assetId, newLocation);
                }
            }
        }

        protected IEnumerable<string> GetAssetIdentifiersFromDataStore(string minionId)
        {
            return GetAssetsInMinionFromDataStore(minionId).Select(a => a.AssetIdentifier);
        }

        private IEnumerable<AssetEntry> GetAssetsInMinionFromDataStore(string minionId)
        {
            // The minion-to-asset mapping comes from location history. The asset entries are then
            // loaded by those identifiers.
            var assetIdentifiersInMinion = DataStoreWrapper.LocationHistoryDataStore.GetIdentifiersForAllAssetsInMinion(minionId);
            return DataStoreWrapper.AssetDataStore.GetByIdentifiers(assetIdentifiersInMinion);
        }

        /// <summary>
        /// The minion must not be null. Only the Connected and RefreshJobRunning states allow
        /// refresh jobs, and any other state returns false.
        /// </summary>
        protected static bool MinionSupportsRefreshJobs(Minion minion)
        {
            return minion.ConnectionInformation.State == ConnectionState.Connected || minion.ConnectionInformation.State == ConnectionState.RefreshJobRunning;
        }
    }
}
