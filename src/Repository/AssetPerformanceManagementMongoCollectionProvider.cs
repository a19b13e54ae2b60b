/*
 * Supplies the names of the MongoDB collections the service uses. Each name is read from the
 * service settings under a Mongo-prefixed key and falls back to a fixed default when that key is
 * not set.
 */
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    internal class AssetPerformanceManagementMongoCollectionProvider : IAssetPerformanceManagementCollectionProvider
    {
        /// <summary>
        /// Keys looked up in the service settings, each paired with one of the defaults below.
        /// </summary>
        private const string MongoAssetCollection = "Mongo.AssetCollection";
        private const string MongoLocationCollection = "Mongo.LocationCollection";
        private const string MongoCalibrationCollection = "Mongo.CalibrationCollection";
        private const string MongoServicePolicyCollection = "Mongo.ServicePolicyCollection";
        private const string MongoDataVersionCollection = "Mongo.DataVersionCollection";

        /// <summary>
        /// Names returned when the matching setting is absent.
        /// </summary>
        private const string DefaultMongoAssetCollectionName = "asset";
        private const string DefaultMongoLocationCollectionName = "assetLocation";
        private const string DefaultMongoCalibrationCollectionName = "assetCalibration";
        private const string DefaultMongoServicePolicyCollectionName = "servicePolicy";
        private const string DefaultMongoDataVersionCollectionName = "data_version";

        private readonly IServiceSettings _serviceSettings;

        public AssetPerformanceManagementMongoCollectionProvider(IServiceSettings serviceSettings)
        {
            _serviceSettings = serviceSettings;
        }

        /// <summary>
        /// The setting is looked up on every call rather than cached here. For example, with no
        /// Mongo.AssetCollection entry the result is asset.
        /// </summary>
        public string GetAssetCollectionName()
        {
            return _serviceSettings.GetSettingOrDefault<string>(MongoAssetCollection, DefaultMongoAssetCollectionName);
        }

        public string GetLocationCollectionName()
        {
            return _serviceSettings.GetSettingOrDefault<string>(MongoLocationCollection, DefaultMongoLocationCollectionName);
        }

        public string GetCalibrationCollectionName()
        {
            return _serviceSettings.GetSettingOrDefault<string>(MongoCalibrationCollection, DefaultMongoCalibrationCollectionName);
        }

        public string GetServicePolicyCollectionName()
        {
            return _serviceSettings.GetSettingOrDefault<string>(MongoServicePolicyCollection,
                DefaultMongoServicePolicyCollectionName);
        }

        /// <summary>
        /// With no Mongo.DataVersionCollection entry, the result is the default data_version.
        /// </summary>
        public string GetDataVersionCollectionName()
        {
            return _serviceSettings.GetSettingOrDefault<string>(MongoDataVersionCollection, DefaultMongoDataVersionCollectionName);
        }
    }
}
