// Stand-in for the configuration message library's section (NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages).
using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages
{
    /// <summary>
    /// One configuration section: its name (a service's name) and its settings as key/value
    /// strings. Keys are compared without regard to case. <see cref="NationalInstruments.Skyline.Core.ConfigurationFile"/>
    /// reads sections from a JSON file.
    /// </summary>
    public class SectionKeyValues
    {
        private Dictionary<string, string> _keyValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Creates a section with the given name and settings.
        /// </summary>
        public SectionKeyValues(string name, IDictionary<string, string> keyValues)
        {
            Name = name;
            KeyValues = keyValues == null ? null : new Dictionary<string, string>(keyValues);
        }

        /// <summary>
        /// The section's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The section's settings; keys are compared without regard to case.
        /// </summary>
        public Dictionary<string, string> KeyValues
        {
            get => _keyValues;
            set => _keyValues = new Dictionary<string, string>(
                value ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
        }
    }
}
