/*
 * Defines the MongoDB data migrations for the service. The latest data version is 1, and the
 * single registered migration, keyed 0, backs up the asset collection.
 */
using MongoDB.Driver;
using NationalInstruments.Skyline.SkylineUtilities;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    internal class MigrationManager : MongoMigrationManager
    {
        private readonly string _assetCollectionName;

        public override int LatestVersion => 1;

        public MigrationManager(IMongoDatabase database, string dataVersionCollectionName,
            string assetCollectionName)
            : base(database, dataVersionCollectionName)
        {
            _assetCollectionName = assetCollectionName;
            Migrations.Add(0, RunMigrationZero);
        }

        /// <summary>
        /// A null or empty backup name counts as an empty database. Since LatestVersion is 1, both
        /// branches currently return 1.
        /// </summary>
        private int RunMigrationZero()
        {
            if (IsDatabaseEmpty(BackupCollection(_assetCollectionName)))
            {
                return LatestVersion;
            }

            return 1;
        }

        private static bool IsDatabaseEmpty(string backupAssetCollectionName)
        {
            return string.IsNullOrEmpty(backupAssetCollectionName);
        }
    }
}
