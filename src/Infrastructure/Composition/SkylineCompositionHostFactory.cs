/*
 * Creates a composition host over a fixed pair of assemblies, each found through one type it
 * defines. Every call returns a new host built over the same list.
 */
using System.Collections.Generic;
using System.Reflection;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement;
using NationalInstruments.Skyline.DataStore.Core;
using NationalInstruments.Skyline.Shared.Composition;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Infrastructure.Composition
{
    // ReSharper disable once InconsistentNaming
    internal class SkylineCompositionHostFactory
    {
        /// <summary>
        /// Each entry is resolved through typeof(...).Assembly, so the list follows whichever
        /// assembly defines those interfaces. Adding an assembly means adding another type here.
        /// </summary>
        private static readonly IEnumerable<Assembly> AssembliesToLoad = 
            new []{typeof(ISystemsManagementCommunicatorFactory).Assembly, typeof(IDataStoreMigrator).Assembly };

        public static ISkylineCompositionHost CreateSkylineCompositionHost()
        {
            return new SkylineCompositionHost(AssembliesToLoad);
        }
    }
}
