/*
 * Bundles the asset, location history and calibration history data stores into one shared exported
 * object. Its three properties are set once in the constructor and never change.
 */
#region Using Directives

using System.ComponentModel.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location;

#endregion Using Directives

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IDataStoreWrapper))]
    internal class DataStoreWrapper : IDataStoreWrapper
    {
        /// <summary>
        /// Keeps the stores exactly as passed. No null checks are made, so a null store shows up
        /// only when a caller uses its property.
        /// </summary>
        public DataStoreWrapper(
            IAssetDataStore assetDataStore,
            ILocationHistoryDataStore locationDataStore,
            ICalibrationHistoryDataStore calibrationDataStore)
        {
            AssetDataStore = assetDataStore;
            LocationHistoryDataStore = locationDataStore;
            CalibrationHistoryDataStore = calibrationDataStore;
        }

        public IAssetDataStore AssetDataStore { get; }
        public ILocationHistoryDataStore LocationHistoryDataStore { get; }
        public ICalibrationHistoryDataStore CalibrationHistoryDataStore { get; }
    }
}
