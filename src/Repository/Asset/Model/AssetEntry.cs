/*
 * Holds one stored asset record and builds it, either value by value or from the property bag of a
 * discovered device. The nested Builder collects values in private fields. Build derives the asset
 * identifier from the model, vendor, serial and bus values, stamps a last-updated time when none
 * was given, and copies everything into an entry that outside code can only read. FromPropertyBag
 * fills the builder in a fixed order: identification first, then location, then calibration. That
 * order matters because the later steps call ComputeAssetIdentifier, which reads the
 * identification fields the first step sets. Equality and hashing cover every field except Id and
 * LastUpdatedDate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.Skyline.Shared.Helper;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model
{
    /// <summary>
    /// Two entries compare equal when all device, location, calibration, keyword and property
    /// values match, even if their database Id or LastUpdatedDate differ.
    /// </summary>
    internal class AssetEntry : IEquatable<AssetEntry>
    {
        /// <summary>
        /// Private, so code outside this class creates instances only through the nested Builder;
        /// every property setter is private as well.
        /// </summary>
        private AssetEntry()
        {
        }

        /// <summary>
        /// Marks Id as the document key, which the MongoDB driver stores under _id.
        /// </summary>
        [BsonId]
        public ObjectId Id { get; private set; }

        /// <summary>
        /// No builder method sets this directly: Build always recomputes it from the identification
        /// fields, so changing model, vendor, serial or bus type changes it.
        /// </summary>
        public string AssetIdentifier { get; private set; }

        public AssetClassEntry AssetClass { get; private set; }

        public string SerialNumber { get; private set; }

        public string ModelName { get; private set; }

        public uint ModelNumber { get; private set; }

        public string VendorName { get; private set; }

        public uint VendorNumber { get; private set; }

        public string AssetName { get; private set; }

        public string FirmwareVersion { get; private set; }

        public string HardwareVersion { get; private set; }

        public AttrBusType BusType { get; private set; }

        public string VisaResourceName { get; private set; }

        /// <summary>
        /// When built by FromPropertyBag, this location record carries the same asset identifier as
        /// the entry.
        /// </summary>
        public LocationHistoryEntry Location { get; private set; }

        /// <summary>
        /// Compared element by element in order in Equals, so the same sensors listed in another
        /// order make two entries unequal.
        /// </summary>
        public IEnumerable<SensorTemperatureEntry> TemperatureSensors { get; private set; }

        /// <summary>
        /// Null means no value was given; FromPropertyBag leaves it unset when the bag lacks the
        /// support tag.
        /// </summary>
        public bool? SupportsAnyCalibration { get; private set; }

        public bool? SupportsSelfCalibration { get; private set; }

        /// <summary>
        /// FromPropertyBag sets this only when self-calibration is supported and the last
        /// calibration date is later than the minimum valid date.
        /// </summary>
        public CalibrationHistoryEntry SelfCalibration { get; private set; }

        public bool? SupportsExternalCalibration { get; private set; }

        public CalibrationHistoryEntry ExternalCalibration { get; private set; }

        /// <summary>
        /// Left out of Equals and GetHashCode, so a refresh that changes only this time keeps the
        /// entry equal.
        /// </summary>
        public DateTime LastUpdatedDate { get; private set; }

        public bool IsNIAsset { get; private set; }

        public IEnumerable<string> Keywords { get; private set; }

        /// <summary>
        /// Compared with SequenceEqual over key/value pairs in enumeration order, so dictionaries
        /// with the same contents that enumerate in a different order do not match.
        /// </summary>
        public IDictionary<string, string> Properties { get; private set; }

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

            // The exact runtime type must match, so an instance of a derived type never equals a
            // plain AssetEntry, even when every field matches.
            return obj.GetType() == this.GetType() && Equals((AssetEntry)obj);
        }

        public bool Equals(AssetEntry other)
        {
            // The cast to object keeps this check from calling the overloaded == operator, which
            // would route back into Equals.
            if ((object)other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares every field except Id and LastUpdatedDate. Static string.Equals is ordinal
            // and case-sensitive, and it treats two nulls as equal. The three SequenceEqual calls
            // run on this entry's collections, so TemperatureSensors, Keywords and Properties need
            // values here.
            return string.Equals(AssetIdentifier, other.AssetIdentifier) &&
                   AssetClass == other.AssetClass &&
                   string.Equals(SerialNumber, other.SerialNumber) &&
                   string.Equals(ModelName, other.ModelName) &&
                   ModelNumber == other.ModelNumber &&
                   string.Equals(VendorName, other.VendorName) &&
                   VendorNumber == other.VendorNumber &&
                   string.Equals(AssetName, other.AssetName) &&
                   string.Equals(FirmwareVersion, other.FirmwareVersion) &&
                   string.Equals(HardwareVersion, other.HardwareVersion) &&
                   Equals(BusType, other.BusType) &&
                   string.Equals(VisaResourceName, other.VisaResourceName) &&
                   TemperatureSensors.SequenceEqual(other.TemperatureSensors) &&
                   SupportsAnyCalibration == other.SupportsAnyCalibration &&
                   SupportsSelfCalibration == other.SupportsSelfCalibration &&
                   SupportsExternalCalibration == other.SupportsExternalCalibration &&
                   this.Location == other.Location &&
                   SelfCalibration == other.SelfCalibration &&
                   ExternalCalibration == other.ExternalCalibration &&
                   IsNIAsset == other.IsNIAsset &&
                   Keywords.SequenceEqual(other.Keywords) &&
                   Properties.SequenceEqual(other.Properties);
        }

        public override int GetHashCode()
        {
            // Unchecked makes the repeated multiply-by-397 wrap on overflow instead of throwing,
            // even if the project turns on checked arithmetic.
            unchecked
            {
                // A null string adds 0, which fits Equals treating two null strings as equal.
                var hashCode = AssetIdentifier != null ? AssetIdentifier.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ AssetClass.GetHashCode();
                hashCode = (hashCode * 397) ^ (SerialNumber != null ? SerialNumber.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ModelName != null ? ModelName.GetHashCode() : 0);
                // The uint is reinterpreted as an int; in this unchecked block, 4,000,000,000
                // becomes -294,967,296 instead of overflowing.
                hashCode = (hashCode * 397) ^ (int)ModelNumber;
                hashCode = (hashCode * 397) ^ (VendorName != null ? VendorName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)VendorNumber;
                hashCode = (hashCode * 397) ^ (AssetName != null ? AssetName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (FirmwareVersion != null ? FirmwareVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (HardwareVersion != null ? HardwareVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ BusType.GetHashCode();
                hashCode = (hashCode * 397) ^ (VisaResourceName != null ? VisaResourceName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Location != null ? this.Location.GetHashCode() : 0);
                // Uses a sequence hash, which matches the element-by-element comparison in Equals.
                hashCode = (hashCode * 397) ^ (TemperatureSensors.GetSequenceHashCode());
                // For a nullable bool, null hashes to 0, the same as false; Equals still tells the
                // two apart, so only the hash collides.
                hashCode = (hashCode * 397) ^ SupportsAnyCalibration.GetHashCode();
                hashCode = (hashCode * 397) ^ SupportsSelfCalibration.GetHashCode();
                hashCode = (hashCode * 397) ^ (SelfCalibration != null ? SelfCalibration.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ SupportsExternalCalibration.GetHashCode();
                hashCode = (hashCode * 397) ^ (ExternalCalibration != null ? ExternalCalibration.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ IsNIAsset.GetHashCode();
                hashCode = (hashCode * 397) ^ (Keywords != null ? Keywords.GetSequenceHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Properties != null ? Properties.GetSequenceHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(AssetEntry left, AssetEntry right)
        {
            // Static object.Equals returns true for two nulls and false when only one side is
            // null; otherwise it calls the instance Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(AssetEntry left, AssetEntry right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Returns an empty builder; chain the With, From or FromPropertyBag calls and finish with
        /// Build.
        /// </summary>
        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// A mutable collector of entry values: each With method overwrites one field and returns
        /// the same builder for chaining, and Build can be called more than once.
        /// </summary>
        public class Builder
        {
            private ObjectId _id;

            private AssetClassEntry _assetClass;

            private string _serialNumber;

            private string _modelName;

            private uint _modelNumber;

            private string _vendorName;

            private uint _vendorNumber;

            private string _assetName;

            private string _firmwareVersion;

            private string _hardwareVersion;

            private AttrBusType _busType;

            private string _visaResourceName;

            private LocationHistoryEntry _location;

            private IEnumerable<SensorTemperatureEntry> _temperatureSensors;

            private bool? _supportsAnyCalibration;

            private bool? _supportsSelfCalibration;

            private CalibrationHistoryEntry _selfCalibration;

            private bool? _supportsExternalCalibration;

            private CalibrationHistoryEntry _externalCalibration;

            private DateTime _lastUpdatedDate;

            /// <summary>
            /// Records whether WithLastUpdatedDate was called, because the date field alone can't
            /// tell an unset default apart from a real value.
            /// </summary>
            private bool _hasLastUpdatedDate;

            private bool _isNIAsset;

            private IEnumerable<string> _keywords;

            private IDictionary<string, string> _properties;

            internal Builder()
            {
            }

            public AssetEntry Build()
            {
                // The identifier is computed first, so invalid identification throws before the
                // entry is created.
                string assetIdentifier = ComputeAssetIdentifier();

                // Without an explicit date, each Build stamps the current UTC time. From does not
                // copy LastUpdatedDate, so rebuilding a copied entry gets a new time unless
                // WithLastUpdatedDate is called.
                if (!_hasLastUpdatedDate)
                {
                    _lastUpdatedDate = DateTime.UtcNow;
                }

                // Collections are assigned by reference, so the entry shares the lists and
                // dictionary handed to the builder.
                return new AssetEntry
                {
                    Id = _id,
                    AssetIdentifier = assetIdentifier,
                    AssetClass = _assetClass,
                    SerialNumber = _serialNumber,
                    ModelName = _modelName,
                    ModelNumber = _modelNumber,
                    VendorName = _vendorName,
                    VendorNumber = _vendorNumber,
                    AssetName = _assetName,
                    FirmwareVersion = _firmwareVersion,
                    HardwareVersion = _hardwareVersion,
                    BusType = _busType,
                    VisaResourceName = _visaResourceName,
                    Location = _location,
                    TemperatureSensors = _temperatureSensors,
                    SupportsAnyCalibration = _supportsAnyCalibration,
                    SupportsSelfCalibration = _supportsSelfCalibration,
                    SelfCalibration = _selfCalibration,
                    SupportsExternalCalibration = _supportsExternalCalibration,
                    ExternalCalibration = _externalCalibration,
                    LastUpdatedDate = _lastUpdatedDate,
                    IsNIAsset = _isNIAsset,
                    Keywords = _keywords,
                    Properties = _properties
                };
            }

            /// <summary>
            /// Build, SetLocationProperties and both calibration steps call this, so they embed the
            /// same identifier as long as the identification fields don't change in between.
            /// </summary>
            private string ComputeAssetIdentifier()
            {
                try
                {
                    return new AssetIdentifierBuilder()
                        .WithModelName(_modelName)
                        .WithModelNumber(_modelNumber)
                        .WithSerialNumber(_serialNumber)
                        .WithVendorName(_vendorName)
                        .WithVendorNumber(_vendorNumber)
                        .WithBusType(_busType)
                        .Build();
                }
                catch (InvalidOperationException e)
                {
                    // Rethrows with the resource details added; only the caught exception's
                    // message is carried over, not the exception itself.
                    throw new InvalidOperationException(BuildErrorMessage(e.Message));
                }
            }

            private string BuildErrorMessage(string baseMessage)
            {
                // For base message M and values A, V, F and H this yields "M Resource details:
                // assetName: A, VISAResourceName: V, firmwareVersion: F, hardwareVersion: H."; a
                // null field prints as nothing.
                var message = new StringBuilder(baseMessage);
                message.Append(" Resource details: ");
                message.Append($"assetName: {_assetName}, ");
                message.Append($"VISAResourceName: {_visaResourceName}, ");
                message.Append($"firmwareVersion: {_firmwareVersion}, ");
                message.Append($"hardwareVersion: {_hardwareVersion}.");

                return message.ToString();
            }

            /// <summary>
            /// Copies every field except LastUpdatedDate and the asset identifier, which Build
            /// derives again; collections are shared by reference with the source entry.
            /// </summary>
            public Builder From(AssetEntry entry)
            {
                _id = entry.Id;
                _assetClass = entry.AssetClass;
                _serialNumber = entry.SerialNumber;
                _modelName = entry.ModelName;
                _modelNumber = entry.ModelNumber;
                _vendorName = entry.VendorName;
                _vendorNumber = entry.VendorNumber;
                _assetName = entry.AssetName;
                _firmwareVersion = entry.FirmwareVersion;
                _hardwareVersion = entry.HardwareVersion;
                _busType = entry.BusType;
                _visaResourceName = entry.VisaResourceName;
                _location = entry.Location;
                _temperatureSensors = entry.TemperatureSensors;
                _supportsAnyCalibration = entry.SupportsAnyCalibration;
                _supportsSelfCalibration = entry.SupportsSelfCalibration;
                _selfCalibration = entry.SelfCalibration;
                _supportsExternalCalibration = entry.SupportsExternalCalibration;
                _externalCalibration = entry.ExternalCalibration;
                _isNIAsset = entry.IsNIAsset;
                _keywords = entry.Keywords;
                _properties = entry.Properties;

                return this;
            }

            /// <summary>
            /// These six values are the inputs to ComputeAssetIdentifier, so setting them changes
            /// the identifier that Build produces.
            /// </summary>
            public Builder WithIdentification(uint modelNumber, string modelName, string serialNumber,
                uint vendorNumber, string vendorName, AttrBusType busType)
            {
                _modelNumber = modelNumber;
                _modelName = modelName;
                _serialNumber = serialNumber;
                _vendorNumber = vendorNumber;
                _vendorName = vendorName;
                _busType = busType;
                return this;
            }

            public Builder WithAssetClass(AssetClassEntry assetClass)
            {
                _assetClass = assetClass;
                return this;
            }

            public Builder WithAssetName(string assetName)
            {
                _assetName = assetName;
                return this;
            }

            public Builder WithTemperatureSensors(IEnumerable<SensorTemperatureEntry> temperatureSensors)
            {
                _temperatureSensors = temperatureSensors;
                return this;
            }

            public Builder WithFirmwareVersion(string firmwareVersion)
            {
                _firmwareVersion = firmwareVersion;
                return this;
            }

            public Builder WithHardwareVersion(string hardwareVersion)
            {
                _hardwareVersion = hardwareVersion;
                return this;
            }

            public Builder WithVisaResourceName(string visaResourceName)
            {
                _visaResourceName = visaResourceName;
                return this;
            }

            public Builder WithLocation(LocationHistoryEntry location)
            {
                _location = location;
                return this;
            }

            public Builder WithSupportsAnyCalibration(bool? supportsAnyCalibration)
            {
                _supportsAnyCalibration = supportsAnyCalibration;
                return this;
            }

            public Builder WithSupportsSelfCalibration(bool? supportsSelfCalibration)
            {
                _supportsSelfCalibration = supportsSelfCalibration;
                return this;
            }

            public Builder WithSupportsExternalCalibration(bool? supportsExternalCalibration)
            {
                _supportsExternalCalibration = supportsExternalCalibration;
                return this;
            }

            public Builder WithSelfCalibration(CalibrationHistoryEntry selfCalibration)
            {
                _selfCalibration = selfCalibration;
                return this;
            }

            public Builder WithExternalCalibration(CalibrationHistoryEntry externalCalibration)
            {
                _externalCalibration = externalCalibration;
                return this;
            }

            /// <summary>
            /// Setting the flag stops Build from replacing this date with the current time.
            /// </summary>
            public Builder WithLastUpdatedDate(DateTime lastUpdatedDate)
            {
                _hasLastUpdatedDate = true;
                _lastUpdatedDate = lastUpdatedDate;
                return this;
            }

            public Builder WithIsNIAsset(bool isNIAsset)
            {
                _isNIAsset = isNIAsset;
                return this;
            }

            public Builder WithKeywords(IEnumerable<string> keywords)
            {
                _keywords = keywords;
                return this;
            }

            public Builder WithProperties(IDictionary<string, string> properties)
            {
                _properties = properties;
                return this;
            }

            /// <summary>
            /// Identification is set first because location and calibration both compute the asset
            /// identifier from it. One createdDate is shared, so the entry, its location record and
            /// its calibration records carry the same time.
            /// </summary>
            public Builder FromPropertyBag(PropertyBagWithResourceUri propertyBagWithResourceUri, string minionId,
                string systemName, string parentName, ConnectionState connectionState)
            {
                var createdDate = DateTime.UtcNow;
                SetGeneralAssetProperties(propertyBagWithResourceUri.Bag, createdDate);
                SetLocationProperties(propertyBagWithResourceUri, minionId, systemName, parentName, connectionState,
                    createdDate);
                SetCalibrationSpecificProperties(propertyBagWithResourceUri.Bag, createdDate);

                return this;
            }

            private void SetGeneralAssetProperties(IReadOnlyPropertyBag assetBag, DateTime createdDate)
            {
                // Absent tags fall back to 0 or empty strings. The bus type is read as a raw uint
                // and then cast, so a missing tag yields AttrBusType value 0.
                WithIdentification(
                    SysApiUtilities.GetModelNumberOrDefault(assetBag, 0u),
                    assetBag.GetPropertyOrDefault(AttributeTag.ModelName, string.Empty),
                    assetBag.GetPropertyOrDefault(AttributeTag.SerialNumber, string.Empty),
                    assetBag.GetPropertyOrDefault(AttributeTag.VendorNumber, 0u),
                    assetBag.GetPropertyOrDefault(AttributeTag.VendorName, string.Empty),
                    (AttrBusType)assetBag.GetPropertyOrDefault(AttributeTag.ProvidesBusType, 0u));

                // Every entry built from a property bag gets the Discovered class.
                WithAssetClass(AssetClassEntry.Discovered);
                WithAssetName(assetBag.GetPropertyOrDefault(AttributeTag.DriverUserAlias0, string.Empty));
                WithTemperatureSensors(CreateTemperatureSensorInfos(
                    assetBag,
                    AttributeTag.SensorTempCount,
                    AttributeTag.SensorTempName0,
                    AttributeTag.SensorTempReading0));
                WithFirmwareVersion(assetBag.GetPropertyOrDefault(AttributeTag.FirmwareRevision, string.Empty));
                WithHardwareVersion(assetBag.GetPropertyOrDefault(AttributeTag.HardwareRevision, string.Empty));
                WithVisaResourceName(GetVisaResourceName(assetBag));
                // Passing the shared createdDate here sets _hasLastUpdatedDate, so Build keeps
                // this time instead of stamping a new one.
                WithLastUpdatedDate(createdDate);
                WithIsNIAsset(assetBag.GetPropertyOrDefault(AttributeTag.IsProductNI, false));
            }

            private string GetVisaResourceName(IReadOnlyPropertyBag assetBag)
            {
                // Driver tags are indexed by offset from the zero-index tag, so driver i uses
                // DriverProgName0 + i and DriverItemName0 + i. A missing count means zero drivers,
                // and the method returns an empty string.
                var numberOfDrivers = assetBag.GetPropertyOrDefault(AttributeTag.NumberOfDrivers, 0);
                for (var i = 0; i < numberOfDrivers; i++)
                {
                    var driverProgName = assetBag.GetPropertyOrDefault(AttributeTag.DriverProgName0 + i, string.Empty);

                    // The match is exact and case-sensitive, and the first matching driver wins.
                    // For example, with two drivers where only driver 1 is "ni-visa", the value
                    // under DriverItemName0 + 1 is returned.
                    if (driverProgName == "ni-visa")
                    {
                        return assetBag.GetPropertyOrDefault(AttributeTag.DriverItemName0 + i, string.Empty);
                    }
                }

                return string.Empty;
            }

            private IList<SensorTemperatureEntry> CreateTemperatureSensorInfos(IReadOnlyPropertyBag assetBag,
                AttributeTag tempCountTag, AttributeTag tempName0Tag, AttributeTag tempReading0Tag)
            {
                // A missing or zero count yields an empty list. Otherwise sensor i reads its name
                // and reading from the tags offset by i from the zero-index tags, defaulting to an
                // empty name and NaN. With a count of 2, the list has two entries, read from
                // offsets 0 and 1.
                var count = assetBag.GetPropertyOrDefault(tempCountTag, 0);
                var infos = new List<SensorTemperatureEntry>();
                for (var i = 0; i < count; i++)
                {
                    infos.Add(new SensorTemperatureEntry(
                        name: assetBag.GetPropertyOrDefault(tempName0Tag + i, string.Empty),
                        reading: assetBag.GetPropertyOrDefault(tempReading0Tag + i, double.NaN)));
                }

                return infos;
            }

            private void SetLocationProperties(PropertyBagWithResourceUri propertyBagWithResourceUri, string minionId,
                string systemName, string parentName, ConnectionState connectionState, DateTime createdDate)
            {
                // When the presence tag is missing, the raw value 1 is used before the cast.
                var isPresent =
                    (IsPresentStatus)propertyBagWithResourceUri.Bag.GetPropertyOrDefault(
                        AttributeTag.IsPresentStatus,
                        1);

                // Runs after SetGeneralAssetProperties, so the identifier reflects the bag's
                // identification values.
                var identifier = ComputeAssetIdentifier();
                // A missing slot tag stores LocationHistoryEntry.UnsetSlotNumber. The state
                // combines the connection state passed in with the presence value read above.
                var entry = LocationHistoryEntry.CreateBuilder()
                    .WithAssetIdentifier(identifier)
                    .WithMinionId(minionId)
                    .WithParent(parentName)
                    .WithResourceUri(propertyBagWithResourceUri.ResourceUri)
                    .WithSystemName(systemName)
                    .WithSlotNumber(propertyBagWithResourceUri.Bag.GetPropertyOrDefault(AttributeTag.SlotNumber,
                        LocationHistoryEntry.UnsetSlotNumber))
                    .WithState(new AssetStateEntry(connectionState, isPresent))
                    .WithCreatedDate(createdDate)
                    .Build();

                // Replaces any location already held by the builder, such as one copied by From.
                WithLocation(entry);
            }

            private void SetCalibrationSpecificProperties(IReadOnlyPropertyBag assetBag, DateTime createdDate)
            {
                // The local starts false, so a missing support tag leaves the builder's nullable
                // flag untouched and also skips the calibration record. When the tag exists, its
                // value is stored even if it is false. A builder filled by From keeps its earlier
                // flag when the tag is absent.
                var supportsSelfCalibration = false;
                if (assetBag.ContainsProperty(AttributeTag.CalIntSupport))
                {
                    supportsSelfCalibration = assetBag.GetPropertyOrDefault(AttributeTag.CalIntSupport, false);
                    WithSupportsSelfCalibration(supportsSelfCalibration);
                }

                var supportsExternalCalibration = false;
                if (assetBag.ContainsProperty(AttributeTag.CalExtSupport))
                {
                    supportsExternalCalibration = assetBag.GetPropertyOrDefault(AttributeTag.CalExtSupport, false);
                    WithSupportsExternalCalibration(supportsExternalCalibration);
                }

                // Only recorded; unlike the self and external flags, it doesn't decide whether any
                // calibration record is built.
                if (assetBag.ContainsProperty(AttributeTag.SupportCalAny))
                {
                    var supportsAnyCalibration = assetBag.GetPropertyOrDefault(AttributeTag.SupportCalAny, false);
                    WithSupportsAnyCalibration(supportsAnyCalibration);
                }

                // A supported calibration still adds no record when the create method returns null
                // for a missing or too-early date; any earlier record in the builder then stays.
                if (supportsSelfCalibration)
                {
                    var selfCalibrationEntry = CreateSelfCalibrationEntry(assetBag, createdDate);
                    if (selfCalibrationEntry != null)
                    {
                        WithSelfCalibration(selfCalibrationEntry);
                    }
                }

                if (supportsExternalCalibration)
                {
                    var externalCalibrationEntry = CreateExternalCalibrationEntry(assetBag, createdDate);
                    if (externalCalibrationEntry != null)
                    {
                        WithExternalCalibration(externalCalibrationEntry);
                    }
                }
            }

            private CalibrationHistoryEntry CreateSelfCalibrationEntry(IReadOnlyPropertyBag assetBag,
                DateTime createdDate)
            {
                // A missing date defaults to MinimumValidCalibrationDate, and the strict
                // greater-than rejects that value, so an absent date or one equal to the minimum
                // produces null.
                var lastCalibrationDate = assetBag.GetPropertyOrDefault(AttributeTag.CalIntLastTime,
                    DateTimeUtilities.MinimumValidCalibrationDate);
                if (lastCalibrationDate > DateTimeUtilities.MinimumValidCalibrationDate)
                {
                    var identifier = ComputeAssetIdentifier();
                    return CalibrationHistoryEntry.CreateBuilder()
                        .WithAssetIdentifier(identifier)
                        .WithTemperatureSensors(CreateSelfCalibrationTemperatureInfo(assetBag))
                        .WithIsLimited(assetBag.GetPropertyOrDefault(AttributeTag.CalIntLastLimited, false))
                        .WithCalibrationDate(lastCalibrationDate)
                        .WithCalibrationType(CalibrationTypeEntry.SelfCalibration)
                        .WithCreatedDate(createdDate)
                        .Build();
                }

                return null;
            }

            private IEnumerable<SensorTemperatureEntry> CreateSelfCalibrationTemperatureInfo(
                IReadOnlyPropertyBag assetBag)
            {
                // With a count tag, sensor i takes its name from CalIntTempName0 + i and its
                // reading from CalIntLastTempC + i, and a count of 0 gives an empty list. Without
                // the tag, one unnamed sensor is returned with the CalIntLastTempC value, or NaN.
                if (assetBag.ContainsProperty(SysApiUtilities.CalIntTempCount))
                {
                    return CreateTemperatureSensorInfos(assetBag, SysApiUtilities.CalIntTempCount,
                        SysApiUtilities.CalIntTempName0, AttributeTag.CalIntLastTempC);
                }

                var singleSensor = assetBag.GetPropertyOrDefault(AttributeTag.CalIntLastTempC, double.NaN);
                return EnumerableHelper.ToEnumerable(
                    new SensorTemperatureEntry(string.Empty, singleSensor));
            }

            private CalibrationHistoryEntry CreateExternalCalibrationEntry(IReadOnlyPropertyBag assetBag,
                DateTime createdDate)
            {
                // Same date rule as self-calibration: an absent date or one equal to
                // MinimumValidCalibrationDate makes the method return null.
                var lastCalibrationDate = assetBag.GetPropertyOrDefault(AttributeTag.CalExtLastTime,
                    DateTimeUtilities.MinimumValidCalibrationDate);
                if (lastCalibrationDate > DateTimeUtilities.MinimumValidCalibrationDate)
                {
                    var identifier = ComputeAssetIdentifier();
                    // When tags are absent this yields empty operator fields, comments and
                    // checksum, a recommended interval of -1, default(DateTime) as the next date,
                    // and false for both support flags.
                    return CalibrationHistoryEntry.CreateBuilder()
                        .WithAssetIdentifier(identifier)
                        .WithTemperatureSensors(CreateExternalCalibrationTemperatureSensorInfos(assetBag))
                        .WithIsLimited(assetBag.GetPropertyOrDefault(AttributeTag.CalExtLastLimited, false))
                        .WithCalibrationDate(lastCalibrationDate)
                        .WithCalibrationType(CalibrationTypeEntry.ExternalCalibration)
                        .WithOperator(new OperatorEntry(string.Empty, string.Empty))
                        .WithComments(assetBag.GetPropertyOrDefault(AttributeTag.CalMiscComments, string.Empty))
                        .WithChecksum(assetBag.GetPropertyOrDefault(AttributeTag.CalExtChecksum, string.Empty))
                        .WithRecommendedInterval(assetBag.GetPropertyOrDefault(AttributeTag.CalExtRecommendedInterval, -1))
                        .WithNextRecommendedDate(assetBag.GetPropertyOrDefault(AttributeTag.CalExtNextTime, default(DateTime)))
                        .WithSupportsLimited(assetBag.GetPropertyOrDefault(AttributeTag.CalExtSupportsLimited, false))
                        .WithSupportsWrite(assetBag.GetPropertyOrDefault(AttributeTag.CalExtSupportsWrite, false))
                        .WithCreatedDate(createdDate)
                        .Build();
                }

                return null;
            }

            private IEnumerable<SensorTemperatureEntry> CreateExternalCalibrationTemperatureSensorInfos(IReadOnlyPropertyBag assetBag)
            {
                // Always exactly one unnamed sensor, read from CalExtLastTempC or NaN when absent,
                // unlike the self-calibration path, which can read several sensors.
                var temperatureSensors = new List<SensorTemperatureEntry>();

                var temperature = assetBag.GetPropertyOrDefault(AttributeTag.CalExtLastTempC, double.NaN);
                var infoForSensor1 = new SensorTemperatureEntry(string.Empty, temperature);
                temperatureSensors.Add(infoForSensor1);

                return temperatureSensors;
            }
        }
    }
}
