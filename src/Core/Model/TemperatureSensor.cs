/*
 * Holds a named temperature reading with value equality, serialized by Json.NET, and converts to
 * and from the repository's sensor temperature entry. Conversion runs through private nested
 * mapper classes, which only the two static factory methods expose, so callers see just the mapper
 * interface.
 */
using System;
using Newtonsoft.Json;
using SensorTemperatureEntry =
    NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model.SensorTemperatureEntry;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core.Model
{
    internal class TemperatureSensor : IEquatable<TemperatureSensor>
    {
        /// <summary>
        /// JsonProperty lets Json.NET assign these private setters during deserialization;
        /// otherwise only the mappers set them.
        /// </summary>
        [JsonProperty] public string Name { get; private set; }
        [JsonProperty] public double Reading { get; private set; }

        public static IModelMapper<SensorTemperatureEntry, TemperatureSensor> CreateMapper()
        {
            return new TemperatureSensorMapper();
        }

        public static IModelMapper<TemperatureSensor, SensorTemperatureEntry> CreateEntryMapper()
        {
            return new SensorTemperatureEntryMapper();
        }

        #region Overrides

        public bool Equals(TemperatureSensor other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The name comparison is ordinal and case-sensitive, and readings must match exactly,
            // so a NaN reading never equals a different instance.
            return string.Equals(this.Name, other.Name) && this.Reading == other.Reading;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The runtime types must match exactly, so an instance of a derived type never equals
            // a base instance.
            return obj.GetType() == this.GetType() && Equals((TemperatureSensor)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same two fields as Equals. A null name contributes zero, and unchecked
                // lets the multiplication wrap instead of throwing.
                return ((this.Name?.GetHashCode() ?? 0) * 397) ^ this.Reading.GetHashCode();
            }
        }

        public static bool operator ==(TemperatureSensor left, TemperatureSensor right)
        {
            // Static object.Equals returns true for two nulls and false when only one is null;
            // otherwise it calls the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(TemperatureSensor left, TemperatureSensor right)
        {
            return !Equals(left, right);
        }
        #endregion

        #region MapperClasses

        private class TemperatureSensorMapper : IModelMapper<SensorTemperatureEntry, TemperatureSensor>
        {
            public TemperatureSensor MapTo(SensorTemperatureEntry source)
            {
                return new TemperatureSensor {Name = source.Name, Reading = source.Reading};
            }
        }

        private class SensorTemperatureEntryMapper : IModelMapper<TemperatureSensor, SensorTemperatureEntry>
        {
            public SensorTemperatureEntry MapTo(TemperatureSensor source)
            {
                return new SensorTemperatureEntry(source.Name, source.Reading);
            }
        }

        #endregion
    }
}
