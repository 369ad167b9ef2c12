/*
 * Turns calibration rules and assets into alarm instances. Every enabled rule is paired with every
 * asset, and each pair yields exactly one result: a Set alarm with the highest severity level
 * whose condition holds, or a Clear alarm with no severity when none holds. Levels are tried from
 * highest to lowest, so the first match wins. A level's condition compares the asset's next
 * recommended external calibration date with a day threshold, except for the default rule's
 * approaching level, which follows the asset's calibration status. Disabled rules produce no
 * result at all, not even a Clear alarm.
 */
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Model;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core
{
    /// <inheritdoc cref="ICalibrationRulesEvaluator" />
    internal class CalibrationRulesEvaluator : ICalibrationRulesEvaluator
    {
        /// <inheritdoc cref="ICalibrationRulesEvaluator.EvaluateRules" />
        public IEnumerable<AlarmInstanceDomainModel> EvaluateRules(IEnumerable<CalibrationRuleDomainModel> calibrationRules, IEnumerable<AssetDomainModel> assets)
        {
            var results = new List<AlarmInstanceDomainModel>();
            // The filter is lazy and is enumerated once by the loop below, while assets is
            // enumerated again for each enabled rule.
            var enabledCalibrationRules = calibrationRules.Where(rule => !rule.Disabled);
            foreach (var calibrationRule in enabledCalibrationRules)
            {
                foreach (var asset in assets)
                {
                    // Evaluate alarm severities
                    var generateAlarm = EvaluateSeverityLevelsAndCreateAlarm(calibrationRule, asset);
                    // The result count is enabled rules times assets. For example, 2 enabled rules
                    // and 3 assets give 6 instances, each either Set or Clear.
                    results.Add(generateAlarm ?? DisableAlarm(asset, calibrationRule));
                }
            }
            return results;
        }

        /// <summary>
        /// Returns null when no level matches, and EvaluateRules turns that null into a Clear
        /// alarm.
        /// </summary>
        private static AlarmInstanceDomainModel EvaluateSeverityLevelsAndCreateAlarm(CalibrationRuleDomainModel calibrationRule, AssetDomainModel asset)
        {
            // Calibration severities are sorted in descending order by severity level
            var sortedSeverityLevels = calibrationRule.SeverityLevels.OrderByDescending(severity => severity.SeverityLevel);

            // Example: levels 4 (5 days) and 2 (30 days) with the asset due in 10 days. Level 4
            // fails because 10 < 5 is false, level 2 matches because 10 < 30, and the alarm is Set
            // at level 2.
            foreach (var severityLevel in sortedSeverityLevels)
            {
                if (ShouldCreateAlarm(asset, severityLevel, calibrationRule.Id))
                {
                    return CreateAlarm(asset, severityLevel, calibrationRule);
                }
            }

            // No severity level applies; the caller clears the alarm
            return null;
        }

        private static bool ShouldCreateAlarm(AssetDomainModel asset, CalibrationSeverityDomainModel severityLevel, string calibrationRuleId)
        {
            // For the default rule, only its approaching severity level ignores the day threshold
            // and follows the asset's calibration status instead.
            if (IsDefaultApproachingCalibrationRule(asset, severityLevel, calibrationRuleId, out var shouldCreateAlarm))
            {
                return shouldCreateAlarm;
            }

            // The calibration date is subtracted from UtcNow as is, and no DateTimeKind conversion
            // is done here.
            var currentDateTime = DateTime.UtcNow;
            // TimeSpan.Days keeps whole days and truncates toward zero. Due in 9 days 23 hours
            // gives 9, and overdue by 12 hours gives 0, so a threshold of 0 fires only once the
            // asset is at least a full day overdue (Days = -1).
            if (asset.NextRecommendedExternalCalibrationDate.Subtract(currentDateTime).Days < severityLevel.DaysUntilCalibrationDue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The return value says whether the special case applies, and the out value gives its
        /// outcome. When it returns true, the day threshold is skipped, so a Set alarm at that
        /// level depends only on CalibrationStatus.
        /// </summary>
        private static bool IsDefaultApproachingCalibrationRule(AssetDomainModel asset, CalibrationSeverityDomainModel severityLevel, string calibrationRuleId, out bool shouldCreateAlarm)
        {
            // Future default rule ids belong here
            if ((calibrationRuleId == DefaultCalibrationRuleConstants.DefaultRuleId) && (severityLevel.SeverityLevel == DefaultCalibrationRuleConstants.ApproachingCalibrationSeverityLevel))
            {
                shouldCreateAlarm = (asset.CalibrationStatus == CalibrationStatus.ApproachingRecommendedDueDate);
                return true;
            }

            shouldCreateAlarm = false;
            return false;
        }

        private static AlarmInstanceDomainModel CreateAlarm(AssetDomainModel asset, CalibrationSeverityDomainModel severityLevel, CalibrationRuleDomainModel calibrationRule)
        {
            return new AlarmInstanceDomainModel(AlarmInstanceState.Set, asset, severityLevel, calibrationRule);
        }

        private static AlarmInstanceDomainModel DisableAlarm(AssetDomainModel asset, CalibrationRuleDomainModel calibrationRule)
        {
            // Severity is null here, which the AlarmInstanceDomainModel constructor accepts only
            // because the state is not Set.
            return new AlarmInstanceDomainModel(AlarmInstanceState.Clear, asset, null, calibrationRule);
        }
    }
}
