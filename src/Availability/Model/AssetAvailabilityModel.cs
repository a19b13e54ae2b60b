/*
 * Holds one system's availability for an asset, its name plus per-interval entries, with value
 * equality. Two models match when the names match and their entry sequences are equal element by
 * element in order.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.Shared.Helper;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model
{
    internal class AssetAvailabilityModel : IEquatable<AssetAvailabilityModel>
    {
        public AssetAvailabilityModel(string systemName, IEnumerable<AssetTimespanAvailability> availabilityData)
        {
            SystemName = systemName;
            AvailabilityData = availabilityData;
        }

        [JsonProperty]
        public string SystemName { get; private set; }

        [JsonProperty]
        public IEnumerable<AssetTimespanAvailability> AvailabilityData { get; private set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Only an object of the exact same runtime type can be equal; a derived instance never
            // is.
            return obj.GetType() == GetType() && Equals((AssetAvailabilityModel) obj);
        }

        public bool Equals(AssetAvailabilityModel other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            return string.Equals(SystemName, other.SystemName) && EnumerableHelper.SequenceEqual(AvailabilityData, other.AvailabilityData);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the name hash, scaled by 397, with the entries' sequence hash, covering
                // the two fields Equals compares; unchecked lets the multiplication wrap instead
                // of throwing.
                return ((SystemName != null ? SystemName.GetHashCode() : 0)*397) ^
                       (AvailabilityData != null ? AvailabilityData.GetSequenceHashCode() : 0);
            }
        }

        /// <summary>
        /// object.Equals handles null operands before calling the override, so two null references
        /// compare equal.
        /// </summary>
        public static bool operator ==(AssetAvailabilityModel left, AssetAvailabilityModel right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(AssetAvailabilityModel left, AssetAvailabilityModel right)
        {
            return !object.Equals(left, right);
        }
    }
}
