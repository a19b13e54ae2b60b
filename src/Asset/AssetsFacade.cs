/*
 * Serves asset reads, counts, bulk deletes and metadata updates over the data store wrapper.
 * Stored AssetEntry records become AssetModel objects through a mapper built with the policy's
 * approaching-calibration-due day count. Every public method logs an unexpected exception with an
 * operation-specific error code and rethrows it as an OperationException carrying that code;
 * GetAssetByIdentifier and UpdateMetadataForAsset let an OperationException pass through
 * unchanged. A metadata update looks up the asset, splits the requested keywords and properties
 * into valid updates and invalid items, and hands the valid set to the metadata synchronizer. It
 * writes to the asset store itself only when the synchronizer reports NotSystemController, and it
 * returns the invalid items as an ErrorModel with one inner error each, or null when there are
 * none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.Policies;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Errors;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.Shared.Helper;
using AssetModel = NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model.AssetModel;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Asset
{
    internal class AssetsFacade : IAssetsFacade
    {
        /// <summary>
        /// Receives the valid keyword and property sets in UpdateMetadataForAsset; the status it
        /// returns decides whether the asset store is also written here.
        /// </summary>
        private readonly IMetadataSynchronizer _metadataSynchronizer;
        /// <summary>
        /// Turns a QueryAssetsFilter into the specifications that the asset store applies along
        /// with paging.
        /// </summary>
        private readonly ISpecificationFactory<AssetEntry, QueryAssetsFilter> _assetsFilterSpecificationFactory;
        /// <summary>
        /// Gives access to the asset, calibration history and location history stores used below.
        /// </summary>
        private readonly IDataStoreWrapper _dataStoreWrapper;
        /// <summary>
        /// Supplies the approaching-calibration-due day count that each asset mapper is built with.
        /// </summary>
        private readonly IServicePolicyFacade _servicePolicyFacade;
        private readonly ITraceLogger _traceLogger;

        public AssetsFacade(IMetadataSynchronizer metadataSynchronizer,
            IDataStoreWrapper dataStoreWrapper,
            IServicePolicyFacade servicePolicyFacade,
            ISpecificationFactory<AssetEntry, QueryAssetsFilter> assetsFilterSpecificationFactory,
            ITraceLogger traceLogger)
        {
            _metadataSynchronizer = metadataSynchronizer;
            _dataStoreWrapper = dataStoreWrapper;
            _servicePolicyFacade = servicePolicyFacade;
            _assetsFilterSpecificationFactory = assetsFilterSpecificationFactory;
            _traceLogger = traceLogger;
        }

        /// <summary>
        /// Null or empty identifiers return every stored asset, otherwise only the listed ones:
        /// null and [] both fall to GetAll, while ["a"] queries just that identifier.
        /// </summary>
        public IEnumerable<AssetModel> GetAssets(IEnumerable<string> assetIdentifiers)
        {
            try
            {
                var assetEntries = assetIdentifiers?.Any() == true
                    ? _dataStoreWrapper.AssetDataStore.GetByIdentifiers(assetIdentifiers)
                    : _dataStoreWrapper.AssetDataStore.GetAll();

                return MapEntriesToAssetModels(assetEntries);
            }
            catch (Exception exception)
            {
                var error = AssetPerformanceManagementServiceErrorCodes.GetAssetsFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, error);
                throw new OperationException(error);
            }
        }

        private IEnumerable<AssetModel> MapEntriesToAssetModels(IEnumerable<AssetEntry> assetEntries)
        {
            var assetMapper = GetAssetMapper();
            // Select is deferred, so MapTo runs for each entry only when the returned sequence is
            // enumerated, which can be after the calling method's try block has exited.
            return assetEntries.Select(asset => { return assetMapper.MapTo(asset); });
        }

        private IModelMapper<AssetEntry, AssetModel> GetAssetMapper()
        {
            // The day count is read from the policy facade on every call rather than held in a
            // field, so each read maps with the value current at that moment.
            return AssetModel.CreateMapper(_servicePolicyFacade.GetDaysForApproachingCalibrationDueDate());
        }

        /// <summary>
        /// Applies no filter, only the paging in query, by passing the match-everything
        /// specification as the single filter.
        /// </summary>
        public IEnumerable<AssetModel> GetAssets(PaginationQuery query)
        {
            try
            {
                return GetPagedAssetsWithFilter(Specification<AssetEntry>.All.ToEnumerable(), query);
            }
            catch (Exception exception)
            {
                var error = AssetPerformanceManagementServiceErrorCodes.GetAssetsFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, error);
                throw new OperationException(error);
            }
        }

        /// <summary>
        /// Shared by both paged overloads: the store applies the specifications and paging, and the
        /// entries are then mapped the same way as in the unpaged path.
        /// </summary>
        private IEnumerable<AssetModel> GetPagedAssetsWithFilter(IEnumerable<Specification<AssetEntry>> assetsFilterSpecifications, PaginationQuery query)
        {
            var assets = _dataStoreWrapper.AssetDataStore.GetAssets(assetsFilterSpecifications, query);
            return MapEntriesToAssetModels(assets);
        }

        /// <summary>
        /// The factory converts the filter into specifications; an exception from it or from the
        /// store is reported as GetAssetsFailed.
        /// </summary>
        public IEnumerable<AssetModel> GetAssets(QueryAssetsFilter filter, PaginationQuery query)
        {
            try
            {
                var filterSpecifications = _assetsFilterSpecificationFactory.CreateSpecifications(filter);
                return GetPagedAssetsWithFilter(filterSpecifications, query);
            }
            catch (Exception exception)
            {
                var error = AssetPerformanceManagementServiceErrorCodes.GetAssetsFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, error);
                throw new OperationException(error);
            }
        }

        public AssetsCount GetAssetsCount()
        {
            try
            {
                var total = _dataStoreWrapper.AssetDataStore.GetAssetsCount();
                var active = _dataStoreWrapper.AssetDataStore.GetActiveAssetsCount();
                // The inactive count is derived rather than queried: a total of 10 with 7 active
                // gives notActive 3. The two counts come from separate store calls.
                var notActive = total - active;

                return new AssetsCount(active, notActive, total);
            }
            catch (Exception exception)
            {
                var error = AssetPerformanceManagementServiceErrorCodes.GetAssetsCountFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, error);
                throw new OperationException(error);
            }
        }

        /// <summary>
        /// Calibration and location histories for the assets are removed before the assets
        /// themselves. If a step throws, the later deletions do not run, this method does not
        /// revert the earlier ones, and the failure surfaces as DeleteAssetsFailed.
        /// </summary>
        public void DeleteMultipleAssets(IEnumerable<string> assetIdentifiers)
        {
            try
            {
                _dataStoreWrapper.CalibrationHistoryDataStore.DeleteCalibrationHistoryForMultipleAssets(assetIdentifiers);
                _dataStoreWrapper.LocationHistoryDataStore.DeleteLocationHistoryForMultipleAssets(assetIdentifiers);
                _dataStoreWrapper.AssetDataStore.DeleteAssetsWithIdentifiers(assetIdentifiers);
            }
            catch (Exception exception)
            {
                var error = AssetPerformanceManagementServiceErrorCodes.DeleteAssetsFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, error);
                throw new OperationException(error);
            }
        }

        public AssetModel GetAssetByIdentifier(string assetIdentifier)
        {
            try
            {
                var asset = _dataStoreWrapper.AssetDataStore.GetByIdentifier(assetIdentifier);
                // A missing asset yields null rather than an exception; UpdateMetadataForAsset
                // turns that null into its own not-found error.
                if (asset == null)
                {
                    return null;
                }

                return GetAssetMapper().MapTo(asset);
            }
            catch (OperationException)
            {
                throw;
            }
            catch (Exception exception)
            {
                var error = AssetPerformanceManagementServiceErrorCodes.GetAssetByIdentifierFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, error);
                throw new OperationException(error);
            }
        }

        /// <summary>
        /// Returns null when nothing was invalid, or an ErrorModel listing the rejected keywords
        /// and properties while the valid ones still go through. Null keywords or properties leave
        /// that part alone, and an empty collection is still sent as an update.
        /// </summary>
        public ErrorModel UpdateMetadataForAsset(string assetIdentifier, IEnumerable<string> keywords, IDictionary<string, string> properties)
        {
            try
            {
                var asset = GetAssetByIdentifier(assetIdentifier);
                // The not-found error is raised inside the try, but it passes through the
                // OperationException catch unchanged.
                if (asset == null)
                {
                    ErrorCode assetNotFoundError = AssetPerformanceManagementServiceErrorCodes.NonExistingAssetWithIdentifier;
                    LoggerHelper.LogErrorCode(_traceLogger, assetNotFoundError);
                    throw new OperationException(assetNotFoundError);
                }

                var updatedMetadata = new List<KeyValuePair<UpdatableAssetProperty, object>>();

                // After these two calls, updatedMetadata holds an entry for keywords and/or
                // properties only where something valid, or an explicit empty collection, was
                // supplied.
                var invalidKeywords = AddUpdateForValidKeywords(keywords, updatedMetadata);
                var invalidProperties = AddUpdateForValidProperties(properties, updatedMetadata).ToDictionary(prop => prop.Key, prop => prop.Value);

                // Rejects the request outright only when keywords and properties were both
                // supplied non-empty and every item in each is invalid. If only one side was
                // supplied and all of it is invalid, the method continues and returns those items
                // in the ErrorModel.
                if (IsAllMetadataInvalid(keywords, invalidKeywords, properties, invalidProperties))
                {
                    var invalidMetadataError = AssetPerformanceManagementServiceErrorCodes.InvalidMetadataInUpdateMetadataRequest;
                    LoggerHelper.LogErrorCode(_traceLogger, invalidMetadataError);
                    throw new OperationException(invalidMetadataError);
                }

                // When there is nothing valid to apply, for example keywords ["x"] with "x"
                // invalid and properties null, the synchronizer and store are skipped and the
                // method goes straight to reporting the invalid items.
                if (updatedMetadata.Any())
                {
                    var keywordsToSynchronize = GetValidKeywordsToSynchronize(asset, keywords, invalidKeywords);
                    var propertiesToSynchronize = GetValidPropertiesToSynchronize(asset, properties, invalidProperties);
                    var metadataSynchronizationResult = _metadataSynchronizer.SynchronizeAssetMetadata(asset, keywordsToSynchronize, propertiesToSynchronize);

                    // Only NotSystemController writes updatedMetadata to the asset store here.
                    // SystemControllerWithValidMetadata leaves the store untouched, and a status
                    // not listed falls through to the normal return.
                    switch (metadataSynchronizationResult.UpdateMetadataStatus)
                    {
                        case UpdateMetadataStatus.SystemControllerWithValidMetadata:
                            break;
                        case UpdateMetadataStatus.InvalidMetadataInRequest:
                            // Returns the local invalid items merged with those the synchronizer
                            // rejected, without writing the store.
                            return HandleInvalidMetadataResult(assetIdentifier, invalidKeywords, invalidProperties, metadataSynchronizationResult);
                        case UpdateMetadataStatus.NotSystemController:
                            _dataStoreWrapper.AssetDataStore.UpdateAssetProperties(assetIdentifier, updatedMetadata);
                            break;
                        case UpdateMetadataStatus.UnexpectedError:
                            var operationFailedError = AssetPerformanceManagementServiceErrorCodes.UpdateMetadataForAssetFailed;
                            LoggerHelper.LogErrorCode(_traceLogger, operationFailedError);
                            throw new OperationException(operationFailedError);
                    }
                }

                return BuildErrorModelForInvalidMetadata(assetIdentifier, invalidKeywords, invalidProperties);
            }
            catch (OperationException)
            {
                throw;
            }
            catch (Exception exception)
            {
                ErrorCode error = AssetPerformanceManagementServiceErrorCodes.UpdateMetadataForAssetFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, error);
                throw new OperationException(error);
            }
        }

        /// <summary>
        /// Example: the request ["a","x","a"] with "x" invalid gives ["a"]; the request ["x"] alone
        /// gives the asset's current keywords; an empty request list stays empty.
        /// </summary>
        private static IEnumerable<string> GetValidKeywordsToSynchronize(AssetModel asset, IEnumerable<string> keywords, IEnumerable<string> invalidKeywords)
        {
            // Null means keywords were not part of the request, and a non-empty list without a
            // valid keyword changes none, so the asset's existing keywords are used then. Except
            // also drops duplicates.
            var validKeywords = keywords?.Except(invalidKeywords);
            return validKeywords != null && (validKeywords.Any() || !keywords.Any()) ? validKeywords : asset.Keywords;
        }

        /// <summary>
        /// Except compares whole key-value pairs. For example, {a:1, b:2} with b:2 invalid gives
        /// {a:1}, while {b:2} alone falls back to the asset's current properties.
        /// </summary>
        private static IDictionary<string, string> GetValidPropertiesToSynchronize(AssetModel asset, IDictionary<string, string> properties, Dictionary<string, string> invalidProperties)
        {
            // Null means properties were not part of the request, and a non-empty dictionary
            // without a valid property changes none, so the asset's existing properties are kept
            // then.
            var validProperties = properties?.Except(invalidProperties).ToDictionary(prop => prop.Key, prop => prop.Value);
            return validProperties != null && (validProperties.Any() || !properties.Any()) ? validProperties : asset.Properties;
        }

        /// <summary>
        /// Union merges the two keyword lists without repeats, and the two sets of property pairs
        /// are combined into one dictionary before the error model is built.
        /// </summary>
        private ErrorModel HandleInvalidMetadataResult(string assetIdentifier, IEnumerable<string> invalidKeywords, Dictionary<string, string> invalidProperties, SystemsManagementUpdateMetadataResponse metadataSynchronizationResult)
        {
            invalidKeywords = invalidKeywords.Union(metadataSynchronizationResult.InvalidKeywords);
            invalidProperties = invalidProperties.Concat(metadataSynchronizationResult.InvalidProperties).ToDictionary(prop => prop.Key, prop => prop.Value);
            return BuildErrorModelForInvalidMetadata(assetIdentifier, invalidKeywords, invalidProperties);
        }

        /// <summary>
        /// Returns the invalid keywords with repeats removed by Except. For example, if only "x"
        /// fails IsKeywordValid, ["a","x","x"] adds an update with ["a"] and returns ["x"]; if
        /// every keyword is invalid, no keyword update is added.
        /// </summary>
        private IEnumerable<string> AddUpdateForValidKeywords(IEnumerable<string> keywords, IList<KeyValuePair<UpdatableAssetProperty, object>> updatedMetadata)
        {
            // Null means keywords were not sent, so no update is added and nothing is invalid.
            if (keywords == null)
            {
                return Enumerable.Empty<string>();
            }

            // An empty list is recorded as an update just as it is.
            if (!keywords.Any())
            {
                UpdatableAssetPropertyHelper.AddUpdate(updatedMetadata, UpdatableAssetProperty.Keywords, keywords);
                return Enumerable.Empty<string>();
            }

            // validKeywords is a lazy Where, so IsKeywordValid runs again each time it or the
            // returned Except is enumerated.
            var validKeywords = GetValidKeywords(keywords);
            if (validKeywords.Any())
            {
                UpdatableAssetPropertyHelper.AddUpdate(updatedMetadata, UpdatableAssetProperty.Keywords, validKeywords);
            }

            return keywords.Except(validKeywords);
        }

        private IEnumerable<string> GetValidKeywords(IEnumerable<string> keywords)
        {
            return keywords.Where(ValidationUtilities.IsKeywordValid);
        }

        /// <summary>
        /// Covers the same three cases as keywords: null adds nothing, an empty dictionary is
        /// recorded as an update, and otherwise the valid pairs are added and the rejected pairs
        /// are returned.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> AddUpdateForValidProperties(IDictionary<string, string> properties, IList<KeyValuePair<UpdatableAssetProperty, object>> updatedMetadata)
        {
            if (properties == null)
            {
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }

            if (!properties.Any())
            {
                UpdatableAssetPropertyHelper.AddUpdate(updatedMetadata, UpdatableAssetProperty.Properties, properties);
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }

            var validProperties = GetValidProperties(properties);
            if (validProperties.Any())
            {
                UpdatableAssetPropertyHelper.AddUpdate(updatedMetadata, UpdatableAssetProperty.Properties, validProperties);
            }

            return properties.Except(validProperties);
        }

        private IDictionary<string, string> GetValidProperties(IDictionary<string, string> properties)
        {
            // The source keys are already unique, so ToDictionary here never sees a repeated key.
            return properties.Where(ValidationUtilities.IsMetadataPropertyValid)
                .ToDictionary(prop => prop.Key, prop => prop.Value);
        }

        /// <summary>
        /// Distinct is needed because invalidKeywords comes from Except and has no repeats:
        /// ["x","x"] with both invalid gives 1 == 1, so true. A null or empty side leaves its flag
        /// false, so the result is true only when both sides were sent and both are entirely
        /// invalid.
        /// </summary>
        private bool IsAllMetadataInvalid(IEnumerable<string> keywords, IEnumerable<string> invalidKeywords, IDictionary<string, string> properties, IDictionary<string, string> invalidProperties)
        {
            bool onlyInvalidKeywords = false;
            if (keywords != null && keywords.Any())
            {
                onlyInvalidKeywords = keywords.Distinct().Count() == invalidKeywords.Count();
            }

            bool onlyInvalidProperties = false;
            if ((properties != null) && (properties.Count > 0))
            {
                onlyInvalidProperties = properties.Distinct().Count() == invalidProperties.Count();
            }

            return onlyInvalidKeywords && onlyInvalidProperties;
        }

        /// <summary>
        /// Builds one inner error per invalid keyword and per invalid property, each tagged with
        /// the asset identifier and "AssetEntry". With none it returns null, which
        /// UpdateMetadataForAsset passes back as its success result.
        /// </summary>
        private ErrorModel BuildErrorModelForInvalidMetadata(string assetIdentifier, IEnumerable<string> invalidKeywords, IDictionary<string, string> invalidProperties)
        {
            var synchronizationError = new ErrorModel(SkylineErrorCodes.OneOrMoreErrorsOccurred);
            foreach (var keyword in invalidKeywords)
            {
                synchronizationError.AddInnerError(new ErrorModel(AssetPerformanceManagementServiceErrorCodes.InvalidKeywordInUpdateMetadataRequest, assetIdentifier, "AssetEntry", new List<string>() { keyword }));
            }
            foreach (var property in invalidProperties)
            {
                synchronizationError.AddInnerError(new ErrorModel(AssetPerformanceManagementServiceErrorCodes.InvalidPropertyInUpdateMetadataRequest, assetIdentifier, "AssetEntry", new List<string>() { FormatMetadataPropertyAsString(property) }));
            }

            if (!synchronizationError.InnerErrors.Any())
            {
                return null;
            }

            return synchronizationError;
        }

        private string FormatMetadataPropertyAsString(KeyValuePair<string, string> property)
        {
            // Example: key color with value red yields { "color" : "red" }.
            return "{ \"" + property.Key + "\" : \"" + property.Value + "\" }";
        }
    }
}
