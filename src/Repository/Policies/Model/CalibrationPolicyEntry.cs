/*
 * Wraps the days-before-due-date threshold as a value: two entries of the same runtime type are
 * equal when their day counts match, and the count itself serves as the hash code, so equal
 * entries always hash alike.
 */
namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies.Model
{
    internal class CalibrationPolicyEntry
    {
        public CalibrationPolicyEntry(int daysForApproachingCalibrationDueDate)
        {
            DaysForApproachingCalibrationDueDate = daysForApproachingCalibrationDueDate;
        }

        public int DaysForApproachingCalibrationDueDate { get; private set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // A subclass instance never equals a base instance, since the runtime types must match
            // exactly.
            return obj.GetType() == GetType() && Equals((CalibrationPolicyEntry)obj);
        }

        protected bool Equals(CalibrationPolicyEntry other)
        {
            return DaysForApproachingCalibrationDueDate == other.DaysForApproachingCalibrationDueDate;
        }

        public override int GetHashCode()
        {
            return DaysForApproachingCalibrationDueDate;
        }
    }
}
