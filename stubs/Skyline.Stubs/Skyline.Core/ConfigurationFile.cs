// Stand-in for the Skyline core library's configuration file reader (NationalInstruments.Skyline.Core).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.Skyline.Core
{
    /// <summary>
    /// Reads configuration sections from JSON of the form
    /// <c>{"AssetPerformanceManagement": {"Key": "value", "Port": 27017}, "Other": {...}}</c>:
    /// each property of the outer object is a section, each property of a section a setting. Numbers
    /// and booleans become their JSON text (27017, true), nested objects and arrays their compact JSON,
    /// null a null value.
    /// </summary>
    public static class ConfigurationFile
    {
        /// <summary>
        /// Reads the sections from JSON text.
        /// </summary>
        /// <exception cref="FormatException">The text is not a JSON object of objects.</exception>
        public static List<SectionKeyValues> Parse(string json)
        {
            JObject root;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json ?? string.Empty)) { DateParseHandling = DateParseHandling.None })
                {
                    root = JObject.Load(reader);
                }
            }
            catch (JsonException e)
            {
                throw new FormatException($"The configuration is not a JSON object: {e.Message}", e);
            }

            var sections = new List<SectionKeyValues>();
            foreach (var sectionProperty in root.Properties())
            {
                if (!(sectionProperty.Value is JObject settings))
                {
                    throw new FormatException($"The configuration section {sectionProperty.Name} is not a JSON object.");
                }

                var keyValues = new Dictionary<string, string>();
                foreach (var setting in settings.Properties())
                {
                    keyValues[setting.Name] = ToSettingValue(setting.Value);
                }

                sections.Add(new SectionKeyValues(sectionProperty.Name, keyValues));
            }

            return sections;
        }

        /// <summary>
        /// Reads the sections from a JSON file.
        /// </summary>
        /// <exception cref="IOException">The file cannot be read.</exception>
        /// <exception cref="FormatException">The file is not a JSON object of objects.</exception>
        public static List<SectionKeyValues> Read(string path)
        {
            return Parse(File.ReadAllText(path));
        }

        private static string ToSettingValue(JToken value)
        {
            switch (value.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.String:
                    return (string)value;
                case JTokenType.Boolean:
                    return (bool)value ? "true" : "false";
                case JTokenType.Integer:
                case JTokenType.Float:
                    return Convert.ToString(((JValue)value).Value, CultureInfo.InvariantCulture);
                default:
                    return value.ToString(Formatting.None);
            }
        }
    }
}
