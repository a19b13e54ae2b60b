/*
 * Stores and reads asset entries through an injected provider, using specification expressions for
 * its queries, and merges incoming asset reports into what is already stored. Most reads catch a
 * FormatException, log it through the shared trace logger with a note that the stored structure is
 * bad, and rethrow it. InsertOrUpdate reads the stored entry first, then either inserts the report
 * or merges it field by field. Bulk property updates load the matching entries, rebuild each one
 * through a chain of builder handlers, and pass the provider the changed entries together with the
 * property keys to write for each identifier.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset
{
    /// <summary>
    /// Holds no state of its own beyond its two dependencies, so each call queries the provider
    /// again.
    /// </summary>
    internal class AssetDataStore : IAssetDataStore
    {
        /// <summary>
        /// Backing store that every query, count, insert, update and delete goes through.
        /// </summary>
        private readonly IAssetProvider _provider;
        /// <summary>
        /// Receives the error messages written by HandleBadStoredModel and
        /// HandleInvalidQueryAndFilter.
        /// </summary>
        private readonly ITraceLogger _traceLogger;
        /// <summary>
        /// Never assigned, so it holds the default pair: the enum's zero key and a null value. This
        /// is also what FirstOrDefault returns when no pair matches, which lets the handlers detect
        /// a missing key by comparing against it.
        /// </summary>
        private readonly KeyValuePair<UpdatableAssetProperty, object> _nullUpdatableAssetProperty;

        public AssetDataStore(IAssetProvider provider, ITraceLogger traceLogger)
        {
            _provider = provider;
            _traceLogger = traceLogger;
        }

        /// <summary>
        /// Counts only assets that match the external calibration specification, then filters them
        /// in memory by their next recommended date.
        /// </summary>
        public int GetAssetRequiringCalibrationBeforeDateCount(DateTime date)
        {
            try
            {
                var query = new AssetSupportingExternalCalibrationSpecification().ToExpression();
                // The date test runs in memory over every fetched asset, not inside the provider
                // query.
                return _provider.Get(query).Count(asset => IsNextRecommendedDateBeforeDate(asset, date));
            }
            catch (FormatException e)
            {
                HandleBadStoredModel(e, "Error retrieving assets with calibration before date count.");
                throw;
            }
        }

        /// <summary>
        /// Compares calendar days only, ignoring the time of day. A next recommended date one day
        /// before the given date's day counts, and the same day does not. An asset with no external
        /// calibration entry is never counted.
        /// </summary>
        private bool IsNextRecommendedDateBeforeDate(AssetEntry asset, DateTime date)
        {
            if (asset.ExternalCalibration != null)
            {
                return date.Date > asset.ExternalCalibration.NextRecommendedDate.Date;
            }
            return false;
        }

        /// <summary>
        /// Only logs the error. Every caller rethrows the original exception afterwards, so the
        /// stack trace is kept.
        /// </summary>
        private void HandleBadStoredModel(FormatException e, string logMessage)
        {
            _traceLogger.Error(logMessage + " Bad stored database structure, consider clearing the database. " + e.Message);
        }

        /// <summary>
        /// Returns null when no asset has the identifier. SingleOrDefault throws
        /// InvalidOperationException if more than one stored asset shares it, and that exception is
        /// not caught here.
        /// </summary>
        public AssetEntry GetByIdentifier(string assetIdentifier)
        {
            try
            {
                var query = new AssetWithIdentifierSpecification(assetIdentifier).ToExpression();
                return _provider.Get(query).SingleOrDefault();
            }
            catch (FormatException e)
            {
                HandleBadStoredModel(e, "Error retrieving asset with identifier " + assetIdentifier + ".");
                throw;
            }
        }

        /// <summary>
        /// The HashSet removes duplicate identifiers before the Contains expression is built.
        /// Identifiers with no stored asset are simply missing from the result.
        /// </summary>
        public IEnumerable<AssetEntry> GetByIdentifiers(IEnumerable<string> assetIdentifiers)
        {
            return Get(new HashSet<string>(assetIdentifiers));
        }

        /// <summary>
        /// Counts every stored asset with no filter, unlike GetActiveAssetsCount.
        /// </summary>
        public int GetAssetsCount()
        {
            try
            {
                return _provider.CountAll();
            }
            catch (FormatException e)
            {
                HandleBadStoredModel(e, "Error getting the asset count.");
                throw;
            }
        }

        public int GetActiveAssetsCount()
        {
            try
            {
                var query = new AssetWithActiveStateSpecification().ToExpression();
                return _provider.Count(query);
            }
            catch (FormatException e)
            {
                HandleBadStoredModel(e, "Error getting the active asset count.");
                throw;
            }
        }

        /// <summary>
        /// Has no FormatException handling, so a bad stored model reaches the caller without being
        /// logged.
        /// </summary>
        public IEnumerable<AssetEntry> GetAll()
        {
            return _provider.GetAll();
        }

        /// <summary>
        /// Includes assets that support either self or external calibration.
        /// </summary>
        public IEnumerable<AssetEntry> GetAllCalibratedAssets()
        {
            try
            {
                var query = new AssetSupportingAnyCalibrationSpecification().ToExpression();
                return _provider.Get(query);
            }
            catch (FormatException e)
            {
                HandleBadStoredModel(e, "Error retrieving all calibrated assets.");
                throw;
            }
        }

        /// <summary>
        /// A null pagination query is replaced by PaginationQuery.EmptyQuery, so only the
        /// specifications can raise ArgumentNullException in the provider. That exception is logged
        /// as an empty query or filter and then rethrown.
        /// </summary>
        public IEnumerable<AssetEntry> GetAssets(IEnumerable<Specification<AssetEntry>> specifications, PaginationQuery query)
        {
            if (query == null)
            {
                query = PaginationQuery.EmptyQuery;
            }

            try
            {
                return _provider.Get(specifications, query);
            }
            catch (ArgumentNullException e)
            {
                HandleInvalidQueryAndFilter(e);
                throw;
            }
            catch (FormatException e)
            {
                HandleBadStoredModel(e, "Error retrieving assets.");
                throw;
            }
        }

        private void HandleInvalidQueryAndFilter(ArgumentNullException e)
        {
            _traceLogger.Error("Error retrieving assets. Query and filter must not be empty. " + e.Message);
        }

        /// <summary>
        /// Uses the same specification as GetAllCalibratedAssets and
        /// GetPagedAssetsSupportingCalibration, so this count matches the total of their results.
        /// </summary>
        public int GetAssetsSupportingCalibrationCount()
        {
            try
            {
                var query = new AssetSupportingAnyCalibrationSpecification().ToExpression();
                return _provider.Count(query);
            }
            catch (FormatException e)
            {
                HandleBadStoredModel(e, "Error getting assets supporting calibration count.");
                throw;
            }
        }

        /// <summary>
        /// Like GetAssets, but the filter is fixed to the any-calibration specification. A null
        /// query again becomes EmptyQuery.
        /// </summary>
        public IEnumerable<AssetEntry> GetPagedAssetsSupportingCalibration(PaginationQuery query)
        {
            if (query == null)
            {
                query = PaginationQuery.EmptyQuery;
            }

            try
            {
                var spec = new AssetSupportingAnyCalibrationSpecification();
                return _provider.Get(spec.ToExpression(), query);
            }
            catch (ArgumentNullException e)
            {
                HandleInvalidQueryAndFilter(e);
                throw;
            }
            catch (FormatException e)
            {
                HandleBadStoredModel(e, "Error retrieving paged assets supporting calibration.");
                throw;
            }
        }

        /// <summary>
        /// Plain insert with no existence check and no error handling. A duplicate key surfaces as
        /// the provider's exception.
        /// </summary>
        public void Insert(AssetEntry entry)
        {
            _provider.Insert(entry);
        }

        /// <summary>
        /// Merges a reported asset into storage. A new identifier is inserted as given. An existing
        /// one is merged through UpdateExistingEntry, so newer calibrations win and null report
        /// fields keep the stored values.
        /// </summary>
        public void InsertOrUpdate(AssetEntry entry)
        {
            AssetEntry existingEntry = GetByIdentifier(entry.AssetIdentifier);
            if (existingEntry == null)
            {
                try
                {
                    // If another writer stored the same identifier between the lookup and this
                    // insert, the provider raises a duplicate key exception. The catch then
                    // rereads the entry and merges the report into it instead.
                    _provider.Insert(entry);
                }
                catch (ProviderDuplicateKeyException<AssetEntry>)
                {
                    existingEntry = GetByIdentifier(entry.AssetIdentifier);
                    UpdateExistingEntry(existingEntry, entry);
                }
            }
            else
            {
                UpdateExistingEntry(existingEntry, entry);
            }
        }

        /// <summary>
        /// Skips the provider write when the merged entry compares equal to the stored one under
        /// AssetEntry's != operator.
        /// </summary>
        private void UpdateExistingEntry(AssetEntry existingEntry, AssetEntry entry)
        {
            var updatedEntry = CreateEntryWithUpdatedBaseProperties(existingEntry, entry);
            if (updatedEntry != existingEntry)
            {
                _provider.Update(updatedEntry);
            }
        }

        /// <summary>
        /// Builds the merged entry from a stored asset and a report. Calibration entries keep
        /// whichever one is newer. Support flags can only switch on while a calibration entry
        /// exists. Other fields are taken from the report only when it supplies them.
        /// </summary>
        private AssetEntry CreateEntryWithUpdatedBaseProperties(AssetEntry existingAssetEntry, AssetEntry updatedAssetEntry)
        {
            // Each calibration kind is merged on its own, so a newer self calibration never
            // replaces the external one, or the reverse.
            CalibrationHistoryEntry externalEntry = GetUpdatedCalibrationIfNewer(existingAssetEntry.ExternalCalibration, updatedAssetEntry.ExternalCalibration);
            CalibrationHistoryEntry selfEntry = GetUpdatedCalibrationIfNewer(existingAssetEntry.SelfCalibration, updatedAssetEntry.SelfCalibration);

            // Support flags are worked out from the report's flag and the stored calibration
            // entry, not from the merged entry from the line above.
            bool? supportsSelfCalibration = ShouldHaveCalibrationSupport(updatedAssetEntry.SupportsSelfCalibration, existingAssetEntry.SelfCalibration);
            bool? supportsExternalCalibration = ShouldHaveCalibrationSupport(updatedAssetEntry.SupportsExternalCalibration, existingAssetEntry.ExternalCalibration);
            bool? supportsAnyCalibration = ShouldSupportAnyCalibration(supportsSelfCalibration, supportsExternalCalibration);

            // AddUpdate skips null values, so null names, versions, keywords, properties or location
            // from the report leave the stored values as they are.
            var updatableProperties = new List<KeyValuePair<UpdatableAssetProperty, object>>()
                .AddUpdate(UpdatableAssetProperty.ExternalCalibration, externalEntry)
                .AddUpdate(UpdatableAssetProperty.SelfCalibration, selfEntry)
                .AddUpdate(UpdatableAssetProperty.AssetName, updatedAssetEntry.AssetName)
                .AddUpdate(UpdatableAssetProperty.FirmwareVersion, updatedAssetEntry.FirmwareVersion)
                .AddUpdate(UpdatableAssetProperty.HardwareVersion, updatedAssetEntry.HardwareVersion)
                .AddUpdate(UpdatableAssetProperty.VisaResourceName, updatedAssetEntry.VisaResourceName)
                .AddUpdate(UpdatableAssetProperty.SupportsAnyCalibration, supportsAnyCalibration)
                .AddUpdate(UpdatableAssetProperty.SupportsSelfCalibration, supportsSelfCalibration)
                .AddUpdate(UpdatableAssetProperty.SupportsExternalCalibration, supportsExternalCalibration)
                .AddUpdate(UpdatableAssetProperty.Location, updatedAssetEntry.Location)
                .AddUpdate(UpdatableAssetProperty.Keywords, updatedAssetEntry.Keywords)
                .AddUpdate(UpdatableAssetProperty.Properties, updatedAssetEntry.Properties);

            // Sensors are replaced only when the report has at least one sensor and every reading
            // is finite. A single NaN or infinite reading keeps all the stored sensors.
            if (updatedAssetEntry.TemperatureSensors != null && updatedAssetEntry.TemperatureSensors.Any() && AllTemperatureSensorsHaveValidReadings(updatedAssetEntry.TemperatureSensors))
            {
                updatableProperties.AddUpdate(UpdatableAssetProperty.TemperatureSensors, updatedAssetEntry.TemperatureSensors);
            }

            // The merged pairs go through the same CreateUpdatedEntry path that
            // UpdatePropertiesForMultipleAssets uses.
            return CreateUpdatedEntry(existingAssetEntry, updatableProperties);
        }

        /// <summary>
        /// A null report flag returns null, meaning no change, and AddUpdate then drops it.
        /// Otherwise the result is true when the report says true or a stored calibration entry
        /// exists. For example, a report of false for an asset with a stored self calibration still
        /// gives true.
        /// </summary>
        private static bool? ShouldHaveCalibrationSupport(bool? updatedSupportsCalibration, CalibrationHistoryEntry existingCalibrationEntry)
        {
            if (updatedSupportsCalibration == null)
            {
                return null;
            }

            // Once a calibration entry has been assigned to an asset and set to support that type of calibration, always treat it as so.
            bool calibrationSupport = existingCalibrationEntry != null;
            return updatedSupportsCalibration.Value || calibrationSupport;

        }

        /// <summary>
        /// When either flag is null, the other one is returned on its own, and both null gives
        /// null. For example, self null and external false gives false. When both are known, the
        /// result is their OR, so self false and external true gives true.
        /// </summary>
        private static bool? ShouldSupportAnyCalibration(bool? supportsSelfCalibration, bool? supportsExternalCalibration)
        {
            if (!supportsSelfCalibration.HasValue || !supportsExternalCalibration.HasValue)
            {
                return supportsSelfCalibration ?? supportsExternalCalibration;
            }
            return supportsSelfCalibration.Value || supportsExternalCalibration.Value;
        }

        /// <summary>
        /// An empty sequence passes this test, which is why the caller also checks Any first.
        /// </summary>
        private static bool AllTemperatureSensorsHaveValidReadings(IEnumerable<SensorTemperatureEntry> temperatureSensors)
        {
            return temperatureSensors.All(ts => IsValidNumber(ts.Reading));
        }

        /// <summary>
        /// True only for finite values: NaN and both infinities are rejected, while zero and
        /// negative readings pass.
        /// </summary>
        private static bool IsValidNumber(double number)
        {
            return !double.IsNaN(number) && !double.IsNegativeInfinity(number) && !double.IsPositiveInfinity(number);
        }

        /// <summary>
        /// Starts from a copy of the stored entry, applies the handlers in order, and stamps the
        /// current UTC time. The non-NI handler runs last, so its support values override any
        /// SupportsAnyCalibration or SupportsExternalCalibration set by the device information
        /// handler.
        /// </summary>
        private AssetEntry CreateUpdatedEntry(AssetEntry existingAssetEntry, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>> properties)
        {
            AssetEntry.Builder builder = AssetEntry.CreateBuilder().From(existingAssetEntry);

            HandleLocationPropertyChanges(builder, properties, existingAssetEntry.Location);
            HandleCalibrationEntriesPropertyChanges(builder, properties, existingAssetEntry);
            HandleDeviceInformationPropertyChanges(builder, properties, existingAssetEntry);
            HandleNonNIInformationPropertyChanges(builder, properties, existingAssetEntry);

            // The timestamp is set on every rebuild, even when no property pair changed anything.
            builder.WithLastUpdatedDate(DateTime.UtcNow);

            return builder.Build();
        }

        /// <summary>
        /// Keeps the stored location unless a Location pair is present. When one is present, its
        /// value replaces the location, even if that value is null.
        /// </summary>
        private void HandleLocationPropertyChanges(AssetEntry.Builder builder, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>> properties, LocationHistoryEntry location)
        {
            // Only the first Location pair is used, unlike the switch-based handlers, where a
            // later duplicate overrides an earlier one.
            var assetLocationChange = properties.FirstOrDefault(p => p.Key == UpdatableAssetProperty.Location);
            if (!assetLocationChange.Equals(_nullUpdatableAssetProperty))
            {
                location = (LocationHistoryEntry)assetLocationChange.Value;
            }
            builder.WithLocation(location);
        }

        /// <summary>
        /// Starts from the stored calibration entries and replaces each one whose key appears. If a
        /// key repeats, the last pair wins. The pairs' values must be CalibrationHistoryEntry or
        /// null, or the cast throws.
        /// </summary>
        private void HandleCalibrationEntriesPropertyChanges(AssetEntry.Builder builder, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>> properties, AssetEntry existingAssetEntry)
        {
            var assetSelfCalibration = existingAssetEntry.SelfCalibration;
            var assetExternalCalibration = existingAssetEntry.ExternalCalibration;
            foreach (var updated in properties)
            {
                switch (updated.Key)
                {
                    case UpdatableAssetProperty.ExternalCalibration:
                        assetExternalCalibration = (CalibrationHistoryEntry)updated.Value;
                        break;
                    case UpdatableAssetProperty.SelfCalibration:
                        assetSelfCalibration = (CalibrationHistoryEntry)updated.Value;
                        break;
                }
            }

            builder.WithSelfCalibration(assetSelfCalibration);
            builder.WithExternalCalibration(assetExternalCalibration);
        }

        /// <summary>
        /// Returns the newer entry when both exist. A later CalibrationDate in the report replaces
        /// the stored entry, and an equal or earlier one keeps it. When only one exists, that one
        /// is returned, and when neither exists, the result is null.
        /// </summary>
        private static CalibrationHistoryEntry GetUpdatedCalibrationIfNewer(CalibrationHistoryEntry existingCalibration, CalibrationHistoryEntry newCalibration)
        {
            if (newCalibration != null && existingCalibration != null && newCalibration.CalibrationDate > existingCalibration.CalibrationDate)
            {
                return newCalibration;
            }

            return existingCalibration ?? newCalibration;
        }

        /// <summary>
        /// Collects the stored device fields, overrides each one whose key appears in the pairs
        /// with the last such pair's value, and writes them all back to the builder. Values must
        /// match the cast types: string, bool?, a sensor sequence, a string sequence or a string
        /// dictionary.
        /// </summary>
        private void HandleDeviceInformationPropertyChanges(AssetEntry.Builder builder, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>> updatableProperties, AssetEntry assetEntry)
        {
            var updatedSensorTemperatures = assetEntry.TemperatureSensors;
            var updatedAssetName = assetEntry.AssetName;
            var updatedFirmwareVersion = assetEntry.FirmwareVersion;
            var updatedHardwareVersion = assetEntry.HardwareVersion;
            var updatedVisaResourceName = assetEntry.VisaResourceName;
            bool? updatedSupportsAnyCalibration = assetEntry.SupportsAnyCalibration;
            bool? updatedSupportsSelfCalibration = assetEntry.SupportsSelfCalibration;
            bool? updatedSupportsExternalCalibration = assetEntry.SupportsExternalCalibration;
            var updatedKeywords = assetEntry.Keywords;
            var updatedProperties = assetEntry.Properties;

            foreach (var updated in updatableProperties)
            {
                switch (updated.Key)
                {
                    case UpdatableAssetProperty.TemperatureSensors:
                        updatedSensorTemperatures = (IEnumerable<SensorTemperatureEntry>)updated.Value;
                        break;
                    case UpdatableAssetProperty.AssetName:
                        updatedAssetName = (string)updated.Value;
                        break;
                    case UpdatableAssetProperty.FirmwareVersion:
                        updatedFirmwareVersion = (string)updated.Value;
                        break;
                    case UpdatableAssetProperty.HardwareVersion:
                        updatedHardwareVersion = (string)updated.Value;
                        break;
                    case UpdatableAssetProperty.VisaResourceName:
                        updatedVisaResourceName = (string)updated.Value;
                        break;
                    case UpdatableAssetProperty.SupportsAnyCalibration:
                        updatedSupportsAnyCalibration = (bool?)updated.Value;
                        break;
                    case UpdatableAssetProperty.SupportsSelfCalibration:
                        updatedSupportsSelfCalibration = (bool?)updated.Value;
                        break;
                    case UpdatableAssetProperty.SupportsExternalCalibration:
                        updatedSupportsExternalCalibration = (bool?)updated.Value;
                        break;
                    case UpdatableAssetProperty.Keywords:
                        updatedKeywords = (IEnumerable<string>)updated.Value;
                        break;
                    case UpdatableAssetProperty.Properties:
                        updatedProperties = (IDictionary<string, string>)updated.Value;
                        break;
                }
            }

            // These fields are always written, so a pair carrying a null value clears the stored
            // field.
            builder
                .WithAssetName(updatedAssetName)
                .WithTemperatureSensors(updatedSensorTemperatures)
                .WithFirmwareVersion(updatedFirmwareVersion)
                .WithHardwareVersion(updatedHardwareVersion)
                .WithVisaResourceName(updatedVisaResourceName)
                .WithKeywords(updatedKeywords)
                .WithProperties(updatedProperties);

            // A null support flag is not passed to the builder, so the flag is left as the builder
            // already has it.
            if (updatedSupportsAnyCalibration != null)
            {
                builder.WithSupportsAnyCalibration(updatedSupportsAnyCalibration.Value);
            }
            if (updatedSupportsSelfCalibration != null)
            {
                builder.WithSupportsSelfCalibration(updatedSupportsSelfCalibration.Value);
            }
            if (updatedSupportsExternalCalibration != null)
            {
                builder.WithSupportsExternalCalibration(updatedSupportsExternalCalibration.Value);
            }
        }

        /// <summary>
        /// One NonNIAssetSupportsCalibration pair sets both the any-calibration and
        /// external-calibration flags to the same value. Its value must be a boxed bool, because
        /// the unboxing cast throws on null or on any other type.
        /// </summary>
        private void HandleNonNIInformationPropertyChanges(AssetEntry.Builder builder, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>> properties, AssetEntry assetEntry)
        {
            var nonNICalibrationChange = properties.FirstOrDefault(p => p.Key == UpdatableAssetProperty.NonNIAssetSupportsCalibration);
            if (!nonNICalibrationChange.Equals(_nullUpdatableAssetProperty))
            {
                var supportsCalibration = (bool)nonNICalibrationChange.Value;
                builder.WithSupportsAnyCalibration(supportsCalibration);
                builder.WithSupportsExternalCalibration(supportsCalibration);
            }
        }

        /// <summary>
        /// Wraps a single asset's changes into the bulk path, so both entry points apply the same
        /// rules.
        /// </summary>
        public void UpdateAssetProperties(string assetIdentifier, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>> properties)
        {
            var assetsWithPropertiesToUpdate = new Dictionary<string, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>>> { { assetIdentifier, properties } };
            UpdatePropertiesForMultipleAssets(assetsWithPropertiesToUpdate);
        }

        /// <summary>
        /// Loads the stored entries for the given identifiers, rebuilds them with the requested
        /// properties, and writes only the entries that changed. Identifiers with no stored asset
        /// are ignored silently. Nothing is written when no entry exists or when no entry changed.
        /// </summary>
        public void UpdatePropertiesForMultipleAssets(IDictionary<string, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>>> assetsWithPropertiesToUpdate)
        {
            var assetIdentifiers = new HashSet<string>(assetsWithPropertiesToUpdate.Keys);
            var existingEntries = Get(assetIdentifiers);
            if (existingEntries.Any())
            {
                var updatedEntries = CreateUpdatedAssetEntries(existingEntries, assetsWithPropertiesToUpdate);
                if (updatedEntries.Any())
                {
                    // The provider receives, for each identifier, only the property keys that were
                    // requested, so it knows which fields to write. The map also holds identifiers
                    // that matched no stored asset.
                    var updatedPropertiesDictionary = assetsWithPropertiesToUpdate.ToDictionary(ExtractAssetIdentifier, ExtractUpdatableAssetProperties);

                    try
                    {
                        _provider.Update(updatedEntries, updatedPropertiesDictionary);
                    }
                    catch (FormatException e)
                    {
                        HandleBadStoredModel(e, "Error updating properties for multiple assets.");
                        throw;
                    }
                }
            }
        }

        private static string ExtractAssetIdentifier(KeyValuePair<string, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>>> dictionaryEntry)
        {
            return dictionaryEntry.Key;
        }

        /// <summary>
        /// Select is lazy, so the key sequence is read from the caller's pair collection only when
        /// the provider enumerates it.
        /// </summary>
        private static IEnumerable<UpdatableAssetProperty> ExtractUpdatableAssetProperties(KeyValuePair<string, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>>> dictionaryEntry)
        {
            return dictionaryEntry.Value.Select(keyValuePair => keyValuePair.Key);
        }

        /// <summary>
        /// Shared lookup for GetByIdentifiers and the bulk update. On a FormatException, the log
        /// message lists every requested identifier, separated by commas.
        /// </summary>
        private IEnumerable<AssetEntry> Get(HashSet<string> identifiers)
        {
            try
            {
                return _provider.Get(GetAssetsMatchExpression(identifiers));
            }
            catch (FormatException e)
            {
                Func<IEnumerable<string>, string> concatenateList = (ids => string.Join(", ", ids));
                HandleBadStoredModel(e, "Error getting assets with identifiers " + concatenateList(identifiers) + ".");
                throw;
            }
        }

        /// <summary>
        /// The expression captures the identifier collection itself, so the provider evaluates
        /// Contains against whatever collection the caller passed.
        /// </summary>
        private System.Linq.Expressions.Expression<Func<AssetEntry, bool>> GetAssetsMatchExpression(IEnumerable<string> identifiers)
        {
            return asset => identifiers.Contains(asset.AssetIdentifier);
        }

        /// <summary>
        /// The dictionary indexer expects every loaded entry's identifier to be a key. This holds
        /// because the entries were fetched using those keys.
        /// </summary>
        private IList<AssetEntry> CreateUpdatedAssetEntries(IEnumerable<AssetEntry> existingEntries, IDictionary<string, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>>> assetsWithPropertiesToUpdate)
        {
            var updatedEntries = new List<AssetEntry>();
            foreach (var existingEntry in existingEntries)
            {
                var updatableProperties = assetsWithPropertiesToUpdate[existingEntry.AssetIdentifier];
                var updatedEntry = CreateUpdatedEntry(existingEntry, updatableProperties);
                // An entry that compares equal to the stored one is left out, so the provider is
                // not asked to rewrite it.
                if (updatedEntry != existingEntry)
                {
                    updatedEntries.Add(updatedEntry);
                }
            }
            return updatedEntries;
        }

        /// <summary>
        /// A null identifier list does nothing. An empty list builds an expression that matches no
        /// asset, so no entry is deleted.
        /// </summary>
        public void DeleteAssetsWithIdentifiers(IEnumerable<string> assetIdentifiers)
        {
            if (assetIdentifiers == null)
            {
                return;
            }
            _provider.Delete(GetAssetsMatchExpression(assetIdentifiers));
        }
    }
}
