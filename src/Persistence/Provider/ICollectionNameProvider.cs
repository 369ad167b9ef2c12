namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Provider
{
    /// <summary>
    /// Contract for the collection name provider.
    /// </summary>
    internal interface ICollectionNameProvider
    {
        /// <summary>
        /// Gets the name of the calibration rule collection.
        /// </summary>
        /// <returns>Name of the calibration rule collection</returns>
        string GetCalibrationRuleCollectionName();
    }
}
