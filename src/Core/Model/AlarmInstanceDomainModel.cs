/*
 * Holds an immutable pairing of an alarm state with the asset, severity level and rule it came
 * from. It has value equality, so two evaluations of the same inputs compare equal. Equality and
 * hashing rely on each component model's own value equality.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model
{
    internal class AlarmInstanceDomainModel : IEquatable<AlarmInstanceDomainModel>
    {
        private const int Seed = 397;

        public AlarmInstanceDomainModel(AlarmInstanceState state, AssetDomainModel asset, CalibrationSeverityDomainModel severity, CalibrationRuleDomainModel rule)
        {
            // Asset and rule are always required. Severity may be null only when the state is not
            // Set, as for Clear alarms.
            if (asset == null)
                throw new ArgumentNullException(nameof(asset));
            if (severity == null && state == AlarmInstanceState.Set)
                throw new ArgumentNullException(nameof(severity));
            if (rule == null)
                throw new ArgumentNullException(nameof(rule));

            State = state;
            Asset = asset;
            SeverityLevel = severity;
            CalibrationRule = rule;

        }

        public AlarmInstanceState State { get; }

        public AssetDomainModel Asset { get; }

        public CalibrationSeverityDomainModel SeverityLevel { get; }

        public CalibrationRuleDomainModel CalibrationRule { get; }

        public override bool Equals(object obj)
        {
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }

            return Equals((AlarmInstanceDomainModel)obj);
        }

        public bool Equals(AlarmInstanceDomainModel other)
        {
            // The static object.Equals calls tolerate null on either side, so two Clear alarms
            // with null severity and equal asset and rule still compare equal.
            return other != null
                && State == other.State
                && Equals(Asset, other.Asset)
                && Equals(SeverityLevel, other.SeverityLevel)
                && Equals(CalibrationRule, other.CalibrationRule);
        }

        public override int GetHashCode()
        {
            var hashCode = State.GetHashCode();
            // Each step multiplies by 397 and XORs in the next component's hash. Overflow wraps
            // unless checked arithmetic is enabled.
            hashCode = (hashCode * Seed) ^ (Asset != null ? Asset.GetHashCode() : 0);
            hashCode = (hashCode * Seed) ^ (SeverityLevel != null ? SeverityLevel.GetHashCode() : 0);
            hashCode = (hashCode * Seed) ^ (CalibrationRule != null ? CalibrationRule.GetHashCode() : 0);
            return hashCode;
        }

        public static bool operator ==(AlarmInstanceDomainModel left, AlarmInstanceDomainModel right)
        {
            // The default comparer uses the typed Equals and handles nulls: two nulls are equal,
            // and a single null is unequal.
            return EqualityComparer<AlarmInstanceDomainModel>.Default.Equals(left, right);
        }

        public static bool operator !=(AlarmInstanceDomainModel left, AlarmInstanceDomainModel right)
        {
            return !(left == right);
        }
    }
}
