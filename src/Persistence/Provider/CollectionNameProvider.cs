/*
 * Reads the calibration rule collection name from the "Mongo.CalibrationRuleCollection" setting
 * and falls back to "calibrationRule" when the setting is absent.
 */
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Provider
{
    internal class CollectionNameProvider : ICollectionNameProvider
    {
        private const string MongoCalibrationRuleCollection = "Mongo.CalibrationRuleCollection";
        private const string DefaultMongoCalibrationRuleCollectionName = "calibrationRule";
        private readonly IServiceSettings _serviceSettings;

        public CollectionNameProvider(IServiceSettings serviceSettings)
        {
            _serviceSettings = serviceSettings;
        }

        public string GetCalibrationRuleCollectionName()
        {
            return _serviceSettings.GetSettingOrDefault(MongoCalibrationRuleCollection, DefaultMongoCalibrationRuleCollectionName);
        }
    }
}
