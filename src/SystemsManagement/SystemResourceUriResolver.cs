using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// This class is responsible for updating the <see cref="AssetEntry"/> to be stored in the database.
    /// </summary>
    internal static class SystemResourceUriResolver
    {
        /// <summary>
        /// This is the resource URI value that is kept on stored assets once they hold it.
        /// </summary>
        internal const string SystemResourceUri = "system";

        /// <summary>
        /// This method replaces the <see cref="AssetEntry.Location.ResourceUri"/> with SystemResourceUri "system"
        /// if the asset already exists in the database and the ResourceUri was "system".
        /// </summary>
        /// <param name="dataStoreWrapper"><see cref="IDataStoreWrapper"/> dataStoreWrapper</param>
        /// <param name="assetEntry"><see cref="AssetEntry"/> assetEntry</param>
        internal static void PatchResourceUri(IDataStoreWrapper dataStoreWrapper, ref AssetEntry assetEntry)
        {
            // A lookup by identifier decides whether the incoming entry must be rewritten. New
            // assets are stored as given.
            var existingAssetEntryInDb = dataStoreWrapper.AssetDataStore.GetByIdentifier(assetEntry.AssetIdentifier);

            if (existingAssetEntryInDb == null)
            {
                return;
            }

            if (existingAssetEntryInDb.Location.ResourceUri != SystemResourceUri)
            {
                return;
            }

            // The entries are rebuilt through builders rather than changed in place. The caller's
            // reference is replaced through the ref parameter.
            var updatedLocationEntry = LocationHistoryEntry.CreateBuilder().From(assetEntry.Location).WithResourceUri(SystemResourceUri).Build();
            assetEntry = AssetEntry.CreateBuilder().From(assetEntry).WithLocation(updatedLocationEntry).Build();
        }
    }
}
