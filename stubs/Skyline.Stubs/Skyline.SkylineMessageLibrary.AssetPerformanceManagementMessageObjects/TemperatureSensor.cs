// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// A temperature an asset reported: the sensor's name and its reading.
    /// </summary>
    public class TemperatureSensor
    {
        /// <summary>
        /// The sensor's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The temperature the sensor read.
        /// </summary>
        public double Reading { get; set; }
    }
}
