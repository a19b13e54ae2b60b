/*
 * Provides calibration history entries from MongoDB. Each time it is constructed, it requests a
 * unique compound index over asset identifier, calibration type and calibration date.
 */
using MongoDB.Driver;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    internal class MongoCalibrationHistoryProvider : MongoDataProvider<CalibrationHistoryEntry>
    {
        public MongoCalibrationHistoryProvider(IMongoDataContext context, string documentName) : base(context, documentName)
        {
            CreateIndexes();
        }

        private void CreateIndexes()
        {
            var builder = new IndexKeysDefinitionBuilder<CalibrationHistoryEntry>();

            var indexKeysDefinition = builder.Ascending(t => t.AssetIdentifier).Ascending(t => t.CalibrationType).Ascending(t => t.CalibrationDate);
            // The name joins the three property names, giving
            // AssetIdentifierCalibrationTypeCalibrationDate.
            var indexName = $"{nameof(CalibrationHistoryEntry.AssetIdentifier)}{nameof(CalibrationHistoryEntry.CalibrationType)}{nameof(CalibrationHistoryEntry.CalibrationDate)}";
            // Unique is true, so MongoDB rejects a second entry with the same asset identifier,
            // calibration type and calibration date.
            MongoIndexSpecification<CalibrationHistoryEntry> indexSpecification =
                    new MongoIndexSpecification<CalibrationHistoryEntry>(
                        indexKeysDefinition,
                        indexName,
                        true);
            CreateIndex(indexSpecification);
        }
    }
}
