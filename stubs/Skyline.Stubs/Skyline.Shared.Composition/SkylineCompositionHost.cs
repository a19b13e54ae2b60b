// Stand-in for the shared composition library's host (NationalInstruments.Skyline.Shared.Composition).
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;

namespace NationalInstruments.Skyline.Shared.Composition
{
    /// <summary>
    /// A MEF container over the parts of the given assemblies (an aggregate of one assembly catalog
    /// each; an assembly given twice counts once). Exports are created when first asked for;
    /// shared parts are made once per host.
    /// </summary>
    public class SkylineCompositionHost : ISkylineCompositionHost, IDisposable
    {
        private readonly AggregateCatalog _catalog;
        private readonly CompositionContainer _container;

        /// <summary>
        /// Builds the container over the parts of the assemblies.
        /// </summary>
        public SkylineCompositionHost(IEnumerable<Assembly> assemblies)
        {
            if (assemblies == null)
            {
                throw new ArgumentNullException(nameof(assemblies));
            }

            _catalog = new AggregateCatalog(
                assemblies.Where(assembly => assembly != null).Distinct().Select(assembly => new AssemblyCatalog(assembly)));
            _container = new CompositionContainer(_catalog, CompositionOptions.IsThreadSafe);
        }

        /// <summary>
        /// The exported value of contract T, composed with its imports.
        /// </summary>
        /// <exception cref="ImportCardinalityMismatchException">There is no export of T, or more than one.</exception>
        /// <exception cref="CompositionException">An import of the export cannot be satisfied.</exception>
        public T GetExportedValue<T>()
        {
            return _container.GetExportedValue<T>();
        }

        /// <summary>
        /// Releases the container and the parts it made.
        /// </summary>
        public void Dispose()
        {
            _container.Dispose();
            _catalog.Dispose();
        }
    }
}
