// Stand-in for the shared composition library's host interface (NationalInstruments.Skyline.Shared.Composition).
namespace NationalInstruments.Skyline.Shared.Composition
{
    /// <summary>
    /// Gives out the MEF exports of a set of assemblies.
    /// </summary>
    public interface ISkylineCompositionHost
    {
        /// <summary>
        /// The exported value of contract T, composed with its imports.
        /// </summary>
        T GetExportedValue<T>();
    }
}
