// Stand-in for the service host's service description (NationalInstruments.Skyline.Shared.Service).
using System;

namespace NationalInstruments.Skyline.Shared.Service
{
    /// <summary>
    /// What a managed service tells its base class about itself: its name, which names its
    /// configuration section, its message bus connection and its work queue.
    /// </summary>
    public class ManagedServiceBuilder
    {
        /// <summary>
        /// Describes the service of the given name.
        /// </summary>
        public ManagedServiceBuilder(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentException("A service name is needed.", nameof(serviceName));
            }

            ServiceName = serviceName;
        }

        /// <summary>
        /// The service's name.
        /// </summary>
        public string ServiceName { get; }
    }
}
