using System;
using Newtonsoft.Json;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model
{
    /// <summary>
    /// Class for external calibration operator details.
    /// </summary>
    internal class ExternalCalibrationOperator : IEquatable<ExternalCalibrationOperator>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalCalibrationOperator" /> class.
        /// </summary>
        /// <param name="displayName">The display name.</param>
        /// <param name="userId">The userId.</param>
        [JsonConstructor]
        public ExternalCalibrationOperator(string displayName, string userId)
        {
            DisplayName = displayName;
            UserId = userId;
        }

        /// <summary>
        /// Gets the display name of the person who performed this calibration
        /// </summary>
        [JsonProperty]
        public string DisplayName { get; private set; }

        /// <summary>
        /// Gets the user id for the person who performed this calibration.
        /// </summary>
        [JsonProperty]
        public string UserId { get; private set; }

        /// <summary>
        /// Creates a mapper that can map from a operator entry in the repository to a external calibration operator model.
        /// </summary>
        /// <returns>The mapper</returns>
        public static IModelMapper<OperatorEntry, ExternalCalibrationOperator> CreateMapper()
        {
            return new ExternalCalibrationOperatorMapper();
        }

        /// <inheritdoc />
        public bool Equals(ExternalCalibrationOperator other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two operators are equal when both the display name and the user id match by ordinal
            // comparison. Two null names count as equal.
            return string.Equals(DisplayName, other.DisplayName)
                   && string.Equals(UserId, other.UserId);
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

            // The exact runtime type must match, so an instance never equals an instance of a
            // derived type.
            return obj.GetType() == GetType() && Equals((ExternalCalibrationOperator)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // A null name hashes to 0, which keeps the hash consistent with Equals, where two
                // nulls are equal.
                int hashCode = (DisplayName != null ? DisplayName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (UserId != null ? UserId.GetHashCode() : 0);

                return hashCode;
            }
        }

        /// <inheritdoc />
        public static bool operator ==(ExternalCalibrationOperator left, ExternalCalibrationOperator right)
        {
            // This calls object.Equals(left, right). It handles null on either side and then calls
            // the override, so the operator never recurses into itself.
            return Equals(left, right);
        }

        /// <inheritdoc />
        public static bool operator !=(ExternalCalibrationOperator left, ExternalCalibrationOperator right)
        {
            return !Equals(left, right);
        }

        private class ExternalCalibrationOperatorMapper : IModelMapper<OperatorEntry, ExternalCalibrationOperator>
        {
            public ExternalCalibrationOperator MapTo(OperatorEntry source)
            {
                // The entry's fields are copied as they are, with no null check on the entry
                // itself. A null source throws here.
                return new ExternalCalibrationOperator(source.DisplayName, source.UserId);
            }
        }
    }
}
