using System;
using MongoDB.Bson;
using MongoDB.Driver;
using NationalInstruments.Skyline.AssetPerformanceManagement.Infrastructure.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using NationalInstruments.Skyline.DataStore.Core;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Repository
{
    /// <summary>
    /// A database of its own on the Mongo stand-in, with the data store factory composed through
    /// MEF as the service composes it, over the service's settings for that database.
    /// </summary>
    internal sealed class TestDatabase
    {
        public static readonly TraceLogger Logger = new TraceLogger("Tests");

        public static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("MONGO_PORT") ?? "27017");

        public TestDatabase(string name = null, string mongoPort = null)
        {
            Name = name ?? "niapm-store-" + Guid.NewGuid().ToString("N");
            var section = ServiceFixture.Sections(Name, mongoPort)[0];
            section.KeyValues["Mongo.ServerSelectionTimeoutSeconds"] = "1";
            Settings = new ServiceSettings(section);
            var host = SkylineCompositionHostFactory.CreateSkylineCompositionHost();
            Factory = host.GetExportedValue<IDataStoreFactory>();
            Migrator = host.GetExportedValue<IDataStoreMigrator>();
        }

        public string Name { get; }

        public IServiceSettings Settings { get; }

        public IDataStoreFactory Factory { get; }

        public IDataStoreMigrator Migrator { get; }

        /// <summary>
        /// The database seen directly through the driver, to look at what the stores wrote.
        /// </summary>
        public static IMongoDatabase Open(string name)
        {
            return new MongoClient($"mongodb://127.0.0.1:{Port}").GetDatabase(name);
        }

        public IMongoCollection<BsonDocument> Collection(string name)
        {
            return Open(Name).GetCollection<BsonDocument>(name);
        }
    }
}
