/*
 * Holds a single day count, DaysForApproachingCalibrationDueDate, and converts it to and from the
 * stored CalibrationPolicyEntry. Two nested mappers handle the two directions and carry the
 * integer unchanged, so a round trip keeps the value. Equality compares that integer, and the hash
 * is the integer itself.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies.Model;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Policies.Model
{
    internal class CalibrationPolicy
    {
        /// <summary>
        /// Private so the nested mapper can build an instance with an object initializer. Json.NET
        /// uses the constructor marked JsonConstructor instead.
        /// </summary>
        private CalibrationPolicy()
        {
        }

        /// <summary>
        /// Stores the value as given, with no range check, so zero or negative counts are kept.
        /// </summary>
        [JsonConstructor]
        public CalibrationPolicy(
            int daysForApproachingCalibrationDueDate)
        {
            DaysForApproachingCalibrationDueDate = daysForApproachingCalibrationDueDate;
        }

        [JsonProperty]
        public int DaysForApproachingCalibrationDueDate { get; private set; }

        public static IModelMapper<CalibrationPolicyEntry, CalibrationPolicy> CreateCalibrationPolicyMapper()
        {
            return new CalibrationPolicyMapper();
        }

        public static IModelMapper<CalibrationPolicy, CalibrationPolicyEntry> CreateCalibrationPolicyEntryMapper()
        {
            return new CalibrationPolicyEntryMapper();
        }

        #region Object

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Only the exact type matches. No == operator is defined, so == still compares
            // references.
            return obj.GetType() == GetType() && Equals((CalibrationPolicy) obj);
        }

        protected bool Equals(CalibrationPolicy other)
        {
            return DaysForApproachingCalibrationDueDate == other.DaysForApproachingCalibrationDueDate;
        }

        public override int GetHashCode()
        {
            // Equal day counts give equal hashes; for example, 30 days hashes to 30.
            return DaysForApproachingCalibrationDueDate;
        }

        #endregion Object

        /// <summary>
        /// Reads the entry directly, so a null entry throws NullReferenceException.
        /// </summary>
        private class CalibrationPolicyMapper : IModelMapper<CalibrationPolicyEntry, CalibrationPolicy>
        {
            public CalibrationPolicy MapTo(CalibrationPolicyEntry calibrationPolicyEntry)
            {
                return new CalibrationPolicy
                {
                    DaysForApproachingCalibrationDueDate = calibrationPolicyEntry.DaysForApproachingCalibrationDueDate
                };
            }
        }

        private class CalibrationPolicyEntryMapper : IModelMapper<CalibrationPolicy, CalibrationPolicyEntry>
        {
            public CalibrationPolicyEntry MapTo(CalibrationPolicy calibrationPolicy)
            {
                return new CalibrationPolicyEntry(calibrationPolicy.DaysForApproachingCalibrationDueDate);
            }
        }
    }
}
