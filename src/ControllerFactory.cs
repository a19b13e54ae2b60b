/*
 * Builds and caches, once per shared factory, the single HTTP controller and the single AMQP
 * handler the service uses. Both are assembled from facades obtained from the facade factory. They
 * share one AMQP publisher, which is created on first use with the message wrapper passed at that
 * time. Creation uses double-checked locking on a common controller lock, and the publisher's own
 * lock is taken only inside it. Later calls return the cached instances and ignore their
 * arguments, and disposal releases the controller and the handler.
 */
#region Using Directives

using System;
using System.ComponentModel.Composition;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.AssetPerformanceManagement.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.FileIngestion;
using NationalInstruments.Skyline.AssetPerformanceManagement.Http;
using NationalInstruments.Skyline.AssetPerformanceManagement.Mappers;
using NationalInstruments.Skyline.AssetPerformanceManagement.Policies;
using NationalInstruments.Skyline.AssetPerformanceManagement.Report;
using NationalInstruments.Skyline.Shared.Service;

#endregion Using Directives

namespace NationalInstruments.Skyline.AssetPerformanceManagement
{
    /// <summary>
    /// The shared creation policy makes the container hand out one factory instance, so the cached
    /// controller and handler are shared by all importers from that container.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IControllerFactory))]
    internal class ControllerFactory : IControllerFactory
    {
        private readonly IFacadeFactory _facadeFactory;
        private readonly IHttpResponsePublisherFactory _httpResponsePublisherFactory;
        private readonly IAmqpServiceCommunicatorFactory _amqpServiceCommunicatorFactory;
        private readonly IMappingCoordinator _mappingCoordinator;
        /// <summary>
        /// Serializes creation of both the HTTP controller and the AMQP handler, so the two are
        /// never built at the same time.
        /// </summary>
        private readonly object _controllerLock = new object();
        /// <summary>
        /// Guards only publisher creation. It is always taken while _controllerLock is already
        /// held, which keeps the lock order fixed.
        /// </summary>
        private readonly object _amqpPublisherLock = new object();
        private IAssetPerformanceManagementHttpController _httpController;
        private IAmqpHandler _amqpHandler;
        private IAmqpPublisher _amqpPublisher;
        private bool _disposed;

        [ImportingConstructor]
        public ControllerFactory(
            [Import] IFacadeFactory facadeFactory,
            [Import] IHttpResponsePublisherFactory httpResponsePublisherFactory,
            [Import] IAmqpServiceCommunicatorFactory amqpServiceCommunicatorFactory,
            [Import] IMappingCoordinator mappingCoordinator)
        {
            _facadeFactory = facadeFactory;
            _httpResponsePublisherFactory = httpResponsePublisherFactory;
            _amqpServiceCommunicatorFactory = amqpServiceCommunicatorFactory;
            _mappingCoordinator = mappingCoordinator;
        }

