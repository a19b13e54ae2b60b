using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model;
using NationalInstruments.Skyline.Shared.Helper;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model
{
    /// <summary>
    /// Class with data for calibrations that can be written by the user.
    /// </summary>
    internal class CalibrationModel : IEquatable<CalibrationModel>
    {
        private DateTime _date;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationModel" /> class.
        /// </summary>
        /// <param name="temperatureSensors">Sensor values.</param>
        /// <param name="isLimited">Is this limited temperature sensor calibration.</param>
        /// <param name="date">Calibration date.</param>
        [JsonConstructor]
        protected CalibrationModel(IEnumerable<TemperatureSensor> temperatureSensors, bool isLimited, DateTime date)
        {
            TemperatureSensors = temperatureSensors;
            IsLimited = isLimited;
            Date = date;
        }

        /// <summary>
        /// Gets the temperature sensors used in this calibration.
        /// </summary>
        [JsonProperty]
        public IEnumerable<TemperatureSensor> TemperatureSensors { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the calibration only calibrates the limited temperature set points.
        /// </summary>
        [JsonProperty]
        public bool IsLimited { get; private set; }

        /// <summary>
        /// Gets the calibration date.
        /// </summary>
        [JsonProperty]
        public DateTime Date
        {
            get { return _date; }

            // Every date set through this property, including by the JSON constructor, is stored
            // in UTC. Equality and hashing then compare instants, not local clock readings.
            private set { _date = value.ConvertToUniversalTime(); }
        }

        /// <summary>
        /// Creates a mapper that can map from a calibration history entry in the repository to a calibration model.
        /// </summary>
        /// <returns>The mapper</returns>
        public static IModelMapper<CalibrationHistoryEntry, CalibrationModel> CreateMapper()
        {
            return new CalibrationModelMapper();
        }

        /// <inheritdoc />
        public bool Equals(CalibrationModel other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Dates are compared after truncation to whole seconds. For example, 10:00:00.200 and
            // 10:00:00.900 UTC are equal here, so a round trip through storage that drops
            // milliseconds still compares equal.
            return IsLimited == other.IsLimited
                   && Date.TruncateToSecondsInUtc().Equals(other.Date.TruncateToSecondsInUtc())
                   && EnumerableHelper.SequenceEqual(TemperatureSensors, other.TemperatureSensors);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact-type check keeps a base CalibrationModel from equalling an
            // ExternalCalibrationModel that holds the same base fields.
            return obj.GetType() == GetType() && Equals((CalibrationModel)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = EnumerableHelper.GetSequenceHashCode(TemperatureSensors);
                hashCode = (hashCode * 397) ^ IsLimited.GetHashCode();
                // The date is hashed after the same truncation Equals uses. Without it, two equal
                // models could hash differently.
                hashCode = (hashCode * 397) ^ Date.TruncateToSecondsInUtc().GetHashCode();

                return hashCode;
            }
        }

        /// <inheritdoc />
        public static bool operator ==(CalibrationModel left, CalibrationModel right)
        {
            return Equals(left, right);
        }

        /// <inheritdoc />
        public static bool operator !=(CalibrationModel left, CalibrationModel right)
        {
            return !Equals(left, right);
        }

        private class CalibrationModelMapper : IModelMapper<CalibrationHistoryEntry, CalibrationModel>
        {
            internal CalibrationModelMapper()
            {
            }

            public CalibrationModel MapTo(CalibrationHistoryEntry source)
            {
                IEnumerable<TemperatureSensor> temperatureSensors = MapTemperatureSensors(source);
                return new CalibrationModel(temperatureSensors, source.IsLimited, source.CalibrationDate);
            }

            private static IEnumerable<TemperatureSensor> MapTemperatureSensors(
                CalibrationHistoryEntry source)
            {
                IModelMapper<SensorTemperatureEntry, TemperatureSensor> temperatureSensorMapper =
                    TemperatureSensor.CreateMapper();
                // This is a lazy projection. Sensors are mapped each time the result is
                // enumerated, and the entry's collection is read at that point, not now.
                return source.TemperatureSensors.Select(temperatureSensorMapper.MapTo);
            }
        }
    }
}
