/*
 * Reads and updates the single stored service policy, converting between the stored entry and the
 * ServicePolicy model with the mappers that ServicePolicy creates. An update first passes a range
 * check on the calibration policy. An out-of-range value returns false, and nothing is stored or
 * broadcast. After a successful store write, the new days-for-approaching-due-date value is
 * broadcast over AMQP, and a failed broadcast is only logged. Any other failure is logged with its
 * error code and rethrown as an OperationException that carries only that code, so callers do not
 * see the underlying exception.
 */
using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.Policies.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Policies
{
    /// <summary>
    /// Facade for operating on all service policies
    /// </summary>
    internal class ServicePolicyFacade : IServicePolicyFacade
    {
        private readonly IAmqpPublisher _amqpPublisher;
        private readonly IServicePolicyDataStore _servicePolicyDataStore;
        
        private readonly ITraceLogger _traceLogger;

        /// <summary>
        /// Inclusive bounds on DaysForApproachingCalibrationDueDate: 1 and 731 are accepted, while
        /// 0 or 732 make the policy invalid.
        /// </summary>
        private const int MinCalibrationDueDate = 1;
        private const int MaxCalibrationDueDate = 731;

        public ServicePolicyFacade(IAmqpPublisher amqpPublisher,
            IServicePolicyDataStore servicePolicyDataStore,
            ITraceLogger traceLogger)
        {
            _amqpPublisher = amqpPublisher;
            _servicePolicyDataStore = servicePolicyDataStore;
            _traceLogger = traceLogger;
        }

        /// <summary>
        /// Returns the current service policy
        /// </summary>
        /// <returns>The current service policy</returns>
        public ServicePolicy GetServicePolicy()
        {
            try
            {
                var servicePolicyEntry = _servicePolicyDataStore.GetServicePolicy();
                var servicePolicyMapper = ServicePolicy.CreateServicePolicyMapper();
                return servicePolicyMapper.MapTo(servicePolicyEntry);
            }
            catch (Exception ex)
            {
                // The original exception goes only to the trace log, and the caller receives an
                // OperationException holding just the error code.
                var error = AssetPerformanceManagementServiceErrorCodes.GetServicePolicyFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ex, error);
                throw new OperationException(error);
            }
        }

        /// <summary>
        /// Updates the service policy.
        /// </summary>
        /// <param name="servicePolicy">The new service policy</param>
        /// <returns>If the service policy was valid</returns>
        public bool UpdateServicePolicy(ServicePolicy servicePolicy)
        {
            try
            {
                // A null servicePolicy or a null CalibrationPolicy throws inside this check, so it
                // surfaces as an OperationException with UpdateServicePolicyFailed rather than as
                // a false return.
                if (IsServicePolicyInvalid(servicePolicy))
                {
                    return false;
                }

                var servicePolicyEntryMapper = ServicePolicy.CreateServicePolicyEntryMapper();
                var servicePolicyEntry = servicePolicyEntryMapper.MapTo(servicePolicy);
                _servicePolicyDataStore.UpdateServicePolicy(servicePolicyEntry);
            }
            catch (Exception ex)
            {

                var error = AssetPerformanceManagementServiceErrorCodes.UpdateServicePolicyFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ex, error);
                throw new OperationException(error);
            }

            // Placed after the try block so it runs only once the store write has succeeded.
            // Because it catches its own exceptions, a broadcast failure cannot turn an already
            // stored update into an error.
            BroadcastCalibrationPolicyUpdated(servicePolicy.CalibrationPolicy.DaysForApproachingCalibrationDueDate);
            return true;
        }

        private static bool IsServicePolicyInvalid(ServicePolicy servicePolicy)
        {
            // The calibration policy is the only part of the service policy that is checked.
            return IsCalibrationPolicyInvalid(servicePolicy.CalibrationPolicy);
        }

        private static bool IsCalibrationPolicyInvalid(CalibrationPolicy calibrationPolicy)
        {
            return calibrationPolicy.DaysForApproachingCalibrationDueDate < MinCalibrationDueDate ||
                   calibrationPolicy.DaysForApproachingCalibrationDueDate > MaxCalibrationDueDate;
        }

        private void BroadcastCalibrationPolicyUpdated(int daysForApproachingCalibrationDueDate)
        {
            // We do not want to fail the whole operation if the broadcast fails.
            try
            {
                _amqpPublisher.BroadcastCalibrationPolicyUpdated(daysForApproachingCalibrationDueDate);
            }
            catch (Exception e)
            {
                LoggerHelper.LogExceptionWithMessage(_traceLogger, e, "BroadcastCalibrationPolicyUpdated failed after updating the service policy.");
            }
        }

        /// <summary>
        /// Returns the days for approaching calibration due date from the service policy.
        /// "Approaching due date" corresponds to "Due Soon" state of calibration.
        /// </summary>
        /// <returns>The days for approaching calibration policy.</returns>
        public int GetDaysForApproachingCalibrationDueDate()
        {
            try
            {
                // Reads the value straight from the data store without loading and mapping the
                // whole policy. ReportFacade reads it through IServicePolicyFacade once per asset
                // report.
                return _servicePolicyDataStore.GetDaysForApproachingCalibrationDueDate();
            }
            catch (Exception ex)
            {
                var error = AssetPerformanceManagementServiceErrorCodes.GetDaysForApproachingCalibrationDueDateFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ex, error);
                throw new OperationException(error);
            }
        }
    }
}
