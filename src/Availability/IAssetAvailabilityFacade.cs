using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Availability
{
    /// <summary>
    /// Defines how an instance of the AssetAvailabilityFacade interface should implement methods to get the probe status and
    /// the box lights status of an asset from the calculator plugin.
    /// </summary>
    internal interface IAssetAvailabilityFacade
    {
        /// <summary>
        /// Gets the asset availability for intervals for a given list of intervals
        /// with their respective names.
        /// </summary>
        /// <param name="assetIdentifier">the asset identifier string</param>
        /// <param name="granularIntervals">the list of intervals with their respective names</param>
        /// <returns>The list of intervals with their respective names and availability data.
        /// For any intervals not calculated, data still comes back with their name and no availability.</returns>
        IEnumerable<AssetAvailabilityModel> GetAssetAvailabilityForIntervals(string assetIdentifier, GranularInterval granularIntervals);

        /// <summary>
        /// Gets the ActiveTime, LastMaxStatus, and LastPresentStatus for each of the requested intervals for the given assets.
        /// This is currently only used for Safety Manager Robots.
        /// </summary>
        /// <param name="assetIdentifiers">For each asset identifier get an AssetWithAvailabilityData result.
        /// Missing nested properties are Day when AssetLastMaxStatus or AssetLastPresentStatus are null.</param>
        /// <param name="granularIntervals">The intervals we wish to retrieve the metrics for.
        /// If there aren't any intervals requested we will me retrieving nothing.</param>
        PartialResultModel<IEnumerable<AssetWithAvailabilityDataModel>> GetAvailabilityForAssetsInInterval(IEnumerable<string> assetIdentifiers, GranularInterval granularIntervals);
    }
}
