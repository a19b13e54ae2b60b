/*
 * Builds the map of version 1 operations advertised for a caller from its privilege names. "Read"
 * makes readAssets available; "Write" makes both writeAssets and deleteAssets available. With
 * privileges {"Read"} only readAssets is available, and the other two are still listed with
 * Available false.
 */
using NationalInstruments.Skyline.SkylineUtilities.Http;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http
{
    internal class V1Operations : OperationMap
    {
        public sealed override Dictionary<string, Operation> Operations { get; set; }
        public V1Operations(ICollection<string> privileges)
        {
            bool publishRead = privileges.Contains("Read");
            bool publishWrite = privileges.Contains("Write");

            Operations = new Dictionary<string, Operation>()
            {
                ["readAssets"] = new Operation()
                {
                    Available = publishRead,
                    Version = 1
                },
                ["writeAssets"] = new Operation()
                {
                    Available = publishWrite,
                    Version = 1
                },
                ["deleteAssets"] = new Operation()
                {
                    Available = publishWrite,
                    Version = 1
                }
            };
        }
    }
}
