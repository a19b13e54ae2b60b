/*
 * Builds downloadable CSV reports for assets, calibrated assets, and one asset's calibration or
 * location history. Each public method loads entries through the data store wrapper and maps them
 * to models. It then names the file with a local timestamp and passes both to the generator whose
 * report policy defines that report's columns. Asset models are mapped with the
 * days-for-approaching-due-date value, read from the service policy facade once per report, so all
 * rows of one report share the same threshold. A failure, including one from the policy facade, is
 * logged and rethrown as an OperationException with the error code of the report being built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Policies;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using AssetModel = NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model.AssetModel;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    internal class ReportFacade : IReportFacade
    {
        private readonly IDataStoreWrapper _dataStoreWrapper;
        private readonly IServicePolicyFacade _servicePolicyFacade;
        /// <summary>
        /// Both asset generators have the type IReportGenerator&lt;AssetModel&gt;, so only
        /// constructor argument order tells them apart; swapping those arguments would swap the two
        /// reports' columns and names.
        /// </summary>
        private readonly IReportGenerator<AssetModel> _assetsReportGenerator;
        private readonly IReportGenerator<AssetModel> _calibratedAssetsReportGenerator;
        private readonly IReportGenerator<CalibrationHistoryReportModel> _calibrationHistoryReportGenerator;
        private readonly IReportGenerator<LocationHistoryReportModel> _locationHistoryReportGenerator;
        /// <summary>
        /// Turns a QueryAssetsFilter into specifications over stored asset entries for the filtered
        /// asset report.
        /// </summary>
        private readonly ISpecificationFactory<Repository.Asset.Model.AssetEntry, QueryAssetsFilter> _assetsFilterSpecificationFactory;

        private readonly ITraceLogger _traceLogger;
        /// <summary>
        /// Four-digit year, month, day, 24-hour hour, minute, second and four fractional-second
        /// digits, giving an 18-digit stamp with no separators.
        /// </summary>
        private const string TimeStampFormat = "yyyyMMddHHmmssffff";

        public ReportFacade(IDataStoreWrapper dataStoreWrapper,
            IServicePolicyFacade servicePolicyFacade,
            IReportGenerator<AssetModel> assetsReportGenerator,
            IReportGenerator<AssetModel> calibratedAssetsReportGenerator,
            IReportGenerator<CalibrationHistoryReportModel> calibrationHistoryReportGenerator,
            IReportGenerator<LocationHistoryReportModel> locationHistoryReportGenerator,
            ISpecificationFactory<Repository.Asset.Model.AssetEntry, QueryAssetsFilter> assetsFilterSpecificationFactory,
            ITraceLogger traceLogger)
        {
            _dataStoreWrapper = dataStoreWrapper;
            _servicePolicyFacade = servicePolicyFacade;
            _assetsReportGenerator = assetsReportGenerator;
            _calibratedAssetsReportGenerator = calibratedAssetsReportGenerator;
            _calibrationHistoryReportGenerator = calibrationHistoryReportGenerator;
            _locationHistoryReportGenerator = locationHistoryReportGenerator;
            _assetsFilterSpecificationFactory = assetsFilterSpecificationFactory;
            _traceLogger = traceLogger;
        }

        /// <summary>
        /// Gets report containing assets information with specific identifiers.
        /// </summary>
        /// <param name="assetIdentifiers"></param>
        /// <returns>The report file</returns>
        public ReportFile GetAssetsReport(IEnumerable<string> assetIdentifiers)
        {
            try
            {
                // Null or empty identifiers select every asset (see GetAssets).
                var assets = GetAssets(assetIdentifiers);
                var timestampedReportName = GenerateTimestampedReportName(_assetsReportGenerator.ReportPolicy.ReportName);
                // Called inside the try while the mapped assets are still a deferred Select, so if
                // the generator enumerates them, mapping errors raised then are also caught here.
                return _assetsReportGenerator.GetCsvReport(timestampedReportName, assets);
            }
            catch (Exception ex)
            {
                // Both GetAssetsReport overloads report failures with the same error code,
                // GetAssetsReportFailed.
                var error = AssetPerformanceManagementServiceErrorCodes.GetAssetsReportFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ex, error);
                throw new OperationException(error);
            }            
        }

        /// <summary>
        /// Generates time stamped report name in local time.
        /// The format of the generated report name is "ReportName yyyyMMddHHmmssffff.csv"
        /// Where yyyyMMddHHmmssffff is the timestamp in local time.
        /// </summary>
        /// <param name="baseReportName">The report name placed in the beginning of the time stamped name.</param>
        /// <returns>The time stamped report name.</returns>
        private string GenerateTimestampedReportName(string baseReportName)
        {
            // DateTime.Now uses the server's local time zone, and two reports of the same kind
            // generated within the same ten-thousandth of a second get identical names.
            string timestamp = DateTime.Now.ToString(TimeStampFormat);
            // With a base name of "Assets" this yields "Assets ", followed by the 18-digit stamp
            // and ".csv".
            return baseReportName + " " + timestamp + ".csv";
        }

        /// <summary>
        /// Gets all assets which have the given identifiers
        /// </summary>
        /// <param name="assetIdentifiers">The identifiers of the assets to get.</param>
        /// <returns>All assets which have the given identifiers</returns>
        private IEnumerable<AssetModel> GetAssets(IEnumerable<string> assetIdentifiers)
        {
            // A null or empty identifier list falls back to the whole asset store. Any()
            // enumerates the identifiers once before GetByIdentifiers uses them again.
            var entries = (assetIdentifiers != null && assetIdentifiers.Any())
                ? _dataStoreWrapper.AssetDataStore.GetByIdentifiers(assetIdentifiers)
                : _dataStoreWrapper.AssetDataStore.GetAll();

            return MapEntriesToAssetModels(entries);
        }

        /// <summary>
        /// Mapping asset entries into asset models.
        /// Each asset holds and calculates the calibration status according to the current days for approaching calibration due date policy.
        /// </summary>
        /// <param name="assetEntries">Asset entries.</param>
        /// <returns>Mapped assets.</returns>
        private IEnumerable<AssetModel> MapEntriesToAssetModels(IEnumerable<Repository.Asset.Model.AssetEntry> assetEntries)
        {
            // Read once before mapping so every asset in the report is classified against the same
            // threshold. If this call throws, the caller's catch rewraps it with the report's own
            // error code.
            var daysForApproachingCalibrationDueDate = _servicePolicyFacade.GetDaysForApproachingCalibrationDueDate();
            var assetMapper = AssetModel.CreateMapper(daysForApproachingCalibrationDueDate);

            // Select is deferred: mapping happens when the sequence is enumerated, and again on
            // each further enumeration.
            return assetEntries.Select((asset) => assetMapper.MapTo(asset));
        }

        /// <summary>
        /// Gets report containing assets information queried by the provided filter.
        /// </summary>
        /// <param name="filter">A filter of assets to query</param>
        /// <param name="query">The pagination query params</param>
        /// <returns>The report file</returns>
        public ReportFile GetAssetsReport(QueryAssetsFilter filter, PaginationQuery query)
        {
            try
            {
                // The filter becomes a set of specifications that GetPagedAssetsWithFilter passes
                // to the asset store together with the pagination query.
                var assetsFilterSpecification = _assetsFilterSpecificationFactory.CreateSpecifications(filter);
                var assets = GetPagedAssetsWithFilter(assetsFilterSpecification, query);
                var timestampedReportName = GenerateTimestampedReportName(_assetsReportGenerator.ReportPolicy.ReportName);
                return _assetsReportGenerator.GetCsvReport(timestampedReportName, assets);
            }
            catch (Exception ex)
            {
                var error = AssetPerformanceManagementServiceErrorCodes.GetAssetsReportFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ex, error);
                throw new OperationException(error);
            }
        }

        private IEnumerable<AssetModel> GetPagedAssetsWithFilter(
            IEnumerable<Specification<Repository.Asset.Model.AssetEntry>> assetsFilterSpecifications,
            PaginationQuery query)
        {
            // Selection and paging are left to the data store, so the report holds only what the
            // store returns for these specifications and this query.
            var entries = _dataStoreWrapper.AssetDataStore.GetAssets(assetsFilterSpecifications, query);
            return MapEntriesToAssetModels(entries);
        }

        /// <summary>
        /// Gets report containing assets information that hold calibration information with specific identifiers.
        /// </summary>
        /// <param name="assetIdentifiers"></param>
        /// <returns>The report file</returns>
        public ReportFile GetCalibratedAssetsReport(IEnumerable<string> assetIdentifiers)
        {
            try
            {
                var assets = GetCalibratedAssets(assetIdentifiers);
                var timestampedReportName = GenerateTimestampedReportName(_calibratedAssetsReportGenerator.ReportPolicy.ReportName);
                return _calibratedAssetsReportGenerator.GetCsvReport(timestampedReportName, assets);
            }
            catch (Exception ex)
            {
                var error = AssetPerformanceManagementServiceErrorCodes.GetCalibratedAssetsReportFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ex, error);
                throw new OperationException(error);
            }
        }

        /// <summary>
        /// Gets the assets for the calibrated assets report.
        /// If the list of asset identifiers is not empty Then - get assets the specified identifiers.
        /// Else - get all assets that have calibration history records.
        /// </summary>
        /// <param name="assetIdentifiers"></param>
        /// <returns>Assets that hold calibration information</returns>
        private IEnumerable<AssetModel> GetCalibratedAssets(IEnumerable<string> assetIdentifiers)
        {
            // Unlike GetAssets there is no null check: null identifiers make Any() throw
            // ArgumentNullException, which the caller reports as GetCalibratedAssetsReportFailed.
            // An empty list selects every asset that has calibration records rather than every
            // asset.
            var assetEntries = assetIdentifiers.Any()
                ? _dataStoreWrapper.AssetDataStore.GetByIdentifiers(assetIdentifiers)
                : _dataStoreWrapper.AssetDataStore.GetAllCalibratedAssets();

            return MapEntriesToAssetModels(assetEntries);
        }

        /// <summary>
        /// Produces the calibration history of one asset. When the asset exists, the file name
        /// carries the asset name and serial number.
        /// </summary>
        public ReportFile GetCalibrationHistoryReport(string assetIdentifier)
        {
            try
            {
                var assetEntry = _dataStoreWrapper.AssetDataStore.GetByIdentifier(assetIdentifier);
                var baseReportName = _calibrationHistoryReportGenerator.ReportPolicy.ReportName;
                var iso8601TimeStampReportName = string.Empty;
                // An unknown identifier is not an error; it yields a report with no rows, named
                // with just the base report name and timestamp.
                if (assetEntry == null)
                {
                    iso8601TimeStampReportName = GenerateTimestampedReportName(baseReportName);
                    return _calibrationHistoryReportGenerator.GetCsvReport(iso8601TimeStampReportName, Enumerable.Empty<CalibrationHistoryReportModel>());
                }

                // The asset name is copied into every row model.
                var calibrationHistoryReportModels = GetCalibrationHistoryReportModels(assetIdentifier, assetEntry.AssetName);
                var reportName = CreateAssetReportName(assetEntry, baseReportName);
                iso8601TimeStampReportName = GenerateTimestampedReportName(reportName);
                return _calibrationHistoryReportGenerator.GetCsvReport(iso8601TimeStampReportName, calibrationHistoryReportModels);
            }
            catch (Exception ex)
            {
                var error = AssetPerformanceManagementServiceErrorCodes.GetCalibrationHistoryReportFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ex, error);
                throw new OperationException(error);
            }
        }

        private IEnumerable<CalibrationHistoryReportModel> GetCalibrationHistoryReportModels(string assetIdentifier, string assetName)
        {
            // The number of calibration records per asset should not be large so getting the records without pagination should not be a problem.
            var calibrationHistoryEntries = _dataStoreWrapper.CalibrationHistoryDataStore.GetEntireCalibrationHistoryForAsset(assetIdentifier, PaginationQuery.EmptyQuery).OrderByDescending((h) => h.CalibrationDate);
            var calibrationHistoryModels = MapEntriesToCalibrationHistoryModels(calibrationHistoryEntries);
            return calibrationHistoryModels.Select((h) => new CalibrationHistoryReportModel(assetName, h));
        }

        private IEnumerable<CalibrationHistoryModel> MapEntriesToCalibrationHistoryModels(IEnumerable<Repository.Calibration.Model.CalibrationHistoryEntry> calibrationHistoryEntries)
        {
            var calibrationHistoryMapper = CalibrationHistoryModel.CreateMapper();
            // Passes the mapper's method group; like the other Select calls, the mapping is
            // deferred until enumeration.
            return calibrationHistoryEntries.Select(calibrationHistoryMapper.MapTo);
        }

        private static string CreateAssetReportName(Repository.Asset.Model.AssetEntry assetEntry, string baseReportName)
        {
            // For asset name "Scope", serial "A12" and base name "Calibration History" this gives
            // "Scope (A12) Calibration History", to which GenerateTimestampedReportName adds the
            // stamp and ".csv".
            return assetEntry.AssetName + " (" + assetEntry.SerialNumber + ") " + baseReportName;
        }

        /// <summary>
        /// Generates a report file that includes the location history information of an asset with specific identifier.
        /// </summary>
        /// <param name="assetIdentifier">The identifier of the asset to generate location history of.</param>
        /// <returns>The report file.</returns>
        public ReportFile GetLocationHistoryReport(string assetIdentifier)
        {
            try
            {
                var assetEntry = _dataStoreWrapper.AssetDataStore.GetByIdentifier(assetIdentifier);
                var baseReportName = _locationHistoryReportGenerator.ReportPolicy.ReportName;
                var iso8601TimeStampReportName = string.Empty;
                // An unknown identifier follows the same empty-report rule as the calibration
                // history report.
                if (assetEntry == null)
                {
                    iso8601TimeStampReportName = GenerateTimestampedReportName(baseReportName);
                    return _locationHistoryReportGenerator.GetCsvReport(iso8601TimeStampReportName, Enumerable.Empty<LocationHistoryReportModel>());
                }

                var locationHistoryReportModels = GetLocationHistoryReportModels(assetIdentifier, assetEntry.AssetName);
                var reportName = CreateAssetReportName(assetEntry, baseReportName);
                iso8601TimeStampReportName = GenerateTimestampedReportName(reportName);
                return _locationHistoryReportGenerator.GetCsvReport(iso8601TimeStampReportName, locationHistoryReportModels);
            }
            catch (Exception ex)
            {
                var error = AssetPerformanceManagementServiceErrorCodes.GetLocationHistoryReportFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ex, error);
                throw new OperationException(error);
            }
        }

        private IEnumerable<LocationHistoryReportModel> GetLocationHistoryReportModels(string assetIdentifier, string assetName)
        {
            // Sorted newest first by CreatedDate and materialized to an array because duplicate
            // removal walks it by index.
            var locationHistory = _dataStoreWrapper.LocationHistoryDataStore.GetEntireLocationHistoryForAsset(assetIdentifier).OrderByDescending((h) => h.CreatedDate).ToArray();
            // This step returns entries oldest first, so the report lists location changes in
            // chronological order even though the array was sorted newest first.
            var locationHistoryWithoutDuplicates = RemoveConsecutiveDuplicateSystemConnectionEntries(locationHistory);
            var locationHistoryModels = MapEntriesToLocationHistoryModels(locationHistoryWithoutDuplicates);
            return locationHistoryModels.Select((h) => new LocationHistoryReportModel(assetName, h));
            
        }

        /// <summary>
        /// Collapses each run of adjacent similar entries to its oldest member and returns the kept
        /// entries oldest first, the reverse of the input order. Example with input newest first
        /// [E3, E2b, E2a, E1], where only E2a and E2b are similar: E1 is added; E2a differs from E1
        /// and is added; E2b matches E2a and is skipped; E3 differs from E2b and is added. The
        /// result is [E1, E2a, E3].
        /// </summary>
        private IEnumerable<Repository.Location.Model.LocationHistoryEntry> RemoveConsecutiveDuplicateSystemConnectionEntries(
            Repository.Location.Model.LocationHistoryEntry[] locationHistory)
        {
            var reducedLocationHistory = new List<Repository.Location.Model.LocationHistoryEntry>();
            // An empty history returns an empty list, which avoids indexing at Length - 1 = -1.
            if (locationHistory.Length == 0)
            {
                return reducedLocationHistory;
            }
            // The oldest entry has nothing older to match, so it is kept whenever the history is
            // non-empty and starts the result.
            reducedLocationHistory.Add(locationHistory[locationHistory.Length - 1]);
            for (int i = locationHistory.Length - 2; i >= 0; i--)
            {
                var currentIndex = i;
                var previousIndex = (i + 1);

                // Each entry is compared with its immediate older neighbor in the input, not with
                // the last kept entry.
                if (AreSimilar(locationHistory[previousIndex], locationHistory[currentIndex]))
                {
                    continue;
                }
                reducedLocationHistory.Add(locationHistory[currentIndex]);
            }
            return reducedLocationHistory;
        }

        /// <summary>
        /// Returns if the location history entry is identical to the previous entry including state but with the exception of the date
        /// </summary>
        private bool AreSimilar(Repository.Location.Model.LocationHistoryEntry first, Repository.Location.Model.LocationHistoryEntry second)
        {
            // Compares the identifying fields and the presence state by value, with two null
            // strings counting as equal. CreatedDate is not compared, so repeated records of the
            // same state collapse into one.
            return string.Equals(first.AssetIdentifier, second.AssetIdentifier) &&
                   string.Equals(first.MinionId, second.MinionId) &&
                   string.Equals(first.ResourceUri, second.ResourceUri) &&
                   string.Equals(first.SystemName, second.SystemName) &&
                   string.Equals(first.Parent, second.Parent) &&
                   first.SlotNumber == second.SlotNumber &&
                   first.AssetState.AssetPresence.Equals(second.AssetState.AssetPresence) &&
                   SystemsManagementHelper.IsSystemConnected(first.AssetState.SystemConnection) == SystemsManagementHelper.IsSystemConnected(second.AssetState.SystemConnection);
        }

        private IEnumerable<LocationHistoryModel> MapEntriesToLocationHistoryModels(IEnumerable<Repository.Location.Model.LocationHistoryEntry> locationHistoryEntries)
        {
            var locationHistoryMapper = LocationHistoryModel.CreateMapper();
            return locationHistoryEntries.Select(locationHistoryMapper.MapTo);
        }
    }
}
