// Stand-in for the system API's attribute tags (NationalInstruments.SystemApi).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace NationalInstruments.SystemApi
{
    /// <summary>
    /// Names one property of a hardware resource: a numeric identifier and the type of its values.
    /// Tags are equal when their identifiers are equal. The named tags below are laid out 0x1000
    /// identifiers apart, so a numbered family (driver 0, 1, ...; sensor 0, 1,
    /// ...) is reached by adding the index to its first tag, as in <c>DriverProgName0 + 1</c>.
    /// In JSON a tag is written as its name, as "Name+index" for a member of a family past the
    /// first, or as its decimal identifier when it has no name.
    /// </summary>
    [JsonConverter(typeof(AttributeTagJsonConverter))]
    public sealed class AttributeTag : IEquatable<AttributeTag>
    {
        /// <summary>
        /// Identifier distance between two named tags; a family has room for this many members.
        /// </summary>
        private const uint NamedTagSpacing = 0x1000;

        /// <summary>
        /// Identifier of the named tag with ordinal 0.
        /// </summary>
        private const uint NamedTagBase = 0x01000000;

        private static readonly Lazy<Dictionary<string, AttributeTag>> NamedTagsByName =
            new Lazy<Dictionary<string, AttributeTag>>(CollectNamedTags);

        private static readonly Lazy<Dictionary<uint, AttributeTag>> NamedTagsById =
            new Lazy<Dictionary<uint, AttributeTag>>(() => NamedTagsByName.Value.Values.ToDictionary(tag => tag.Id));

        private readonly string _name;

        /// <summary>Whether the resource is a device (an asset candidate) rather than a software item.</summary>
        public static readonly AttributeTag ItemIsDevice = Define(nameof(ItemIsDevice), 1, PropertyType.Boolean);

        /// <summary>Whether the resource is present; an <see cref="SystemApi.IsPresentStatus"/> value as <see cref="int"/>.</summary>
        public static readonly AttributeTag IsPresentStatus = Define(nameof(IsPresentStatus), 2, PropertyType.Int32);

        /// <summary>Whether the resource is a product of the system's own vendor (an NI product).</summary>
        public static readonly AttributeTag IsProductNI = Define(nameof(IsProductNI), 3, PropertyType.Boolean);

        /// <summary>Whether the resource is simulated or virtual rather than real hardware.</summary>
        public static readonly AttributeTag SimulatedVirtual = Define(nameof(SimulatedVirtual), 4, PropertyType.Boolean);

        /// <summary>The model name.</summary>
        public static readonly AttributeTag ModelName = Define(nameof(ModelName), 5, PropertyType.String);

        /// <summary>The numeric model code.</summary>
        public static readonly AttributeTag ModelNumber = Define(nameof(ModelNumber), 6, PropertyType.UInt32);

        /// <summary>The vendor name.</summary>
        public static readonly AttributeTag VendorName = Define(nameof(VendorName), 7, PropertyType.String);

        /// <summary>The numeric vendor code.</summary>
        public static readonly AttributeTag VendorNumber = Define(nameof(VendorNumber), 8, PropertyType.UInt32);

        /// <summary>The serial number.</summary>
        public static readonly AttributeTag SerialNumber = Define(nameof(SerialNumber), 9, PropertyType.String);

        /// <summary>The firmware revision.</summary>
        public static readonly AttributeTag FirmwareRevision = Define(nameof(FirmwareRevision), 10, PropertyType.String);

        /// <summary>The hardware revision.</summary>
        public static readonly AttributeTag HardwareRevision = Define(nameof(HardwareRevision), 11, PropertyType.String);

        /// <summary>The bus the resource is on; an <see cref="AttrBusType"/> value as <see cref="uint"/>.</summary>
        public static readonly AttributeTag ProvidesBusType = Define(nameof(ProvidesBusType), 12, PropertyType.UInt32);

        /// <summary>The name of the link this resource provides to others (a chassis's backplane).</summary>
        public static readonly AttributeTag ProvidesLinkName = Define(nameof(ProvidesLinkName), 13, PropertyType.String);

        /// <summary>The name of the link this resource is connected to (the chassis a module sits in).</summary>
        public static readonly AttributeTag ConnectsToLinkName = Define(nameof(ConnectsToLinkName), 14, PropertyType.String);

        /// <summary>The slot the resource sits in.</summary>
        public static readonly AttributeTag SlotNumber = Define(nameof(SlotNumber), 15, PropertyType.Int32);

        /// <summary>How many drivers the resource has; driver i is described by the Driver*0 + i tags.</summary>
        public static readonly AttributeTag NumberOfDrivers = Define(nameof(NumberOfDrivers), 16, PropertyType.Int32);

        /// <summary>The name of the resource in the first driver (a VISA resource name for ni-visa); + i for driver i.</summary>
        public static readonly AttributeTag DriverItemName0 = Define(nameof(DriverItemName0), 17, PropertyType.String);

        /// <summary>The programmatic name of the first driver, such as ni-visa; + i for driver i.</summary>
        public static readonly AttributeTag DriverProgName0 = Define(nameof(DriverProgName0), 18, PropertyType.String);

        /// <summary>The user's alias of the resource in the first driver; + i for driver i.</summary>
        public static readonly AttributeTag DriverUserAlias0 = Define(nameof(DriverUserAlias0), 19, PropertyType.String);

        /// <summary>How many temperature sensors the resource has.</summary>
        public static readonly AttributeTag SensorTempCount = Define(nameof(SensorTempCount), 20, PropertyType.Int32);

        /// <summary>The name of the first temperature sensor; + i for sensor i.</summary>
        public static readonly AttributeTag SensorTempName0 = Define(nameof(SensorTempName0), 21, PropertyType.String);

        /// <summary>The reading of the first temperature sensor in degrees Celsius; + i for sensor i.</summary>
        public static readonly AttributeTag SensorTempReading0 = Define(nameof(SensorTempReading0), 22, PropertyType.Double);

        /// <summary>Whether the resource supports any kind of calibration.</summary>
        public static readonly AttributeTag SupportCalAny = Define(nameof(SupportCalAny), 23, PropertyType.Boolean);

        /// <summary>Whether the resource supports self (internal) calibration.</summary>
        public static readonly AttributeTag CalIntSupport = Define(nameof(CalIntSupport), 24, PropertyType.Boolean);

        /// <summary>When the last self-calibration ran (UTC).</summary>
        public static readonly AttributeTag CalIntLastTime = Define(nameof(CalIntLastTime), 25, PropertyType.DateTime);

        /// <summary>Whether the last self-calibration was a limited one.</summary>
        public static readonly AttributeTag CalIntLastLimited = Define(nameof(CalIntLastLimited), 26, PropertyType.Boolean);

        /// <summary>The temperature in degrees Celsius at the last self-calibration; + i for sensor i.</summary>
        public static readonly AttributeTag CalIntLastTempC = Define(nameof(CalIntLastTempC), 27, PropertyType.Double);

        /// <summary>Whether the resource supports external calibration.</summary>
        public static readonly AttributeTag CalExtSupport = Define(nameof(CalExtSupport), 28, PropertyType.Boolean);

        /// <summary>When the last external calibration was done (UTC).</summary>
        public static readonly AttributeTag CalExtLastTime = Define(nameof(CalExtLastTime), 29, PropertyType.DateTime);

        /// <summary>When the next external calibration is due (UTC).</summary>
        public static readonly AttributeTag CalExtNextTime = Define(nameof(CalExtNextTime), 30, PropertyType.DateTime);

        /// <summary>The recommended external calibration interval, in months.</summary>
        public static readonly AttributeTag CalExtRecommendedInterval = Define(nameof(CalExtRecommendedInterval), 31, PropertyType.Int32);

        /// <summary>Whether the last external calibration was a limited one.</summary>
        public static readonly AttributeTag CalExtLastLimited = Define(nameof(CalExtLastLimited), 32, PropertyType.Boolean);

        /// <summary>The temperature in degrees Celsius at the last external calibration.</summary>
        public static readonly AttributeTag CalExtLastTempC = Define(nameof(CalExtLastTempC), 33, PropertyType.Double);

        /// <summary>The checksum of the external calibration data.</summary>
        public static readonly AttributeTag CalExtChecksum = Define(nameof(CalExtChecksum), 34, PropertyType.String);

        /// <summary>Whether the resource supports limited external calibration.</summary>
        public static readonly AttributeTag CalExtSupportsLimited = Define(nameof(CalExtSupportsLimited), 35, PropertyType.Boolean);

        /// <summary>Whether external calibration data can be written to the resource.</summary>
        public static readonly AttributeTag CalExtSupportsWrite = Define(nameof(CalExtSupportsWrite), 36, PropertyType.Boolean);

        /// <summary>Comments stored with the calibration data.</summary>
        public static readonly AttributeTag CalMiscComments = Define(nameof(CalMiscComments), 37, PropertyType.String);

        /// <summary>
        /// Creates a tag from its identifier; its values keep the type they are given.
        /// </summary>
        /// <param name="id">The tag's identifier.</param>
        public AttributeTag(uint id)
            : this(id, PropertyType.Unspecified)
        {
        }

        /// <summary>
        /// Creates a tag from its identifier and the type of its values.
        /// </summary>
        /// <param name="id">The tag's identifier.</param>
        /// <param name="propertyType">The type a property bag stores the tag's values as.</param>
        public AttributeTag(uint id, PropertyType propertyType)
            : this(id, propertyType, null)
        {
        }

        private AttributeTag(uint id, PropertyType propertyType, string name)
        {
            Id = id;
            PropertyType = propertyType;
            _name = name;
        }

        /// <summary>
        /// The tag's identifier.
        /// </summary>
        public uint Id { get; }

        /// <summary>
        /// The type a property bag stores the tag's values as.
        /// </summary>
        public PropertyType PropertyType { get; }

        /// <summary>
        /// The tag <paramref name="offset"/> places after <paramref name="tag"/>, with its value
        /// type: the member of a numbered family, such as the second driver's
        /// <c>DriverProgName0 + 1</c>.
        /// </summary>
        public static AttributeTag operator +(AttributeTag tag, int offset)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }

            return new AttributeTag(unchecked((uint)(tag.Id + offset)), tag.PropertyType);
        }

        /// <summary>
        /// Whether two tags have the same identifier.
        /// </summary>
        public static bool operator ==(AttributeTag left, AttributeTag right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Whether two tags have different identifiers.
        /// </summary>
        public static bool operator !=(AttributeTag left, AttributeTag right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Reads a tag from its written form: a tag name ("SerialNumber"), a family member
        /// ("DriverProgName0+1"), or an identifier in decimal or in hex with a 0x prefix. A named
        /// tag or family member comes with its value type; an identifier of a named tag gives
        /// that tag.
        /// </summary>
        /// <param name="text">The written tag.</param>
        /// <returns>The tag.</returns>
        /// <exception cref="FormatException">The text names no tag.</exception>
        public static AttributeTag Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new FormatException("An attribute tag cannot be empty.");
            }

            var trimmed = text.Trim();
            if (TryParseId(trimmed, out var id))
            {
                return NamedTagsById.Value.TryGetValue(id, out var namedTag) ? namedTag : FromNamedFamily(id) ?? new AttributeTag(id);
            }

            var plus = trimmed.IndexOf('+');
            var name = plus < 0 ? trimmed : trimmed.Substring(0, plus).Trim();
            if (!NamedTagsByName.Value.TryGetValue(name, out var baseTag))
            {
                throw new FormatException($"'{text}' is not an attribute tag name or identifier.");
            }

            if (plus < 0)
            {
                return baseTag;
            }

            if (!int.TryParse(trimmed.Substring(plus + 1).Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var offset) ||
                offset >= NamedTagSpacing)
            {
                throw new FormatException($"'{text}' does not give a valid index after '+'.");
            }

            return baseTag + offset;
        }

        /// <summary>
        /// Whether <paramref name="other"/> has the same identifier.
        /// </summary>
        public bool Equals(AttributeTag other)
        {
            return !ReferenceEquals(other, null) && Id == other.Id;
        }

        /// <summary>
        /// Whether <paramref name="obj"/> is a tag with the same identifier.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as AttributeTag);
        }

        /// <summary>
        /// A hash of the identifier.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// The tag's written form: its name, "Name+index" for a family member past the first, or
        /// its decimal identifier; <see cref="Parse"/> reads it back.
        /// </summary>
        public override string ToString()
        {
            if (_name != null)
            {
                return _name;
            }

            if (NamedTagsById.Value.TryGetValue(Id, out var namedTag))
            {
                return namedTag._name;
            }

            var familyBase = FindFamilyBase(Id);
            if (familyBase != null)
            {
                return familyBase._name + "+" + (Id - familyBase.Id).ToString(CultureInfo.InvariantCulture);
            }

            return Id.ToString(CultureInfo.InvariantCulture);
        }

        private static AttributeTag Define(string name, uint ordinal, PropertyType propertyType)
        {
            return new AttributeTag(NamedTagBase + ordinal * NamedTagSpacing, propertyType, name);
        }

        private static Dictionary<string, AttributeTag> CollectNamedTags()
        {
            return typeof(AttributeTag)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.FieldType == typeof(AttributeTag))
                .Select(field => (AttributeTag)field.GetValue(null))
                .ToDictionary(tag => tag._name, StringComparer.Ordinal);
        }

        private static AttributeTag FromNamedFamily(uint id)
        {
            var familyBase = FindFamilyBase(id);
            return familyBase == null ? null : familyBase + (int)(id - familyBase.Id);
        }

        private static AttributeTag FindFamilyBase(uint id)
        {
            if (id < NamedTagBase)
            {
                return null;
            }

            var baseId = id - (id - NamedTagBase) % NamedTagSpacing;
            return NamedTagsById.Value.TryGetValue(baseId, out var familyBase) ? familyBase : null;
        }

        private static bool TryParseId(string text, out uint id)
        {
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return uint.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out id);
            }

            return uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out id);
        }
    }
}
