/*
 * Serves calibration queries and edits on assets through the data store wrapper, mapping stored
 * entries to models and turning failures into OperationException with an error code written to the
 * trace logger. The read paths return a page of assets that support calibration, counts of
 * past-due, due-soon and total such assets, and a page of one asset's calibration history.
 * Inserting an external calibration validates the data, the date's uniqueness and the asset, then
 * stores the history entry and updates the asset. Deleting calibrations removes only ids found in
 * the asset's history, resyncs the asset's ExternalCalibration to the latest remaining entry, and
 * reports unknown ids afterwards. The service policy supplies the day count that defines an
 * approaching due date.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.Policies;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Calibration
{
    internal class CalibratableAssetsFacade : ICalibratableAssetsFacade
    {
        /// <summary>
        /// Inclusive bounds for each temperature sensor reading: IsValueOutsideRange rejects only
        /// values strictly below the minimum or above the maximum, so -40 and 100 are accepted and
        /// 100.1 is rejected.
        /// </summary>
        private const double MinimumTemperatureSensorValue = -40;
        private const double MaximumTemperatureSensorValue = 100;
        /// <summary>
        /// Inclusive bounds for the recommended interval: 1 and 120 pass, while 0 and 121 fail with
        /// NonNICalibrationHasInvalidRecommendedInterval.
        /// </summary>
        private const int MinimumRecommendedCalibrationInterval = 1;
        private const int MaximumRecommendedCalibrationInterval = 120;

        private readonly IDataStoreWrapper _dataStoreWrapper;
        private readonly IServicePolicyFacade _servicePolicyFacade;
        private readonly ITraceLogger _traceLogger;

        public CalibratableAssetsFacade(IDataStoreWrapper dataStoreWrapper, IServicePolicyFacade servicePolicyFacade, ITraceLogger traceLogger)
        {
            _dataStoreWrapper = dataStoreWrapper;
            _servicePolicyFacade = servicePolicyFacade;
            _traceLogger = traceLogger;
        }

        /// <summary>
        /// Any failure from the store or from building the mapper is logged and rethrown as
        /// GetCalibratedAssetsFailed. The returned sequence is a deferred Select, so each MapTo
        /// runs when the caller enumerates it, after this try block has returned.
        /// </summary>
        public IEnumerable<AssetModel> GetCalibratableAssets(PaginationQuery query)
        {
            try
            {
                var assetEntries = _dataStoreWrapper.AssetDataStore.GetPagedAssetsSupportingCalibration(query);
                return MapEntriesToAssetModels(assetEntries);
            }
            catch (Exception e)
            {
                var errorCode = AssetPerformanceManagementServiceErrorCodes.GetCalibratedAssetsFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, e, errorCode);
                throw new OperationException(errorCode);
            }
        }

        private IEnumerable<AssetModel> MapEntriesToAssetModels(IEnumerable<AssetEntry> assetEntries)
        {
            // The policy is read once per call and fixed into the mapper, so every asset in the
            // page is mapped against the same approaching-due threshold.
            var daysForApproachingCalibrationDueDate = _servicePolicyFacade.GetDaysForApproachingCalibrationDueDate();
            var assetMapper = AssetModel.CreateMapper(daysForApproachingCalibrationDueDate);
            return assetEntries.Select(asset => assetMapper.MapTo(asset));
        }

        public CalibratableAssetsCount GetCalibratableAssetsCount()
        {
            try
            {
                // One UtcNow value is captured so that the past-due cutoff and the approaching-due
                // cutoff are measured from the same instant.
                var currentDate = DateTime.UtcNow;

                var pastDueAssetsCount = _dataStoreWrapper.AssetDataStore.GetAssetRequiringCalibrationBeforeDateCount(currentDate);

                var daysForApproachingCalibrationDueDate = _servicePolicyFacade.GetDaysForApproachingCalibrationDueDate();
                var dateForApproachingCalibrationDueDate = currentDate.AddDays(daysForApproachingCalibrationDueDate);

                // The before-date count is cumulative and also includes past-due assets, so
                // subtracting them leaves only those due between now and the threshold. Example: 3
                // assets are due before now and 10 before now plus 30 days, giving a due-soon
                // count of 7.
                var calibrationDueSoonCount = _dataStoreWrapper.AssetDataStore.GetAssetRequiringCalibrationBeforeDateCount(dateForApproachingCalibrationDueDate)
                    - pastDueAssetsCount;

                var totalAssetsSupportingCalibrationCount = _dataStoreWrapper.AssetDataStore.GetAssetsSupportingCalibrationCount();

                return new CalibratableAssetsCount(calibrationDueSoonCount, pastDueAssetsCount, totalAssetsSupportingCalibrationCount);
            }
            catch (Exception e)
            {
                var errorCode = AssetPerformanceManagementServiceErrorCodes.GetCalibratedAssetsCountFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, e, errorCode);
                throw new OperationException(errorCode);
            }
        }

        /// <summary>
        /// Failures from the store are logged and rethrown as GetCalibrationHistoryFailed. Mapping
        /// is deferred until the caller enumerates the result, as in GetCalibratableAssets.
        /// </summary>
        public IEnumerable<CalibrationHistoryModel> GetCalibrationHistoryForAsset(string assetIdentifier, PaginationQuery query)
        {
            try
            {
                var calibrationHistoryEntries = _dataStoreWrapper.CalibrationHistoryDataStore.GetEntireCalibrationHistoryForAsset(assetIdentifier, query);

                var calibrationHistoryMapper = CalibrationHistoryModel.CreateMapper();
                return calibrationHistoryEntries.Select(calibrationHistoryEntry => calibrationHistoryMapper.MapTo(calibrationHistoryEntry));
            }
            catch (Exception e)
            {
                var errorCode = AssetPerformanceManagementServiceErrorCodes.GetCalibrationHistoryFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, e, errorCode);
                throw new OperationException(errorCode);
            }
        }

        /// <summary>
        /// The checks run in this order: field validation, same-day uniqueness against stored
        /// history, then that the asset exists and is not an NI asset. Only after all of them pass
        /// are the entry inserted and the asset updated. The first catch passes each
        /// OperationException through unchanged, so the specific validation code reaches the
        /// caller. Any other exception becomes InsertCalibrationEntryFailed.
        /// </summary>
        public void InsertNonNICalibrationInformation(string assetIdentifier, ExternalCalibrationModel nonNICalibration, string operatorName, string operatorId)
        {
            try
            {
                ValidateExternalCalibrationData(nonNICalibration);
                ValidateExternalCalibrationDateIsUnique(nonNICalibration.Date, assetIdentifier);

                var nonNIAssetErrorCode = AssetPerformanceManagementServiceErrorCodes.NonNICalibrationInsertIsInvalidForNIAssets;
                ValidateNonNIAsset(assetIdentifier, nonNIAssetErrorCode);

                // The entry mapper attaches the asset identifier and the operator name and id to
                // the stored history entry.
                var calibrationHistoryEntry = ExternalCalibrationModel.CreateEntryMapper(assetIdentifier, operatorName, operatorId).MapTo(nonNICalibration);
                _dataStoreWrapper.CalibrationHistoryDataStore.Insert(calibrationHistoryEntry);

                // This runs after the insert has been committed. If the asset update throws, the
                // history entry stays stored and the caller receives InsertCalibrationEntryFailed.
                UpdateNonNIAssetOnCalibrationInformationAdded(assetIdentifier, calibrationHistoryEntry);
            }
            catch (OperationException)
            {
                throw;
            }
            catch (Exception e)
            {
                var errorCode = AssetPerformanceManagementServiceErrorCodes.InsertCalibrationEntryFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, e, errorCode);
                throw new OperationException(errorCode);
            }
        }

        /// <summary>
        /// The null check comes first because every later check dereferences the model. The order
        /// of the checks decides which single error code is reported when several fields are
        /// invalid.
        /// </summary>
        private void ValidateExternalCalibrationData(ExternalCalibrationModel externalCalibration)
        {
            if (externalCalibration == null)
            {
                var calibrationIsNullErrorCode = AssetPerformanceManagementServiceErrorCodes.NonNICalibrationIsNull;
                LoggerHelper.LogErrorCode(_traceLogger, calibrationIsNullErrorCode);
                throw new OperationException(calibrationIsNullErrorCode);
            }

            ValidateCalibrationDate(externalCalibration.Date);
            ValidateExternalCalibrationRecommendedInterval(externalCalibration.RecommendedInterval);
            ValidateExternalCalibrationNextRecommendedDate(externalCalibration.Date, externalCalibration.NextRecommendedDate, externalCalibration.RecommendedInterval);
            ValidateCalibrationTemperatureSensors(externalCalibration.TemperatureSensors);
        }

        private void ValidateCalibrationDate(DateTime externalCalibrationDate)
        {
            // The date must lie between MinimumValidCalibrationDate and the current UTC time, both
            // inclusive, so future dates are rejected. DateTime.CompareTo compares ticks only and
            // ignores Kind.
            if (IsValueOutsideRange(externalCalibrationDate, DateTimeUtilities.MinimumValidCalibrationDate, DateTime.UtcNow))
            {
                var externalCalibrationDateInvalidErrorCode = AssetPerformanceManagementServiceErrorCodes.NonNICalibrationHasInvalidCalibrationDate;
                LoggerHelper.LogErrorCode(_traceLogger, externalCalibrationDateInvalidErrorCode);
                throw new OperationException(externalCalibrationDateInvalidErrorCode);
            }
        }

        /// <summary>
        /// Inclusive range test through the non-generic IComparable. Example: value 120 with min 1
        /// and max 120 gives CompareTo(max) == 0, so the result is false and the value counts as
        /// inside the range.
        /// </summary>
        private bool IsValueOutsideRange<T>(T value, T min, T max) where T : IComparable
        {
            return value.CompareTo(min) < 0 || value.CompareTo(max) > 0;
        }

        private void ValidateExternalCalibrationRecommendedInterval(int externalCalibrationRecommendedInterval)
        {
            if (IsValueOutsideRange(externalCalibrationRecommendedInterval,MinimumRecommendedCalibrationInterval, MaximumRecommendedCalibrationInterval))
            {
                var externalCalibrationRecommendedIntervalInvalidErrorCode = AssetPerformanceManagementServiceErrorCodes.NonNICalibrationHasInvalidRecommendedInterval;
                LoggerHelper.LogErrorCode(_traceLogger, externalCalibrationRecommendedIntervalInvalidErrorCode);
                throw new OperationException(externalCalibrationRecommendedIntervalInvalidErrorCode);
            }
        }

        private void ValidateExternalCalibrationNextRecommendedDate(DateTime externalCalibrationDate, DateTime externalCalibrationNextRecommendedDate, int externalCalibrationRecommendedInterval)
        {
            // The consistency rule linking date, interval and next date lives in
            // ValidationUtilities. This method only maps a false result to its error code.
            if (!ValidationUtilities.IsNextRecommendedCalibrationDateValid(externalCalibrationDate, externalCalibrationRecommendedInterval, externalCalibrationNextRecommendedDate))
            {
                var externalCalibrationDateInvalidErrorCode = AssetPerformanceManagementServiceErrorCodes.NonNICalibrationHasInvalidNextRecommendedDate;
                LoggerHelper.LogErrorCode(_traceLogger, externalCalibrationDateInvalidErrorCode);
                throw new OperationException(externalCalibrationDateInvalidErrorCode);
            }
        }

        private void ValidateCalibrationTemperatureSensors(IEnumerable<TemperatureSensor> temperatureSensors)
        {
            // An empty sensor list is rejected. A null list makes Enumerable.Any throw
            // ArgumentNullException, which InsertNonNICalibrationInformation reports as
            // InsertCalibrationEntryFailed.
            if (!temperatureSensors.Any())
            {
                var externalCalibrationTemperatureSensorsInvalidErrorCode = AssetPerformanceManagementServiceErrorCodes.NonNICalibrationHasInvalidTemperatureCount;
                LoggerHelper.LogErrorCode(_traceLogger, externalCalibrationTemperatureSensorsInvalidErrorCode);
                throw new OperationException(externalCalibrationTemperatureSensorsInvalidErrorCode);
            }
            // A single reading out of range fails the whole calibration. For example, readings of
            // 25 and 101 are rejected because of the 101.
            if (temperatureSensors.Any(p => IsValueOutsideRange(p.Reading, MinimumTemperatureSensorValue, MaximumTemperatureSensorValue)))
            {
                var externalCalibrationTemperatureSensorsValueInvalidErrorCode = AssetPerformanceManagementServiceErrorCodes.NonNICalibrationHasInvalidTemperatureReading;
                LoggerHelper.LogErrorCode(_traceLogger, externalCalibrationTemperatureSensorsValueInvalidErrorCode);
                throw new OperationException(externalCalibrationTemperatureSensorsValueInvalidErrorCode);
            }
        }

        /// <summary>
        /// The asset's full history is loaded with PaginationQuery.EmptyQuery and searched for a
        /// clash. When this public method is called directly, store exceptions propagate unwrapped.
        /// Through the insert path they become InsertCalibrationEntryFailed.
        /// </summary>
        public void ValidateExternalCalibrationDateIsUnique(DateTime externalCalibrationDate, string assetIdentifier)
        {
            var currentCalibrationHistory = _dataStoreWrapper.CalibrationHistoryDataStore.GetEntireCalibrationHistoryForAsset(assetIdentifier, PaginationQuery.EmptyQuery);
            
            if (IsAnyStoredCalibrationHistoryEntryWithCalibrationDate(currentCalibrationHistory, externalCalibrationDate))
            {
                var nonNICalibrationDoesNotHaveUniqueDateErrorCode = AssetPerformanceManagementServiceErrorCodes.NonNICalibrationDoesDoesNotHaveUniqueDate;
                LoggerHelper.LogErrorCode(_traceLogger, nonNICalibrationDoesNotHaveUniqueDateErrorCode);
                throw new OperationException(nonNICalibrationDoesNotHaveUniqueDateErrorCode);
            }
        }

        private bool IsAnyStoredCalibrationHistoryEntryWithCalibrationDate(IEnumerable<CalibrationHistoryEntry> calibrationHistory, DateTime date)
        {
            // Only the date parts are compared, so entries at 09:00 and 17:30 on the same day
            // clash. Only ExternalCalibration entries count, so a calibration of another type on
            // that day does not block the insert.
            return calibrationHistory.Any(calibration =>
                calibration.CalibrationDate.Date.Equals(date.Date) &&
                calibration.CalibrationType == CalibrationTypeEntry.ExternalCalibration);
        }

        /// <summary>
        /// Each failure here throws without logging. A lookup exception is replaced by
        /// GetAssetByIdentifierFailed, which discards the original exception. A missing asset gives
        /// NonExistingAssetWithIdentifier, and an NI asset gives the code supplied by the caller,
        /// so insert and delete report different errors.
        /// </summary>
        private void ValidateNonNIAsset(string assetIdentifier, ErrorCode nonNIAssetErrorCode)
        {
            AssetEntry assetEntry;
            try
            {
                assetEntry = _dataStoreWrapper.AssetDataStore.GetByIdentifier(assetIdentifier);
            }
            catch (Exception)
            {
                throw new OperationException(AssetPerformanceManagementServiceErrorCodes.GetAssetByIdentifierFailed);
            }
            if (assetEntry == null)
            {
                throw new OperationException(AssetPerformanceManagementServiceErrorCodes.NonExistingAssetWithIdentifier);
            }
            if (assetEntry.IsNIAsset)
            {
                throw new OperationException(nonNIAssetErrorCode);
            }
        }

        /// <summary>
        /// NonNIAssetSupportsCalibration is always set to true. ExternalCalibration is replaced
        /// unless the helper reports the stored one as newer, so adding an older calibration leaves
        /// the latest one in place. The asset is read again here, and both properties are written
        /// in one UpdateAssetProperties call.
        /// </summary>
        private void UpdateNonNIAssetOnCalibrationInformationAdded(string assetIdentifier, CalibrationHistoryEntry calibrationHistoryEntry)
        {
            var updatableProperties = UpdatableAssetPropertyHelper.CreateSingleAssetUpdate(UpdatableAssetProperty.NonNIAssetSupportsCalibration, true);

            var existingCalibrationDateIsNewer = CalibrationHistoryEntryHelper.IsExistingCalibrationDateNewer(_dataStoreWrapper.AssetDataStore.GetByIdentifier(assetIdentifier).ExternalCalibration, 
                calibrationHistoryEntry);
            if (!existingCalibrationDateIsNewer)
            {
                UpdatableAssetPropertyHelper.AddUpdate(updatableProperties, UpdatableAssetProperty.ExternalCalibration, calibrationHistoryEntry);
            }

            _dataStoreWrapper.AssetDataStore.UpdateAssetProperties(assetIdentifier, updatableProperties);
        }

        /// <summary>
        /// ValidateNonNIAsset runs outside the try block, so its own error codes reach the caller
        /// unchanged. Example: the request has ids a, b and x, and the history has a, b and c. Then
        /// a and b are deleted, the asset is resynced, and an AggregateException is thrown for x
        /// only after the deletions have been committed.
        /// </summary>
        public void DeleteMultipleCalibrations(string assetIdentifier, IEnumerable<string> calibrationIds)
        {
            var errorCode = AssetPerformanceManagementServiceErrorCodes.NonNIDeleteCalibrationNotAvailableForNIAssets;
            ValidateNonNIAsset(assetIdentifier, errorCode);

            var invalidCalibrationIdsForAsset = GetInvalidCalibrationIdsForAsset(assetIdentifier, calibrationIds);
            // Except yields distinct elements, so an id repeated in the request is passed to the
            // delete once.
            var validIdsForRemoval = calibrationIds.Except(invalidCalibrationIdsForAsset);

            try
            {
                _dataStoreWrapper.CalibrationHistoryDataStore.DeleteMultipleCalibrationEntries(validIdsForRemoval);
                UpdateAssetExternalCalibrationToLatestCalibration(assetIdentifier);
            }
            catch (Exception e)
            {
                var deleteCalibrationFailedErrorCode = AssetPerformanceManagementServiceErrorCodes.DeleteCalibrationsFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, e, deleteCalibrationFailedErrorCode);
                throw new OperationException(deleteCalibrationFailedErrorCode);
            }

            if (invalidCalibrationIdsForAsset.Any())
            {
                ThrowAggregateExceptionForInvalidCalibrationIds(invalidCalibrationIdsForAsset);
            }
        }

        /// <summary>
        /// The asset's ExternalCalibration is set to the latest remaining external entry. When none
        /// remains, it is set to null and NonNIAssetSupportsCalibration is cleared in the same
        /// update.
        /// </summary>
        private void UpdateAssetExternalCalibrationToLatestCalibration(string assetIdentifier)
        {
            var latestCalibrationForAsset = _dataStoreWrapper.CalibrationHistoryDataStore.GetLatestCalibrationEntryForAsset(assetIdentifier, CalibrationTypeEntry.ExternalCalibration);
            var propertiesToUpdate = UpdatableAssetPropertyHelper.CreateSingleAssetUpdate(UpdatableAssetProperty.ExternalCalibration, latestCalibrationForAsset);

            if (latestCalibrationForAsset == null)
            {
                UpdatableAssetPropertyHelper.AddUpdate(propertiesToUpdate, UpdatableAssetProperty.NonNIAssetSupportsCalibration, false);
            }

            _dataStoreWrapper.AssetDataStore.UpdateAssetProperties(assetIdentifier, propertiesToUpdate);
        }

        /// <summary>
        /// These are the requested ids that do not appear anywhere in the asset's full history.
        /// Because Except is a set difference, each invalid id appears once even if it was
        /// requested several times.
        /// </summary>
        private IEnumerable<string> GetInvalidCalibrationIdsForAsset(string assetIdentifier, IEnumerable<string> calibrationIds)
        {
            var calibrationHistoryRecordIds = _dataStoreWrapper.CalibrationHistoryDataStore.GetEntireCalibrationHistoryForAsset(assetIdentifier, PaginationQuery.EmptyQuery)
                .Select(calibration => calibration.Id);

            return calibrationIds.Except(calibrationHistoryRecordIds);
        }

        /// <summary>
        /// Each id is inserted into the message template of
        /// DeleteCalibrationNotAvailableForCalibrationWithId and wrapped in its own
        /// OperationException. The method always throws and logs nothing, and the caller invokes it
        /// only when at least one id is invalid.
        /// </summary>
        private void ThrowAggregateExceptionForInvalidCalibrationIds(IEnumerable<string> invalidCalibrationIdsForAsset)
        {
            var exceptionList = new List<Exception>();
            foreach (var calibrationId in invalidCalibrationIdsForAsset)
            {
                var exceptionMessage = string.Format(AssetPerformanceManagementServiceErrorCodes.DeleteCalibrationNotAvailableForCalibrationWithId.Message, calibrationId);

                exceptionList.Add(new OperationException(exceptionMessage));
            }
            throw new AggregateException(exceptionList);
        }
    }
}
