/*
 * Stores the service policy as a BSON document that holds a calibration policy and is identified
 * by an ObjectId mapped with BsonId.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies.Model
{
    internal class ServicePolicyEntry
    {
        public ServicePolicyEntry(CalibrationPolicyEntry calibrationPolicy)
        {
            CalibrationPolicy = calibrationPolicy;
        }

        /// <summary>
        /// The MongoDB ID. Mongo will assign the default ID during repository call if not implicitly set.
        /// </summary>
        [BsonId]
        public ObjectId Id { get; private set; }

        public CalibrationPolicyEntry CalibrationPolicy { get; private set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((ServicePolicyEntry)obj);
        }

        /// <summary>
        /// Id is ignored, so a policy read back from the database equals a new one with the same
        /// calibration settings; object.Equals also treats two null calibration policies as equal.
        /// </summary>
        protected bool Equals(ServicePolicyEntry other)
        {
            return Equals(CalibrationPolicy, other.CalibrationPolicy);
        }

        public override int GetHashCode()
        {
            // A null calibration policy hashes to 0, which matches the null handling in Equals.
            return CalibrationPolicy?.GetHashCode() ?? 0;
        }
    }
}
