/*
 * Holds one severity level of a calibration rule: a name, a level bounded to 1 through 4,
 * notification strategy ids and a day threshold. The evaluator tries levels from the highest
 * SeverityLevel down, and it sets an alarm when the asset's whole days until due are below
 * DaysUntilCalibrationDue. Value equality covers all four fields, with the id list compared in
 * order.
 */
using NationalInstruments.Skyline.Shared.Helper;

using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model
{
    /// <summary>
    /// Read-only domain model
    /// </summary>
    internal class CalibrationSeverityDomainModel : IEquatable<CalibrationSeverityDomainModel>
    {
        /// <summary>
        /// The hash multiplier differs from the 397 used by the other models, which affects only
        /// how hash values spread, not equality.
        /// </summary>
        private const int Seed = -1521134295;

        /// <summary>
        /// MinimumSeverityLevel and MaximumSeverityLevel are internal so that other code in the
        /// assembly can reuse the same bounds.
        /// </summary>
        internal const int MinimumSeverityLevel = 1;

        internal const int MaximumSeverityLevel = 4;

        private string _name;

        private int _severityLevel;

        private List<string> _notificationStrategyIds;
        
        private CalibrationSeverityDomainModel()
        {
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentException("Name must not be null nor contain only white spaces.");
                _name = value;
            }
        }

        public int SeverityLevel
        {
            get { return _severityLevel; }
            set
            {
                // Bounds are inclusive: 1 and 4 are accepted, while 0 or 5 throw.
                if (value < MinimumSeverityLevel || value > MaximumSeverityLevel)
                    throw new ArgumentOutOfRangeException($"{nameof(SeverityLevel)} must be a value between {MinimumSeverityLevel} and {MaximumSeverityLevel}.");
                _severityLevel = value;
            }
        }

        public List<string> NotificationStrategyIds
        {
            get { return _notificationStrategyIds; }
            set
            {
                // An empty list is accepted, and only null is rejected.
                if (value == null)
                    throw new ArgumentException("NotificationStrategyIds must not be null.");
                _notificationStrategyIds = value;
            }
        }

        /// <summary>
        /// Not validated, so zero or negative values are stored. With 0, the evaluator's Days &lt;
        /// 0 test fires only once the asset is at least one full day overdue.
        /// </summary>
        public int DaysUntilCalibrationDue { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }

            return Equals((CalibrationSeverityDomainModel)obj);
        }

        public bool Equals(CalibrationSeverityDomainModel other)
        {
            // NotificationStrategyIds must be set on both sides, because SequenceEqual throws on a
            // null source. The ids are compared in order.
            return other != null
                   && Name == other.Name
                   && SeverityLevel == other.SeverityLevel
                   && NotificationStrategyIds.SequenceEqual(other.NotificationStrategyIds)
                   && DaysUntilCalibrationDue == other.DaysUntilCalibrationDue;
        }

        public override int GetHashCode()
        {
            // Unset fields contribute 0. Each later field is folded in by multiplying by the seed
            // and XORing its hash, and overflow wraps unless checked arithmetic is enabled.
            var hashCode = (Name?.GetHashCode() ?? 0);
            hashCode = (hashCode*Seed) ^ SeverityLevel.GetHashCode();
            hashCode = (hashCode*Seed) ^ (NotificationStrategyIds?.GetSequenceHashCode()?? 0);
            hashCode = (hashCode * Seed) ^ DaysUntilCalibrationDue.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(CalibrationSeverityDomainModel left, CalibrationSeverityDomainModel right)
        {
            // The default comparer uses the typed Equals and handles nulls: two nulls are equal,
            // and a single null is unequal.
            return EqualityComparer<CalibrationSeverityDomainModel>.Default.Equals(left, right);
        }

        public static bool operator !=(CalibrationSeverityDomainModel left, CalibrationSeverityDomainModel right)
        {
            return !(left == right);
        }
    }
}
