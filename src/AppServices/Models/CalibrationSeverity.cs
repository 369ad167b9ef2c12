using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.Shared.Helper;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models
{
    /// <summary>
    /// Model representing an immutable severity level of a calibration rule.
    /// </summary>
    internal class CalibrationSeverity : IEquatable<CalibrationSeverity>
    {
        #region Constructors

        /// <summary>
        /// Prevents a default instance of the <see cref="CalibrationSeverity"/> class from being created.
        /// </summary>
        private CalibrationSeverity()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the Asset calibration severity level name.
        /// </summary>
        /// <value>
        /// The Asset calibration severity level name.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the severity level of alarm instance.
        /// </summary>
        /// <value>
        /// The Asset calibration severity level.
        /// </value>
        public int SeverityLevel { get; private set; }

        /// <summary>
        /// Gets the notification strategy identifiers.
        /// </summary>
        /// <value>
        /// The notification strategy identifiers.
        /// </value>
        public List<string> NotificationStrategyIds { get; private set; }

        /// <summary>
        /// Gets the days until calibration due.
        /// </summary>
        /// <value>
        /// The days until calibration due.
        /// </value>
        public int DaysUntilCalibrationDue { get; private set; }

        #endregion

        #region Overrides of Object

        /// <summary>Determines whether the specified object is equal to the current
        /// object.</summary>
        /// <returns>true if the specified object is equal to the current
        /// object; otherwise, false.</returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            // The exact runtime type must match before the typed comparison.
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }

            // The cast is guaranteed by the type check above.
            return Equals((CalibrationSeverity)obj);
        }

        /// <summary>
        /// An arbitrary prime number that is used as the hashcode seed to reduce the chance of hashing collision.
        /// </summary>
        private const int Seed = 397;
        #endregion
        #region Implementation of IEquatable<CalibrationSeverity>

        /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
        /// <returns>true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.</returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(CalibrationSeverity other) =>
            other != null &&
            Name == other.Name &&
            SeverityLevel == other.SeverityLevel &&
            NotificationStrategyIds.SequenceEqual(other.NotificationStrategyIds) &&
            DaysUntilCalibrationDue == other.DaysUntilCalibrationDue;
        #endregion
        #region Overrides of Object

        /// <summary>Serves as a hash function for a particular type.</summary>
        /// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
        public override int GetHashCode()
        {
            // Multiplication binds tighter than XOR, so this is (Name hash × 397) XOR
            // SeverityLevel hash. A null Name contributes 0, leaving just the severity level hash.
            var hashCode = (Name?.GetHashCode() ?? 0) * Seed ^ SeverityLevel.GetHashCode();
            // Notification strategy ids are hashed in order to match the order-sensitive
            // SequenceEqual in Equals.
            hashCode = (hashCode * Seed) ^ (NotificationStrategyIds?.GetSequenceHashCode() ?? 0);
            hashCode = (hashCode * Seed) ^ DaysUntilCalibrationDue.GetHashCode();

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
        public static bool operator ==(CalibrationSeverity left, CalibrationSeverity right) => Equals(left, right);

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(CalibrationSeverity left, CalibrationSeverity right) => !(left == right);
        #endregion
    }
}
