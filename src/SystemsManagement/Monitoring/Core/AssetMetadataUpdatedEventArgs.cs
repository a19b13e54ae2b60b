using System;
using System.Collections.Generic;
using NationalInstruments.SystemsManagement.SystemsManagementMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring.Core
{
    /// <summary>
    /// Event arguments for the System Metadata updated event.
    /// </summary>
    internal class AssetMetadataUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the <see cref="AssetMetadataUpdatedEventArgs"/> class.
        /// </summary>
        /// <param name="broadcast">Deserialized message</param>
        public AssetMetadataUpdatedEventArgs(SystemsManagementMetadataUpdatedBroadcast broadcast)
        {
            // Throws NullReferenceException if the broadcast has no MetadataUpdate,
            // ResourceIdentification or Metadata.
            MinionId = broadcast.MetadataUpdate.ResourceIdentification.MinionId;
            ResourceUri = broadcast.MetadataUpdate.ResourceIdentification.ResourceUri;
            // The collections are kept by reference from the broadcast, so changes made to them
            // through the event args show up in the message as well.
            Keywords = broadcast.MetadataUpdate.Metadata.Keywords;
            Properties = broadcast.MetadataUpdate.Metadata.Properties;
        }

        /// <summary>
        /// Gets the GUID reference for the entity that has been updated.
        /// </summary>
        public string MinionId { get; }

        /// <summary>
        /// Gets the URI to where the properties exist for the entity that has been updated.
        /// </summary>
        public string ResourceUri { get; }

        /// <summary>
        /// Gets the keywords that we should apply to the entity that has been updated.
        /// </summary>
        public IEnumerable<string> Keywords { get; }

        /// <summary>
        /// Gets the key/value pairs that contain asset identifiers.
        /// </summary>
        public IDictionary<string, string> Properties { get; }
    }
}
