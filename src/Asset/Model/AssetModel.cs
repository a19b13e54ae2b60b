using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.Shared.Helper;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model
{
    /// <summary>
    /// Represents a single AssetModel available for access by <see cref="IAssetRepository"/>.
    /// </summary>
    internal class AssetModel : IEquatable<AssetModel>
    {
        /// <summary>
        /// Parameterless so the mapper below can fill the private setters through an object
        /// initializer.
        /// </summary>
        public AssetModel()
        { }

        /// <summary>
        /// Gets the asset Identifier (IvInstrumentModel).
        /// </summary>
        [JsonProperty]
        public string Id { get; private set; }

        /// <summary>
        /// Gets the asset workflow server Serial Number.
        /// </summary>
        [JsonProperty]
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Gets the asset Model Name.
        /// </summary>
        [JsonProperty]
        public string ModelName { get; private set; }

        /// <summary>
        /// Gets the asset model Number.
        /// </summary>
        [JsonProperty]
        public uint ModelNumber { get; private set; }

        /// <summary>
        /// Gets the asset workflow server Vendor.
        /// </summary>
        [JsonProperty]
        public string VendorName { get; private set; }

        /// <summary>
        /// Gets the asset Vendor Number.
        /// </summary>
        [JsonProperty]
        public uint VendorNumber { get; private set; }

        /// <summary>
        /// Gets the asset Name.
        /// </summary>
        [JsonProperty]
        public string Name { get; private set; }

        /// <summary>
        /// Gets the asset Firmware Version.
        /// </summary>
        [JsonProperty]
        public string FirmwareVersion { get; private set; }

        /// <summary>
        /// Gets the asset HardwareVersion.
        /// </summary>
        [JsonProperty]
        public string HardwareVersion { get; private set; }

        /// <summary>
        /// Gets the asset BusType.
        /// </summary>
        [JsonProperty]
        public BusType BusType { get; private set; }

        /// <summary>
        /// Gets the asset VISA Resource Name.
        /// </summary>
        [JsonProperty]
        public string VisaResourceName { get; private set; }

        /// <summary>
        /// Gets the asset Location.
        /// </summary>
        [JsonProperty]
        public AssetLocation Location { get; private set; }

        /// <summary>
        /// Gets the TemperatureSensors.
        /// </summary>
        [JsonProperty]
        public IEnumerable<TemperatureSensor> TemperatureSensors { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this asset can be self-calibrated.
        /// </summary>
        [JsonProperty]
        public bool SupportsSelfCalibration { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this asset can be externally calibrated
        /// </summary>
        [JsonProperty]
        public bool SupportsExternalCalibration { get; private set; }

        /// <summary>
        /// Gets the asset SelfCalibration.
        /// </summary>
        [JsonProperty]
        public CalibrationModel SelfCalibration { get; private set; }

        /// <summary>
        /// Gets the asset ExternalCalibration.
        /// </summary>
        [JsonProperty]
        public ExternalCalibrationModel ExternalCalibration { get; private set; }

        /// <summary>
        /// Gets the asset CalibrationStatus.
        /// </summary>
        [JsonProperty]
        public CalibrationStatus CalibrationStatus { get; private set; }

        /// <summary>
        /// Gets the asset last updated timestamp.
        /// </summary>
        [JsonProperty]
        public DateTime LastUpdatedTimestamp { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this asset is and NI asset.
        /// </summary>
        [JsonProperty]
        public bool IsNIAsset { get; private set; }

        /// <summary>
        /// Gets the list of keywords.
        /// </summary>
        [JsonProperty]
        public IEnumerable<string> Keywords { get; private set; }

        /// <summary>
        /// Gets the list of properties assigned to an asset.
        /// </summary>
        [JsonProperty]
        public IDictionary<string, string> Properties { get; private set; }

        /// <summary>
        /// Creates the <see cref="IModelMapper{TSource,TTarget}"/> to map <see cref="AssetEntry"/> to <see cref="AssetModel"/>.
        /// </summary>
        /// <param name="daysUntilCalibrationDueDate">Number of days used to determine the approach to the calibration due date.</param>
        /// <returns>a <see cref="IModelMapper{TSource,TTarget}"/> to map <see cref="AssetEntry"/> to <see cref="AssetModel"/>.</returns>
        public static IModelMapper<AssetEntry, AssetModel> CreateMapper(int daysUntilCalibrationDueDate)
        {
            // A negative window is clamped to zero, so "approaching due" is never reported before
            // the due date itself.
            if (daysUntilCalibrationDueDate < 0)
            {
                daysUntilCalibrationDueDate = 0;
            }

            // Each call returns a new mapper holding its own copy of the window.
            return new AssetModelMapper(daysUntilCalibrationDueDate);
        }

        /// <summary>
        /// Compares this <see cref="AssetModel"/> with other to determine equality.
        /// </summary>
        /// <param name="other">Other <see cref="AssetModel"/> for equality.</param>
        /// <returns><value>true</value> if objects are equal, otherwise <value>false</value>.</returns>
        public bool Equals(AssetModel other)
        {
            // Check for null
            if (other == null)
            {
                // A null argument is never equal, which also keeps the operators below null-safe.
                return false;
            }

            // Check if they are same
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Check each property for equality
            if (string.Equals(Id, other.Id) &&
                string.Equals(SerialNumber, other.SerialNumber) &&
                string.Equals(ModelName, other.ModelName) &&
                ModelNumber == other.ModelNumber &&
                string.Equals(VendorName, other.VendorName) &&
                VendorNumber == other.VendorNumber &&
                string.Equals(Name, other.Name) &&
                string.Equals(FirmwareVersion, other.FirmwareVersion) &&
                string.Equals(HardwareVersion, other.HardwareVersion) &&
                BusType == other.BusType &&
                string.Equals(VisaResourceName, other.VisaResourceName) &&
                Equals(Location, other.Location) &&
                SupportsSelfCalibration == other.SupportsSelfCalibration &&
                SupportsExternalCalibration == other.SupportsExternalCalibration &&
                Equals(SelfCalibration, other.SelfCalibration) &&
                Equals(ExternalCalibration, other.ExternalCalibration) &&
                CalibrationStatus == other.CalibrationStatus &&
                LastUpdatedTimestamp.TruncateToSecondsInUtc().Equals(other.LastUpdatedTimestamp.TruncateToSecondsInUtc()) &&
                EnumerableHelper.SequenceEqual(TemperatureSensors, other.TemperatureSensors) &&
                IsNIAsset == other.IsNIAsset &&
                EnumerableHelper.SequenceEqual(Keywords, other.Keywords) &&
                EnumerableHelper.SequenceEqual(Properties, other.Properties))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares this <see cref="AssetModel"/> with other object to determine equality.
        /// </summary>
        /// <param name="obj">Other object for equality.</param>
        /// <returns><value>true</value> if objects are equal, otherwise <value>false</value>.</returns>
        public override bool Equals(object obj)
        {
            // Check for null.
            if (obj == null)
            {
                return false;
            }

            // Check if they are same
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime types must match, so a derived type never equals a base instance,
            // even when all fields agree.
            return obj.GetType() == GetType() && Equals((AssetModel)obj);
        }

        /// <summary>
        /// Gets HashCode generated for this <see cref="AssetModel"/>.
        /// </summary>
        /// <returns>HashCode generated for this <see cref="AssetModel"/>.</returns>
        public override int GetHashCode()
        {
            // Overflow while combining hashes is expected and must wrap rather than throw.
            unchecked
            {
                // Each step multiplies by the odd prime 397 before XOR-ing in the next field, so
                // field order affects the result.
                var hashCode = Id != null ? Id.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (SerialNumber != null ? SerialNumber.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ModelName != null ? ModelName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)ModelNumber;
                hashCode = (hashCode * 397) ^ (VendorName != null ? VendorName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)VendorNumber;
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (FirmwareVersion != null ? FirmwareVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (HardwareVersion != null ? HardwareVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ BusType.GetHashCode();
                hashCode = (hashCode * 397) ^ (VisaResourceName != null ? VisaResourceName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Location != null ? Location.GetHashCode() : 0);
                // No null check here, unlike Keywords and Properties. Models built by the mapper
                // always have a non-null sequence.
                hashCode = (hashCode * 397) ^ TemperatureSensors.GetSequenceHashCode();
                hashCode = (hashCode * 397) ^ SupportsSelfCalibration.GetHashCode();
                hashCode = (hashCode * 397) ^ SupportsExternalCalibration.GetHashCode();
                hashCode = (hashCode * 397) ^ (SelfCalibration != null ? SelfCalibration.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ExternalCalibration != null ? ExternalCalibration.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)CalibrationStatus;
                // This must use the same truncation as Equals, or models that compare equal could
                // hash differently.
                hashCode = (hashCode * 397) ^ LastUpdatedTimestamp.TruncateToSecondsInUtc().GetHashCode();
                hashCode = (hashCode * 397) ^ (IsNIAsset.GetHashCode());
                hashCode = (hashCode * 397) ^ (Keywords != null ? Keywords.GetSequenceHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Properties != null ? Properties.GetSequenceHashCode() : 0);

                return hashCode;
            }
        }

        /// <summary>
        /// Compares 2 instances of <see cref="AssetModel"/> to determine equality.
        /// </summary>
        /// <param name="left">left <see cref="AssetModel"/> for equality.</param>
        /// <param name="right">right <see cref="AssetModel"/> for equality.</param>
        /// <returns><value>true</value> if objects are equal, otherwise <value>false</value>.</returns>
        public static bool operator ==(AssetModel left, AssetModel right)
        {
            // This calls object.Equals(object, object), which handles a null on either side before
            // reaching the override.
            return Equals(left, right);
        }

        /// <summary>
        /// Compares 2 instances of <see cref="AssetModel"/> to determine inequality.
        /// </summary>
        /// <param name="left">left <see cref="AssetModel"/> for inequality.</param>
        /// <param name="right">right <see cref="AssetModel"/> for inequality.</param>
        /// <returns><value>false</value> if objects are equal, otherwise <value>true</value>.</returns>
        public static bool operator !=(AssetModel left, AssetModel right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Implements <see cref="IModelMapper{TSource,TTarget}"/> for <see cref="AssetModel"/>
        /// </summary>
        private class AssetModelMapper : IModelMapper<AssetEntry, AssetModel>
        {
            private readonly int _daysUntilCalibrationDueDate;

            internal AssetModelMapper(int daysUntilCalibrationDueDate)
            {
                _daysUntilCalibrationDueDate = daysUntilCalibrationDueDate;
            }

            /// <summary>
            /// Maps <see cref="AssetEntry"/> to <see cref="AssetModel"/>.
            /// </summary>
            /// <param name="source">the <see cref="AssetEntry"/>.</param>
            /// <returns>a <see cref="AssetModel"/>.</returns>
            public AssetModel MapTo(AssetEntry source)
            {
                // The calibration status is computed once at mapping time. It does not change
                // later as the clock moves toward the due date.
                return new AssetModel
                {
                    Id = source.AssetIdentifier,
                    SerialNumber = source.SerialNumber,
                    ModelName = source.ModelName,
                    ModelNumber = source.ModelNumber,
                    VendorName = source.VendorName,
                    VendorNumber = source.VendorNumber,
                    Name = source.AssetName,
                    FirmwareVersion = source.FirmwareVersion,
                    HardwareVersion = source.HardwareVersion,
                    BusType = (BusType)source.BusType,
                    VisaResourceName = source.VisaResourceName,
                    TemperatureSensors = MapTemperatureSensors(source),
                    SupportsSelfCalibration = source.SupportsSelfCalibration ?? false,
                    SupportsExternalCalibration = source.SupportsExternalCalibration ?? false,
                    Location = AssetLocation.CreateMapper().MapTo(source.Location),
                    SelfCalibration = CreateSelfCalibrationData(source),
                    ExternalCalibration = CreateExternalCalibrationData(source),
                    CalibrationStatus = ComputeCalibrationStatus(source),
                    LastUpdatedTimestamp = source.LastUpdatedDate,
                    IsNIAsset = source.IsNIAsset,
                    Keywords = source.Keywords,
                    Properties = source.Properties
                };
            }

            private IEnumerable<TemperatureSensor> MapTemperatureSensors(AssetEntry source)
            {
                var mapper = TemperatureSensor.CreateMapper();
                // A missing sensor list becomes an empty sequence, so consumers and GetHashCode
                // never see null.
                return source.TemperatureSensors?.Select(mapper.MapTo) ?? Enumerable.Empty<TemperatureSensor>();
            }

            private CalibrationModel CreateSelfCalibrationData(AssetEntry source)
            {
                var selfCalibrationRecord = source.SelfCalibration;

                return selfCalibrationRecord != null ? CalibrationModel.CreateMapper().MapTo(selfCalibrationRecord) : null;
            }

            private ExternalCalibrationModel CreateExternalCalibrationData(AssetEntry source)
            {
                var externalCalibrationRecord = source.ExternalCalibration;

                return externalCalibrationRecord != null ? ExternalCalibrationModel.CreateMapper().MapTo(externalCalibrationRecord) : null;
            }

            /// <summary>
            /// The order matters: "past due" is checked before "OK". Any asset that cannot be
            /// externally calibrated, or has no external calibration record, is reported as OK.
            /// </summary>
            private CalibrationStatus ComputeCalibrationStatus(AssetEntry source)
            {
                if (source.SupportsExternalCalibration != true)
                {
                    return CalibrationStatus.CalibrationOk;
                }

                var lastExternalCalibration = source.ExternalCalibration;
                if (lastExternalCalibration == null)
                {
                    return CalibrationStatus.CalibrationOk;
                }

                if (IsPastCalibrationDueDate(lastExternalCalibration))
                {
                    return CalibrationStatus.PastCalibrationDueDate;
                }

                if (IsCalibrationOk(lastExternalCalibration))
                {
                    return CalibrationStatus.CalibrationOk;
                }

                return CalibrationStatus.ApproachingCalibrationDueDate;
            }

            /// <summary>
            /// Both checks compare against UtcNow, so NextRecommendedDate is assumed to be in UTC.
            /// </summary>
            private bool IsPastCalibrationDueDate(CalibrationHistoryEntry lastExternalCalibration)
            {
                var nextRecommendedDate = lastExternalCalibration.NextRecommendedDate;
                return DateTime.UtcNow > nextRecommendedDate;
            }

            /// <summary>
            /// This is OK only while more than the window remains. With a due date of June 30 and a
            /// 14-day window, it is OK until June 16, then approaching until June 30, then past
            /// due.
            /// </summary>
            private bool IsCalibrationOk(CalibrationHistoryEntry lastExternalCalibration)
            {
                var nextRecommendedDate = lastExternalCalibration.NextRecommendedDate;
                var approachingCalibrationStartDate = nextRecommendedDate.AddDays(-_daysUntilCalibrationDueDate);

                return DateTime.UtcNow < approachingCalibrationStartDate;
            }
        }
    }
}
