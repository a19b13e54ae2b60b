// Stand-in for the service host's base of managed services (NationalInstruments.Skyline.Shared.Service).
using System;
using System.Collections.Generic;
using System.Threading;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;

namespace NationalInstruments.Skyline.Shared.Service
{
    /// <summary>
    /// The base of a service the host composes through MEF (an export of ManagedServiceBase).
    /// The constructor connects the service to the message bus: <see cref="MessageService"/> with
    /// its instance queue (<see cref="InstanceSubscriber"/>) and the service's work queue, named
    /// after the service and shared by its instances (<see cref="WorkSubscriber"/>).
    /// <para>Configuration: the derived constructor calls <see cref="Initialize"/>, which hands the
    /// configuration sections to <see cref="TrySetConfiguration"/> and, when that returns no error,
    /// calls <see cref="GoLive"/>. The sections are <see cref="ConfigurationSections"/>, which the
    /// host sets before it composes the service (none when it is not set). Afterwards <see cref="IsLive"/> and <see cref="ConfigurationError"/> tell the host
    /// how it went.</para>
    /// </summary>
    public abstract class ManagedServiceBase : IDisposable
    {
        private static volatile List<SectionKeyValues> _configurationSections;
        private bool _disposed;

        /// <summary>
        /// Connects the service to the message bus and opens its work queue.
        /// </summary>
        /// <param name="builder">The service's description: its name.</param>
        /// <param name="shutdownEvent">The host's shutdown signal; the host sets it to stop the
        /// process and disposes the service. The base does not wait on it.</param>
        /// <exception cref="SkylineException">The message bus cannot be reached.</exception>
        protected ManagedServiceBase(ManagedServiceBuilder builder, ManualResetEvent shutdownEvent)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            ServiceName = builder.ServiceName;
            MessageService = new MessageService(ServiceName);
            TraceLogger = MessageService.TraceLogger;
            InstanceSubscriber = MessageService.Subscriber;
            try
            {
                WorkSubscriber = MessageService.CreateWorkSubscriber();
            }
            catch
            {
                MessageService.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The configuration sections of the services of this process; see the type's summary.
        /// The host sets them before it composes a service.
        /// </summary>
        public static List<SectionKeyValues> ConfigurationSections
        {
            get => _configurationSections;
            set => _configurationSections = value;
        }

        /// <summary>
        /// The service's name.
        /// </summary>
        public string ServiceName { get; }

        /// <summary>
        /// Whether the service went live: its configuration was accepted and
        /// <see cref="GoLive"/> ran.
        /// </summary>
        public bool IsLive { get; private set; }

        /// <summary>
        /// The error <see cref="TrySetConfiguration"/> returned, when it did not accept the
        /// configuration; null otherwise.
        /// </summary>
        public Error ConfigurationError { get; private set; }

        /// <summary>
        /// The service's connection to the message bus.
        /// </summary>
        protected MessageService MessageService { get; }

        /// <summary>
        /// The service's work queue, shared by all its instances.
        /// </summary>
        protected IMessageSubscriber WorkSubscriber { get; }

        /// <summary>
        /// This instance's own queue (that of <see cref="MessageService"/>).
        /// </summary>
        protected IMessageSubscriber InstanceSubscriber { get; }

        /// <summary>
        /// The service's console trace logger.
        /// </summary>
        protected ITraceLogger TraceLogger { get; }

        /// <summary>
        /// Releases the service and its message bus connection.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Registers a callback for a message type on the work queue.
        /// </summary>
        protected void RegisterWorkSubscriberCallback(Type messageType, Action<GenericMessage> callback)
        {
            WorkSubscriber.RegisterCallback(messageType, callback);
        }

        /// <summary>
        /// Configures the service and lets it go live: hands the configuration sections (see the
        /// type's summary) to <see cref="TrySetConfiguration"/>; when it returns an error, logs it,
        /// keeps it in <see cref="ConfigurationError"/> and does not go live; otherwise calls
        /// <see cref="GoLive"/>.
        /// </summary>
        protected void Initialize()
        {
            var sections = ConfigurationSections ?? new List<SectionKeyValues>();
            var error = TrySetConfiguration(sections);
            if (error != null)
            {
                ConfigurationError = error;
                TraceLogger.Error($"The service {ServiceName} did not accept its configuration and does not go live: {error}");
                return;
            }

            ConfigurationError = null;
            GoLive();
        }

        /// <summary>
        /// Takes the service's settings from the configuration sections.
        /// </summary>
        /// <returns>Null when the configuration is accepted, else the error.</returns>
        protected abstract Error TrySetConfiguration(List<SectionKeyValues> sections);

        /// <summary>
        /// Starts the service's work once it is configured; overrides call the base last, which
        /// marks the service live.
        /// </summary>
        protected virtual void GoLive()
        {
            IsLive = true;
            TraceLogger.Log(TraceLogger.MakeTracePoint("ServiceHost"), $"The service {ServiceName} is live.");
        }

        /// <summary>
        /// Closes the work queue, the instance queue and the message bus connection.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                MessageService.Dispose();
            }

            IsLive = false;
            _disposed = true;
        }
    }
}
