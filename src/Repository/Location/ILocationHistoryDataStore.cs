using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location
{
    /// <summary>
    /// Represents a Location History Data Store
    /// </summary>
    internal interface ILocationHistoryDataStore
    {
        /// <summary>
        /// Returns the identifiers of all assets whose location history ties them to the given
        /// minion.
        /// </summary>
        IEnumerable<string> GetIdentifiersForAllAssetsInMinion(string minionId);

        /// <summary>
        /// Gets the last location for an asset.
        /// </summary>
        /// <param name="assetIdentifier">The unique identifier for the asset.</param>
        /// <returns>A<see cref="LocationHistoryEntry"/> with the location information.
        /// Returns null if location does not exist.</returns>
        LocationHistoryEntry GetLatestLocationForAsset(string assetIdentifier);

        /// <summary>
        /// Gets entire location history for an asset.
        /// </summary>
        /// <param name="assetIdentifier">The unique identifier for the asset.</param>
        /// <returns>The list of <see cref="LocationHistoryEntry"/>s for an asset.</returns>
        IEnumerable<LocationHistoryEntry> GetEntireLocationHistoryForAsset(string assetIdentifier);
        
        /// <summary>
        /// Gets the different locations for an asset, between the <paramref name="start"/> and <paramref name="end"/> dates.
        /// </summary>
        /// <param name="assetIdentifier">The unique identifier for the asset.</param>
        /// <param name="start">Starting date and time.</param>
        /// <param name="end">Ending date and time.</param>
        /// <returns>A list of <see cref="LocationHistoryEntry"/>s.</returns>
        IEnumerable<LocationHistoryEntry> GetLocationHistoryForAssetInsideInterval(string assetIdentifier, DateTime start, DateTime end);

        /// <summary>
        /// Gets an <see cref="LocationHistoryEntry"/> for an asset for a specified <paramref name="date"/>.
        /// </summary>
        /// <param name="assetIdentifier">The unique identifier for the asset.</param>
        /// <param name="date">The DateTime used to get the Location.</param>
        /// <returns>A <see cref="LocationHistoryEntry"/> with the location for the specified date.
        /// Returns null if location does not exist.</returns>
        LocationHistoryEntry GetAssetLocationAtDate(string assetIdentifier, DateTime date);

        /// <summary>
        /// Inserts a new <paramref name="entry"/> in the location history of the asset. If an entry with
        /// the specified id exists, it will be ignored.
        /// </summary>
        /// <param name="entry">The connection history information.</param>
        void Insert(LocationHistoryEntry entry);

        /// <summary>
        /// Deletes all the location history records for the specified <paramref name="assetIdentifier"/>.
        /// </summary>
        /// <param name="assetIdentifier">The asset id for which the location history should be deleted.</param>
        void DeleteLocationHistoryForAsset(string assetIdentifier);

        /// <summary>
        /// Deletes all connection history records for multiple identifiers from the store.
        /// </summary>
        /// <remarks>
        /// If none asset identifiers are found in the store then no operation is performed.
        /// If only part of the identifiers can be found in the store, those location histories
        /// are removed.
        /// </remarks>
        /// <param name="assetIdentifiers">Collection of unique asset identifiers for which location histories should be removed.</param>
        void DeleteLocationHistoryForMultipleAssets(IEnumerable<string> assetIdentifiers);
    }
}
