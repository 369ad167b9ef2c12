namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Describes the actions that the CalibrationRuleEngine can take on responds to
    /// a Timer Lapsed event.
    /// </summary>
    internal interface ICalibrationRuleEngine
    {
        /// <summary>
        /// Performs the actions that the calibration rule engine should do when handling
        /// a timer lapsed event.
        /// </summary>
        void RunCalibrationRules();
    }
}
