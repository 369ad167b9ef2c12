namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure
{
    /// <summary>
    /// Values for the built-in calibration rule. The past-due level of 4 is higher than the
    /// approaching level of 2.
    /// </summary>
    internal static class DefaultCalibrationRuleConstants
    {
        /// <summary>
        /// The identifier for the out of the box calibration rule
        /// </summary>
        internal const string DefaultRuleId = "5bed3ac3174ae37ba4b360a3";

        /// <summary>
        /// Severity level for past calibration
        /// </summary>
        internal const int PastCalibrationSeverityLevel = 4;

        /// <summary>
        /// Severity level for approaching recommended calibration due date
        /// </summary>
        internal const int ApproachingCalibrationSeverityLevel = 2;
    }
}
