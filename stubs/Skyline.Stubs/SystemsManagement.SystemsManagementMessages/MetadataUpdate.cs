// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// A resource and its new metadata, as carried by a
    /// <see cref="SystemsManagementMetadataUpdatedBroadcast"/>.
    /// </summary>
    public class MetadataUpdate
    {
        /// <summary>
        /// The resource whose metadata changed.
        /// </summary>
        public ResourceIdentification ResourceIdentification { get; set; }

        /// <summary>
        /// The resource's new metadata.
        /// </summary>
        public Metadata Metadata { get; set; }
    }
}
