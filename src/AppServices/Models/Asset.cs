using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.Shared.Helper;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models
{
    /// <summary>
    /// Represents the asset that is currently being considered by the
    /// calibration rule engine.
    /// </summary>
    internal class Asset : IEquatable<Asset>
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the name of the system.
        /// </summary>
        /// <value>
        /// The name of the system.
        /// </value>
        public string SystemName { get; set; }

        /// <summary>
        /// Gets or sets the id of the minion.
        /// </summary>
        /// <value>
        /// The Id of the minion.
        /// </value>
        public string MinionId { get; set; }

        /// <summary>
        /// Gets or sets the next recommended external calibration date.
        /// </summary>
        /// <value>
        /// The next recommended external calibration date.
        /// </value>
        public DateTime NextRecommendedExternalCalibrationDate { get; set; }

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        public Dictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Gets or sets the keywords.
        /// </summary>
        /// <value>
        /// The keywords.
        /// </value>
        public List<string> Keywords { get; set; }

        #endregion

        #region Overrides of Object

        /// <summary>Determines whether the specified object is equal to the current
        /// object.</summary>
        /// <returns>true if the specified object is equal to the current
        /// object; otherwise, false.</returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            // The exact runtime type must match, so a derived type never compares equal to an
            // Asset.
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }

            // The cast cannot fail because the type check above has passed.
            return Equals((Asset)obj);
        }

        /// <summary>
        /// An arbitrary prime number that is used as the hashcode seed to reduce the chance of hashing collision.
        /// </summary>
        private const int Seed = 397;

        #endregion

        #region Overloaded Operators

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="asset1">The asset1.</param>
        /// <param name="asset2">The asset2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(Asset asset1, Asset asset2) => EqualityComparer<Asset>.Default.Equals(asset1, asset2);

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="asset1">The asset1.</param>
        /// <param name="asset2">The asset2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(Asset asset1, Asset asset2) => !(asset1 == asset2);
        #endregion

        #region Implementation of IEquatable<Asset>

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public bool Equals(Asset other) =>
            other != null &&
            Name == other.Name &&
            Identifier == other.Identifier &&
            SystemName == other.SystemName &&
            MinionId == other.MinionId &&
            NextRecommendedExternalCalibrationDate == other.NextRecommendedExternalCalibrationDate &&
            Properties.SequenceEqual(other.Properties) &&
            Keywords.SequenceEqual(other.Keywords);
        #endregion

        #region Overrides of Object

        /// <summary>Serves as a hash function for a particular type.</summary>
        /// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
        public override int GetHashCode()
        {
            // A null Name seeds the hash with 397, not 0. Each later member is multiplied in and
            // then XORed, so both the values and their order affect the result. Equal assets give
            // equal hashes because the same seven members feed Equals.
            var hashCode = Name?.GetHashCode() ?? Seed;
            hashCode = (hashCode * Seed) ^ (Identifier?.GetHashCode() ?? 0);
            hashCode = (hashCode * Seed) ^ (SystemName?.GetHashCode() ?? 0);
            hashCode = (hashCode * Seed) ^ (MinionId?.GetHashCode() ?? 0);
            // Only the DateTime value feeds this hash, so equal dates give the same contribution
            // whatever their source.
            hashCode = (hashCode * Seed) ^ NextRecommendedExternalCalibrationDate.GetHashCode();
            // Properties and Keywords feed the hash as ordered sequences, matching the
            // SequenceEqual checks in Equals, which are order-sensitive. Two dictionaries with the
            // same pairs enumerated in a different order compare unequal.
            hashCode = (hashCode * Seed) ^ (Properties?.GetSequenceHashCode() ?? 0);
            hashCode = (hashCode * Seed) ^ (Keywords?.GetSequenceHashCode() ?? 0);

            return hashCode;
        }
        #endregion
    }
}
