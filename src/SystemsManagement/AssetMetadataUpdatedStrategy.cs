/*
 * Applies a metadata broadcast to a stored asset, keeping only the keywords and properties that
 * pass validation. Update finds the asset by minion id and resource URI, splits the broadcast's
 * keywords and properties into valid and invalid sets, and writes the valid ones in a single call
 * to the asset data store. Invalid entries are logged as an error after the update. A
 * FormatException is logged and swallowed, while any other exception is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring.Core;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    internal class AssetMetadataUpdatedStrategy
    {
        private readonly IDataStoreWrapper _dataStoreWrapper;
        private readonly ITraceLogger _traceLogger;

        public AssetMetadataUpdatedStrategy(IDataStoreWrapper dataStoreWrapper, ITraceLogger traceLogger)
        {
            _dataStoreWrapper = dataStoreWrapper;
            _traceLogger = traceLogger;
        }

        public void Update(AssetMetadataUpdatedEventArgs metadataUpdateBroadcast)
        {
            // Start empty so the catch blocks and the logger still have sequences to format when a
            // section is skipped or an exception is thrown before assignment.
            var invalidKeywords = Enumerable.Empty<string>();
            var invalidProperties = Enumerable.Empty<KeyValuePair<string, string>>();

            try
            {
                var asset = GetAssetByMinionIdAndResourceUri(metadataUpdateBroadcast.MinionId, metadataUpdateBroadcast.ResourceUri);

                // An unknown asset is ignored without any log entry.
                if (asset != null)
                {
                    var assetPropertiesToUpdate = new List<KeyValuePair<UpdatableAssetProperty, object>>();

                    if (metadataUpdateBroadcast.Keywords != null)
                    {
                        var validKeywords = GetValidKeywords(metadataUpdateBroadcast.Keywords);
                        // Except is deferred and has set semantics, so a repeated invalid keyword
                        // is reported once, and validation runs again each time this sequence is
                        // enumerated.
                        invalidKeywords = metadataUpdateBroadcast.Keywords.Except(validKeywords);
                        UpdatableAssetPropertyHelper.AddUpdate(assetPropertiesToUpdate, UpdatableAssetProperty.Keywords, validKeywords);
                    }

                    if (metadataUpdateBroadcast.Properties != null)
                    {
                        var validProperties = GetValidProperties(metadataUpdateBroadcast.Properties);
                        // Pairs are compared by both key and value, so any pair that failed
                        // validation is left here.
                        invalidProperties = metadataUpdateBroadcast.Properties.Except(validProperties);
                        UpdatableAssetPropertyHelper.AddUpdate(assetPropertiesToUpdate, UpdatableAssetProperty.Properties, validProperties);
                    }
                    
                    // The data store is called only when at least one update was collected.
                    if (assetPropertiesToUpdate.Any())
                    {
                        _dataStoreWrapper.AssetDataStore.UpdateAssetProperties(asset.AssetIdentifier, assetPropertiesToUpdate);
                    }

                    LogInvalidMetadata(invalidKeywords, invalidProperties);
                }
            }
            catch (FormatException ex)
            {
                LoggerHelper.LogExceptionWithMessage(_traceLogger, ex, FormatInvalidMetadataLogMessage(invalidKeywords, invalidProperties));
            }
            catch (Exception ex)
            {
                LoggerHelper.LogExceptionWithMessage(_traceLogger, ex, FormatInvalidMetadataLogMessage(invalidKeywords, invalidProperties));
                throw;
            }
        }

        private AssetEntry GetAssetByMinionIdAndResourceUri(string minionId, string resourceUri)
        {
            var specifications = new List<Specification<AssetEntry>>()
            {
                new AssetWithMinionIdSpecification(minionId, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.QueryOperator.Equals),
                new AssetWithResourceUriSpecification(resourceUri)
            };

            // Both specifications are passed to one query with an empty pagination query; the
            // first match is used, or null when nothing matches.
            return _dataStoreWrapper.AssetDataStore.GetAssets(specifications, PaginationQuery.EmptyQuery).FirstOrDefault();
        }

        private IEnumerable<string> GetValidKeywords(IEnumerable<string> keywords)
        {   
            return keywords.Where(ValidationUtilities.IsKeywordValid);
        }
        
        /// <summary>
        /// ToDictionary cannot meet a duplicate key here, because the source dictionary already has
        /// unique keys.
        /// </summary>
        private IDictionary<string, string> GetValidProperties(IDictionary<string, string> properties)
        {
            return properties.Where(ValidationUtilities.IsMetadataPropertyValid).ToDictionary(prop => prop.Key, prop => prop.Value);
        }

        private void LogInvalidMetadata(IEnumerable<string> invalidKeywords, IEnumerable<KeyValuePair<string, string>> invalidProperties)
        {
            // Logs only when something was rejected, so a fully valid broadcast leaves no error
            // entry.
            if (invalidKeywords.Any() || invalidProperties.Any())
            {
                _traceLogger.Error(FormatInvalidMetadataLogMessage(invalidKeywords, invalidProperties));
            }
        }

        private string FormatInvalidMetadataLogMessage(IEnumerable<string> invalidKeywords, IEnumerable<KeyValuePair<string, string>> invalidProperties)
        {
            var keywords = FormatKeywordsForLogging(invalidKeywords);
            var properties = FormatPropertiesForLogging(invalidProperties);

            // For example, invalid keywords "x" and "y" and an invalid property k=v give "Invalid
            // Metadata: keywords: x,y, properties: k : v".
            return $"Invalid Metadata: keywords: {keywords}, properties: {properties}";
        }

        private string FormatKeywordsForLogging(IEnumerable<string> invalidKeywords)
        {
            return string.Join(",", invalidKeywords);
        }

        private string FormatPropertiesForLogging(IEnumerable<KeyValuePair<string, string>> invalidProperties)
        {
            // Each pair is written as "key : value", and the pairs are joined with commas and no
            // spaces.
            return string.Join(",", invalidProperties.Select(p => $"{p.Key} : {p.Value}"));
        }
    }
}
