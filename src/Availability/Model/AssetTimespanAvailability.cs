/*
 * Pairs a string key with a double, with value equality over both. It holds an interval label with
 * its percentage in the single-asset result, and a system name with its summed percentage in the
 * batch result.
 */
using System;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model
{
    internal class AssetTimespanAvailability : IEquatable<AssetTimespanAvailability>
    {
        [JsonProperty]
        public string Key { get; private set; }
        [JsonProperty]
        public double Value { get; private set; }

        public AssetTimespanAvailability(string key, double value)
        {
            Key = key;
            Value = value;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((AssetTimespanAvailability) obj);
        }

        public bool Equals(AssetTimespanAvailability other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Value uses double.Equals, so figures must match exactly, and NaN equals NaN.
            return string.Equals(Key, other.Key) && Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Key != null ? Key.GetHashCode() : 0)*397) ^ Value.GetHashCode();
            }
        }
    }
}
