using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Model;
using NationalInstruments.Skyline.SkylineUtilities;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models
{
    /// <summary>
    /// Model representing an instance of an alarm and the attributes
    /// associated with it.
    /// </summary>
    internal class AlarmInstance : IEquatable<AlarmInstance>
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmInstance"/> class.
        /// </summary>
        /// <param name="state">The state of the alarm.</param>
        /// <param name="asset">The asset.</param>
        /// <param name="calibrationRule">The calibration rule.</param>
        /// <param name="calibrationRuleSeverityLevel">The calibration rule severity level.</param>
        public AlarmInstance(
            AlarmInstanceState state,
            Asset asset,
            CalibrationRule calibrationRule,
            CalibrationSeverity calibrationRuleSeverityLevel)
        {
            // Fields are assigned before the Initialize calls because both read _asset and
            // InitializeProperties also reads _calibrationRule.
            AlarmState = state;
            _asset = asset;
            _calibrationRule = calibrationRule;
            _calibrationRuleSeverityLevel = calibrationRuleSeverityLevel;

            // Properties and keywords are built once here, so each instance holds its own
            // dictionary and list as they were at construction, and later changes to the asset's
            // collections do not reach this alarm.
            InitializeProperties();
            InitializeKeywords();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes the alarm instance specific properties, adding the asset
        /// name, identifier, minion id, next recommended calibration date and the
        /// calibration rule identifier to the existing asset properties.
        /// </summary>
        private void InitializeProperties()
        {
            // The asset's properties are copied first and the indexer assignments then overwrite
            // any entries with the same keys, so these fixed values always win. The date is
            // written as year-month-day with the time of day dropped. A null asset Properties
            // makes the dictionary copy throw.
            _alarmInstanceProperties = new Dictionary<string, string>(_asset.Properties)
            {
                [AssetNameKey] = _asset.Name,
                [AssetIdentifierKey] = _asset.Identifier,

                [MinionIdKey] = _asset.MinionId,
                [NextRecommendedExternalCalibrationDateKey] = _asset.NextRecommendedExternalCalibrationDate.ToString("yyyy-MM-dd"),
                [CalibrationRuleConstants.RuleIdPropertyKey] = _calibrationRule.Id
            };
        }

        /// <summary>
        /// Initializes the alarm instance specific keywords to the existing
        /// asset keywords.
        /// </summary>
        private void InitializeKeywords()
        {
            // A null asset Keywords makes the list copy throw.
            _alarmInstanceKeywords = new List<string>(_asset.Keywords);
        }

        /// <summary>
        /// Returns the instance condition to be used on creation of alarm instance.
        /// </summary>
        /// <returns>The condition to be used on creation of alarm instance.</returns>
        private string FormatCondition()
        {
            // Zero days until due selects the overdue template. A null severity level makes the
            // lifted comparison false, so it falls through to the regular condition template.
            if (_calibrationRuleSeverityLevel?.DaysUntilCalibrationDue == 0)
            {
                // Placeholders are filled from the alarm properties, so the template can use any
                // key set in InitializeProperties.
                return RegexUtility.ExpandTemplatedString(
                CalibrationRuleConstants.CalibrationAlarmInstanceOverdueConditionMessage,
                _alarmInstanceProperties);
            }

            return RegexUtility.ExpandTemplatedString(
                CalibrationRuleConstants.CalibrationAlarmInstanceConditionMessage,
                _alarmInstanceProperties);
        }
        #endregion

        #region Constants

        /// <summary>
        /// Dictionary key to store the name of the asset.
        /// </summary>
        public const string AssetNameKey = "assetName";

        /// <summary>
        /// Dictionary key to store the identifier of the asset.
        /// </summary>
        public const string AssetIdentifierKey = "assetIdentifier";

        /// <summary>
        /// Dictionary key to store the system name.
        /// </summary>
        public const string SystemKey = "system";

        /// <summary>
        /// Dictionary key to store the MinionId.
        /// </summary>
        public const string MinionIdKey = "minionId";

        /// <summary>
        /// Dictionary key to store the nextRecommendedExternalCalibrationDate.
        /// </summary>
        public const string NextRecommendedExternalCalibrationDateKey = "nextRecommendedExternalCalibrationDate";
        #endregion

        #region Fields

        /// <summary>
        /// An arbitrary prime number that is used as the hashcode seed to reduce the chance of hashing collision.
        /// </summary>
        private const int Seed = 397;

        /// <summary>
        /// The calibration rule applied to the asset that generated this alarm.
        /// </summary>
        private readonly CalibrationRule _calibrationRule;

        /// <summary>
        /// The severity level from the calibration rule that update to this alarm instance.
        /// </summary>
        private readonly CalibrationSeverity _calibrationRuleSeverityLevel;

        #endregion

        #region Properties

        /// <summary>
        /// Severity level used when the alarm instance has no severity level, which clears the alarm.
        /// </summary>
        internal const int ClearAlarmSeverityLevel = -1;

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public AlarmInstanceState AlarmState { get; }

        /// <summary>
        /// Gets the notification strategy identifiers associated with the calibration rule's severity level.
        /// </summary>
        /// <value>
        /// The notification strategy identifiers.
        /// </value>
        public List<string> NotificationStrategyIds =>
            _calibrationRuleSeverityLevel?.NotificationStrategyIds ?? new List<string>();

        /// <summary>
        /// Gets the display name of the generated alarm instance.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string InstanceDisplayName => _calibrationRule.InstanceDisplayNameTemplate;

        /// <summary>
        /// Gets the display description of the generated alarm instance.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string InstanceDescription => _calibrationRule.InstanceDescriptionTemplate;

        /// <summary>
        /// Gets the severity level name.
        /// </summary>
        /// <value>
        /// The severity level name.
        /// </value>
        public string SeverityLevelName => _calibrationRuleSeverityLevel?.Name ?? string.Empty;

        /// <summary>
        /// Gets the severity level of alarm instance.
        /// </summary>
        /// <value>
        /// The severity level.
        /// </value>
        public int Severity => _calibrationRuleSeverityLevel?.SeverityLevel ?? ClearAlarmSeverityLevel;

        /// <summary>
        /// Gets the alarm identifier (i.e. <see cref="CalibrationRule.Id"/> +
        /// <see cref="Asset.Identifier"/>).
        /// </summary>
        /// <value>
        /// The alarm identifier.
        /// </value>
        public string AlarmIdentifier => _calibrationRule.Id + "." + _asset.Identifier;

        /// <summary>
        /// Gets the channel associated with the alarm.
        /// </summary>
        /// <value>
        /// The channel.
        /// </value>
        public string Channel => _asset.Name ?? "";

        /// <summary>
        /// Gets the type of the alarm instance.
        /// </summary>
        /// <value>
        /// The type of the alarm instance.
        /// </value>
        public string ResourceType => CalibrationRuleConstants.CalibrationAlarmInstanceType;

        /// <summary>
        /// Gets a human readable string describing the reasoning
        /// behind the alarm instance.
        /// </summary>
        /// <value>
        /// The condition.
        /// </value>
        public string Condition => FormatCondition();

        /// <summary>
        /// Gets the alarm instance properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        public Dictionary<string, string> Properties => _alarmInstanceProperties;

        /// <summary>
        /// Gets the alarm instance keywords.
        /// </summary>
        /// <value>
        /// The keywords.
        /// </value>
        public List<string> Keywords => _alarmInstanceKeywords;
        #endregion

        #region Overrides of Object

        /// <summary>Determines whether the specified object is equal to the current
        /// object.</summary>
        /// <returns>true if the specified object is equal to the current
        /// object; otherwise, false.</returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            // The exact runtime type must match, so an instance of a derived type never equals a
            // base instance, even with equal fields.
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }

            // The cast is safe here because the type check above has already passed.
            return Equals((AlarmInstance)obj);
        }
        #endregion

        #region Implementation of IEquatable<AlarmInstance>

        /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
        /// <returns>true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.</returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(AlarmInstance other) =>
            other != null &&
            _asset == other._asset &&
            _calibrationRule == other._calibrationRule &&
            _calibrationRuleSeverityLevel == other._calibrationRuleSeverityLevel &&
            AlarmState == other.AlarmState;
        #endregion

        #region Overloaded Operators

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="instance1">The instance1.</param>
        /// <param name="instance2">The instance2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(AlarmInstance instance1, AlarmInstance instance2) =>
            EqualityComparer<AlarmInstance>.Default.Equals(instance1, instance2);

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="instance1">The instance1.</param>
        /// <param name="instance2">The instance2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(AlarmInstance instance1, AlarmInstance instance2) => !(instance1 == instance2);
        #endregion

        #region Overrides of Object

        /// <summary>Serves as a hash function for a particular type.</summary>
        /// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
        public override int GetHashCode()
        {
            // The same four members compared by Equals are combined here, so equal instances give
            // equal hash codes. Each step multiplies by 397 and adds the next hash, so member
            // order changes the result. Under C#'s default unchecked arithmetic, overflow wraps
            // around instead of throwing.
            var hashCode = _asset?.GetHashCode() ?? 0;
            hashCode = (hashCode * Seed) + (_calibrationRule?.GetHashCode() ?? 0);
            hashCode = (hashCode * Seed) + (_calibrationRuleSeverityLevel?.GetHashCode() ?? 0);
            hashCode = (hashCode * Seed) + AlarmState.GetHashCode();

            return hashCode;
        }
        #endregion

        #region Fields

        /// <summary>
        /// The representation as a list of alarm instance properties..
        /// </summary>
        private Dictionary<string, string> _alarmInstanceProperties;

        /// <summary>
        /// The representation as a list of alarm instance keywords.
        /// </summary>
        private List<string> _alarmInstanceKeywords;

        /// <summary>
        /// The asset that is assoicated with this alarm.
        /// </summary>
        private readonly Asset _asset;
        #endregion
    }
}
