/*
 * Turns a minion's asset-update broadcast into stored asset records. For each reported asset it
 * builds an asset entry from the identification fields plus a flat key/value property list, which
 * is consumed in stages: general properties, then location, self-calibration and external
 * calibration. Each stage takes the keys it knows and hands the rest on, and any keys still left
 * are logged. A location carrying only minion-derived fields is swapped for the asset's latest
 * stored location when those fields match. Each entry is then written to the location, calibration
 * and asset stores, and presence is updated for the minion's other assets through
 * BaseUpdateStrategy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring.Core;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    internal class AssetUpdatePropertiesStrategy
    {
        private readonly IDataStoreWrapper _dataStoreWrapper;
        private readonly ISystemsManager _systemsManager;
        private readonly ITraceLogger _traceLogger;
        /// <summary>
        /// One trace point shared by every log message in this class: build failures and leftover
        /// unprocessed properties.
        /// </summary>
        private readonly TracePoint _assetPropertiesUpdateTracePoint;

        public AssetUpdatePropertiesStrategy(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager,
            ITraceLogger traceLogger)
        {
            _dataStoreWrapper = dataStoreWrapper;
            _systemsManager = systemsManager;
            _traceLogger = traceLogger;

            _assetPropertiesUpdateTracePoint = _traceLogger.MakeTracePoint("AssetPropertiesUpdatedStrategy");
        }

        /// <summary>
        /// Being async void, this gives callers no task to await. The work after the minion lookup
        /// runs when that lookup completes, and exceptions other than the InvalidOperationException
        /// caught per asset are not returned to the caller.
        /// </summary>
        public async void UpdateAsync(MinionAssetsUpdatedEventArgs broadcast)
        {
            // The minion supplies the system name and connection state that every asset's location
            // in this broadcast shares.
            var minion = await _systemsManager.GetMinionAsync(broadcast.MinionId);
            var systemName = MinionWrapper.TryGetSystemName(minion);
            // Collects the identifiers of assets that were built and stored. It is later passed to
            // the presence update, so an asset whose build failed is not in it.
            var updatedAssetIdentifiers = new HashSet<string>();

            foreach (var asset in broadcast.Assets)
            {
                // A new builder is made for each asset because location setters only run for keys
                // that are present. A reused builder would carry one asset's slot, parent or URI
                // over to the next.
                var locationBuilder = CreateAndInitializeLocationBuilder(broadcast.MinionId, systemName, minion.ConnectionInformation.State);
                if (TryBuildAssetEntry(asset, locationBuilder, out var assetEntry))
                {
                    // This must run before the insert so that the location written to history is
                    // the possibly reverted one.
                    assetEntry = RevertLocationIfNewLocationWasInferred(assetEntry);
                    InsertAssetInDataStore(assetEntry);
                    updatedAssetIdentifiers.Add(assetEntry.AssetIdentifier);
                }
            }

            // IsAssetNotDiscovered is handed over as the predicate, together with the identifiers
            // stored above and the minion id.
            BaseUpdateStrategy.UpdatePresenceForMissingResources(_dataStoreWrapper, updatedAssetIdentifiers,
                broadcast.MinionId, IsAssetNotDiscovered);
        }

        private static LocationHistoryEntry.Builder CreateAndInitializeLocationBuilder(string minionId, string systemName,
            ConnectionState systemConnectionState)
        {
            // Every asset in the broadcast is recorded as Present, with the connection state the
            // minion reported when it was fetched.
            var assetState = new AssetStateEntry(systemConnectionState, IsPresentStatus.Present);
            var locationBuilder = LocationHistoryEntry.CreateBuilder().WithMinionId(minionId).WithSystemName(systemName)
                .WithState(assetState);
            return locationBuilder;
        }

        /// <summary>
        /// Only InvalidOperationException is caught. The asset is then skipped, and its
        /// identification fields are logged so it can be recognised. Any other exception type
        /// propagates out of UpdateAsync.
        /// </summary>
        private bool TryBuildAssetEntry(AssetUpdateProperties assetUpdateProperties,
            LocationHistoryEntry.Builder locationBuilder, out AssetEntry assetEntry)
        {
            try
            {
                assetEntry = CreateAssetEntry(assetUpdateProperties, locationBuilder);
                return true;
            }
            catch (InvalidOperationException)
            {
                var assetIdentification = assetUpdateProperties.AssetIdentification;
                var exceptionMessage = new StringBuilder(
                    "InvalidOperationException when getting properties for asset: ");
                exceptionMessage.Append($"ModelNumber = {assetIdentification.ModelNumber}; ");
                exceptionMessage.Append($"ModelName = {assetIdentification.ModelName}; ");
                exceptionMessage.Append($"SerialNumber = {assetIdentification.SerialNumber}; ");
                exceptionMessage.Append($"VendorNumber = {assetIdentification.VendorNumber}; ");
                exceptionMessage.Append($"VendorName = {assetIdentification.VendorName}; ");
                exceptionMessage.Append($"BusType = {assetIdentification.BusType}.");
                _traceLogger.Log(_assetPropertiesUpdateTracePoint, exceptionMessage.ToString());

                assetEntry = null;
                return false;
            }
        }

        private AssetEntry CreateAssetEntry(AssetUpdateProperties assetUpdateProperties,
            LocationHistoryEntry.Builder locationBuilder)
        {
            // Copied into a list so that each stage can swap in its own list of leftover
            // properties through ref.
            var assetProperties = assetUpdateProperties.Properties.ToList();

            var assetBuilder = CreateAssetBuilderWithIdentification(assetUpdateProperties.AssetIdentification);
            // The identifier comes from a build that holds only the identification fields. It is
            // then stamped onto the location and both calibration entries.
            var assetIdentifier = GetAssetIdentifier(assetBuilder);
            ProcessAssetGeneralProperties(ref assetProperties, assetBuilder);
            ProcessLocation(ref assetProperties, locationBuilder, assetIdentifier, assetBuilder);
            ProcessSelfCalibrationProperties(ref assetProperties, assetIdentifier, assetBuilder);
            ProcessExternalCalibrationProperties(ref assetProperties, assetIdentifier, assetBuilder);
            // Leftover keys are not an error. They are only logged, and the entry is still built
            // and returned.
            if (assetProperties.Any())
            {
                LogRemainingUnprocessedProperties(assetIdentifier, assetProperties);
            }

            return assetBuilder.Build();
        }

        private static AssetEntry.Builder CreateAssetBuilderWithIdentification(AssetIdentification assetIdentification)
        {
            var busType = ParseBusType(assetIdentification.BusType);
            // ModelNumber and VendorNumber are cast to uint for the builder.
            var assetBuilder = AssetEntry.CreateBuilder().WithIdentification((uint) assetIdentification.ModelNumber,
                assetIdentification.ModelName, assetIdentification.SerialNumber, (uint) assetIdentification.VendorNumber,
                assetIdentification.VendorName, busType);
            return assetBuilder;
        }

        /// <summary>
        /// The parse ignores case, so "usb" and "USB" match the same member. A null or unknown
        /// string gives the enum's default value. Because Enum.TryParse also accepts numeric
        /// strings, "7" yields the value 7 even if no member has it.
        /// </summary>
        private static AttrBusType ParseBusType(string serializedBusType)
        {
            if (Enum.TryParse(serializedBusType, true, out AttrBusType busType)) return busType;
            return default(AttrBusType);
        }

        /// <summary>
        /// Keys are matched against the member names of AssetUpdatePropertyKeys by an exact,
        /// case-sensitive string switch. A key that differs only in case therefore falls through to
        /// the leftovers. When a key appears more than once, its setter is called once per
        /// occurrence, in list order.
        /// </summary>
        private void ProcessAssetGeneralProperties(ref List<Property> assetProperties,
            AssetEntry.Builder assetBuilder)
        {
            var remainingProperties = new List<Property>();
            foreach (var assetProperty in assetProperties)
            {
                switch (assetProperty.Key)
                {
                    case nameof(AssetUpdatePropertyKeys.AssetClass):
                        ObtainAssetClass(assetBuilder, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.AssetName):
                        assetBuilder.WithAssetName(assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.FirmwareVersion):
                        assetBuilder.WithFirmwareVersion(assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.HardwareVersion):
                        assetBuilder.WithHardwareVersion(assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.VisaResourceName):
                        assetBuilder.WithVisaResourceName(assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.SupportsAnyCalibration):
                        // For the three Supports flags, a value that does not parse is still
                        // applied, as null, rather than being ignored.
                        TrySetNullableBool(assetBuilder.WithSupportsAnyCalibration, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.SupportsSelfCalibration):
                        TrySetNullableBool(assetBuilder.WithSupportsSelfCalibration, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.SupportsExternalCalibration):
                        TrySetNullableBool(assetBuilder.WithSupportsExternalCalibration, assetProperty.Value);
                        break;
                    default:
                        remainingProperties.Add(assetProperty);
                        break;
                }
            }

            // Replaces the caller's list with only the keys not handled here, for the next stage.
            assetProperties = remainingProperties;
        }

        private static void ObtainAssetClass(AssetEntry.Builder assetBuilder, string serializedAssetClass)
        {
            // A reported class of Discovered is never applied, and neither is one that does not
            // parse. In both cases the builder keeps whatever class it already had.
            if (Enum.TryParse(serializedAssetClass, true, out AssetClassEntry assetClassEntry) &&
                assetClassEntry != AssetClassEntry.Discovered)
            {
                assetBuilder.WithAssetClass(assetClassEntry);
            }
        }

        private string GetAssetIdentifier(AssetEntry.Builder assetEntryBuilder)
        {
            // Builds a complete entry only to read the identifier it derives. The builder itself
            // is left to be extended afterwards.
            return assetEntryBuilder.Build().AssetIdentifier;
        }

        /// <summary>
        /// Always builds a location and attaches it to the asset, even when no location keys were
        /// reported. In that case the location holds only the minion-derived fields, which is the
        /// case RevertLocationIfNewLocationWasInferred looks for.
        /// </summary>
        private static void ProcessLocation(ref List<Property> assetProperties,
            LocationHistoryEntry.Builder locationBuilder, string assetIdentifier, AssetEntry.Builder assetBuilder)
        {
            var remainingProperties = new List<Property>();
            foreach (var assetProperty in assetProperties)
            {
                switch (assetProperty.Key)
                {
                    case nameof(AssetUpdatePropertyKeys.LocationSlotNumber):
                        // A slot value that is not a valid Int32 is ignored, so the slot number
                        // stays unset.
                        TrySetInteger(locationBuilder.WithSlotNumber, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.LocationParent):
                        locationBuilder.WithParent(assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.LocationResourceUri):
                        locationBuilder.WithResourceUri(assetProperty.Value);
                        break;
                    default:
                        remainingProperties.Add(assetProperty);
                        break;
                }
            }

            // The identifier is set after the key loop and just before Build, so every location
            // built here belongs to this asset.
            locationBuilder.WithAssetIdentifier(assetIdentifier);
            assetBuilder.WithLocation(locationBuilder.Build());
            assetProperties = remainingProperties;
        }

        private void ProcessSelfCalibrationProperties(ref List<Property> assetPropertiesToProcess,
            string assetIdentifier, AssetEntry.Builder assetBuilder)
        {
            var selfCalibration =
                CreateSelfCalibrationEntry(ref assetPropertiesToProcess, assetIdentifier);

            assetBuilder.WithSelfCalibration(selfCalibration);
        }

        private CalibrationHistoryEntry CreateSelfCalibrationEntry(ref List<Property> assetPropertiesToProcess,
            string assetIdentifier)
        {
            // Self-calibration entries are always marked as automatic and get an empty
            // temperature-sensor list, because no sensor keys are read from the report.
            var selfCalibrationBuilder = CalibrationHistoryEntry.CreateBuilder()
                .WithCalibrationType(CalibrationTypeEntry.SelfCalibration)
                .WithTemperatureSensors(Enumerable.Empty<SensorTemperatureEntry>())
                .WithIsAutomaticEntryType(true);
            assetPropertiesToProcess = ProcessAssetSelfCalibrationProperties(assetPropertiesToProcess,
                selfCalibrationBuilder);
            var calibrationEntry = CreateCalibrationEntry(selfCalibrationBuilder, assetIdentifier);
            return calibrationEntry;
        }

        private List<Property> ProcessAssetSelfCalibrationProperties(List<Property> assetProperties,
            CalibrationHistoryEntry.Builder selfCalibrationBuilder)
        {
            var remainingProperties = new List<Property>();
            // The operator parts are gathered across the whole loop, because the two keys can come
            // in any order.
            string operatorDisplayName = null;
            string operatorUserId = null;
            foreach (var assetProperty in assetProperties)
            {
                switch (assetProperty.Key)
                {
                    case nameof(AssetUpdatePropertyKeys.SelfCalibrationIsLimited):
                        TrySetBool(selfCalibrationBuilder.WithIsLimited, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.SelfCalibrationCalibrationDate):
                        TrySetDate(selfCalibrationBuilder.WithCalibrationDate, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.SelfCalibrationOperatorDisplayName):
                        operatorDisplayName = assetProperty.Value;
                        break;
                    case nameof(AssetUpdatePropertyKeys.SelfCalibrationOperatorUserId):
                        operatorUserId = assetProperty.Value;
                        break;
                    default:
                        remainingProperties.Add(assetProperty);
                        break;
                }
            }

            // An operator is attached if at least one part was reported, and a missing part
            // becomes an empty string. For example, only SelfCalibrationOperatorUserId = "u1"
            // gives OperatorEntry("", "u1"). If neither part is present, no operator is set.
            if (!(operatorDisplayName == null && operatorUserId == null))
            {
                var operatorEntry = new OperatorEntry(operatorDisplayName ?? string.Empty,
                    operatorUserId ?? string.Empty);
                selfCalibrationBuilder.WithOperator(operatorEntry);
            }

            return remainingProperties;
        }

        private void ProcessExternalCalibrationProperties(ref List<Property> assetPropertiesToProcess,
            string assetIdentifier, AssetEntry.Builder assetBuilder)
        {
            var externalCalibration = CreateExternalCalibrationEntry(ref assetPropertiesToProcess, assetIdentifier);

            assetBuilder.WithExternalCalibration(externalCalibration);
        }

        /// <summary>
        /// Used for both self and external calibration. It returns null unless a calibration date
        /// was parsed and the helper accepts the recommended interval and next date. A null result
        /// means the asset gets no entry of that kind, and InsertAssetInDataStore writes nothing to
        /// calibration history for it.
        /// </summary>
        private CalibrationHistoryEntry CreateCalibrationEntry(CalibrationHistoryEntry.Builder calibrationBuilder,
            string assetIdentifier)
        {
            calibrationBuilder.WithAssetIdentifier(assetIdentifier);
            var calibrationEntry = calibrationBuilder.Build();
            if (IsCalibrationDateSet(calibrationEntry) &&
                CalibrationHistoryEntryHelper.IsRecommendedIntervalAndNextDateForExternalCalibrationValid(
                    calibrationEntry))
            {
                return calibrationEntry;
            }

            return null;
        }

        private static bool IsCalibrationDateSet(CalibrationHistoryEntry calibrationEntry)
        {
            // DateTime.MinValue stands for "no date": the builder's date is only changed by a
            // calibration date that TrySetDate managed to parse.
            return calibrationEntry.CalibrationDate > DateTime.MinValue;
        }

        private CalibrationHistoryEntry CreateExternalCalibrationEntry(ref List<Property> assetPropertiesToProcess,
            string assetIdentifier)
        {
            // Set up the same way as the self-calibration builder, differing only in calibration
            // type.
            var externalCalibrationBuilder = CalibrationHistoryEntry.CreateBuilder()
                .WithCalibrationType(CalibrationTypeEntry.ExternalCalibration)
                .WithTemperatureSensors(Enumerable.Empty<SensorTemperatureEntry>())
                .WithIsAutomaticEntryType(true);
            assetPropertiesToProcess =
                ProcessAssetExternalCalibrationProperties(assetPropertiesToProcess, externalCalibrationBuilder);
            var calibrationEntry = CreateCalibrationEntry(externalCalibrationBuilder, assetIdentifier);
            return calibrationEntry;
        }

        private List<Property> ProcessAssetExternalCalibrationProperties(List<Property> assetProperties,
            CalibrationHistoryEntry.Builder externalCalibrationBuilder)
        {
            var remainingProperties = new List<Property>();
            string operatorDisplayName = null;
            string operatorUserId = null;
            foreach (var assetProperty in assetProperties)
            {
                switch (assetProperty.Key)
                {
                    case nameof(AssetUpdatePropertyKeys.ExternalCalibrationIsLimited):
                        TrySetBool(externalCalibrationBuilder.WithIsLimited, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.ExternalCalibrationCalibrationDate):
                        TrySetDate(externalCalibrationBuilder.WithCalibrationDate, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.ExternalCalibrationComments):
                        externalCalibrationBuilder.WithComments(assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.ExternalCalibrationChecksum):
                        externalCalibrationBuilder.WithChecksum(assetProperty.Value);
                        break;
                    // A non-integer or out-of-range interval leaves the builder's interval as it
                    // was, and the helper then judges the entry with that value.
                    case nameof(AssetUpdatePropertyKeys.ExternalCalibrationRecommendedInterval):
                        TrySetInteger(externalCalibrationBuilder.WithRecommendedInterval, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.ExternalCalibrationNextRecommendedDate):
                        TrySetDate(externalCalibrationBuilder.WithNextRecommendedDate, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.ExternalCalibrationSupportsLimited):
                        TrySetBool(externalCalibrationBuilder.WithSupportsLimited, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.ExternalCalibrationSupportsWrite):
                        TrySetBool(externalCalibrationBuilder.WithSupportsWrite, assetProperty.Value);
                        break;
                    case nameof(AssetUpdatePropertyKeys.ExternalCalibrationOperatorDisplayName):
                        operatorDisplayName = assetProperty.Value;
                        break;
                    case nameof(AssetUpdatePropertyKeys.ExternalCalibrationOperatorUserId):
                        operatorUserId = assetProperty.Value;
                        break;
                    default:
                        remainingProperties.Add(assetProperty);
                        break;
                }
            }

            // The same operator rule as for self-calibration: at least one part is required, and a
            // missing part becomes an empty string.
            if (!(operatorDisplayName == null && operatorUserId == null))
            {
                var operatorEntry = new OperatorEntry(operatorDisplayName ?? string.Empty,
                    operatorUserId ?? string.Empty);
                externalCalibrationBuilder.WithOperator(operatorEntry);
            }

            return remainingProperties;
        }

        /// <summary>
        /// Boolean.TryParse accepts "true" or "false" in any case, with surrounding whitespace.
        /// Values such as "1" or "yes" fail, and then the setter is not called at all. The setter's
        /// fluent return value is discarded.
        /// </summary>
        private static void TrySetBool<T>(Func<bool, T> setter, string value)
        {
            if (Boolean.TryParse(value, out var boolValue))
            {
                setter(boolValue);
            }
        }

        /// <summary>
        /// Unlike TrySetBool, a value that fails to parse (including null) calls the setter with
        /// null. This clears a flag instead of leaving it untouched.
        /// </summary>
        private static void TrySetNullableBool<T>(Func<bool?, T> setter, string value)
        {
            if (Boolean.TryParse(value, out var boolValue))
            {
                setter(boolValue);
                return;
            }

            setter(null);
        }

        /// <summary>
        /// DateTime.TryParse uses the current culture, so an ambiguous string such as "03/04/2020"
        /// is read differently from one locale to another. If the date is unparsable, the
        /// calibration date stays unset, and CreateCalibrationEntry then drops the entry.
        /// </summary>
        private static void TrySetDate<T>(Func<DateTime, T> setter, string value)
        {
            if (DateTime.TryParse(value, out var dateValue))
            {
                setter(dateValue);
            }
        }

        /// <summary>
        /// Values outside the Int32 range, such as "3000000000", fail to parse, and nothing is set.
        /// </summary>
        private static void TrySetInteger<T>(Func<int, T> setter, string value)
        {
            if (Int32.TryParse(value, out var integerValue))
            {
                setter(integerValue);
            }
        }

        private void LogRemainingUnprocessedProperties(string assetIdentifier, List<Property> unprocessedProperties)
        {
            // Each leftover pair is appended as ("Key", "Value"). For example: Unprocessed
            // properties for asset with identifier X: ("Foo", "1") ("Bar", "2").
            var logMessage = new StringBuilder($"Unprocessed properties for asset with identifier {assetIdentifier}:");
            foreach (var property in unprocessedProperties)
            {
                logMessage.Append($" (\"{property.Key}\", \"{property.Value}\")");
            }

            _traceLogger.Log(_assetPropertiesUpdateTracePoint, logMessage.ToString());
        }

        /// <summary>
        /// If the report gave none of slot, parent or URI, the new location holds only minion id,
        /// state and system name. When the latest stored location for this asset matches on those
        /// three, the stored location is reused, keeping its slot, parent and URI. For example,
        /// stored slot 3 on the same minion and system stays slot 3 instead of becoming unset.
        /// Otherwise the new entry is kept as it is.
        /// </summary>
        private AssetEntry RevertLocationIfNewLocationWasInferred(AssetEntry assetEntry)
        {
            if (IsAnyNotInferredPropertySet(assetEntry.Location))
            {
                return assetEntry;
            }

            var latestLocationForAsset = _dataStoreWrapper.LocationHistoryDataStore.GetLatestLocationForAsset(assetEntry.AssetIdentifier);
            // With no location history for the asset, the new bare location is kept.
            if (latestLocationForAsset != null && AreInferredPropertiesEqual(latestLocationForAsset, assetEntry.Location))
            {
                // Rebuilds the entry from the existing one, changing only the location.
                assetEntry = AssetEntry.CreateBuilder().From(assetEntry).WithLocation(latestLocationForAsset).Build();
            }

            return assetEntry;
        }

        private bool IsAnyNotInferredPropertySet(LocationHistoryEntry locationEntry)
        {
            // The slot number stays unset unless a parsed LocationSlotNumber changes it. A null
            // parent or resource URI means the report did not carry that key.
            return locationEntry.SlotNumber != LocationHistoryEntry.UnsetSlotNumber || locationEntry.Parent != null || locationEntry.ResourceUri != null;
        }

        private bool AreInferredPropertiesEqual(LocationHistoryEntry location1, LocationHistoryEntry location2)
        {
            // Only these three fields are compared. Slot, parent and URI are left out on purpose,
            // since the new location carries none of them here.
            return location1.MinionId == location2.MinionId &&
                   location1.AssetState == location2.AssetState &&
                   location1.SystemName == location2.SystemName;
        }

        private void InsertAssetInDataStore(AssetEntry assetEntry)
        {
            // The entry is passed by ref, so the inserts below use whatever entry PatchResourceUri
            // leaves in the variable.
            SystemResourceUriResolver.PatchResourceUri(_dataStoreWrapper, ref assetEntry);
            // The location is always inserted, even when it is the stored one reused by
            // RevertLocationIfNewLocationWasInferred.
            _dataStoreWrapper.LocationHistoryDataStore.Insert(assetEntry.Location);
            // Calibrations are inserted only when CreateCalibrationEntry accepted them, so null
            // entries never reach the history store.
            if (assetEntry.SelfCalibration != null)
            {
                _dataStoreWrapper.CalibrationHistoryDataStore.Insert(assetEntry.SelfCalibration);
            }

            if (assetEntry.ExternalCalibration != null)
            {
                _dataStoreWrapper.CalibrationHistoryDataStore.Insert(assetEntry.ExternalCalibration);
            }

            // The asset record is written last, after its location and calibrations have been
            // stored.
            _dataStoreWrapper.AssetDataStore.InsertOrUpdate(assetEntry);
        }

        /// <summary>
        /// Returns true for every asset class except Discovered, including the enum's default when
        /// no class was set.
        /// </summary>
        private static bool IsAssetNotDiscovered(AssetEntry assetEntry)
        {
            return assetEntry.AssetClass != AssetClassEntry.Discovered;
        }
    }
}
