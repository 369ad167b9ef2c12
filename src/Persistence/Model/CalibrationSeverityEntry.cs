/*
 * Holds one severity level of a calibration rule: its name, numeric level, notification strategy
 * ids and day count. Equality compares all four, which lets a rule entry compare its severity list
 * element by element.
 */
using NationalInstruments.Skyline.Shared.Helper;
using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Model
{
    public class CalibrationSeverityEntry : IEquatable<CalibrationSeverityEntry>
    {
        private const int Seed = 397;

        public string Name { get; set; }

        public int SeverityLevel { get; set; }

        public List<string> NotificationStrategyIds { get; set; }

        public int DaysUntilCalibrationDue { get; set; }

        /// <summary>
        /// Exact runtime type comparison keeps derived instances from equalling base instances.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return Equals((CalibrationSeverityEntry)obj);
        }

        public bool Equals(CalibrationSeverityEntry other)
        {
            // Notification strategy ids must appear in the same order, so the same ids in a
            // different order make the entries unequal.
            return other != null &&
                   Name == other.Name &&
                   SeverityLevel == other.SeverityLevel &&
                   NotificationStrategyIds.SequenceEqual(other.NotificationStrategyIds) &&
                   DaysUntilCalibrationDue == other.DaysUntilCalibrationDue;
        }

        public override int GetHashCode()
        {
            // Uses the same multiply-by-397-and-XOR scheme as the rule entry over all four fields,
            // where a null Name or id list contributes 0.
            return ((((Name?.GetHashCode() ?? 0) * Seed) ^ SeverityLevel.GetHashCode()) * Seed ^ (NotificationStrategyIds?.GetSequenceHashCode() ?? 0)) * Seed ^ DaysUntilCalibrationDue.GetHashCode();
        }

        public static bool operator ==(CalibrationSeverityEntry left, CalibrationSeverityEntry right)
        {
            // Handles null operands before calling Equals, so two null entries are equal.
            return EqualityComparer<CalibrationSeverityEntry>.Default.Equals(left, right);
        }

        public static bool operator !=(CalibrationSeverityEntry left, CalibrationSeverityEntry right)
        {
            return !(left == right);
        }
    }
}
