/*
 * Holds one calibration history record as a read-only model whose properties are serialized by
 * Json.NET. It is built from a stored CalibrationHistoryEntry by the nested mapper. Equality
 * compares all eleven properties, using a sequence comparison for the temperature sensors, and the
 * hash code combines the same eleven properties so the two stay consistent.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model;
using NationalInstruments.Skyline.Shared.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model
{
    internal class CalibrationHistoryModel : IEquatable<CalibrationHistoryModel>
    {
        /// <summary>
        /// The private constructor stops outside code from creating instances, so values come from
        /// the nested mapper.
        /// </summary>
        private CalibrationHistoryModel()
        {
        }

        /// <summary>
        /// JsonProperty lets Json.NET write and populate these properties despite their private
        /// setters.
        /// </summary>
        [JsonProperty]
        public string Id { get; private set; }

        [JsonProperty]
        public DateTime Date { get; private set; }

        [JsonProperty]
        public CalibrationType CalibrationType { get; private set; }

        [JsonProperty]
        public int RecommendedInterval { get; private set; }

        [JsonProperty]
        public DateTime NextRecommendedDate { get; private set; }

        [JsonProperty]
        public CalibrationMode CalibrationMode { get; private set; }

        /// <summary>
        /// Null when the source entry has no operator.
        /// </summary>
        [JsonProperty]
        public ExternalCalibrationOperator User { get; private set; }

        /// <summary>
        /// The mapper assigns a deferred Select here, so sensors are mapped again each time the
        /// sequence is enumerated, including during Equals and GetHashCode.
        /// </summary>
        [JsonProperty]
        public IEnumerable<TemperatureSensor> TemperatureSensors { get; private set; }

        [JsonProperty]
        public bool IsLimited { get; private set; }

        [JsonProperty]
        public string Comments { get; private set; }

        /// <summary>
        /// Taken from the entry's CreatedDate and separate from Date, which holds the calibration
        /// date.
        /// </summary>
        [JsonProperty]
        public DateTime Timestamp { get; private set; }

        internal static IModelMapper<CalibrationHistoryEntry, CalibrationHistoryModel> CreateMapper()
        {
            return new CalibrationHistoryModelMapper();
        }

        public bool Equals(CalibrationHistoryModel other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static object.Equals used for User treats two null operators as equal and one
            // null as unequal, without dereferencing either.
            return
				string.Equals(Id, other.Id) &&
                Date.Equals(other.Date) &&
                CalibrationType == other.CalibrationType &&
                RecommendedInterval == other.RecommendedInterval &&
                NextRecommendedDate.Equals(other.NextRecommendedDate) &&
                CalibrationMode == other.CalibrationMode &&
                Equals(User, other.User) &&
                EnumerableHelper.SequenceEqual(TemperatureSensors, other.TemperatureSensors) &&
                IsLimited == other.IsLimited &&
                string.Equals(Comments, other.Comments) &&
                Timestamp.Equals(other.Timestamp);
        }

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

            // The exact-type check means an instance of a derived type never equals a base
            // instance, even when all fields match.
            return obj.GetType() == GetType() && Equals((CalibrationHistoryModel) obj);
        }

        public override int GetHashCode()
        {
            // The unchecked block lets the multiply-by-397 steps wrap on overflow instead of
            // throwing. Null reference fields contribute 0.
            unchecked
            {
                var hashCode = Id != null ? Id.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ Date.GetHashCode();
                hashCode = (hashCode * 397) ^ (int) CalibrationType;
                hashCode = (hashCode * 397) ^ RecommendedInterval;
                hashCode = (hashCode * 397) ^ NextRecommendedDate.GetHashCode();
                hashCode = (hashCode * 397) ^ (int) CalibrationMode;
                hashCode = (hashCode * 397) ^ (User != null ? User.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ EnumerableHelper.GetSequenceHashCode(TemperatureSensors);
                hashCode = (hashCode * 397) ^ IsLimited.GetHashCode();
                hashCode = (hashCode * 397) ^ (Comments != null ? Comments.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Timestamp.GetHashCode();
                return hashCode;
            }
        }

        private class CalibrationHistoryModelMapper : IModelMapper<CalibrationHistoryEntry, CalibrationHistoryModel>
        {
            /// <summary>
            /// CalibrationType is a numeric cast from the entry's enum, so the two enums must keep
            /// matching underlying values. CalibrationMode is Automatic only when
            /// IsAutomaticEntryType is true and Manual otherwise.
            /// </summary>
            public CalibrationHistoryModel MapTo(CalibrationHistoryEntry source)
            {
                var calibrationOperator = RetrieveCalibrationOperatorIfAvailable(source);

                return new CalibrationHistoryModel
                {
                    Id = source.Id,
                    Date = source.CalibrationDate,
                    CalibrationType = (CalibrationType) source.CalibrationType,
                    Comments = source.Comments,
                    IsLimited = source.IsLimited,
                    TemperatureSensors = MapTemperatureSensors(source.TemperatureSensors),
                    Timestamp = source.CreatedDate,
                    RecommendedInterval = source.RecommendedInterval,
                    NextRecommendedDate = source.NextRecommendedDate,
                    CalibrationMode = source.IsAutomaticEntryType ? CalibrationMode.Automatic : CalibrationMode.Manual,
                    User = calibrationOperator
                };
            }

            private ExternalCalibrationOperator RetrieveCalibrationOperatorIfAvailable(CalibrationHistoryEntry source)
            {
                return (source.Operator != null) ?
                    ExternalCalibrationOperator.CreateMapper().MapTo(source.Operator) :
                    null;
            }

            private IEnumerable<TemperatureSensor> MapTemperatureSensors(IEnumerable<SensorTemperatureEntry> temperatureSensors)
            {
                var temperatureSensorMapper = TemperatureSensor.CreateMapper();
                // The method group passed to Select keeps the mapping lazy, so one mapper instance
                // is reused for every later enumeration.
                return temperatureSensors.Select(temperatureSensorMapper.MapTo);
            }
        }
    }
}
