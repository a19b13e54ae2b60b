/*
 * Wraps a CalibrationPolicy and converts it to and from the stored ServicePolicyEntry. Each nested
 * mapper hands the inner policy to the matching CalibrationPolicy mapper and builds the outer
 * object around the result, so the two types convert together. Equality and the hash depend on the
 * inner policy alone.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies.Model;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Policies.Model
{
    internal class ServicePolicy
    {
        /// <summary>
        /// Private so the nested mapper can set CalibrationPolicy through an object initializer.
        /// </summary>
        private ServicePolicy()
        {
        }

        [JsonConstructor]
        public ServicePolicy(CalibrationPolicy calibrationPolicy)
        {
            // The policy is stored as passed, and null is accepted here.
            CalibrationPolicy = calibrationPolicy;
        }

        [JsonProperty]
        public CalibrationPolicy CalibrationPolicy { get; private set; }

        public static IModelMapper<ServicePolicyEntry, ServicePolicy> CreateServicePolicyMapper()
        {
            return new ServicePolicyMapper();
        }

        public static IModelMapper<ServicePolicy, ServicePolicyEntry> CreateServicePolicyEntryMapper()
        {
            return new ServicePolicyEntryMapper();
        }

        #region Object

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((ServicePolicy) obj);
        }

        protected bool Equals(ServicePolicy other)
        {
            // Static object.Equals lets two null policies match and otherwise uses
            // CalibrationPolicy's value equality. Two wrappers around equal day counts are
            // therefore equal.
            return Equals(CalibrationPolicy, other.CalibrationPolicy);
        }

        public override int GetHashCode()
        {
            // A null inner policy hashes to 0, which keeps the hash consistent with Equals, where
            // two null policies match.
            return CalibrationPolicy != null ? CalibrationPolicy.GetHashCode() : 0;
        }

        #endregion Object

        private class ServicePolicyMapper : IModelMapper<ServicePolicyEntry, ServicePolicy>
        {
            public ServicePolicy MapTo(ServicePolicyEntry servicePolicyEntry)
            {
                // The entry's CalibrationPolicy is passed on without a check. The inner mapper
                // reads from it, so it has to be present.
                return new ServicePolicy
                {
                    CalibrationPolicy = CalibrationPolicy.CreateCalibrationPolicyMapper().MapTo(servicePolicyEntry.CalibrationPolicy)
                };
            }
        }

        private class ServicePolicyEntryMapper : IModelMapper<ServicePolicy, ServicePolicyEntry>
        {
            public ServicePolicyEntry MapTo(ServicePolicy servicePolicy)
            {
                // Converts the inner policy first, then builds the entry through its constructor
                // rather than an initializer.
                return new ServicePolicyEntry(
                    CalibrationPolicy.CreateCalibrationPolicyEntryMapper().MapTo(servicePolicy.CalibrationPolicy)
                );
            }
        }
    }
}
