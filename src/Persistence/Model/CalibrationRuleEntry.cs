/*
 * Stores a calibration rule as a MongoDB document and gives it value equality over its fields and
 * its severity levels, so two entries loaded separately compare equal when their contents match.
 * LastUpdatedTimestamp is left out of both equality and the hash code, so entries differing only
 * in timestamp are equal.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using NationalInstruments.Skyline.Shared.Helper;
using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Model
{
    public class CalibrationRuleEntry : IEquatable<CalibrationRuleEntry>
    {
        private const int Seed = 397;

        /// <summary>
        /// When a document is inserted with a null Id, the MongoDB driver generates a new ObjectId
        /// and stores it here as a string.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public bool Disabled { get; set; }

        public string InstanceDisplayNameTemplate { get; set; }

        public string InstanceDescriptionTemplate { get; set; }

        public List<CalibrationSeverityEntry> SeverityLevels { get; set; }

        public DateTime LastUpdatedTimestamp { get; set; }

        public override bool Equals(object obj)
        {
            // Comparing exact runtime types means an instance of a derived class never equals a
            // base-class instance, even when every field matches.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return Equals((CalibrationRuleEntry)obj);
        }

        public bool Equals(CalibrationRuleEntry other)
        {
            // Severity levels must match in the same order, element by element, using
            // CalibrationSeverityEntry equality.
            return other != null &&
                   Id == other.Id &&
                   DisplayName == other.DisplayName &&
                   Description == other.Description &&
                   Disabled == other.Disabled &&
                   InstanceDisplayNameTemplate == other.InstanceDisplayNameTemplate &&
                   InstanceDescriptionTemplate == other.InstanceDescriptionTemplate &&
                   SeverityLevels.SequenceEqual(other.SeverityLevels);
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running hash by 397 and XORs in the next field, with a null
            // field contributing 0; for example, if every field before Disabled is null and
            // Disabled is true, the value is 0*397^1 = 1, and the next null field gives 1*397^0 =
            // 397.
            return ((((((Id?.GetHashCode() ?? 0) * Seed ^ (DisplayName?.GetHashCode() ?? 0)) * Seed ^ (Description?.GetHashCode() ?? 0)) * Seed ^ Disabled.GetHashCode()) * Seed ^ (InstanceDisplayNameTemplate?.GetHashCode() ?? 0)) * Seed ^ (InstanceDescriptionTemplate?.GetHashCode() ?? 0)) * Seed ^ (SeverityLevels?.GetSequenceHashCode() ?? 0);
        }

        public static bool operator ==(CalibrationRuleEntry left, CalibrationRuleEntry right)
        {
            // The default comparer returns true when both sides are null and false when only one
            // is, before it calls Equals.
            return EqualityComparer<CalibrationRuleEntry>.Default.Equals(left, right);
        }

        public static bool operator !=(CalibrationRuleEntry left, CalibrationRuleEntry right)
        {
            return !(left == right);
        }
    }
}
