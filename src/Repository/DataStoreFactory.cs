/*
 * Lazily builds and caches one data store per kind (service policy, asset, location history,
 * calibration history) and one shared MongoDB data context, and runs database migration with
 * retries. MEF exports the class as both the factory and the migrator with a shared creation
 * policy, so a single instance in a container holds the cache for every importer. Each store
 * getter uses double-checked locking on _dataStoreLock, fetches the shared context and looks up
 * its collection name from a collection provider built from the settings. It then wraps a Mongo
 * provider in the store and caches the result. Settings and trace logger count only on the first
 * call for each store, and the context is built from the settings of whichever call creates it
 * first.
 */
using MongoDB.Driver;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies;
using NationalInstruments.Skyline.DataStore;
using NationalInstruments.Skyline.DataStore.Core;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;
using System;
using System.ComponentModel.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    [Export(typeof(IDataStoreFactory))]
    [Export(typeof(IDataStoreMigrator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class DataStoreFactory : IDataStoreFactory, IDataStoreMigrator
    {
        /// <summary>
        /// This is the total number of migration attempts, not extra retries after the first: three
        /// failures in a row end migration with an error.
        /// </summary>
        private const int MaximumMigrationRetries = 3;

        private readonly IDataStoreConnectionProviderFactory _dataStoreConnectionProviderFactory;
        private readonly IAssetPerformanceManagementCollectionProviderFactory _apmCollectionProviderFactory;
        /// <summary>
        /// Guards creation of all four store fields. _dataContextLock guards only the context and
        /// is taken inside this lock when a store getter creates the context, never the other way
        /// round.
        /// </summary>
        private readonly object _dataStoreLock = new object();
        /// <summary>
        /// Once created, this context is shared by every store and by migration, and it is never
        /// reset.
        /// </summary>
        private IMongoDataContext _dataContext;
        private IServicePolicyDataStore _servicePolicyDataStore;
        private IAssetDataStore _assetDataStore;
        private ILocationHistoryDataStore _locationHistoryDataStore;
        private ICalibrationHistoryDataStore _calibrationHistoryDataStore;
        private readonly object _dataContextLock = new object();

        [ImportingConstructor]
        public DataStoreFactory(IDataStoreConnectionProviderFactory dataStoreConnectionProviderFactory,
            IAssetPerformanceManagementCollectionProviderFactory apmCollectionProviderFactory)
        {
            _dataStoreConnectionProviderFactory = dataStoreConnectionProviderFactory;
            _apmCollectionProviderFactory = apmCollectionProviderFactory;
        }

        public IServicePolicyDataStore GetOrCreateServicePolicyDataStore(IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            // The unlocked check lets every call after the first return the cached store without
            // locking. The second check inside the lock stops two threads that both saw null from
            // each building a store.
            if (_servicePolicyDataStore == null)
            {
                lock (_dataStoreLock)
                {
                    if (_servicePolicyDataStore == null)
                    {
                        // This runs inside _dataStoreLock, so the context lock is taken nested
                        // here.
                        var context = GetOrCreateDataContext(serviceSettings);
                        var servicePolicyCollection = GetServicePolicyCollectionName(serviceSettings);
                        var provider = new MongoServicePolicyProvider(context, servicePolicyCollection);
                        _servicePolicyDataStore = new ServicePolicyDataStore(provider, traceLogger);
                    }
                }
            }
            return _servicePolicyDataStore;
        }

        private IMongoDataContext GetOrCreateDataContext(IServiceSettings serviceSettings)
        {
            // A connection provider is built and asked for its settings on every call, even when
            // the context already exists and those settings go unused.
            IDataStoreConnectionProvider dataStoreConnectionProvider = _dataStoreConnectionProviderFactory.
                CreateMongoDataStoreConnectionProvider(serviceSettings);
            return GetOrCreateDataContext(dataStoreConnectionProvider.GetDataStoreConnectionSettings());
        }

        /// <summary>
        /// Gets/creates a mongo data context.
        /// </summary>
        /// <param name="connectionSettings">The connection settings to use for the mongo context.</param>
        /// <returns>The mongo data context.</returns>
        private IMongoDataContext GetOrCreateDataContext(ConnectionSettings connectionSettings)
        {
            // This follows the same double-checked pattern as the store getters; the first
            // caller's connection settings fix the context for the life of the factory.
            if (_dataContext == null)
            {
                lock (_dataContextLock)
                {
                    if (_dataContext == null)
                    {
                        _dataContext = new MongoDataContext(connectionSettings);
                    }
                }
            }
            return _dataContext;
        }

        private string GetServicePolicyCollectionName(IServiceSettings serviceSettings)
        {
            // A fresh collection provider is built from the settings on each lookup, and the name
            // is not cached here; each store getter calls this once, while creating its store.
            return _apmCollectionProviderFactory.CreateAssetPerformanceManagementMongoCollectionProvider(serviceSettings).GetServicePolicyCollectionName();
        }

        public IAssetDataStore GetOrCreateAssetDataStore(IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            if (_assetDataStore == null)
            {
                lock (_dataStoreLock)
                {
                    if (_assetDataStore == null)
                    {
                        var context = GetOrCreateDataContext(serviceSettings);
                        var assetCollection = GetAssetCollectionName(serviceSettings);
                        var provider = new MongoAssetProvider(context, assetCollection);
                        _assetDataStore = new AssetDataStore(provider, traceLogger);
                    }
                }
            }
            return _assetDataStore;
        }

        private string GetAssetCollectionName(IServiceSettings serviceSettings)
        {
            return _apmCollectionProviderFactory.CreateAssetPerformanceManagementMongoCollectionProvider(serviceSettings).GetAssetCollectionName();
        }

        public ILocationHistoryDataStore GetOrCreateLocationHistoryDataStore(IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            if (_locationHistoryDataStore == null)
            {
                lock (_dataStoreLock)
                {
                    if (_locationHistoryDataStore == null)
                    {
                        var context = GetOrCreateDataContext(serviceSettings);
                        var locationCollection = GetLocationCollectionName(serviceSettings);
                        var provider = new MongoLocationHistoryProvider(context, locationCollection);
                        _locationHistoryDataStore = new LocationHistoryDataStore(provider, traceLogger);
                    }
                }
            }
            return _locationHistoryDataStore;
        }

        private string GetLocationCollectionName(IServiceSettings serviceSettings)
        {
            return _apmCollectionProviderFactory.CreateAssetPerformanceManagementMongoCollectionProvider(serviceSettings).GetLocationCollectionName();
        }

        public ICalibrationHistoryDataStore GetOrCreateCalibrationHistoryDataStore(IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            if (_calibrationHistoryDataStore == null)
            {
                lock (_dataStoreLock)
                {
                    if (_calibrationHistoryDataStore == null)
                    {
                        var context = GetOrCreateDataContext(serviceSettings);
                        var calibrationCollection = GetCalibrationCollectionName(serviceSettings);
                        var provider = new MongoCalibrationHistoryProvider(context, calibrationCollection);
                        _calibrationHistoryDataStore = new CalibrationHistoryDataStore(provider, traceLogger);
                    }
                }
            }
            return _calibrationHistoryDataStore;
        }

        private string GetCalibrationCollectionName(IServiceSettings serviceSettings)
        {
            return _apmCollectionProviderFactory.CreateAssetPerformanceManagementMongoCollectionProvider(serviceSettings).GetCalibrationCollectionName();
        }

        public Error MigrateDatabase(IServiceSettings serviceSettings)
        {
            // Trace: each attempt that throws MongoException or TimeoutException raises
            // retryCount. After failures at counts 0, 1 and 2 the count reaches 3, the loop exits
            // and the failure error is returned. Attempts follow one another with no delay.
            int retryCount = 0;
            while (retryCount < MaximumMigrationRetries)
            {
                try
                {
                    RunMigration(serviceSettings);
                    // A null result tells the caller migration succeeded.
                    return null;
                }
                catch (Exception e) when (e is MongoException || e is TimeoutException)
                {
                    // Exceptions of any other type do not pass the filter, so they leave
                    // MigrateDatabase at once with no further attempts.
                    retryCount++;
                    continue;
                }
            }
            return new Error(AssetPerformanceManagementServiceErrorCodes.DatabaseMigrationFailed);
        }

        private void RunMigration(IServiceSettings serviceSettings)
        {
            // Uses the shared context, so if none exists yet, migration creates it from these
            // settings and later store getters reuse it.
            var context = this.GetOrCreateDataContext(serviceSettings);
            var dataVersionCollectionName = GetDataVersionCollectionName(serviceSettings);
            var assetCollection = this.GetAssetCollectionName(serviceSettings);
            // The manager receives the raw database plus the data-version and asset collection
            // names, and a new one is built on each attempt.
            MigrationManager migrationManager = new MigrationManager(
                context.Database,
                dataVersionCollectionName,
                assetCollection);
            migrationManager.Migrate();
        }

        private string GetDataVersionCollectionName(IServiceSettings serviceSettings)
        {
            return _apmCollectionProviderFactory.CreateAssetPerformanceManagementMongoCollectionProvider(serviceSettings).GetDataVersionCollectionName();
        }
    }
}
