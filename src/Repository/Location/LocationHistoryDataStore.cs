/*
 * Answers location-history queries over the entries held by an injected data provider, ordering
 * each asset's entries with LocationHistoryEntryComparer so that the greatest entry by that
 * comparer counts as the latest. Per-asset queries pass an expression predicate to the provider
 * and sort the results in memory, while the minion query reads everything and groups it by asset.
 * Every read and the insert log a FormatException through HandleBadStoredModel and then rethrow it
 * unchanged, so callers still see the failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NationalInstruments.Skyline.Shared.Helper;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location
{
    internal class LocationHistoryDataStore : ILocationHistoryDataStore
    {
        private readonly IDataProvider<LocationHistoryEntry> _provider;
        private readonly ITraceLogger _traceLogger;
        /// <summary>
        /// One comparer instance is shared by all queries, so every method agrees on which entry is
        /// the latest or the earliest.
        /// </summary>
        private readonly LocationHistoryEntryComparer _locationHistoryEntryComparer = new LocationHistoryEntryComparer(); 

        public LocationHistoryDataStore(IDataProvider<LocationHistoryEntry> provider, ITraceLogger traceLogger)
        {
            _provider = provider;
            _traceLogger = traceLogger;
        }

        public IEnumerable<string> GetIdentifiersForAllAssetsInMinion(string minionId)
        {
            try
            {
                // An asset is reported only when its latest entry names this minion; an asset that
                // was once on the minion but has since moved elsewhere is left out.
                return _provider.GetAll()
                    .GroupBy(entry => entry.AssetIdentifier)
                    .Select(GetLatestLocationFromGroup)
                    .Where(location => location != null && location.MinionId == minionId)
                    .Select(location => location.AssetIdentifier);
            }
            catch (FormatException fe)
            {
                HandleBadStoredModel(fe);
                throw;
            }
        }

        private LocationHistoryEntry GetLatestLocationFromGroup(IGrouping<string, LocationHistoryEntry> locationGroup)
        {
            // Sorting descending and taking the first entry yields the maximum under the comparer.
            return locationGroup.OrderByDescending(location => location, _locationHistoryEntryComparer).FirstOrDefault();
        }

        private void HandleBadStoredModel(FormatException fe)
        {
            _traceLogger.Error("Error retrieving location data, bad stored database structure. Consider clearing the database. " + fe.Message);
        }

        public LocationHistoryEntry GetLatestLocationForAsset(string assetIdentifier)
        { 
            try
            {
                return _provider.Get(IsLocationForAssetWithIdentifier(assetIdentifier)).OrderByDescending((entry) => entry, _locationHistoryEntryComparer).FirstOrDefault();
            }
            catch (FormatException fe)
            {
                HandleBadStoredModel(fe);
                throw;
            }
        }

        /// <summary>
        /// Returning an Expression rather than a compiled delegate gives the provider the predicate
        /// as an expression tree that it can examine, not only invoke.
        /// </summary>
        private Expression<Func<LocationHistoryEntry, bool>> IsLocationForAssetWithIdentifier(string identifier)
        {
            return (entry) => entry.AssetIdentifier == identifier;
        }

        public IEnumerable<LocationHistoryEntry> GetEntireLocationHistoryForAsset(string assetIdentifier)
        {
            try
            {
                return _provider.Get(IsLocationForAssetWithIdentifier(assetIdentifier)).OrderBy((entry) => entry, _locationHistoryEntryComparer);
            }
            catch (FormatException fe)
            {
                HandleBadStoredModel(fe);
                throw;
            }
        }

        public IEnumerable<LocationHistoryEntry> GetLocationHistoryForAssetInsideInterval(string assetIdentifier, DateTime start, DateTime end)
        {
            try
            {
                return _provider.Get(IsLocationWithinSpecifiedInterval(assetIdentifier, start, end)).OrderBy((entry) => entry, _locationHistoryEntryComparer);
            }
            catch (FormatException fe)
            {
                HandleBadStoredModel(fe);
                throw;
            }
        }

        private Expression<Func<LocationHistoryEntry, bool>> IsLocationWithinSpecifiedInterval(string identifier, DateTime start, DateTime end)
        {
            // Start is inclusive and end is exclusive: with start 10:00 and end 11:00, an entry
            // created at 10:00 is returned and one created at 11:00 is not, so adjacent intervals
            // never share an entry.
            return (entry) => entry.AssetIdentifier == identifier && entry.CreatedDate >= start && entry.CreatedDate < end;
        }

        public LocationHistoryEntry GetAssetLocationAtDate(string assetIdentifier, DateTime date)
        {
            try
            {
                // Walks the entries from latest to earliest and returns the first one created
                // strictly before the date, or null when the asset has no such entry.
                return _provider.Get(IsLocationForAssetWithIdentifier(assetIdentifier)).OrderByDescending((entry) => entry, _locationHistoryEntryComparer).FirstOrDefault((entry) => entry.CreatedDate < date);
            }
            catch (FormatException fe)
            {
                HandleBadStoredModel(fe);
                throw;
            }
        }

        public void Insert(LocationHistoryEntry entry)
        {
            try
            {
                // Only the most recent stored entry is checked, so returning to an earlier
                // location is still recorded; just an immediate repeat of the latest entry is
                // skipped.
                var latestStoredEntry = _provider.Get(IsLocationForAssetWithIdentifier(entry.AssetIdentifier)).OrderByDescending((e) => e, _locationHistoryEntryComparer).FirstOrDefault();

                // Duplicated location stores are not allowed
                if (!entry.Equals(latestStoredEntry))
                {
                    _provider.Insert(entry);
                }
            }
            catch (FormatException fe)
            {
                HandleBadStoredModel(fe);
                throw;
            }
        }

        public void DeleteLocationHistoryForAsset(string assetIdentifier)
        {
            DeleteLocationHistoryForMultipleAssets(assetIdentifier.ToEnumerable());
        }

        public void DeleteLocationHistoryForMultipleAssets(IEnumerable<string> assetIdentifiers)
        {
            // Matches entries whose identifier is in the given sequence; an empty sequence matches
            // none.
            _provider.Delete(entry => assetIdentifiers.Contains(entry.AssetIdentifier));
        }
    }
}
