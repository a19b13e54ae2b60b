/*
 * Reads, adds and deletes calibration history entries for assets through an injected data
 * provider, filtering with LINQ expressions on asset identifier and calibration type. Read and
 * insert paths catch certain provider exceptions, hand each to LoggerHelper with the trace logger
 * and a message naming the asset, and then rethrow it. The one exception to this is a
 * duplicate-key failure on insert, which is swallowed. The delete methods have no handlers, so
 * provider exceptions reach the caller unchanged.
 */
using MongoDB.Driver;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration
{
    internal class CalibrationHistoryDataStore : ICalibrationHistoryDataStore
    {
        private readonly IDataProvider<CalibrationHistoryEntry> _provider;
        private readonly ITraceLogger _traceLogger;

        public CalibrationHistoryDataStore(IDataProvider<CalibrationHistoryEntry> provider, ITraceLogger traceLogger)
        {
            _provider = provider;
            _traceLogger = traceLogger;
        }

        public IEnumerable<CalibrationHistoryEntry> GetEntireCalibrationHistoryForAsset(string assetIdentifier, PaginationQuery query)
        {
            // A null query is replaced by PaginationQuery.EmptyQuery, so the paged provider call
            // below is never given a null query.
            if(query == null)
            {
                query = PaginationQuery.EmptyQuery;
            }
            try
            {
                return _provider.Get(
                        CalibrationEntryHavingAssetIdentifier(assetIdentifier),
                        query);
            }
            catch (ArgumentNullException e)
            {
                // An ArgumentNullException from the provider is logged as an invalid query or
                // filter, and a FormatException as a stored document that could not be read into
                // the model; the bare throw rethrows each one with its original stack trace.
                LoggerHelper.HandleInvalidQueryAndFilter(
                    _traceLogger,
                    e,
                    $"Error retrieving calibration history for asset with identifier {assetIdentifier}.");
                throw;
            }
            catch (FormatException e)
            {
                LoggerHelper.HandleBadStoredModel(
                    _traceLogger,
                    e,
                    $"Error retrieving calibration history for asset with identifier {assetIdentifier}.");
                throw;
            }
        }

        private Expression<Func<CalibrationHistoryEntry, bool>> CalibrationEntryHavingAssetIdentifier(string assetIdentifier)
        {
            // The predicate is returned as an expression tree that captures assetIdentifier, so
            // the provider receives a filter it can translate rather than a compiled delegate.
            return entry => entry.AssetIdentifier == assetIdentifier;
        }

        public CalibrationHistoryEntry GetLatestCalibrationEntryForAsset(
            string assetIdentifier,
            CalibrationTypeEntry calibrationType)
        {
            try
            {
                // Only the filter goes to the provider; sorting by CalibrationDate descending and
                // taking the first both run in memory over every matching entry. For entries dated
                // day 3 and day 5, the day 5 entry is returned; if the asset has no entry of that
                // type, the result is null. Unlike the history read, this method does not catch
                // ArgumentNullException.
                return _provider.Get(CalibrationEntryHavingAssetIdentifierAndCalibrationType(assetIdentifier, calibrationType))
                    .OrderByDescending(entry => entry.CalibrationDate).FirstOrDefault();
            }
            catch (FormatException e)
            {
                LoggerHelper.HandleBadStoredModel(
                    _traceLogger,
                    e,
                    $"Error retrieving latest calibration entry for asset with identifier {assetIdentifier}.");
                throw;
            }
        }

        private Expression<Func<CalibrationHistoryEntry, bool>> CalibrationEntryHavingAssetIdentifierAndCalibrationType(string assetIdentifier, CalibrationTypeEntry calibrationType)
        {
            return entry => entry.AssetIdentifier == assetIdentifier && entry.CalibrationType == calibrationType;
        }

        public void Insert(CalibrationHistoryEntry entry)
        {
            // A null entry is ignored without error, and nothing is written.
            if(entry == null)
            {
                return;
            }
            try
            {
                // A duplicate key comes back as ProviderDuplicateKeyException, which is caught
                // below, so repeating the insert of an already stored entry completes without
                // error.
                _provider.Insert(entry);
            }
            catch(FormatException e)
            {
                LoggerHelper.HandleBadStoredModel(
                    _traceLogger,
                    e,
                    $"Error inserting calibration history entry.");
                throw;
            }
            catch (ProviderDuplicateKeyException<CalibrationHistoryEntry>)
            {
                // Suppress duplication exception as an idempotency strategy.
            }
        }

        public void DeleteMultipleCalibrationEntries(IEnumerable<String> ids)
        {
            // The ids sequence is captured by the expression and tested with Contains, so an empty
            // sequence matches nothing and deletes nothing.
            _provider.Delete(entry => ids.Contains(entry.Id));
        }

        public void DeleteCalibrationHistoryForAsset(string assetIdentifier)
        {
            // Wraps the single identifier as a one-element sequence and reuses the multi-asset
            // delete, so both paths apply the same filter.
            DeleteCalibrationHistoryForMultipleAssets(assetIdentifier.ToEnumerable());
        }

        public void DeleteCalibrationHistoryForMultipleAssets(IEnumerable<string> assetIdentifiers)
        {
            // Removes every entry whose AssetIdentifier is in the set, whatever its calibration
            // type; an empty set deletes nothing.
            _provider.Delete(entry => assetIdentifiers.Contains(entry.AssetIdentifier));
        }

    }

}
