/*
 * Describes one asset in a batch availability response: its identifier, name and one availability
 * figure per system. Instances come only from the nested Builder, whose setters can be called in
 * any order before Build, and Build rejects an empty identifier.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model
{
    internal class AssetWithAvailabilityDataModel
    {
        /// <summary>
        /// Private so that every instance passes through the builder's identifier check.
        /// </summary>
        private AssetWithAvailabilityDataModel() { }

        [JsonProperty]
        public string AssetName { get; private set; }

        [JsonProperty]
        public string AssetIdentifier { get; private set; }

        /// <summary>
        /// Serialized as "availabilityHistory" rather than under the property name.
        /// </summary>
        [JsonProperty(PropertyName = "availabilityHistory")]
        public IEnumerable<AssetTimespanAvailability> AvailabilityData { get; private set; }

        public class Builder
        {
            private List<AssetTimespanAvailability> _availabilityData;
            private string _assetIdentifier;
            private string _assetName;

            public AssetWithAvailabilityDataModel Build()
            {
                // A missing identifier fails here. If WithAvailabilityMapping was never called,
                // the model is still built, with AvailabilityData left null.
                if (string.IsNullOrEmpty(_assetIdentifier))
                {
                    throw new OperationException(AssetPerformanceManagementServiceErrorCodes.AssetWithAvailabilityDataModelBuiltWithNoIdentifier);
                }

                return new AssetWithAvailabilityDataModel
                {
                    AssetIdentifier = _assetIdentifier,
                    AssetName = _assetName,
                    AvailabilityData = _availabilityData
                };
            }

            /// <summary>
            /// Collapses the algorithm's system-to-interval map into one entry per system, each the
            /// sum of that system's interval percentages; 50 in one week and 100 in the next gives
            /// 150. Entries follow the dictionary's enumeration order and are not sorted.
            /// </summary>
            public Builder WithAvailabilityMapping(Dictionary<string, Dictionary<string, double>> availabilityMapping)
            {
                _availabilityData = ConvertSystemTimeAlgorithmData(availabilityMapping);
                return this;
            }

            private List<AssetTimespanAvailability> ConvertSystemTimeAlgorithmData(Dictionary<string, Dictionary<string, double>> availabilityMapping)
            {
                var availabilityData = new List<AssetTimespanAvailability>();
                foreach (var systemName in availabilityMapping.Keys.Where(systemName => !string.IsNullOrEmpty(systemName)))  // Filter empty system names since they represent the default algorithm time.
                {
                    var availability = GetAvailabilityPercentageForSystem(availabilityMapping, systemName);
                    availabilityData.Add(new AssetTimespanAvailability(systemName, availability));
                }

                return availabilityData;
            }

            private double GetAvailabilityPercentageForSystem(Dictionary<string, Dictionary<string, double>> availabilityMapping, string systemName)
            {
                return availabilityMapping[systemName].Values.Sum();
            }

            public Builder WithAssetIdentifier(string assetIdentifier)
            {
                _assetIdentifier = assetIdentifier;
                return this;
            }

            public Builder WithAssetName(string assetName)
            {
                _assetName = assetName;
                return this;
            }
        }
    }
}