        /// <summary>
        /// Returns the controller built on the first call, and the settings, wrapper and logger of
        /// later calls go unused. The outer null check skips the lock once the controller exists.
        /// The inner check stops two threads that both passed the outer check from building it
        /// twice.
        /// </summary>
        public IAssetPerformanceManagementHttpController GetOrCreateHttpController(IServiceSettings serviceSettings, IMessageCommunicationWrapper messageCommunicationWrapper, ITraceLogger traceLogger)
        {
            if (_httpController == null)
            {
                lock (_controllerLock)
                {
                    if (_httpController == null)
                    {
                        // amqpPublisher has to subscribe before Asset facade is created to receive notifications properly.
                        var amqpPublisher = GetOrCreateAmqpPublisher(messageCommunicationWrapper, traceLogger);

                        // The asset, calibratable asset, policy and report facades are given the
                        // shared AMQP publisher. The availability and file ingestion facades
                        // receive none.
                        var assetFacade =
                            _facadeFactory.GetOrCreateAssetsFacade(messageCommunicationWrapper,
                                                                           amqpPublisher,
                                                                           serviceSettings,
                                                                           traceLogger);
                        
                        var calibratableAssetFacade =
                            _facadeFactory.GetOrCreateCalibratableAssetsFacade(amqpPublisher,
                                                                               serviceSettings,
                                                                               traceLogger);

                        var policyFacade =
                            _facadeFactory.GetOrCreateServicePolicyFacade(amqpPublisher, 
                                                                          serviceSettings, 
                                                                          traceLogger);
                        
                        var availabilityFacade =
                            _facadeFactory.GetOrCreateAssetAvailabilityFacade(serviceSettings, 
                                                                              traceLogger);
                        var reportFacade =
                            _facadeFactory.GetOrCreateReportFacade(amqpPublisher, serviceSettings, traceLogger);

                        var fileIngestionFacade = 
                            _facadeFactory.GetOrCreateFileIngestionFacade(traceLogger);

                        // Responses go out through the message service of the wrapper given on
                        // this first call.
                        var httpResponsePublisher =
                            _httpResponsePublisherFactory.CreateHttpResponsePublisher(messageCommunicationWrapper.MessageService);

                        _httpController = new AssetPerformanceManagementHttpController(assetFacade,
                                                                                               calibratableAssetFacade,
                                                                                               fileIngestionFacade,
                                                                                               policyFacade,
                                                                                               availabilityFacade,
                                                                                               reportFacade,
                                                                                               traceLogger,
                                                                                               httpResponsePublisher);
                    }
                }
            }
            return _httpController;
        }

        /// <summary>
        /// Creates the publisher and its AMQP communicator on the first call and returns that same
        /// publisher afterwards, even when a different wrapper is passed. Both the HTTP controller
        /// and the AMQP handler call this, so whichever of them is built first decides which
        /// wrapper the publisher uses.
        /// </summary>
        private IAmqpPublisher GetOrCreateAmqpPublisher(IMessageCommunicationWrapper messageCommunicationWrapper, ITraceLogger traceLogger)
        {
            if (_amqpPublisher == null)
            {
                lock (_amqpPublisherLock)
                {
                    if (_amqpPublisher == null)
                    {
                        var amqpServiceCommunicator =
                            _amqpServiceCommunicatorFactory.CreateAmqpCommunicator(messageCommunicationWrapper);

                        _amqpPublisher = new AmqpPublisher(amqpServiceCommunicator, traceLogger);
                    }
                }
            }
            return _amqpPublisher;
        }

        /// <summary>
        /// Built like the HTTP controller, under the same lock and with the same shared publisher,
        /// and cached after the first call.
        /// </summary>
        public IAmqpHandler GetOrCreateAmqpHandler(IServiceSettings serviceSettings,
            IMessageCommunicationWrapper messageCommunicationWrapper, 
            ITraceLogger traceLogger)
        {
            if (_amqpHandler == null)
            {
                lock (_controllerLock)
                {
                    if (_amqpHandler == null)
                    {
                        var amqpPublisher = GetOrCreateAmqpPublisher(messageCommunicationWrapper, traceLogger);

                        var assetFacade =
                            _facadeFactory.GetOrCreateAssetsFacade(messageCommunicationWrapper,
                                amqpPublisher,
                                serviceSettings,
                                traceLogger);

                        var reportFacade =
                            _facadeFactory.GetOrCreateReportFacade(amqpPublisher, serviceSettings, traceLogger);

                        var fileIngestionFacade =
                            _facadeFactory.GetOrCreateFileIngestionFacade(traceLogger);

                        // The handler receives its own AMQP communicator, created from the wrapper
                        // given on this call and separate from the one inside the shared
                        // publisher.
                        var amqpServiceCommunicator =
                            _amqpServiceCommunicatorFactory.CreateAmqpCommunicator(messageCommunicationWrapper);

                        _amqpHandler = new AmqpHandler(assetFacade, reportFacade, fileIngestionFacade,
                            amqpServiceCommunicator, _mappingCoordinator);
                    }
                }
            }

            return _amqpHandler;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the controller and the handler once, and only when called with disposing set.
        /// The null checks cover a factory that never built one of them.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _httpController?.Dispose();
                _amqpHandler?.Dispose();
            }

            _disposed = true;
        }
    }
}
