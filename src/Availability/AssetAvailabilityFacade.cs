/*
 * Turns an asset's location history into availability figures: for a requested period it loads the
 * location entries inside the period plus the entry returned for its start, runs
 * SystemTimeAlgorithm over the GranularInterval's sub-intervals, and reshapes the per-system,
 * per-interval percentages into response models. GetAssetAvailabilityForIntervals serves one asset
 * and lists each system with its interval percentages. GetAvailabilityForAssetsInInterval serves a
 * batch, collects rejected identifiers as inner errors of one ErrorModel, and returns a partial
 * result. Both log failures and rethrow them as an OperationException with a method-specific code;
 * the batch path lets its own OperationExceptions through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Errors;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Helper;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Availability
{
    internal class AssetAvailabilityFacade : IAssetAvailabilityFacade
    {
        private readonly IDataStoreWrapper _dataStoreWrapper;
        private readonly ITraceLogger _traceLogger;

        public AssetAvailabilityFacade(IDataStoreWrapper dataStoreWrapper, ITraceLogger traceLogger)
        {
            _dataStoreWrapper = dataStoreWrapper;
            _traceLogger = traceLogger;
        }

        /// <summary>
        /// Returns one model per system named in the gathered location entries. Each model lists
        /// every sub-interval with the percentage of its length spent in that system, which can be
        /// zero throughout; time outside any system is dropped.
        /// </summary>
        public IEnumerable<AssetAvailabilityModel> GetAssetAvailabilityForIntervals(string assetIdentifier, GranularInterval granularIntervals)
        {
            try
            {
                var assetLocations = GetAssetLocationsBasedOnInterval(assetIdentifier, granularIntervals.StartDate, granularIntervals.EndDate);
                // With no entries the algorithm would only fill the dropped NotPresentInAnySystem
                // bucket, so returning early gives the same empty result.
                if (!assetLocations.Any())
                {
                    return Enumerable.Empty<AssetAvailabilityModel>();
                }

                var availabilityData = SystemTimeAlgorithm.Compute(assetLocations, granularIntervals);

                return ConvertAssetAvailabilityDataToModel(availabilityData);
            }
            catch (Exception ex)
            {
                // Any exception, even an OperationException raised inside, is logged and replaced
                // by GetAssetAvailabilityFailed.
                var errorCode = AssetPerformanceManagementServiceErrorCodes.GetAssetAvailabilityFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ex, errorCode);
                throw new OperationException(errorCode);
            }
        }

        /// <summary>
        /// Builds the sequence the algorithm walks: the entry returned for the start date first,
        /// then the entries inside the period. The algorithm charges the time up to each entry's
        /// CreatedDate to the system set by the entry before it. Without the leading entry, the
        /// stretch from the start to the first in-period entry would count as
        /// NotPresentInAnySystem.
        /// </summary>
        private List<LocationHistoryEntry> GetAssetLocationsBasedOnInterval(string assetIdentifier, DateTime start, DateTime end)
        {
            var assetLocations = GetAssetLocationsInInterval(assetIdentifier, start, end);
            var lastLocationBeforeStartDate = GetAssetLastLocationBeforeDate(assetIdentifier, start);
            if (lastLocationBeforeStartDate != null)
            {
                assetLocations.Insert(0, lastLocationBeforeStartDate);
            }

            return assetLocations;
        }

        private List<LocationHistoryEntry> GetAssetLocationsInInterval(string assetIdentifier, DateTime start, DateTime end)
        {
            return _dataStoreWrapper.LocationHistoryDataStore
                .GetLocationHistoryForAssetInsideInterval(assetIdentifier, start, end)
                .ToList();
        }

        private LocationHistoryEntry GetAssetLastLocationBeforeDate(string assetIdentifier, DateTime start)
        {
            return _dataStoreWrapper.LocationHistoryDataStore.GetAssetLocationAtDate(assetIdentifier, start);
        }

        private IEnumerable<AssetAvailabilityModel> ConvertAssetAvailabilityDataToModel(Dictionary<string, Dictionary<string, double>> assetAvailabilityData)
        {
            var availabilityModels = new List<AssetAvailabilityModel>();
            foreach (var availability in assetAvailabilityData.Where(AssetIsPresentInSystem))
            {
                var systemName = availability.Key;
                var availabilityData = ConvertAvailabilityData(availability.Value);

                availabilityModels.Add(new AssetAvailabilityModel(systemName, availabilityData));
            }

            return availabilityModels;
        }

        private static bool AssetIsPresentInSystem(KeyValuePair<string, Dictionary<string, double>> data)
        {
            return data.Key != SystemTimeAlgorithm.NotPresentInAnySystem;
        }

        /// <summary>
        /// Orders entries by label string; for the "yyyy/MM/dd" labels this follows date order,
        /// since the year and month lead the label.
        /// </summary>
        private static IEnumerable<AssetTimespanAvailability> ConvertAvailabilityData(Dictionary<string, double> assetAvailabilityData)
        {
            return assetAvailabilityData.OrderBy(systemTime => systemTime.Key)
                .Select(systemTime => new AssetTimespanAvailability(systemTime.Key, systemTime.Value))
                .ToList();
        }

        /// <summary>
        /// Fails outright if fewer than two assets exist. Otherwise returns one model per existing
        /// asset and, when identifiers were rejected, an error model listing them.
        /// </summary>
        public PartialResultModel<IEnumerable<AssetWithAvailabilityDataModel>> GetAvailabilityForAssetsInInterval(IEnumerable<string> assetIdentifiers, GranularInterval granularIntervals)
        {
            try
            {
                // GranularInterval leaves Intervals empty for a timespan that fails validation, so
                // this is the range check for the batch path.
                if (!granularIntervals.Intervals.Any())
                {
                    throw new OperationException(AssetPerformanceManagementServiceErrorCodes.InvalidTimeSpan);
                }

                var multipleErrorModel = new ErrorModel(SkylineErrorCodes.OneOrMoreErrorsOccurred);

                var validAssetIdentifiers = ComputeValidAssetIdentifiers(assetIdentifiers, multipleErrorModel);
                var existingAssets = GetExistingAssets(validAssetIdentifiers, multipleErrorModel);
                // Three identifiers where one fails validation and one is unknown leave one asset,
                // so the call fails here and the inner errors gathered so far are discarded with
                // the exception.
                if (existingAssets.Count() < 2)
                {
                    throw new OperationException(AssetPerformanceManagementServiceErrorCodes.NotEnoughValidAssetIdentifiers);
                }

                var assetsWithAvailabilityDataModel = new List<AssetWithAvailabilityDataModel>();
                foreach (var assetEntry in existingAssets)
                {
                    // Unlike the single-asset path there is no early return. An asset with no
                    // location history still gets a model, with an empty availability list,
                    // because the builder drops the empty NotPresentInAnySystem key.
                    var assetWithAvailabilityDataModel = CreateAssetWithAvailabilityDataModel(assetEntry, granularIntervals);
                    assetsWithAvailabilityDataModel.Add(assetWithAvailabilityDataModel);
                }

                var errorModel = multipleErrorModel.InnerErrors.Any() ? multipleErrorModel : null;
                return new PartialResultModel<IEnumerable<AssetWithAvailabilityDataModel>>(assetsWithAvailabilityDataModel, errorModel);
            }
            catch (OperationException)
            {
                // Lets specific codes such as InvalidTimeSpan, NotEnoughValidAssetIdentifiers or
                // the builder's missing-identifier code reach the caller instead of being replaced
                // by the generic code below.
                throw;
            }
            catch (Exception ex)
            {
                var errorCode = AssetPerformanceManagementServiceErrorCodes.GetMultipleAssetsAvailabilityFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ex, errorCode);
                throw new OperationException(errorCode);
            }
        }

        /// <summary>
        /// Records an InvalidAssetIdentifier inner error for each identifier that fails
        /// IsAssetIdValid. The returned sequence is lazy, so validation reruns each time it is
        /// enumerated, and it keeps duplicates. Except yields distinct values, so a malformed
        /// identifier sent twice produces one inner error.
        /// </summary>
        private IEnumerable<string> ComputeValidAssetIdentifiers(IEnumerable<string> assetIdentifiers, ErrorModel errorModel)
        {
            var validAssetIdentifiers = assetIdentifiers.Where(ValidationUtilities.IsAssetIdValid);
            var invalidAssetIdentifiers = assetIdentifiers.Except(validAssetIdentifiers);
            AddInnerErrorsForAssetIdentifiers(invalidAssetIdentifiers, errorModel, AssetPerformanceManagementServiceErrorCodes.InvalidAssetIdentifier);
            return validAssetIdentifiers;
        }

        private void AddInnerErrorsForAssetIdentifiers(IEnumerable<string> invalidAssetIdentifiers, ErrorModel rootError, ErrorCode errorCode)
        {
            var resourceName = typeof(AssetEntry).Name;
            foreach (var invalidIdentifier in invalidAssetIdentifiers)
            {
                var tokens = new List<string> { invalidIdentifier };
                var innerError = new ErrorModel(errorCode, invalidIdentifier, resourceName, tokens);
                rootError.AddInnerError(innerError);
            }
        }

        /// <summary>
        /// Reports each distinct requested identifier missing from the store's result as
        /// NonExistingAssetWithIdentifier, matching on AssetIdentifier with default string
        /// equality.
        /// </summary>
        private IEnumerable<AssetEntry> GetExistingAssets(IEnumerable<string> assetIdentifiers, ErrorModel errorModel)
        {
            var existingAssets = _dataStoreWrapper.AssetDataStore.GetByIdentifiers(assetIdentifiers);

            var existingIdentifiers = existingAssets.Select(entry => entry.AssetIdentifier);
            var nonExistingIdentifiers = assetIdentifiers.Except(existingIdentifiers);
            AddInnerErrorsForAssetIdentifiers(nonExistingIdentifiers, errorModel, AssetPerformanceManagementServiceErrorCodes.NonExistingAssetWithIdentifier);

            return existingAssets;
        }

        private AssetWithAvailabilityDataModel CreateAssetWithAvailabilityDataModel(AssetEntry assetEntry, GranularInterval granularIntervals)
        {
            var locations = GetAssetLocationsBasedOnInterval(assetEntry.AssetIdentifier, granularIntervals.StartDate, granularIntervals.EndDate);
            var availabilityDictionary = SystemTimeAlgorithm.Compute(locations, granularIntervals);
            return BuildAssetWithAvailabilityDataModel(availabilityDictionary, assetEntry.AssetIdentifier, assetEntry.AssetName);
        }

        private AssetWithAvailabilityDataModel BuildAssetWithAvailabilityDataModel(Dictionary<string, Dictionary<string, double>> availabilityDictionary, string assetIdentifier, string assetName)
        {
            return new AssetWithAvailabilityDataModel.Builder()
                .WithAvailabilityMapping(availabilityDictionary)
                .WithAssetIdentifier(assetIdentifier)
                .WithAssetName(assetName)
                .Build();
        }
    }
}
