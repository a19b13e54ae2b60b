using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Threading;
using NationalInstruments.Skyline.Shared.Service;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Host
{
    /// <summary>
    /// Does the service host's part: composes a managed service through its MEF export, with the
    /// configuration sections handed to it, which lets it go live.
    /// </summary>
    public sealed class ServiceHost : IDisposable
    {
        /// <summary>
        /// The assembly that holds the service's export.
        /// </summary>
        public const string ServiceAssemblyName = "NationalInstruments.Skyline.AssetPerformanceManagement";

        private readonly CompositionContainer _container;

        private ServiceHost(CompositionContainer container, ManagedServiceBase service, ManualResetEvent shutdownEvent)
        {
            _container = container;
            Service = service;
            ShutdownEvent = shutdownEvent;
        }

        /// <summary>
        /// The composed service; <see cref="ManagedServiceBase.IsLive"/> tells whether it went live.
        /// </summary>
        public ManagedServiceBase Service { get; }

        /// <summary>
        /// The event the service is given; setting it asks the host to stop.
        /// </summary>
        public ManualResetEvent ShutdownEvent { get; }

        /// <summary>
        /// Composes the service exported with the given ServiceName metadata.
        /// </summary>
        /// <param name="serviceName">The ServiceName metadata of the export.</param>
        /// <param name="sections">The configuration sections of this process.</param>
        public static ServiceHost Start(string serviceName, List<SectionKeyValues> sections)
        {
            ManagedServiceBase.ConfigurationSections = sections;
            var shutdownEvent = new ManualResetEvent(false);
            var container = new CompositionContainer(new AssemblyCatalog(Assembly.Load(ServiceAssemblyName)));
            container.ComposeExportedValue(shutdownEvent);
            try
            {
                var export = container.GetExports<ManagedServiceBase, IDictionary<string, object>>()
                    .Single(e => Equals(e.Metadata["ServiceName"], serviceName));
                return new ServiceHost(container, export.Value, shutdownEvent);
            }
            catch
            {
                container.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Disposes the composition, which disposes the service.
        /// </summary>
        public void Dispose()
        {
            _container.Dispose();
            ShutdownEvent.Dispose();
        }
    }
}
