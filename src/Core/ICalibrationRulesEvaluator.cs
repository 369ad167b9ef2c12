using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core
{
    /// <summary>
    /// Evaluates a set of rules against a set of assets to determine which assets need an alarm state change.
    /// </summary>
    internal interface ICalibrationRulesEvaluator
    {
        /// <summary>
        /// Evaluates the rules against the assets and returns the set of required alarm state changes.
        /// </summary>
        /// <param name="calibrationRules">The calibration rules.</param>
        /// <param name="assets">The assets.</param>
        /// <returns>The alarms- represented as set/clear messages in AlarmInstances, which need their state updated.</returns>
        IEnumerable<AlarmInstanceDomainModel> EvaluateRules(IEnumerable<CalibrationRuleDomainModel> calibrationRules, IEnumerable<AssetDomainModel> assets);
    }
}
