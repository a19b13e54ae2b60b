using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    /// <summary>
    /// A wrapper of the underlying data store. Provides the necessary interface to interact with the data store.
    /// </summary>
    internal interface IDataStoreWrapper
    {
        /// <summary>
        /// Gets the <see cref="IAssetDataStore" /> associated with this <see cref="IDataStoreWrapper" />.
        /// </summary>
        /// <value>
        /// The <see cref="IAssetDataStore"/> associated with this <see cref="IDataStoreWrapper"/>.
        /// </value>
        IAssetDataStore AssetDataStore { get; }

        /// <summary>
        /// Gets the <see cref="ILocationHistoryDataStore" /> associated with this <see cref="IDataStoreWrapper" />.
        /// </summary>
        /// <value>
        /// The <see cref="ILocationHistoryDataStore" /> associated with this <see cref="IDataStoreWrapper" />.
        /// </value>
        ILocationHistoryDataStore LocationHistoryDataStore { get; }

        /// <summary>
        /// Gets the <see cref="ICalibrationHistoryDataStore" /> associated with this <see cref="IDataStoreWrapper" />.
        /// </summary>
        /// <value>
        /// The <see cref="ICalibrationHistoryDataStore" /> associated with this <see cref="IDataStoreWrapper" />.
        /// </value>
        ICalibrationHistoryDataStore CalibrationHistoryDataStore { get; }
    }
}
