using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring.Core;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    ///     Handles the update when calibration data is updated by the Systems Management Service
    /// </summary>
    internal class CalibrationDataUpdatedStrategy
    {
        private readonly IDataStoreWrapper _dataStoreWrapper;

        public CalibrationDataUpdatedStrategy(IDataStoreWrapper dataStoreWrapper)
        {
            _dataStoreWrapper = dataStoreWrapper;
        }

        /// <summary>
        ///     Updates the last calibration details (i.e. last calibration time, recommended interval, etc.) for all assets found
        ///     in the given calibration event
        /// </summary>
        public void Update(MinionCalibrationUpdatedEventArgs broadcast)
        {
            var minionId = broadcast.MinionId;
            var assetData = broadcast.Assets;
            // Broadcasts with MessageVersion above zero carry the bus type, so the identifier can
            // be built directly. Version zero needs a data store lookup to find the bus type.
            UpdateExistingAssetsCalibrationInformation(minionId, assetData, broadcast.MessageVersion > 0);
        }

        private void UpdateExistingAssetsCalibrationInformation(string minionId, IEnumerable<AssetData> assetData,
            bool dataContainsBusType)
        {
            // Keyed by asset identifier. Add throws if two assets in one broadcast resolve to the
            // same identifier.
            var updateAssetMultipleData = new Dictionary<string, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>>>();

            foreach (var asset in assetData)
            {
                string assetIdentifier;
                // Assets that cannot be identified, are not stored, or are stored under a
                // different minion are skipped entirely. They get no temperature, history or
                // property update.
                if (TryComputeAssetIdentifier(asset, dataContainsBusType, out assetIdentifier) 
                    && IsAssetStoredAsBeingInMinionWithId(assetIdentifier, minionId))
                {
                    // Temperature sensors are always updated for a matched asset, even when
                    // neither calibration entry is newer than what is stored.
                    var temperatureSensors = asset.TemperatureInfo.Select(temp =>
                        new SensorTemperatureEntry(temp.Name, temp.Reading));
                    var updateAssetMultipleProperties = UpdatableAssetPropertyHelper.CreateSingleAssetUpdate(
                        UpdatableAssetProperty.TemperatureSensors, temperatureSensors);

                    if (asset.SupportsSelfCalibration)
                    {
                        var selfCalibrationEntry = CreateSelfCalibrationEntryFromAssetData(asset.SelfCalibrationEntry, assetIdentifier);
                        // Only a calibration dated after the latest stored one is inserted. A
                        // repeated or older broadcast therefore adds no duplicate history rows and
                        // no asset calibration update.
                        if (CalibrationHistoryEntryHelper.IsCalibrationDateNewerThanLatestCalibration(selfCalibrationEntry,
                            _dataStoreWrapper.CalibrationHistoryDataStore))
                        {
                            // History is written per asset, before the batched property update
                            // below. If that batch fails, the history rows already inserted
                            // remain.
                            _dataStoreWrapper.CalibrationHistoryDataStore.Insert(selfCalibrationEntry);
                            UpdatableAssetPropertyHelper.AddUpdate(updateAssetMultipleProperties,
                                UpdatableAssetProperty.SelfCalibration, selfCalibrationEntry);
                        }
                    }

                    if (asset.SupportsExternalCalibration)
                    {
                        var externalCalibrationEntry = CreateExternalCalibrationEntryFromAssetData(asset.ExternalCalibrationEntry, assetIdentifier);
                        if (CalibrationHistoryEntryHelper.IsCalibrationDateNewerThanLatestCalibration(externalCalibrationEntry,
                            _dataStoreWrapper.CalibrationHistoryDataStore))
                        {
                            _dataStoreWrapper.CalibrationHistoryDataStore.Insert(externalCalibrationEntry);
                            UpdatableAssetPropertyHelper.AddUpdate(updateAssetMultipleProperties,
                                UpdatableAssetProperty.ExternalCalibration, externalCalibrationEntry);
                        }
                    }

                    // Every matched asset is added, even if only its temperature sensors changed.
                    updateAssetMultipleData.Add(assetIdentifier, updateAssetMultipleProperties);
                }
            }
            // One batched call for all matched assets. It is made even when nothing matched and
            // the dictionary is empty.
            _dataStoreWrapper.AssetDataStore.UpdatePropertiesForMultipleAssets(updateAssetMultipleData);
        }

        /// <summary>
        ///     Attempts to compute the asset identifier given the message object. It will first attempt to compute the asset
        ///     identifier if the data contains it, otherwise it will attempt to determine the proper asset identifier via the
        ///     asset data store.
        /// </summary>
        /// <returns>
        ///     If a proper asset identifier is found, otherwise false if no asset identifier is matches, the asset data store
        ///     contains multiple
        ///     asset identifiers that match, or another error occurs that prevents the asset data store from being queried.
        /// </returns>
        private bool TryComputeAssetIdentifier(AssetData assetData, bool dataContainsBusType, out string assetIdentifier)
        {
            // Only InvalidOperationException is turned into a false result. Any other exception
            // from the builder or the store propagates and ends the whole broadcast.
            try
            {
                if (dataContainsBusType)
                {
                    // Model name and vendor name are left empty, so identifiers depend only on the
                    // model number, vendor number, serial number and bus type.
                    // CreateIdentifierWithBusType must build them the same way, or store lookups
                    // will not match.
                    assetIdentifier = new AssetIdentifierBuilder()
                        .WithModelName(string.Empty)
                        .WithModelNumber((uint) assetData.ModelNumber)
                        .WithSerialNumber(assetData.SerialNumber)
                        .WithVendorName(String.Empty)
                        .WithVendorNumber((uint) assetData.VendorNumber)
                        .WithBusType((SystemApi.AttrBusType) (uint) assetData.BusType)
                        .Build();
                    return true;
                }

                return TryGetAssetIdentifierFromDataStore(assetData, out assetIdentifier);
            }
            catch (InvalidOperationException)
            {
                assetIdentifier = string.Empty;
                return false;
            }
        }

        /// <summary>
        ///     Attempts to retrieve an asset identifier from the data store via the given asset information.
        /// </summary>
        /// <param name="assetData">Contains the asset information to use to determine the asset identifier.</param>
        /// <param name="assetIdentifier">The asset identifier found via the asset data store.</param>
        /// <returns>
        ///     True if the a proper asset identifier is found, which means there was one asset in the data store that was
        ///     constructed with the given asset information, otherwise false. If it returns false, it could be because there was
        ///     multiple assets in the data store or no assets stored with the given asset information.
        /// </returns>
        private bool TryGetAssetIdentifierFromDataStore(AssetData assetData, out string assetIdentifier)
        {
            // Version-zero data lacks the bus type, so one candidate is built per AttrBusType
            // value. The store decides which candidate exists.
            var assetIdentifiers = GenerateAllPossibleAssetIdentifiers(assetData);
            var assets = _dataStoreWrapper.AssetDataStore.GetByIdentifiers(assetIdentifiers);

            // if exactly 1 asset entry matches, we are certain about the correct bus type
            if (assets.Count() == 1)
            {
                assetIdentifier = assets.Single().AssetIdentifier;
                return true;
            }

            assetIdentifier = string.Empty;
            return false;
        }

        /// <summary>
        ///     Generates all possible asset identifiers by configuring the bus type to all possible bus type values in the
        ///     <see cref="NationalInstruments.SystemApi.AttrBusType" /> enum.
        /// </summary>
        private IEnumerable<string> GenerateAllPossibleAssetIdentifiers(AssetData assetData)
        {
            // ToList fixes the set of enum values. The Select stays lazy, so identifiers are built
            // while the store enumerates them. With N enum values there are N candidates that
            // differ only in bus type.
            return typeof (SystemApi.AttrBusType)
                .GetEnumValues()
                .Cast<SystemApi.AttrBusType>()
                .ToList()
                .Select(busType => CreateIdentifierWithBusType(assetData, busType));
        }

        private string CreateIdentifierWithBusType(AssetData assetData, SystemApi.AttrBusType busType)
        {
            return new AssetIdentifierBuilder()
                .WithModelName(string.Empty)
                .WithModelNumber((uint) assetData.ModelNumber)
                .WithSerialNumber(assetData.SerialNumber)
                .WithVendorName(String.Empty)
                .WithVendorNumber((uint) assetData.VendorNumber)
                .WithBusType(busType)
                .Build();
        }

        private bool IsAssetStoredAsBeingInMinionWithId(string assetIdentifier, string minionId)
        {
            var dataStoreAssetEntry = _dataStoreWrapper.AssetDataStore.GetByIdentifier(assetIdentifier);
            // A missing store entry counts as not belonging to the minion.
            return dataStoreAssetEntry != null && dataStoreAssetEntry.Location.MinionId == minionId;
        }

        private CalibrationHistoryEntry CreateSelfCalibrationEntryFromAssetData(
            SelfCalibrationData selfCalibrationData, string assetIdentifier)
        {
            var temperatureInfo = selfCalibrationData.TemperatureInfo.Select(temp =>
                new SensorTemperatureEntry(temp.Name, temp.Reading));

            var selfCalibrationEntry = CalibrationHistoryEntry.CreateBuilder()
                .WithAssetIdentifier(assetIdentifier)
                .WithCalibrationType(CalibrationTypeEntry.SelfCalibration)
                .WithIsLimited(selfCalibrationData.IsLimited)
                .WithCalibrationDate(DateTimeUtilities.SysApiSerializedStringToDateTime(selfCalibrationData.Date))
                .WithTemperatureSensors(temperatureInfo)
                .Build();
            return selfCalibrationEntry;
        }

        private CalibrationHistoryEntry CreateExternalCalibrationEntryFromAssetData(
            ExternalCalibrationData externalCalibrationData, string assetIdentifier)
        {
            var temperatureInfo = externalCalibrationData.TemperatureInfo.Select(temp =>
                new SensorTemperatureEntry(temp.Name, temp.Reading));

            var externalCalibrationEntry = CalibrationHistoryEntry.CreateBuilder()
                .WithAssetIdentifier(assetIdentifier)
                .WithCalibrationType(CalibrationTypeEntry.ExternalCalibration)
                .WithChecksum(externalCalibrationData.Checksum)
                .WithComments(externalCalibrationData.Comments)
                .WithIsLimited(externalCalibrationData.IsLimited)
                .WithCalibrationDate(DateTimeUtilities.SysApiSerializedStringToDateTime(externalCalibrationData.Date))
                .WithNextRecommendedDate(
                    DateTimeUtilities.SysApiSerializedStringToDateTime(externalCalibrationData.NextRecommendedDate))
                .WithRecommendedInterval(externalCalibrationData.RecommendedInterval)
                .WithSupportsLimited(externalCalibrationData.SupportsLimited)
                .WithSupportsWrite(externalCalibrationData.SupportsWrite)
                .WithTemperatureSensors(temperatureInfo)
                .WithIsAutomaticEntryType(false)
                .Build();

            return externalCalibrationEntry;
        }
    }
}
