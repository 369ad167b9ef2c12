using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core
{
    /// <summary>
    /// Interface describing the operations on a calibration rule data store.
    /// </summary>
    internal interface ICalibrationRuleDataStore
    {
        /// <summary>
        /// Initializes the data store with a default calibration rule with default attributed values.
        /// </summary>
        void InitializeWithDefaultCalibrationRule(IDictionary<string, string> severityLevelToNotificationStrategyMap);

        /// <summary>
        /// Gets all existing calibration rules.
        /// </summary>
        /// <returns>All existing calibration rules.</returns>
        IEnumerable<CalibrationRuleDomainModel> GetAll();

        /// <summary>
        /// Gets a calibration rule by Identifier.
        /// </summary>
        /// <param name="ruleId">The rule identifier.</param>
        /// <returns>Calibration Rule</returns>
        CalibrationRuleDomainModel GetByIdentifier(string ruleId);

        /// <summary>
        /// Gets the calibration rules by identifiers.
        /// </summary>
        /// <param name="ruleIds">The rule identifiers.</param>
        IEnumerable<CalibrationRuleDomainModel> GetByIdentifiers(IEnumerable<string> ruleIds);

        /// <summary>
        /// Updates the calibration rule and its severity levels.  If the calibration rule exists, it
        /// is replaced by the new calibration rule passed in.  If no rule exists, a new calibration rule
        /// is created and stored according to the data store.
        /// </summary>
        /// <param name="calibrationRule">The calibration rule.</param>
        void Update(CalibrationRuleDomainModel calibrationRule);

        /// <summary>
        /// Sets the rules state.
        /// </summary>
        /// <param name="ruleIdentifiers">The rule identifiers.</param>
        /// <param name="disabled">if set to <c>true</c> [disabled].</param>
        void SetRulesState(IEnumerable<string> ruleIdentifiers, bool disabled);
    }
}
