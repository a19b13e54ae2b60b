namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    /// <summary>
    /// Defines a model mapper that takes a source object and returns a destination object for the map operation.
    /// </summary>
    internal interface IModelMapper<TSource, TDest> where TSource : class where TDest : class
    {
        /// <summary>
        /// Maps the given object from the source to destination.
        /// </summary>
        /// <param name="source">The source object.</param>
        /// <returns>The destination object.</returns>
        TDest MapTo(TSource source);
    }
}
