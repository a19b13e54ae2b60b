using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model
{
    /// <summary>
    /// Key is an interval label or a system name, depending on which model holds it; Value is a
    /// percentage.
    /// </summary>
    internal class AssetTimespanAvailability
    {
        [JsonProperty]
        public string Key { get; private set; }
        [JsonProperty]
        public double Value { get; private set; }

        public AssetTimespanAvailability(string key, double value)
        {
            Key = key;
            Value = value;
        }
    }
}
