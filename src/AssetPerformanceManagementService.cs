/*
 * Hosts the asset performance management service inside the shared managed-service framework.
 * Construction takes the controller factory, the systems management communicator factory and the
 * data store migrator from a composition host, subscribes to incoming HTTP request messages and
 * initializes the base service. Configuration builds the service settings from the section named
 * after the service and migrates the database. Going live then uses those settings to build the
 * HTTP controller, the AMQP handler and the systems management communicator. Incoming HTTP
 * messages are handed to the controller, and disposal releases the three components built when
 * going live.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using NationalInstruments.Skyline.AssetPerformanceManagement.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.Http;
using NationalInstruments.Skyline.AssetPerformanceManagement.Infrastructure.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement;
using NationalInstruments.Skyline.DataStore.Core;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;
using NationalInstruments.Skyline.Shared.Service;
using NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages;
using NationalInstruments.Skyline.SkylineUtilities;

namespace NationalInstruments.Skyline.AssetPerformanceManagement
{
    [Export(typeof(ManagedServiceBase))]
    [ExportMetadata("ServiceName", Name)]
    [ExportMetadata("Option", "-apm")]
    internal class AssetPerformanceManagementService : ManagedServiceBase
    {
        public const string Name = "AssetPerformanceManagement";

        private IControllerFactory _controllerFactory;
        private ISystemsManagementCommunicatorFactory _systemsManagementCommunicatorFactory;
        private IDataStoreMigrator _dataStoreMigrator;
        private IServiceSettings _serviceSettings;
        private IAssetPerformanceManagementHttpController _httpController;
        private IAmqpHandler _amqpHandler;
        private ISystemsManagementCommunicator _systemsManagementCommunicator;
        private bool _disposed;

        /// <summary>
        /// Dependencies are resolved first, so the factory fields are set before the HTTP callback
        /// is registered and the base Initialize runs.
        /// </summary>
        [ImportingConstructor]
        public AssetPerformanceManagementService([Import] ManualResetEvent shutdownEvent) :
            base(new ManagedServiceBuilder(Name), shutdownEvent)
        {
            ResolveDependencies();
            RegisterWorkSubscriberCallback(typeof(HttpRequest), HandleIncomingHttpRequestMessage);
            Initialize();
        }

        private void ResolveDependencies()
        {
            var skylineCompositionHost = SkylineCompositionHostFactory.CreateSkylineCompositionHost();

            _controllerFactory = skylineCompositionHost.GetExportedValue<IControllerFactory>();
            _systemsManagementCommunicatorFactory =
                skylineCompositionHost.GetExportedValue<ISystemsManagementCommunicatorFactory>();
            _dataStoreMigrator = skylineCompositionHost.GetExportedValue<IDataStoreMigrator>();
        }

        /// <summary>
        /// When no section carries the service name, the InvalidConfiguration error is logged and
        /// returned. Otherwise the settings built from that section are stored, and whatever Error
        /// the database migration reports is returned. The settings stored here are the ones all
        /// three components in GoLive are built with.
        /// </summary>
        protected override Error TrySetConfiguration(List<SectionKeyValues> sections)
        {
            var selectedSection = ConfigurationManagerService.GetSection(sections, Name);
            if (selectedSection == null)
            {
                TraceLogger.Error(AssetPerformanceManagementServiceErrorCodes.InvalidConfiguration.Message);
                return new Error(AssetPerformanceManagementServiceErrorCodes.InvalidConfiguration);
            }

            _serviceSettings = new ServiceSettings(selectedSection);

            return _dataStoreMigrator.MigrateDatabase(_serviceSettings);
        }

        /// <summary>
        /// The three components are built before base.GoLive so that they exist when the base
        /// service goes live. Each call reads _serviceSettings, which is only assigned in
        /// TrySetConfiguration.
        /// </summary>
        protected override void GoLive()
        {
            InitializeHttpController();
            InitializeAmqpController();
            InitializeSystemsManagerCommunicator();
            base.GoLive();
        }

        private void InitializeHttpController()
        {
            var messageCommunicationWrapper = CreateMessageCommunicationWrapper();
            _httpController = _controllerFactory.GetOrCreateHttpController(_serviceSettings, messageCommunicationWrapper, TraceLogger);
        }

        /// <summary>
        /// A new wrapper is made on each call, so the HTTP controller and the AMQP handler are each
        /// given their own instance.
        /// </summary>
        private MessageCommunicationWrapper CreateMessageCommunicationWrapper()
        {
            return new MessageCommunicationWrapper(MessageService, WorkSubscriber, InstanceSubscriber);
        }

        private void InitializeAmqpController()
        {
            var messageCommunicationWrapper = CreateMessageCommunicationWrapper();
            _amqpHandler = _controllerFactory.GetOrCreateAmqpHandler(_serviceSettings, messageCommunicationWrapper, TraceLogger);
        }

        private void InitializeSystemsManagerCommunicator()
        {
            _systemsManagementCommunicator = _systemsManagementCommunicatorFactory.CreateSystemsManagementCommunicator(MessageService, _serviceSettings);
        }

        /// <summary>
        /// Converts the bus message to an HTTP request and passes it to the controller. It relies
        /// on _httpController, which is only set in GoLive.
        /// </summary>
        private void HandleIncomingHttpRequestMessage(MessageBus.GenericMessage message)
        {
            _httpController.HandleHttpRequest(message.ToHttpRequest());
        }

        /// <summary>
        /// The body runs once, and later calls return at once. Components are released only when
        /// disposing, and the null checks cover a service disposed before GoLive built them. The
        /// flag is set before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _httpController?.Dispose();
                _amqpHandler?.Dispose();
                _systemsManagementCommunicator?.Dispose();
            }

            _disposed = true;
            base.Dispose(disposing);
        }
    }
}
