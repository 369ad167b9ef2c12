/*
 * Holds a calibration rule as the evaluator consumes it: an id, display texts, a disabled flag,
 * instance templates and a list of severity levels. Id and DisplayName reject blank values, while
 * Description and the two templates accept empty strings but not null. SeverityLevels rejects null
 * and empty lists. Value equality covers every field except LastUpdatedTimestamp, including the
 * severity levels in order.
 */
using NationalInstruments.Skyline.Shared.Helper;

using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model
{
    /// <summary>
    /// Read-only domain model
    /// </summary>
    internal class CalibrationRuleDomainModel : IEquatable<CalibrationRuleDomainModel>
    {
        private const int Seed = 397;

        private string _id;

        private string _displayName;

        private string _description;

        private string _instanceDisplayNameTemplate;

        private string _instanceDescriptionTemplate;

        private List<CalibrationSeverityDomainModel> _severityLevels;
        
        /// <summary>
        /// The constructor is private, so code outside this class cannot create instances with new.
        /// </summary>
        private CalibrationRuleDomainModel()
        {
        }

        public string Id
        {
            get { return _id; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentException("Id must not be null nor contain only white spaces.");
                // The evaluator compares this Id with
                // DefaultCalibrationRuleConstants.DefaultRuleId to select the status-based special
                // case.
                _id = value;
            }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentException("DisplayName must not be null nor contain only white spaces.");
                _displayName = value;
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                // Unlike Id and DisplayName, an empty or whitespace Description is accepted, and
                // only null is rejected.
                if (value == null)
                    throw new ArgumentException("Description must not be null.");
                _description = value;
            }
        }

        /// <summary>
        /// When true, the evaluator skips the rule entirely and emits neither Set nor Clear alarms
        /// for it.
        /// </summary>
        public bool Disabled { get; set; }

        public string InstanceDisplayNameTemplate
        {
            get { return _instanceDisplayNameTemplate; }
            set
            {
                // Only null is rejected, so an empty template passes.
                if (value == null)
                    throw new ArgumentException("InstanceDisplayNameTemplate must not be null.");
                _instanceDisplayNameTemplate = value;
            }
        }

        public string InstanceDescriptionTemplate
        {
            get { return _instanceDescriptionTemplate; }
            set
            {
                if (value == null)
                    throw new ArgumentException("InstanceDescriptionTemplate must not be null.");
                _instanceDescriptionTemplate = value;
            }
        }

        public List<CalibrationSeverityDomainModel> SeverityLevels
        {
            get { return _severityLevels; }
            set
            {
                // An empty list is rejected at assignment, so a list set through here starts with
                // at least one level for the evaluator to try.
                if (value == null || value.Count == 0)
                    throw new ArgumentException("SeverityLevels must not be null nor be an empty list.");
                _severityLevels = value;
            }
        }

        /// <summary>
        /// This timestamp is left out of Equals and GetHashCode, so two rules that differ only here
        /// compare equal and hash alike.
        /// </summary>
        public DateTime LastUpdatedTimestamp { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }

            return Equals((CalibrationRuleDomainModel)obj);
        }

        public bool Equals(CalibrationRuleDomainModel other)
        {
            // Strings compare ordinally. SequenceEqual uses each level's value equality in order,
            // so the same levels listed in a different order are unequal.
            return other != null
                   && Id == other.Id
                   && DisplayName == other.DisplayName
                   && Description == other.Description
                   && Disabled == other.Disabled
                   && InstanceDisplayNameTemplate == other.InstanceDisplayNameTemplate
                   && InstanceDescriptionTemplate == other.InstanceDescriptionTemplate
                   && SeverityLevels.SequenceEqual(other.SeverityLevels);
        }

        public override int GetHashCode()
        {
            // Unset fields contribute 0. Each field is folded in by multiplying by 397 and XORing
            // its hash.
            var hashCode = (Id?.GetHashCode() ?? 0);
            hashCode = (hashCode*Seed) ^ (DisplayName?.GetHashCode() ?? 0);
            hashCode = (hashCode*Seed) ^ (Description?.GetHashCode() ?? 0);
            hashCode = (hashCode*Seed) ^ Disabled.GetHashCode();
            hashCode = (hashCode*Seed) ^ (InstanceDisplayNameTemplate?.GetHashCode() ?? 0);
            hashCode = (hashCode*Seed) ^ (InstanceDescriptionTemplate?.GetHashCode() ?? 0);
            hashCode = (hashCode*Seed) ^ (SeverityLevels?.GetSequenceHashCode() ?? 0);
            return hashCode;
        }

        public static bool operator ==(CalibrationRuleDomainModel left, CalibrationRuleDomainModel right)
        {
            // The default comparer uses the typed Equals and handles nulls: two nulls are equal,
            // and a single null is unequal.
            return EqualityComparer<CalibrationRuleDomainModel>.Default.Equals(left, right);
        }

        public static bool operator !=(CalibrationRuleDomainModel left, CalibrationRuleDomainModel right)
        {
            return !(left == right);
        }
    }
}
