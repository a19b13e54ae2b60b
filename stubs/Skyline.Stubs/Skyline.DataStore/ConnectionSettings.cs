// Stand-in for the data store library's connection settings (NationalInstruments.Skyline.DataStore).
using System;

namespace NationalInstruments.Skyline.DataStore
{
    /// <summary>
    /// Where a data store server is, which database to use and how long to wait for the server.
    /// </summary>
    public class ConnectionSettings
    {
        /// <summary>
        /// Creates connection settings.
        /// </summary>
        /// <param name="host">The server's host name or address.</param>
        /// <param name="port">The server's TCP port.</param>
        /// <param name="databaseName">The database to use.</param>
        /// <param name="serverSelectionTimeout">How long an operation waits for a reachable server before it fails.</param>
        public ConnectionSettings(string host, int port, string databaseName, TimeSpan serverSelectionTimeout)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                throw new ArgumentException("A data store host is required.", nameof(host));
            }
            if (port <= 0 || port > 65535)
            {
                throw new ArgumentOutOfRangeException(nameof(port), port, "A data store port must be between 1 and 65535.");
            }
            if (string.IsNullOrWhiteSpace(databaseName))
            {
                throw new ArgumentException("A database name is required.", nameof(databaseName));
            }
            if (serverSelectionTimeout <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(serverSelectionTimeout), serverSelectionTimeout, "The server selection timeout must be positive.");
            }

            Host = host;
            Port = port;
            DatabaseName = databaseName;
            ServerSelectionTimeout = serverSelectionTimeout;
        }

        /// <summary>
        /// Gets the server's host name or address.
        /// </summary>
        public string Host { get; }

        /// <summary>
        /// Gets the server's TCP port.
        /// </summary>
        public int Port { get; }

        /// <summary>
        /// Gets the name of the database to use.
        /// </summary>
        public string DatabaseName { get; }

        /// <summary>
        /// Gets how long an operation waits for a reachable server before it fails.
        /// </summary>
        public TimeSpan ServerSelectionTimeout { get; }

        /// <summary>
        /// Describes the settings, e.g. "127.0.0.1:27017/AssetPerformanceManagement".
        /// </summary>
        public override string ToString()
        {
            return $"{Host}:{Port}/{DatabaseName}";
        }
    }
}
