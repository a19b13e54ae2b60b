using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Mappers
{
    /// <summary>
    /// Maps objects between model types, either singly or in sequences, through the underlying
    /// mapper framework.
    /// </summary>
    internal interface IMappingCoordinator
    {
        /// <summary>
        /// Maps source object to type <typeparamref name="TDest"/> using the underlying mapper framework
        /// </summary>
        /// <typeparam name="TSource">Source type</typeparam>
        /// <typeparam name="TDest">Destination type</typeparam>
        /// <param name="source">Source object to map</param>
        /// <returns>An instance of type <typeparamref name="TDest"/></returns>
        TDest Map<TSource, TDest>(TSource source);

        /// <summary>
        /// Maps each element of the sequence to TDest. Callers materialize the result themselves
        /// when they need a stable count.
        /// </summary>
        IEnumerable<TDest> Map<TSource, TDest>(IEnumerable<TSource> source);
    }
}
