using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Interface describing the interactions with the calibration rule data store.
    /// </summary>
    internal interface IRuleFacade
    {
        /// <summary>
        /// Replaces the calibration rule and its severity levels if they exist.
        /// </summary>
        /// <param name="calibrationRule">The calibration rule to be replaced if the rule exists.</param>
        void ReplaceCalibrationRule(CalibrationRule calibrationRule);

        /// <summary>
        /// Gets the calibration rule by identifier.
        /// </summary>
        /// <param name="ruleIdentifier">The rule identifier.</param>
        /// <returns>The calibration rule.</returns>
        CalibrationRule GetCalibrationRuleByIdentifier(string ruleIdentifier);

        /// <summary>
        /// Gets the calibration rules.
        /// </summary>
        /// <returns>A set of existing calibration rules</returns>
        IEnumerable<CalibrationRule> GetCalibrationRules();

        /// <summary>
        /// Sets the rules state.
        /// </summary>
        /// <param name="ruleIdentifiers">The rule identifiers.</param>
        /// <param name="disabled">if set to <c>true</c> [disabled].</param>
        void SetRulesState(IEnumerable<string> ruleIdentifiers, bool disabled);
    }
}
