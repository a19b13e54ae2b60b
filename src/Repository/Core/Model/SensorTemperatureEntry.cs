/*
 * Holds a named temperature reading as an immutable value whose equality and hash code depend only
 * on Name and Reading, so two instances built from the same pair compare equal and can act as
 * dictionary keys.
 */
using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model
{
    internal class SensorTemperatureEntry
    {
        public SensorTemperatureEntry(string name, double reading)
        {
            Name = name;
            Reading = reading;
        }

        public string Name { get; private set; }
        public double Reading { get; private set; }

        public bool Equals(SensorTemperatureEntry other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Name is compared with the string == operator, which is ordinal and case-sensitive
            // and treats two null names as equal.
            if (Name == other.Name)
            {
                // double.Equals is used rather than ==, so two NaN readings count as equal, which
                // keeps Equals consistent with GetHashCode.
                return Reading.Equals(other.Reading);
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((SensorTemperatureEntry) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Name?.GetHashCode() ?? 0)*397) ^ Reading.GetHashCode();
            }
        }

        public static bool operator ==(SensorTemperatureEntry left, SensorTemperatureEntry right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SensorTemperatureEntry left, SensorTemperatureEntry right)
        {
            return !Equals(left, right);
        }
    }
}
