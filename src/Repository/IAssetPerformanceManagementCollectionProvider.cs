using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    /// <summary>
    /// Classes that implement this interface should provide the collection names that are used by the application to store the information
    /// specified by the method's name.
    /// </summary>
    internal interface IAssetPerformanceManagementCollectionProvider
    {
        /// <summary>
        /// Gets the name of the assets collection.
        /// </summary>
        /// <returns>The name of the assets collection.</returns>
        string GetAssetCollectionName();

        /// <summary>
        /// Gets the name of the location collection.
        /// </summary>
        /// <returns>The name of the location collection.</returns>
        string GetLocationCollectionName();

        /// <summary>
        /// Gets the name of the calibration collection.
        /// </summary>
        /// <returns>The name of the calibration collection.</returns>
        string GetCalibrationCollectionName();

        /// <summary>
        /// Gets the name of the service policy collection.
        /// </summary>
        /// <returns>The name of the service policy collection.</returns>
        string GetServicePolicyCollectionName();

        /// <summary>
        /// Gets the name of the asset metadata version collection.
        /// </summary>
        /// <returns>The name of the asset metadata version collection.</returns>
        string GetDataVersionCollectionName();
    }
}
