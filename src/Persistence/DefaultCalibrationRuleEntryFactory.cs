/*
 * Builds the default calibration rule entry. It has a fixed ID, display text taken from
 * CalibrationRuleConstants, is enabled, and carries two severity levels. The past-calibration
 * level uses severity 4 with 0 days until due, and the approaching level uses severity 2 with 30
 * days. Each level looks up its notification strategy ID in the supplied map by the level's name;
 * a name that is not in the map gives that level an empty ID list. CalibrationRuleDataStore
 * inserts this entry when no rule with the fixed ID exists yet.
 */
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Model;
using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence
{
    internal static class DefaultCalibrationRuleEntryFactory
    {
        /// <summary>
        /// A fixed ID makes a second insert hit a duplicate key instead of creating a second
        /// default rule. It also lets the data store check whether the default already exists.
        /// </summary>
        internal const string DefaultCalibrationRuleId = "5bed3ac3174ae37ba4b360a3";
        private const int ErrorSeverityLevelValue = 4;
        private const int WarnSeverityLevelValue = 2;
        /// <summary>
        /// The past-calibration level uses this 0, and the approaching level uses the 30 below.
        /// </summary>
        private const int PastCalibrationDaysUntilCalibrationDue = 0;
        private const int ApproachingCalibrationDaysUntilCalibrationDue = 30;

        /// <summary>
        /// Create a default calibration rule for newly provisioned MMIs.
        /// </summary>
        /// <param name="severityLevelToNotificationStrategyMap">A dictionary mapping severity level names to notification strategy identifiers.</param>
        /// <returns>A new <see cref="CalibrationRuleEntry"/> instance.</returns>
        public static CalibrationRuleEntry CreateDefaultCalibrationRuleEntry(IDictionary<string, string> severityLevelToNotificationStrategyMap)
        {
            var defaultSeverityLevels = CreateCalibrationRuleSeverityLevels(severityLevelToNotificationStrategyMap);

            // LastUpdatedTimestamp starts as the UTC creation time.
            var calibrationRuleEntry = new CalibrationRuleEntry
            {
                Id = DefaultCalibrationRuleId,
                DisplayName = CalibrationRuleConstants.CalibrationRuleName,
                Description = CalibrationRuleConstants.CalibrationRuleDescription,
                Disabled = false,
                InstanceDisplayNameTemplate = CalibrationRuleConstants.CalibrationRuleInstanceDisplayNameTemplate,
                InstanceDescriptionTemplate = CalibrationRuleConstants.CalibrationRuleInstanceDescriptionTemplate,
                SeverityLevels = defaultSeverityLevels,
                LastUpdatedTimestamp = DateTime.UtcNow
            };

            return calibrationRuleEntry;
        }

        private static List<CalibrationSeverityEntry> CreateCalibrationRuleSeverityLevels(IDictionary<string, string> severityLevelToNotificationStrategyMap)
        {
            // The list holds the past level first, then the approaching level.
            var severityLevels = new List<CalibrationSeverityEntry>()
            {
                CreatePastCalibrationSeverityLevel(severityLevelToNotificationStrategyMap),
                CreateApproachingCalibrationSeverityLevel(severityLevelToNotificationStrategyMap)
            };

            return severityLevels;
        }

        private static CalibrationSeverityEntry CreatePastCalibrationSeverityLevel(IDictionary<string, string> severityLevelToNotificationStrategyMap)
        {
            var pastCalibrationSeverityLevelName = CalibrationRuleConstants.PastCalibrationSeverityLevelName;
            var notificationStrategyIdForPastCalibration = GetNotificationStrategyIdentifierForSeverityLevelName(severityLevelToNotificationStrategyMap, pastCalibrationSeverityLevelName);
            return CreateSeverityLevel(
                pastCalibrationSeverityLevelName,
                ErrorSeverityLevelValue,
                PastCalibrationDaysUntilCalibrationDue,
                notificationStrategyIdForPastCalibration);
        }

        private static string GetNotificationStrategyIdentifierForSeverityLevelName(IDictionary<string, string> severityLevelToNotificationStrategyMap, string severityLevelName)
        {
            string notificationStrategyIdentifier;
            // A missing key gives an empty string rather than an exception. A null map, however,
            // would throw here on TryGetValue.
            if (!severityLevelToNotificationStrategyMap.TryGetValue(severityLevelName, out notificationStrategyIdentifier))
            {
                notificationStrategyIdentifier = string.Empty;
            }

            return notificationStrategyIdentifier;
        }

        /// <summary>
        /// Creates a severity level entry object. If the notification identifier is null or empty,
        /// the notification strategy identifier list will be empty.
        /// </summary>
        /// <param name="name">The name of the severity level.</param>
        /// <param name="level">The severity level value.</param>
        /// <param name="daysUntilCalibrationDue">The days until the cal check is due.</param>
        /// <param name="notificationIdentifier">The notification strategy identifier.</param>
        /// <returns>A new <see cref="CalibrationSeverityEntry"/> object.</returns>
        private static CalibrationSeverityEntry CreateSeverityLevel(string name, int level, int daysUntilCalibrationDue, string notificationIdentifier)
        {
            var notificationIdentifiers = new List<string>();
            // The empty string from a failed lookup ends up here and adds nothing. For example, a
            // map holding only the past level's name with "x" gives the past level ["x"] and the
            // approaching level [].
            if (!string.IsNullOrEmpty(notificationIdentifier))
            {
                notificationIdentifiers.Add(notificationIdentifier);
            }

            return new CalibrationSeverityEntry
            {
                Name = name,
                SeverityLevel = level,
                NotificationStrategyIds = notificationIdentifiers,
                DaysUntilCalibrationDue = daysUntilCalibrationDue
            };
        }

        private static CalibrationSeverityEntry CreateApproachingCalibrationSeverityLevel(IDictionary<string, string> severityLevelToNotificationStrategyMap)
        {
            var approachingCalibrationSeverityLevelName = CalibrationRuleConstants.ApproachingCalibrationSeverityLevelName;
            var notificationStrategyIdForApproachingCalibration = GetNotificationStrategyIdentifierForSeverityLevelName(severityLevelToNotificationStrategyMap, approachingCalibrationSeverityLevelName);
            return CreateSeverityLevel(
                approachingCalibrationSeverityLevelName,
                WarnSeverityLevelValue,
                ApproachingCalibrationDaysUntilCalibrationDue,
                notificationStrategyIdForApproachingCalibration);
        }
    }
}
