using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure
{
    /// <summary>
    /// Contains constants for the Calibration Rule.
    /// </summary>
    internal static class CalibrationRuleConstants
    {
        /// <summary>
        /// Past Calibration Severity Level Name.
        /// </summary>
        internal static readonly string PastCalibrationSeverityLevelName = "Past";

        /// <summary>
        /// Approaching Calibration Severity Level Name.
        /// </summary>
        internal static readonly string ApproachingCalibrationSeverityLevelName = "Approaching";

        /// <summary>
        /// Calibration Rule Name.
        /// </summary>
        internal static readonly string CalibrationRuleName = "Calibration";

        /// <summary>
        /// Calibration Alarm Instance Type.
        /// </summary>
        internal static readonly string CalibrationAlarmInstanceType = "Calibration";

        /// <summary>
        /// The Key name of Rule Id that will be stored in Notification Strategy Properties
        /// </summary>
        internal static readonly string RuleIdPropertyKey = "niCalibrationRuleId";

        /// <summary>
        /// Calibration Rule Description
        /// </summary>
        internal static readonly string CalibrationRuleDescription = $"Preconfigured rule for monitoring an asset's next recommended calibration date. When the asset's next recommended calibration date is approaching (according to the calibration policy configuration in the \"Calibrated Assets\" view), an alarm is created with severity level \"{ApproachingCalibrationSeverityLevelName}\". When the next recommended calibration date passed, an alarm is created with severity level \"{PastCalibrationSeverityLevelName}\".";

        /// <summary>
        /// Instance Display Name Template
        /// </summary>
        internal static readonly string CalibrationRuleInstanceDisplayNameTemplate = "<assetName> in <system> requires calibration";


        /// <summary>
        /// Instance Description Template
        /// </summary>
        internal static readonly string CalibrationRuleInstanceDescriptionTemplate = "Next recommended calibration date is approaching or passed for <assetName> in <system>.";

        /// <summary>
        /// Past Calibration Date Condition Message
        /// </summary>
        internal static readonly string CalibrationAlarmInstanceOverdueConditionMessage = "<assetName> is past its recommended calibration date of <nextRecommendedExternalCalibrationDate>";

        /// <summary>
        /// Approaching Calibration Date Condition Message
        /// </summary>
        internal static readonly string CalibrationAlarmInstanceConditionMessage = "<assetName> is approaching its recommended calibration date of <nextRecommendedExternalCalibrationDate>";
        
        /// <summary>
        /// Predefined Notification Strategy id for Past Calibration resource alarm.
        /// </summary>
        internal static readonly string PastCalibrationPredefinedNotificationStrategyId =
            "niSkyline_AssetPastCalibrationNotificationStrategy";
        
        /// <summary>
        /// Predefined Notification Strategy id for Approaching Calibration resource alarm.
        /// </summary>
        internal static readonly string ApproachingCalibrationPredefinedNotificationStrategyId =
            "niSkyline_AssetApproachingCalibrationNotificationStrategy";
    }
}
