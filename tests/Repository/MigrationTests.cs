/*
 * Runs the data store migrator on fresh databases and checks the version record in data_version
 * and any asset_backup_ collections it leaves, then looks at the database of the service started
 * by the shared fixture. A null result from MigrateDatabase means success; a failure comes back as
 * an error carrying a code. The tests join the Service collection, so they share one started
 * service and run one after another with the other tests that use it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MongoDB.Bson;
using MongoDB.Driver;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using NationalInstruments.SystemApi;
using Xunit;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Repository
{
    /// <summary>
    /// The migration that DataStoreFactory runs when the service is configured, on databases of
    /// their own on the Mongo stand-in, and on the started service's database.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class MigrationTests
    {
        private readonly ServiceFixture _service;

        public MigrationTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Keeps only the Version field of each record, so the comparison ignores _id and anything
        /// else stored.
        /// </summary>
        private static BsonDocument[] Versions(string database)
        {
            return TestDatabase.Open(database).GetCollection<BsonDocument>("data_version").Find(new BsonDocument()).ToList()
                .Select(document => new BsonDocument("Version", document["Version"])).ToArray();
        }

        private static string[] Backups(string database)
        {
            return TestDatabase.Open(database).ListCollectionNames().ToList().Where(name => name.StartsWith("asset_backup_")).ToArray();
        }

        [Fact]
        public void AnEmptyDatabaseTakesTheLatestVersionOnceAndKeepsIt()
        {
            var database = new TestDatabase();

            Assert.Null(database.Migrator.MigrateDatabase(database.Settings));
            // A second migrator, composed afresh over the same database name, also succeeds and
            // adds no second version record.
            Assert.Null(new TestDatabase(database.Name).Migrator.MigrateDatabase(database.Settings));

            Assert.Equal(new[] { new BsonDocument("Version", 1) }, Versions(database.Name));
            Assert.Empty(Backups(database.Name));
        }

        [Fact]
        public void ADatabaseWithAssetsButNoVersionIsBackedUpAndMigrated()
        {
            var database = new TestDatabase();
            // An asset written before any migration, so the database has data but no version
            // record.
            var asset = AssetEntry.CreateBuilder().WithIdentification(0x7A3, "PXIe-4139", "S1", 4243, "NI", AttrBusType.PciPxi).Build();
            database.Factory.GetOrCreateAssetDataStore(database.Settings, TestDatabase.Logger).Insert(asset);

            Assert.Null(database.Migrator.MigrateDatabase(database.Settings));

            Assert.Equal(new[] { new BsonDocument("Version", 1) }, Versions(database.Name));
            var backup = TestDatabase.Open(database.Name).GetCollection<BsonDocument>(Backups(database.Name).Single());
            Assert.Equal("S1", backup.Find(new BsonDocument()).Single()["SerialNumber"].AsString);
        }

        [Fact]
        public void MigrationFailsAfterThreeTriesWhenNothingListens()
        {
            // Binding port 0 lets the system pick a free port; stopping the listener leaves
            // nothing listening there.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var database = new TestDatabase(null, port.ToString());
            var watch = Stopwatch.StartNew();

            var error = database.Migrator.MigrateDatabase(database.Settings);

            Assert.Equal(AssetPerformanceManagementServiceErrorCodes.DatabaseMigrationFailed.NumericCode, error.Code);
            // TestDatabase sets a one-second server selection timeout, so the 2.5-second floor
            // shows the migration kept retrying rather than failing on the first attempt.
            Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(2.5), $"gave up after {watch.Elapsed}");
        }

        [Fact]
        public void TheStartedServiceMigratedItsDatabase()
        {
            Assert.True(_service.Host.Service.IsLive);
            // The fixture names the service's database after its temporary folder.
            Assert.Equal(new[] { new BsonDocument("Version", 1) }, Versions(Path.GetFileName(_service.Folder)));
        }
    }
}
