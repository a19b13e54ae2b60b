/*
 * Builds the service's facades lazily and caches each one, so every caller of this shared part
 * gets the same facade instances. Each facade getter uses double-checked locking under the facade
 * lock. Inside that lock it obtains shared dependencies through their own lazy getters: a wrapper
 * around the asset, location history and calibration history data stores, and the service policy
 * facade. Those dependencies have separate locks and are reused by every facade that needs them.
 * The settings, publisher and logger arguments matter only on the call that creates an instance;
 * later calls return the cached one and ignore them.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagement.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration;
using NationalInstruments.Skyline.AssetPerformanceManagement.FileIngestion;
using NationalInstruments.Skyline.AssetPerformanceManagement.Policies;
using NationalInstruments.Skyline.AssetPerformanceManagement.Report;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    /// <summary>
    /// Shared creation policy gives one instance per container, so every importer in that container
    /// sees the same cached facades.
    /// </summary>
    [Export(typeof(IFacadeFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class FacadeFactory : IFacadeFactory
    {
        /// <summary>
        /// Guards creation of the four cached facades. It is held while the data store or service
        /// policy lock is taken, so in this class the facade lock is always acquired before those
        /// two, never after.
        /// </summary>
        private readonly object _facadeLock = new object();
        private readonly object _dataStoreLock = new object();

        /// <summary>
        /// Kept separate because the public service policy getter can be called directly, outside
        /// any facade creation.
        /// </summary>
        private readonly object _servicePolicyLock = new object();
        private readonly IDataStoreFactory _dataStoreFactory;
        private readonly IReportFactory _reportFactory;
        private readonly IFileIngestionFacadeFactory _fileIngestionFacadeFactory;

        private readonly ISpecificationFactory<AssetEntry, QueryAssetsFilter>
            _assetFilterSpecificationFactory;

        private readonly IMetadataSynchronizerFactory _metadataSynchronizerFactory;

        /// <summary>
        /// Created at most once, then shared by the calibratable assets, assets, availability and
        /// report facades.
        /// </summary>
        private DataStoreWrapper _dataStoreWrapper;
        /// <summary>
        /// Shared by the calibratable assets, assets and report facades, and also returned by its
        /// own public getter.
        /// </summary>
        private IServicePolicyFacade _servicePolicyFacade;
        private ICalibratableAssetsFacade _calibratableAssetsFacade;
        private IAssetsFacade _assetsFacade;
        private IReportFacade _reportFacade;
        private IAssetAvailabilityFacade _assetAvailabilityFacade;

        [ImportingConstructor]
        public FacadeFactory(IDataStoreFactory dataStoreFactory, IReportFactory reportFactory,
            IFileIngestionFacadeFactory fileIngestionFacadeFactory,
            ISpecificationFactory<AssetEntry, QueryAssetsFilter> assetFilterSpecificationFactory,
            IMetadataSynchronizerFactory metadataSynchronizerFactory)
        {
            _dataStoreFactory = dataStoreFactory;
            _reportFactory = reportFactory;
            _fileIngestionFacadeFactory = fileIngestionFacadeFactory;
            _assetFilterSpecificationFactory = assetFilterSpecificationFactory;
            _metadataSynchronizerFactory = metadataSynchronizerFactory;
        }

        public ICalibratableAssetsFacade GetOrCreateCalibratableAssetsFacade(IAmqpPublisher amqpPublisher,
            IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            // The outer check skips locking once the facade exists. The inner check under the lock
            // stops a second thread that also saw null from building another instance.
            if (_calibratableAssetsFacade == null)
            {
                lock (_facadeLock)
                {
                    if (_calibratableAssetsFacade == null)
                    {
                        var dataStoreWrapper = GetOrCreateDataStoreWrapper(serviceSettings, traceLogger);
                        var servicePolicyFacade = GetOrCreateServicePolicyFacade(amqpPublisher, serviceSettings,
                            traceLogger);
                        _calibratableAssetsFacade = new CalibratableAssetsFacade(dataStoreWrapper, servicePolicyFacade,
                            traceLogger);
                    }
                }
            }

            return _calibratableAssetsFacade;
        }

        /// <summary>
        /// Only called while the facade lock is held, but it still locks on its own object, so its
        /// creation has its own guard.
        /// </summary>
        private DataStoreWrapper GetOrCreateDataStoreWrapper(IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            if (_dataStoreWrapper == null)
            {
                lock (_dataStoreLock)
                {
                    if (_dataStoreWrapper == null)
                    {
                        // All three stores come from the data store factory, using the settings
                        // and logger of whichever call first builds the wrapper.
                        var assetDataStore = _dataStoreFactory.GetOrCreateAssetDataStore(serviceSettings, traceLogger);
                        var locationHistoryDataStore = _dataStoreFactory.GetOrCreateLocationHistoryDataStore(serviceSettings,
                            traceLogger);
                        var calibrationHistoryDataStore = _dataStoreFactory.GetOrCreateCalibrationHistoryDataStore(
                            serviceSettings, traceLogger);
                        _dataStoreWrapper = new DataStoreWrapper(assetDataStore, locationHistoryDataStore, calibrationHistoryDataStore);
                    }
                }
            }

            return _dataStoreWrapper;
        }

        public IFileIngestionFacade GetOrCreateFileIngestionFacade(ITraceLogger traceLogger)
        {
            // Nothing is cached in this class; each call is forwarded to the injected factory.
            return _fileIngestionFacadeFactory.GetOrCreateFileIngestionFacade(traceLogger);
        }

        public IAssetsFacade GetOrCreateAssetsFacade(IMessageCommunicationWrapper messageCommunication,
            IAmqpPublisher amqpPublisher, IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            if (_assetsFacade == null)
            {
                lock (_facadeLock)
                {
                    if (_assetsFacade == null)
                    {
                        // Only the assets facade needs the metadata synchronizer, which comes from
                        // its own factory and uses the message communication wrapper.
                        var metadataSynchronizer = _metadataSynchronizerFactory.GetOrCreateMetadataSynchronizer(
                            messageCommunication,
                            traceLogger);

                        var dataStoreWrapper = GetOrCreateDataStoreWrapper(serviceSettings, traceLogger);
                        // Returns the same service policy facade instance that the other facades
                        // and the public getter use.
                        var servicePolicyFacade = GetOrCreateServicePolicyFacade(amqpPublisher, serviceSettings,
                            traceLogger);
                        _assetsFacade = new AssetsFacade(metadataSynchronizer, dataStoreWrapper, servicePolicyFacade,
                            _assetFilterSpecificationFactory,
                            traceLogger);
                    }
                }
            }

            return _assetsFacade;
        }

        public IServicePolicyFacade GetOrCreateServicePolicyFacade(IAmqpPublisher amqpPublisher,
            IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            if (_servicePolicyFacade == null)
            {
                lock (_servicePolicyLock)
                {
                    if (_servicePolicyFacade == null)
                    {
                        // Uses its own data store from the factory rather than the shared wrapper.
                        var servicePolicyDataStore = _dataStoreFactory.GetOrCreateServicePolicyDataStore(serviceSettings,
                            traceLogger);
                        // The publisher passed on this first call is the one stored in the facade;
                        // publishers passed on later calls are ignored.
                        _servicePolicyFacade = new ServicePolicyFacade(amqpPublisher, servicePolicyDataStore, traceLogger);
                    }
                }
            }

            return _servicePolicyFacade;
        }

        public IAssetAvailabilityFacade GetOrCreateAssetAvailabilityFacade(IServiceSettings serviceSettings,
            ITraceLogger traceLogger)
        {
            if (_assetAvailabilityFacade == null)
            {
                lock (_facadeLock)
                {
                    if (_assetAvailabilityFacade == null)
                    {
                        var dataStoreWrapper = GetOrCreateDataStoreWrapper(serviceSettings, traceLogger);
                        // Needs only the data store wrapper, so creating it does not involve an
                        // AMQP publisher.
                        _assetAvailabilityFacade = new AssetAvailabilityFacade(dataStoreWrapper, traceLogger);
                    }
                }
            }

            return _assetAvailabilityFacade;
        }

        public IReportFacade GetOrCreateReportFacade(IAmqpPublisher amqpPublisher, IServiceSettings serviceSettings,
            ITraceLogger traceLogger)
        {
            if (_reportFacade == null)
            {
                lock (_facadeLock)
                {
                    if (_reportFacade == null)
                    {
                        var dataStoreWrapper = GetOrCreateDataStoreWrapper(serviceSettings, traceLogger);
                        var servicePolicyFacade = GetOrCreateServicePolicyFacade(amqpPublisher, serviceSettings, traceLogger);
                        // The four report generators are built only when the report facade is
                        // first created and are handed to that single facade instance.
                        var assetReportGenerator = _reportFactory.CreateAssetsReportGenerator();
                        var calibratedAssetsReportGenerator = _reportFactory.CreateCalibratedAssetsReportGenerator();
                        var calibrationHistoryReportGenerator = _reportFactory.CreateCalibrationHistoryReportGenerator();
                        var locationHistoryReportGenerator = _reportFactory.CreateLocationHistoryReportGenerator();
                        _reportFacade = new ReportFacade(dataStoreWrapper, servicePolicyFacade,
                            assetReportGenerator, calibratedAssetsReportGenerator,
                            calibrationHistoryReportGenerator, locationHistoryReportGenerator,
                            _assetFilterSpecificationFactory, traceLogger);
                    }
                }
            }

            return _reportFacade;
        }
    }
}
