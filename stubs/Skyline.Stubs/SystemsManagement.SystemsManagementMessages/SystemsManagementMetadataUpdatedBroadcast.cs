// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// Tells that the keywords or properties of a resource of a minion changed. Published by the
    /// systems management service.
    /// </summary>
    public class SystemsManagementMetadataUpdatedBroadcast : BroadcastMessage
    {
        /// <summary>
        /// Creates an empty broadcast, to be filled in.
        /// </summary>
        public SystemsManagementMetadataUpdatedBroadcast()
        {
        }

        /// <summary>
        /// Tells that a resource's metadata changed.
        /// </summary>
        /// <param name="metadataUpdate">The resource and its new metadata.</param>
        public SystemsManagementMetadataUpdatedBroadcast(MetadataUpdate metadataUpdate)
        {
            MetadataUpdate = metadataUpdate;
        }

        /// <summary>
        /// The resource and its new metadata.
        /// </summary>
        public MetadataUpdate MetadataUpdate { get; set; }
    }
}
