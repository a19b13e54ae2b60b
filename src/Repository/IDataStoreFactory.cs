using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    /// <summary>
    /// The Data Store Factory for the Asset Performance Management data.
    /// </summary>
    internal interface IDataStoreFactory
    {
        /// <summary>
        /// Gets or creates the Service Policy Data Store.
        /// </summary>
        /// <param name="serviceSettings">The Service Settings.</param>
        /// <param name="traceLogger">The TraceLogger.</param>
        /// <returns>A <see cref="IServicePolicyDataStore"/> with the necessary information to reach the required data.</returns>
        IServicePolicyDataStore GetOrCreateServicePolicyDataStore(IServiceSettings serviceSettings, ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the Asset Data Store.
        /// </summary>
        /// <param name="serviceSettings">The Service Settings.</param>
        /// <param name="traceLogger">The TraceLogger.</param>
        /// <returns>A <see cref="IAssetDataStore"/> with the necessary information to reach the required data.</returns>
        IAssetDataStore GetOrCreateAssetDataStore(IServiceSettings serviceSettings, ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the Location History Data Store.
        /// </summary>
        /// <param name="serviceSettings">The Service Settings.</param>
        /// <param name="traceLogger">The TraceLogger.</param>
        /// <returns>A <see cref="ILocationHistoryDataStore"/> with the necessary information to reach the required data.</returns>
        ILocationHistoryDataStore GetOrCreateLocationHistoryDataStore(IServiceSettings serviceSettings, ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the Calibration History Data Store.
        /// </summary>
        /// <param name="serviceSettings">The Service Settings.</param>
        /// <param name="traceLogger">The TraceLogger.</param>
        /// <returns>A <see cref="ICalibrationHistoryDataStore"/> with the necessary information to reach the required data.</returns>
        ICalibrationHistoryDataStore GetOrCreateCalibrationHistoryDataStore(IServiceSettings serviceSettings, ITraceLogger traceLogger);
    }
}
