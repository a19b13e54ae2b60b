// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// A property of a reported asset as text: its key, one of the names of
    /// <see cref="AssetUpdatePropertyKeys"/>, and its value.
    /// </summary>
    public class Property
    {
        /// <summary>
        /// Creates a property.
        /// </summary>
        /// <param name="key">The property's key.</param>
        /// <param name="value">The property's value as text.</param>
        [JsonConstructor]
        public Property(string key, string value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// The property's key.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// The property's value as text: numbers and flags as .NET parses them ("3", "true"),
        /// dates in a form DateTime parses ("2024-01-15T00:00:00Z").
        /// </summary>
        public string Value { get; }
    }
}
