// Stand-in for the data store library's MongoDB connection provider (NationalInstruments.Skyline.DataStore.Providers.Mongo).
using System;
using System.Globalization;
using NationalInstruments.Skyline.DataStore.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.DataStore.Providers.Mongo
{
    /// <summary>
    /// Reads the MongoDB host, port, database and server selection timeout from a service's
    /// settings (keys in <see cref="DataStoreSettingKeys"/>), falling back to the defaults there.
    /// </summary>
    public class MongoDataStoreConnectionProvider : IDataStoreConnectionProvider
    {
        private readonly IServiceSettings _serviceSettings;

        /// <summary>
        /// Creates a provider over the given settings; they are read on each call.
        /// </summary>
        /// <param name="serviceSettings">The service's settings.</param>
        public MongoDataStoreConnectionProvider(IServiceSettings serviceSettings)
        {
            _serviceSettings = serviceSettings ?? throw new ArgumentNullException(nameof(serviceSettings));
        }

        /// <summary>
        /// Gets the connection settings from the service settings.
        /// </summary>
        /// <returns>The connection settings.</returns>
        /// <exception cref="FormatException">The port or timeout setting is not a number.</exception>
        public ConnectionSettings GetDataStoreConnectionSettings()
        {
            var host = ReadString(DataStoreSettingKeys.MongoHost, DataStoreSettingKeys.DefaultMongoHost);
            var port = ReadNumber(DataStoreSettingKeys.MongoPort, DataStoreSettingKeys.DefaultMongoPort);
            var database = ReadString(DataStoreSettingKeys.MongoDatabase, DataStoreSettingKeys.DefaultMongoDatabase);
            var timeoutSeconds = ReadNumber(DataStoreSettingKeys.MongoServerSelectionTimeoutSeconds,
                DataStoreSettingKeys.DefaultMongoServerSelectionTimeoutSeconds);
            return new ConnectionSettings(host, (int)port, database, TimeSpan.FromSeconds(timeoutSeconds));
        }

        private string ReadString(string key, string defaultValue)
        {
            var value = _serviceSettings.GetSettingOrDefault<string>(key, defaultValue);
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value.Trim();
        }

        private double ReadNumber(string key, double defaultValue)
        {
            var text = ReadString(key, defaultValue.ToString(CultureInfo.InvariantCulture));
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                throw new FormatException($"The setting {key} must be a number, not '{text}'.");
            }
            return value;
        }
    }
}
