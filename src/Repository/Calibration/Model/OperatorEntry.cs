using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model
{
    /// <summary>
    ///  Computed automatically during the calibration of an asset and determined by the operator of the system from the DisplayName.
    ///  It is optional and defaults to null, in which case, calibration can still be done without an operator.
    ///  Is an informational entity for the user only, and used in reports.
    /// </summary>
    internal class OperatorEntry : IEquatable<OperatorEntry>
    {
        /// <summary>
        /// Either value may be null; equality and hashing handle nulls.
        /// </summary>
        public OperatorEntry(string displayName, string userId)
        {
            DisplayName = displayName;
            UserId = userId;
        }

        public string DisplayName { get; private set; }
        public string UserId { get; private set; }

        /// <summary>
        /// Two operators are equal only when both the display name and the user id match, using
        /// ordinal string comparison.
        /// </summary>
        public bool Equals(OperatorEntry other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            return string.Equals(DisplayName, other.DisplayName) &&
                   string.Equals(UserId, other.UserId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((OperatorEntry) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (DisplayName != null ? DisplayName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (UserId != null ? UserId.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Goes through object.Equals, so two null operators compare equal and a null never equals
        /// a non-null operator.
        /// </summary>
        public static bool operator ==(OperatorEntry left, OperatorEntry right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(OperatorEntry left, OperatorEntry right)
        {
            return !Equals(left, right);
        }
    }
}
