using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.Shared.Helper;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models
{
    /// <summary>
    /// Model representing an immutable calibration rule.
    /// </summary>
    internal class CalibrationRule : IEquatable<CalibrationRule>
    {
        #region Constructors

        /// <summary>
        /// Prevents a default instance of the <see cref="CalibrationRule"/> class from being created.
        /// </summary>
        private CalibrationRule()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the calibration rule Id.
        /// </summary>
        /// <value>
        /// The identifier of the calibration rule.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        /// Gets the display name of the calibration rule set.
        /// </summary>
        /// <value>
        /// The display name of the calibration rule set.
        /// </value>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Gets the description of the calibration rule set.
        /// </summary>
        /// <value>
        /// The description of the calibration rule set.
        /// </value>
        public string Description { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if disabled; otherwise, <c>false</c>.
        /// </value>
        public bool Disabled { get; private set; }

        /// <summary>
        /// Gets the instance display name template.
        /// </summary>
        /// <value>
        /// The instance display name template.
        /// </value>
        public string InstanceDisplayNameTemplate { get; private set; }

        /// <summary>
        /// Gets the instance description template.
        /// </summary>
        /// <value>
        /// The instance description template.
        /// </value>
        public string InstanceDescriptionTemplate { get; private set; }

        /// <summary>
        /// Gets the calibration severity levels.
        /// </summary>
        /// <value>
        /// The calibration severity levels.
        /// </value>
        public List<CalibrationSeverity> SeverityLevels { get; private set; }

        /// <summary>
        /// Gets the last updated timestamp.
        /// </summary>
        /// <value>
        /// The last updated timestamp.
        /// </value>
        public DateTime LastUpdatedTimestamp { get; private set; }
        #endregion

        #region Overrides of Object

        /// <summary>Determines whether the specified object is equal to the current
        /// object.</summary>
        /// <returns>true if the specified object is equal to the current
        /// object; otherwise, false.</returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            // The exact runtime type must match before the typed Equals runs.
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }

            // The type check above guarantees this cast succeeds.
            return Equals((CalibrationRule)obj);
        }

        /// <summary>
        /// An arbitrary prime number that is used as the hashcode seed to reduce the chance of hashing collision.
        /// </summary>
        private const int Seed = 397;
        #endregion

        #region Implementation of IEquatable<CalibrationRule>

        /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
        /// <returns>True if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.</returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(CalibrationRule other) =>
            other != null &&
            Id == other.Id &&
            DisplayName == other.DisplayName &&
            Description == other.Description &&
            Disabled == other.Disabled &&
            InstanceDisplayNameTemplate == other.InstanceDisplayNameTemplate &&
            InstanceDescriptionTemplate == other.InstanceDescriptionTemplate &&
            SeverityLevels.SequenceEqual(other.SeverityLevels);
        #endregion
        #region Overrides of Object

        /// <summary>Serves as a hash function for a particular type.</summary>
        /// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
        public override int GetHashCode()
        {
            // LastUpdatedTimestamp is left out here and in Equals alike, so two rules that differ
            // only in timestamp are equal and hash alike. Each member is multiplied by 397 and
            // then XORed in, so member order matters.
            var hashCode = Id?.GetHashCode() ?? 0;
            hashCode = (hashCode * Seed) ^ (DisplayName?.GetHashCode() ?? 0);
            hashCode = (hashCode * Seed) ^ (Description?.GetHashCode() ?? 0);
            hashCode = (hashCode * Seed) ^ Disabled.GetHashCode();
            hashCode = (hashCode * Seed) ^ (InstanceDisplayNameTemplate?.GetHashCode() ?? 0);
            hashCode = (hashCode * Seed) ^ (InstanceDescriptionTemplate?.GetHashCode() ?? 0);
            // Severity levels are hashed as an ordered sequence to match SequenceEqual in Equals,
            // so reordering the levels changes both equality and hash.
            hashCode = (hashCode * Seed) ^ (SeverityLevels?.GetSequenceHashCode() ?? 0);

            return hashCode;
        }
        #endregion

        #region Overloaded Operators

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(CalibrationRule left, CalibrationRule right) => Equals(left, right);

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(CalibrationRule left, CalibrationRule right) => !(left == right);
        #endregion
    }
}
