// Stand-in for the service host's settings (NationalInstruments.Skyline.Shared.Service).
using System;
using System.ComponentModel;
using System.Globalization;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;

namespace NationalInstruments.Skyline.Shared.Service
{
    /// <summary>
    /// The settings of one configuration section. Values are strings converted on reading, with
    /// the invariant culture: numbers, booleans ("true"/"false"), enums by name, TimeSpan, Guid, Uri
    /// and anything else a TypeConverter can read from a string.
    /// </summary>
    public class ServiceSettings : IServiceSettings
    {
        private readonly SectionKeyValues _section;

        /// <summary>
        /// Wraps a configuration section.
        /// </summary>
        public ServiceSettings(SectionKeyValues section)
        {
            _section = section ?? throw new ArgumentNullException(nameof(section));
        }

        /// <summary>
        /// The setting with the given key converted to T, or the default value when the section
        /// has no such key (or its value is null or empty).
        /// </summary>
        /// <exception cref="FormatException">The value cannot be converted to T.</exception>
        public T GetSettingOrDefault<T>(string key, T defaultValue)
        {
            if (key == null || _section.KeyValues == null ||
                !_section.KeyValues.TryGetValue(key, out var value) || string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (targetType == typeof(string))
            {
                return (T)(object)value;
            }

            try
            {
                if (targetType.IsEnum)
                {
                    return (T)Enum.Parse(targetType, value.Trim(), true);
                }

                var converter = TypeDescriptor.GetConverter(targetType);
                return (T)converter.ConvertFromString(null, CultureInfo.InvariantCulture, value.Trim());
            }
            catch (Exception e) when (!(e is FormatException))
            {
                throw new FormatException(
                    $"The setting {key} of section {_section.Name} is \"{value}\", which is not a {targetType.Name}.", e);
            }
        }
    }
}
