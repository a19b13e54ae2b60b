using System.Collections.Generic;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// A custom class representing what Systems Management Service returns when its salt runner
    /// nisysmgmt.set_system_keywords_and_properties is called. 
    /// </summary>
    public class SystemsManagementUpdateMetadataResponse
    {
        /// <summary>
        /// Both collections are kept non-null by their setters once they have been assigned.
        /// </summary>
        private IEnumerable<string> _invalidKeywords;

        private IDictionary<string, string> _invalidProperties;

        /// <summary>
        /// The run status of nisysmgmt.set_system_keywords_and_properties
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int UpdateMetadataRunStatus { get; set; }

        /// <summary>
        /// The <see cref="UpdateMetadataRunStatus"/> cast to the <see cref="UpdateMetadataStatus"/>
        /// </summary>
        [JsonIgnore]
        public UpdateMetadataStatus UpdateMetadataStatus => (UpdateMetadataStatus)UpdateMetadataRunStatus;

        /// <summary>
        /// Keywords <see cref="IMetadataSynchronizer.SynchronizeAssetMetadata"/> deemed invalid
        /// </summary>
        [JsonProperty(PropertyName = "invalidKeywords")]
        public IEnumerable<string> InvalidKeywords
        {
            get { return _invalidKeywords; }
            // An explicit JSON null becomes an empty list, so callers can enumerate without null
            // checks.
            set { _invalidKeywords = value ?? new List<string>(); }
        }

        /// <summary>
        /// Properties <see cref="IMetadataSynchronizer.SynchronizeAssetMetadata"/> deemed invalid mapped by name to explanation
        /// </summary>
        [JsonProperty(PropertyName = "invalidProperties")]
        public IDictionary<string, string> InvalidProperties
        {
            get { return _invalidProperties; }
            // An explicit JSON null becomes an empty dictionary.
            set { _invalidProperties = value ?? new Dictionary<string, string>(); }
        }
    }
}
