/*
 * Treats the provider as holding a single service policy. A read returns the one stored policy,
 * and when none is stored, a default with a 30-day approaching-due threshold is created, saved and
 * returned. Read and update failures caused by bad stored data are logged through LoggerHelper and
 * rethrown.
 */
using System;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies
{
    internal class ServicePolicyDataStore : IServicePolicyDataStore
    {
        private const int DefaultDaysForApproachingCalibrationDueDate = 30;

        private readonly IUpdatableDataProvider<ServicePolicyEntry> _provider;
        private readonly ITraceLogger _traceLogger;

        public ServicePolicyDataStore(IUpdatableDataProvider<ServicePolicyEntry> provider, ITraceLogger traceLogger)
        {
            _provider = provider;
            _traceLogger = traceLogger;
        }

        public int GetDaysForApproachingCalibrationDueDate()
        {
            // Goes through GetServicePolicy, so the first call on an empty store also saves the
            // default policy.
            return GetServicePolicy().CalibrationPolicy.DaysForApproachingCalibrationDueDate;
        }

        public ServicePolicyEntry GetServicePolicy()
        {
            try
            {
                if (IsAnyServicePolicyStored())
                {
                    // The count is checked first, so an InvalidOperationException from Single here
                    // signals more than one stored policy, which the second catch reports.
                    return _provider.GetAll().Single();
                }
            }
            catch (FormatException fe)
            {                
                LoggerHelper.HandleBadStoredModel(_traceLogger, fe, "Error retrieving the service policy.");
                throw;
            }
            catch (InvalidOperationException ioe)
            {
                LoggerHelper.HandleBadStoredModel(_traceLogger, ioe, "Error retrieving the service policy, there is more than one policy stored.");
                throw;
            }

            // Reached only when the count was zero, because both catches rethrow and no exception
            // path falls through to here.
            return InsertDefaultServicePolicy();
        }

        private bool IsAnyServicePolicyStored()
        {
            return _provider.CountAll() != 0;
        }

        private ServicePolicyEntry InsertDefaultServicePolicy()
        {
            var servicePolicy = new ServicePolicyEntry(new CalibrationPolicyEntry(DefaultDaysForApproachingCalibrationDueDate));
            // The default is saved through InsertOrUpdate like any other update, so a
            // FormatException while inserting it is also logged and rethrown.
            UpdateServicePolicy(servicePolicy);
            return servicePolicy;
        }

        public void UpdateServicePolicy(ServicePolicyEntry servicePolicy)
        {
            try
            {
                _provider.InsertOrUpdate(servicePolicy);
            }
            catch (FormatException fe)
            {
                LoggerHelper.HandleBadStoredModel(_traceLogger, fe, "Error updating the service policy.");
                throw;
            }
        }
    }
}
