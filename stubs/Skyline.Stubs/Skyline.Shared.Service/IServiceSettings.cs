// Stand-in for the service host's settings interface (NationalInstruments.Skyline.Shared.Service).
namespace NationalInstruments.Skyline.Shared.Service
{
    /// <summary>
    /// A service's settings: the key/value pairs of its configuration section.
    /// </summary>
    public interface IServiceSettings
    {
        /// <summary>
        /// The setting with the given key converted to T, or the default value when the section
        /// has no such key (or its value is null or empty).
        /// </summary>
        /// <exception cref="System.FormatException">The value cannot be converted to T.</exception>
        T GetSettingOrDefault<T>(string key, T defaultValue);
    }
}
