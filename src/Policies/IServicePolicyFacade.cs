using NationalInstruments.Skyline.AssetPerformanceManagement.Policies.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Policies
{
    /// <summary>
    /// Defines the interface for a servicePolicyFacade object.
    /// </summary>
    internal interface IServicePolicyFacade
    {
        /// <summary>
        /// Gets the service policy columns.
        /// </summary>
        /// <returns>An instance of the ServicePolicy class</returns>
        ServicePolicy GetServicePolicy();

        /// <summary>
        /// Updates the service policy columns.
        /// </summary>
        /// <param name="servicePolicy">The service policy.</param>
        /// <returns>A value indicating whether the service policy was updated.</returns>
        bool UpdateServicePolicy(ServicePolicy servicePolicy);

        /// <summary>
        /// Gets the days for approaching calibration due date.
        /// </summary>
        /// <returns>Days for approaching calibration due date</returns>
        int GetDaysForApproachingCalibrationDueDate();
    }
}
