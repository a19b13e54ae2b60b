using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies
{
    /// <summary>
    /// Stores the single service policy, including how many days before a due date a calibration
    /// counts as approaching.
    /// </summary>
    internal interface IServicePolicyDataStore
    {
        /// <summary>
        /// Gets the number of days for approaching calibration due date.
        /// </summary>
        /// <returns>The number of days for approaching calibration due date.</returns>
        int GetDaysForApproachingCalibrationDueDate();

        /// <summary>
        /// Gets the Service Policy.
        /// </summary>
        /// <returns>Specific <see cref="ServicePolicyEntry"/> instance.</returns>
        ServicePolicyEntry GetServicePolicy();

        /// <summary>
        /// Updates the Service Policy.
        /// </summary>
        /// <param name="servicePolicyEntry">Contains the new status properties.</param>
        void UpdateServicePolicy(ServicePolicyEntry servicePolicyEntry);
    }
}
