// Stand-in for the system API's property bag (NationalInstruments.SystemApi).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace NationalInstruments.SystemApi
{
    /// <summary>
    /// The properties of one hardware resource, keyed by <see cref="AttributeTag"/>. A value is
    /// stored as the type its tag declares (see <see cref="PropertyType"/>), so a number read from
    /// JSON becomes the tag's <see cref="int"/>, <see cref="uint"/> or <see cref="double"/> and an
    /// ISO 8601 text a UTC <see cref="DateTime"/>. In JSON a bag is an object from each tag's
    /// written form (see <see cref="AttributeTag.ToString"/>) to its value.
    /// </summary>
    [JsonConverter(typeof(PropertyBagJsonConverter))]
    public class PropertyBag : IReadOnlyPropertyBag
    {
        private readonly Dictionary<AttributeTag, object> _properties = new Dictionary<AttributeTag, object>();

        /// <inheritdoc />
        public IEnumerable<AttributeTag> AttributeTags => _properties.Keys;

        /// <inheritdoc />
        public bool ContainsProperty(AttributeTag tag)
        {
            return tag != null && _properties.ContainsKey(tag);
        }

        /// <inheritdoc />
        public object GetProperty(AttributeTag tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }

            if (!_properties.TryGetValue(tag, out var value))
            {
                throw new KeyNotFoundException($"The property bag holds no value for {tag}.");
            }

            return value;
        }

        /// <inheritdoc />
        public T GetPropertyOrDefault<T>(AttributeTag tag, T defaultValue)
        {
            if (tag == null || !_properties.TryGetValue(tag, out var value))
            {
                return defaultValue;
            }

            if (value is T typedValue)
            {
                return typedValue;
            }

            return ConvertForReading<T>(tag, value);
        }

        /// <summary>
        /// Stores a value for the tag, converted to the type the tag declares.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="value">The value; not null.</param>
        /// <param name="overwrite">Whether a value the bag already holds for the tag is replaced.</param>
        /// <exception cref="ArgumentException">The value does not fit the tag's type, or the bag
        /// already holds a value for the tag and <paramref name="overwrite"/> is false.</exception>
        public void SetProperty(AttributeTag tag, object value, bool overwrite)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }

            if (value == null)
            {
                throw new ArgumentNullException(nameof(value), $"A property bag holds no null values ({tag}).");
            }

            if (!overwrite && _properties.ContainsKey(tag))
            {
                throw new ArgumentException($"The property bag already holds a value for {tag}.", nameof(tag));
            }

            _properties[tag] = ConvertForStoring(tag, value);
        }

        private static object ConvertForStoring(AttributeTag tag, object value)
        {
            try
            {
                switch (tag.PropertyType)
                {
                    case PropertyType.Boolean:
                        return value is string booleanText ? bool.Parse(booleanText) : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    case PropertyType.Int32:
                        return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    case PropertyType.UInt32:
                        return Convert.ToUInt32(value, CultureInfo.InvariantCulture);
                    case PropertyType.Double:
                        return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    case PropertyType.String:
                        return value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
                    case PropertyType.DateTime:
                        return ToUtcDateTime(value);
                    default:
                        return value;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                throw new ArgumentException($"The value '{value}' does not fit {tag}, a {tag.PropertyType} property.", nameof(value), e);
            }
        }

        private static DateTime ToUtcDateTime(object value)
        {
            switch (value)
            {
                case DateTime dateTime:
                    return dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
                case DateTimeOffset dateTimeOffset:
                    return dateTimeOffset.UtcDateTime;
                case string text:
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                default:
                    throw new InvalidCastException($"A {value.GetType().Name} is not a date and time.");
            }
        }

        private static T ConvertForReading<T>(AttributeTag tag, object value)
        {
            var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (targetType.IsEnum)
                {
                    var underlying = Convert.ChangeType(value, Enum.GetUnderlyingType(targetType), CultureInfo.InvariantCulture);
                    return (T)Enum.ToObject(targetType, underlying);
                }

                if (targetType == typeof(DateTime))
                {
                    return (T)(object)ToUtcDateTime(value);
                }

                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(targetType))
                {
                    return (T)Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                throw new InvalidCastException($"The value '{value}' of {tag} cannot be read as {typeof(T).Name}.", e);
            }

            throw new InvalidCastException($"The value '{value}' of {tag} is a {value.GetType().Name}, not a {typeof(T).Name}.");
        }
    }
}
