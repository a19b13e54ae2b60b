using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model
{
    /// <summary>
    /// Class with data for external calibrations that can be written by the user.
    /// </summary>
    internal class ExternalCalibrationModel : CalibrationModel, IEquatable<ExternalCalibrationModel>
    {
        private DateTime _nextRecommendedDate;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalCalibrationModel" /> class.
        /// </summary>
        /// <param name="temperatureSensors">Sensor values.</param>
        /// <param name="isLimited">Is this limited temperature sensor calibration.</param>
        /// <param name="date">Calibration date.</param>
        /// <param name="recommendedInterval">The recommended calibration interval in days.</param>
        /// <param name="nextRecommendedDate">The next recommended calibration date.</param>
        /// <param name="comments">Your comments.</param>
        /// <param name="entryType">How this calibration was entered.</param>
        /// <param name="calibrationOperator">Operator details for the person who performed this calibration.</param>
        [JsonConstructor]
        private ExternalCalibrationModel(
            IEnumerable<TemperatureSensor> temperatureSensors,
            bool isLimited,
            DateTime date,
            int recommendedInterval,
            DateTime nextRecommendedDate,
            string comments,
            CalibrationMode entryType,
            ExternalCalibrationOperator calibrationOperator) : base(temperatureSensors, isLimited, date)
        {
            RecommendedInterval = recommendedInterval;
            NextRecommendedDate = nextRecommendedDate;
            Comments = comments;
            EntryType = entryType;
            Operator = calibrationOperator;
        }

        /// <summary>
        /// Gets the recommended calibration interval in days.
        /// </summary>
        [JsonProperty]
        public int RecommendedInterval { get; private set; }

        /// <summary>
        /// Gets the next recommended calibration date.
        /// </summary>
        [JsonProperty]
        public DateTime NextRecommendedDate
        {
            get { return _nextRecommendedDate; }

            private set { _nextRecommendedDate = value.ConvertToUniversalTime(); }
        }

        /// <summary>
        /// Gets the comments.
        /// </summary>
        [JsonProperty]
        public string Comments { get; private set; }

        /// <summary>
        /// Gets this calibration was entered manually or automatically.
        /// </summary>
        [JsonProperty]
        public CalibrationMode EntryType { get; private set; }

        /// <summary>
        /// Gets the operator details of the person who performed this calibration.
        /// </summary>
        [JsonProperty]
        public ExternalCalibrationOperator Operator { get; private set; }

        /// <summary>
        /// Creates a mapper that can map from a calibration history entry in the repository to an external calibration model.
        /// </summary>
        /// <returns>The mapper</returns>
        public static IModelMapper<CalibrationHistoryEntry, ExternalCalibrationModel> CreateMapper()
        {
            return new ExternalCalibrationModelMapper();
        }

        /// <summary>
        /// Creates a mapper that can map from a calibration model to a calibration history entry in the repository.
        /// </summary>
        /// <param name="assetIdentifier">The asset identifier for the requested asset.</param>
        /// <param name="operatorName">The display name of the operator.</param>
        /// <param name="operatorId">The user id of the operator.</param>
        /// <returns>The mapper.</returns>
        public static IModelMapper<ExternalCalibrationModel, CalibrationHistoryEntry> CreateEntryMapper
            (string assetIdentifier, string operatorName, string operatorId)
        {
            return new ExternalCalibrationEntryMapper(assetIdentifier, operatorName, operatorId);
        }

        /// <inheritdoc />
        public bool Equals(ExternalCalibrationModel other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The base comparison covers the sensors, IsLimited and the date. The base check runs
            // first, so a mismatch there stops the extra fields from being compared.
            return base.Equals(other)
                   && RecommendedInterval == other.RecommendedInterval
                   && NextRecommendedDate.TruncateToSecondsInUtc().Equals(other.NextRecommendedDate.TruncateToSecondsInUtc())
                   && string.Equals(Comments, other.Comments)
                   && EntryType == other.EntryType
                   && Equals(Operator, other.Operator);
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

            return obj.GetType() == GetType() && Equals((ExternalCalibrationModel)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // Combining with the base hash keeps the two hashes consistent: if base fields
                // differ, Equals is already false.
                int hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ RecommendedInterval;
                hashCode = (hashCode * 397) ^ NextRecommendedDate.TruncateToSecondsInUtc().GetHashCode();
                hashCode = (hashCode * 397) ^ (Comments != null ? Comments.GetHashCode() : 0);
                // The enum's underlying value is used directly, so renaming a member does not
                // change the hash, but renumbering it does.
                hashCode = (hashCode * 397) ^ (int)EntryType;
                hashCode = (hashCode * 397) ^ (Operator != null ? Operator.GetHashCode() : 0);

                return hashCode;
            }
        }

        /// <inheritdoc />
        public static bool operator ==(ExternalCalibrationModel left, ExternalCalibrationModel right)
        {
            return Equals(left, right);
        }

        /// <inheritdoc />
        public static bool operator !=(ExternalCalibrationModel left, ExternalCalibrationModel right)
        {
            return !Equals(left, right);
        }

        private class ExternalCalibrationModelMapper : IModelMapper<CalibrationHistoryEntry, ExternalCalibrationModel>
        {
            internal ExternalCalibrationModelMapper()
            {
            }

            public ExternalCalibrationModel MapTo(CalibrationHistoryEntry source)
            {
                IEnumerable<TemperatureSensor> temperatureSensors = MapTemperatureSensors(source);
                // The stored flag only allows two modes, so any non-automatic entry is read back
                // as Manual.
                var calibrationMode = source.IsAutomaticEntryType
                    ? CalibrationMode.Automatic
                    : CalibrationMode.Manual;
                return new ExternalCalibrationModel(
                    temperatureSensors,
                    source.IsLimited,
                    source.CalibrationDate,
                    source.RecommendedInterval,
                    source.NextRecommendedDate,
                    source.Comments,
                    calibrationMode,
                    CreateExternalCalibrationOperator(source));
            }

            private static IEnumerable<TemperatureSensor> MapTemperatureSensors(
                CalibrationHistoryEntry source)
            {
                IModelMapper<SensorTemperatureEntry, TemperatureSensor> temperatureSensorMapper =
                    TemperatureSensor.CreateMapper();
                return source.TemperatureSensors.Select(temperatureSensorMapper.MapTo);
            }

            private ExternalCalibrationOperator CreateExternalCalibrationOperator(CalibrationHistoryEntry source)
            {
                // Entries can lack an operator. The model then keeps null rather than an operator
                // with empty fields.
                if (source.Operator == null)
                {
                    return null;
                }

                return ExternalCalibrationOperator.CreateMapper().MapTo(source.Operator);
            }
        }

        private class ExternalCalibrationEntryMapper : IModelMapper<ExternalCalibrationModel, CalibrationHistoryEntry>
        {
            private readonly string _assetIdentifier;
            private readonly string _operatorName;
            private readonly string _operatorId;

            public ExternalCalibrationEntryMapper(string assetIdentifier, string operatorName, string operatorId)
            {
                _assetIdentifier = assetIdentifier;
                _operatorName = operatorName;
                _operatorId = operatorId;
            }

            public CalibrationHistoryEntry MapTo(ExternalCalibrationModel source)
            {
                // The operator written to the entry comes from the mapper's constructor arguments,
                // not from source.Operator. Any operator set on the model is ignored when writing.
                var externalCalibrationEntryOperator = new OperatorEntry(_operatorName, _operatorId);

                // DateTime.UtcNow stamps the creation time each time MapTo is called, so mapping
                // the same model twice gives entries with different created dates.
                return CalibrationHistoryEntry.CreateBuilder()
                    .WithAssetIdentifier(_assetIdentifier)
                    .WithCalibrationDate(source.Date)
                    .WithRecommendedInterval(source.RecommendedInterval)
                    .WithNextRecommendedDate(source.NextRecommendedDate)
                    .WithComments(source.Comments)
                    .WithTemperatureSensors(MapTemperatureSensors(source.TemperatureSensors))
                    .WithOperator(externalCalibrationEntryOperator)
                    .WithCalibrationType(CalibrationTypeEntry.ExternalCalibration)
                    .WithIsLimited(source.IsLimited)
                    .WithSupportsLimited(source.IsLimited)
                    .WithSupportsWrite(false) /* "external" calibrations are never write-back */
                    .WithIsAutomaticEntryType(false) /* "external" calibrations may not be automatic */
                    .WithCreatedDate(DateTime.UtcNow)
                    .Build();
            }

            /// <summary>
            /// Create temperature sensor entries for a collection of TemperatureSensor.
            /// </summary>
            /// <param name="sourceTemperatureSensors">The temperature sensors</param>
            /// <returns>Mapped temperature sensors entries.</returns>
            private static IEnumerable<SensorTemperatureEntry> MapTemperatureSensors(
                IEnumerable<TemperatureSensor> sourceTemperatureSensors)
            {
                // This is lazy, like the read mapper: sensors are converted when the entry
                // enumerates them, so later changes to the source sequence show up there.
                return sourceTemperatureSensors.Select(TemperatureSensor.CreateEntryMapper().MapTo);
            }
        }
    }
}
