using NationalInstruments.Skyline.AssetPerformanceManagement.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration;
using NationalInstruments.Skyline.AssetPerformanceManagement.FileIngestion;
using NationalInstruments.Skyline.AssetPerformanceManagement.Policies;
using NationalInstruments.Skyline.AssetPerformanceManagement.Report;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    /// <summary>
    /// IFacadeFactory defines a factory used for creating facades.
    /// </summary>
    internal interface IFacadeFactory
    {
        /// <summary>
        /// Gets or creates the calibratable assets facade.
        /// </summary>
        /// <param name="amqpPublisher">The AMQP publisher.</param>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of the ICalibratableAssetsFacade interface.</returns>
        ICalibratableAssetsFacade GetOrCreateCalibratableAssetsFacade(IAmqpPublisher amqpPublisher, IServiceSettings serviceSettings, ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the file ingestion facade.
        /// </summary>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of the IFileIngestionFacade interface.</returns>
        IFileIngestionFacade GetOrCreateFileIngestionFacade(ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the assets facade.
        /// </summary>
        /// <param name="messageCommunication">The wrapper around the message service disassembled into its subscribers.</param>
        /// <param name="amqpPublisher">The AMQP publisher.</param>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of the IAssetsFacade interface.</returns>
        IAssetsFacade GetOrCreateAssetsFacade(IMessageCommunicationWrapper messageCommunication, IAmqpPublisher amqpPublisher, IServiceSettings serviceSettings, ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the service policy facade.
        /// </summary>
        /// <param name="amqpPublisher">The AMQP publisher.</param>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of the IServicePolicyFacade interface.</returns>
        IServicePolicyFacade GetOrCreateServicePolicyFacade(IAmqpPublisher amqpPublisher, IServiceSettings serviceSettings, ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the asset availability facade.
        /// </summary>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of the IAssetAvailabilityFacade interface.</returns>
        IAssetAvailabilityFacade GetOrCreateAssetAvailabilityFacade(IServiceSettings serviceSettings, ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the report facade.
        /// </summary>
        /// <param name="amqpPublisher">The AMQP publisher.</param>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of the IReportFacade interface.</returns>
        IReportFacade GetOrCreateReportFacade(IAmqpPublisher amqpPublisher, IServiceSettings serviceSettings, ITraceLogger traceLogger);

    }
}
