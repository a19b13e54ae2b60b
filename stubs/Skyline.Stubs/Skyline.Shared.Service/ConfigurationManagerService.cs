// Stand-in for the service host's configuration lookup (NationalInstruments.Skyline.Shared.Service).
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;

namespace NationalInstruments.Skyline.Shared.Service
{
    /// <summary>
    /// Finds a service's section among the configuration sections.
    /// </summary>
    public static class ConfigurationManagerService
    {
        /// <summary>
        /// The section with the given name (compared without regard to case), or null when there is
        /// none.
        /// </summary>
        public static SectionKeyValues GetSection(List<SectionKeyValues> sections, string name)
        {
            return sections?.FirstOrDefault(section =>
                section != null && string.Equals(section.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
