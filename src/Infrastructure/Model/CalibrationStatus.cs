namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Model
{
    /// <summary>
    /// Describes the status of an asset in regards to its calibration due date.
    /// </summary>
    internal enum CalibrationStatus
    {
        /// <summary>
        /// The OK
        /// </summary>
        Ok,

        /// <summary>
        /// The approaching recommended calibration due date
        /// </summary>
        ApproachingRecommendedDueDate,

        /// <summary>
        /// The past recommended calibration due date
        /// </summary>
        PastRecommendedDueDate
    }
}
