using System.ComponentModel.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.Shared.Service;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    ///     Provides the underlying implementation for <see cref="ISystemsManagementCommunicatorFactory"/>.
    /// </summary>
    [Export(typeof(ISystemsManagementCommunicatorFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class SystemsManagementCommunicatorFactory : ISystemsManagementCommunicatorFactory
    {
        /// <summary>
        /// Kept so that each communicator built below can obtain its data stores from the same
        /// factory.
        /// </summary>
        private readonly IDataStoreFactory _dataStoreFactory;

        /// <summary>
        ///     Default constructor which can be used by MEF for dependency injection of <see cref="IDataStoreFactory"/>.
        /// </summary>
        /// <param name="dataStoreFactory">
        ///     Factory which provides access to data stores.
        /// </param>
        [ImportingConstructor]
        public SystemsManagementCommunicatorFactory(IDataStoreFactory dataStoreFactory)
        {
            _dataStoreFactory = dataStoreFactory;
        }

        /// <summary>
        ///     Creates a new instance of <see cref="ISystemsManagementCommunicator"/>.
        /// </summary>
        /// <param name="messageService">Service used to send and receive broadcasts.</param>
        /// <param name="serviceSettings">Provides access to service settings of <see cref="AssetPerformanceService{TClientContract}" /> instances.</param>
        /// <returns><see cref="SystemsManagementCommunicator"/> instance</returns>
        public ISystemsManagementCommunicator CreateSystemsManagementCommunicator(MessageService messageService, IServiceSettings serviceSettings)
        {
            // The GetOrCreate calls may return stores shared with earlier calls. Each communicator
            // still gets its own wrapper around the asset, location history and calibration
            // history stores.
            var dataStore = new DataStoreWrapper(
                _dataStoreFactory.GetOrCreateAssetDataStore(serviceSettings, messageService?.TraceLogger),
                _dataStoreFactory.GetOrCreateLocationHistoryDataStore(serviceSettings, messageService?.TraceLogger),
                _dataStoreFactory.GetOrCreateCalibrationHistoryDataStore(serviceSettings, messageService?.TraceLogger));

            // Unlike the logger lookups, messageService is passed here as is, even when it is
            // null.
            var systemsManager = SystemsManager.Create(messageService);
            var monitoringManager = AssetMonitoringManager.Create(messageService);

            // Each call builds a new communicator, systems manager and monitoring manager. The
            // factory itself is created once, because of the Shared creation policy.
            return SystemsManagementCommunicator.Create(dataStore, systemsManager, monitoringManager,
                    messageService?.TraceLogger);
        }
    }
}
