/*
 * Holds an asset snapshot that the calibration rule evaluator reads. The setters reject blank
 * identifier, name, system name and minion id values, and null property and keyword collections.
 * The calibration date and status are not validated. Value equality compares every field,
 * including collection contents in enumeration order, so two assets loaded separately with the
 * same data are equal.
 */
using NationalInstruments.Skyline.Shared.Helper;

using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model
{
    /// <summary>
    /// Read-only domain model
    /// </summary>
    internal class AssetDomainModel : IEquatable<AssetDomainModel>
    {
        private const int Seed = 397;

        /// <summary>
        /// Backing fields start null. The setters only stop blank values from being stored, and
        /// nothing forces them to be set, so a new instance can still hold nulls.
        /// </summary>
        private string _identifier;

        private string _name;

        private string _systemName;

        private string _minionId;

        private Dictionary<string, string> _properties;

        private List<string> _keywords;

        public string Identifier
        {
            get { return _identifier; }
            set
            {
                // IsNullOrWhiteSpace rejects null, "" and strings made only of whitespace such as
                // "   ".
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("Identifier must not be null nor contain only white spaces.");
                }
                _identifier = value;
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("Name must not be null nor contain only white spaces.");
                }
                _name = value;
            }
        }

        public string SystemName
        {
            get { return _systemName; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("SystemName must not be null nor contain only white spaces.");
                }
                _systemName = value;
            }
        }

        public string MinionId
        {
            get { return _minionId; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("MinionId must not be null nor contain only white spaces.");
                }
                _minionId = value;
            }
        }

        /// <summary>
        /// The evaluator compares this with DateTime.UtcNow in whole days.
        /// </summary>
        public DateTime NextRecommendedExternalCalibrationDate { get; set; }

        /// <summary>
        /// The evaluator reads this only for the default rule's approaching severity level.
        /// </summary>
        public CalibrationStatus CalibrationStatus { get; set; }

        public Dictionary<string, string> Properties
        {
            get { return _properties; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("Properties cannot be null.");
                }
                _properties = value;
            }
        }

        public List<string> Keywords
        {
            get { return _keywords; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("Keywords cannot be null.");
                }
                _keywords = value;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }

            return Equals((AssetDomainModel)obj);
        }

        public bool Equals(AssetDomainModel other)
        {
            // String == is ordinal. SequenceEqual walks the dictionary in enumeration order, so
            // the same entries enumerated in a different order count as unequal. Properties and
            // Keywords must be set on both sides, because SequenceEqual throws on a null source.
            return other != null
                   && Name == other.Name
                   && Identifier == other.Identifier
                   && SystemName == other.SystemName
                   && MinionId == other.MinionId
                   && NextRecommendedExternalCalibrationDate == other.NextRecommendedExternalCalibrationDate
                   && CalibrationStatus == other.CalibrationStatus
                   && Properties.SequenceEqual(other.Properties)
                   && Keywords.SequenceEqual(other.Keywords);
        }

        public override int GetHashCode()
        {
            // Unset string and collection fields contribute 0. Each later field is folded in by
            // multiplying by 397 and XORing its hash.
            var hashCode = (Identifier?.GetHashCode() ?? 0);
            hashCode = (hashCode*Seed) ^ (Name?.GetHashCode() ?? 0);
            hashCode = (hashCode*Seed) ^ (SystemName?.GetHashCode() ?? 0);
            hashCode = (hashCode*Seed) ^ (MinionId?.GetHashCode() ?? 0);
            hashCode = (hashCode*Seed) ^ NextRecommendedExternalCalibrationDate.GetHashCode();
            hashCode = (hashCode*Seed) ^ CalibrationStatus.GetHashCode();
            // The collections are hashed through GetSequenceHashCode so that equal contents,
            // rather than the same list instance, drive the hash.
            hashCode = (hashCode*Seed) ^ (Properties?.GetSequenceHashCode() ?? 0);
            hashCode = (hashCode*Seed) ^ (Keywords?.GetSequenceHashCode() ?? 0);
            return hashCode;
        }

        public static bool operator ==(AssetDomainModel left, AssetDomainModel right)
        {
            // The default comparer uses the typed Equals and handles nulls: two nulls are equal,
            // and a single null is unequal.
            return EqualityComparer<AssetDomainModel>.Default.Equals(left, right);
        }

        public static bool operator !=(AssetDomainModel left, AssetDomainModel right)
        {
            return !(left == right);
        }
    }
}
