// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// A temperature reading as a system reports it with calibration data.
    /// </summary>
    public class TemperatureData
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
