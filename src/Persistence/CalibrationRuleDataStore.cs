/*
 * Stores calibration rules through a generic data provider and uses the mapping coordinator to
 * convert between stored entries and domain models. Lookups and updates build LINQ expressions
 * that match rule IDs, and the provider evaluates those expressions. When stored data fails to
 * convert, the FormatException is passed to HandleBadStoredModel and then rethrown.
 * InitializeWithDefaultCalibrationRule inserts the default rule only when a lookup by its fixed ID
 * comes back null. A duplicate-key failure during that insert is treated as the rule already being
 * present.
 */
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Mappers;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Model;
using NationalInstruments.Skyline.DataStore.Core;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence
{
    internal class CalibrationRuleDataStore : ICalibrationRuleDataStore
    {
        /// <summary>
        /// This message is logged only for an InvalidOperationException raised during default-rule
        /// initialization.
        /// </summary>
        private const string UnexpectedErrorMessage = "Unexpected error.";

        private readonly IDataProvider<CalibrationRuleEntry> _provider;
        private readonly IMappingCoordinator _mappingCoordinator;
        private readonly ITraceLogger _traceLogger;

        public CalibrationRuleDataStore(IDataProvider<CalibrationRuleEntry> provider, IMappingCoordinator mappingCoordinator, ITraceLogger traceLogger)
        {
            _provider = provider;
            _mappingCoordinator = mappingCoordinator;
            _traceLogger = traceLogger;
        }

        public void InitializeWithDefaultCalibrationRule(IDictionary<string, string> severityLevelToNotificationStrategyMap)
        {
            try
            {
                if (GetByIdentifier(DefaultCalibrationRuleEntryFactory.DefaultCalibrationRuleId) == null)
                {
                    var defaultCalibrationRule = DefaultCalibrationRuleEntryFactory.CreateDefaultCalibrationRuleEntry(severityLevelToNotificationStrategyMap);
                    // If another insert of the same ID lands between the check and this call, the
                    // provider's duplicate-key exception is swallowed below and the method returns
                    // normally.
                    _provider.Insert(defaultCalibrationRule);
                }
            }
            catch (InvalidOperationException e)
            {
                LoggerHelper.LogExceptionWithMessage(_traceLogger, e, UnexpectedErrorMessage);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
            catch (ProviderDuplicateKeyException<CalibrationRuleEntry>)
            {
                // Duplicate insert, no action needed
            }
        }

        public IEnumerable<CalibrationRuleDomainModel> GetAll()
        {
            try
            {
                var calibrationRules = _provider.GetAll();
                return _mappingCoordinator.Map<CalibrationRuleEntry, CalibrationRuleDomainModel>(calibrationRules);
            }
            catch (FormatException e)
            {
                LoggerHelper.HandleBadStoredModel(_traceLogger, e, "Error retrieving calibration rules.");
                throw;
            }
        }

        public CalibrationRuleDomainModel GetByIdentifier(string ruleId)
        {
            try
            {
                var getRuleByIdExpression = GetRuleWithIdExpression(ruleId);
                // When no entry matches, null goes to the mapper. When more than one entry shares
                // the ID, SingleOrDefault throws InvalidOperationException, which is not caught
                // here; during default initialization that exception is logged and rethrown.
                var ruleEntity = _provider.Get(getRuleByIdExpression).SingleOrDefault();
                return _mappingCoordinator.Map<CalibrationRuleEntry, CalibrationRuleDomainModel>(ruleEntity);
            }
            catch (FormatException e)
            {
                LoggerHelper.HandleBadStoredModel(_traceLogger, e, $"Error retrieving calibration rule with ID {ruleId}.");
                throw;
            }
        }

        public IEnumerable<CalibrationRuleDomainModel> GetByIdentifiers(IEnumerable<string> ruleIds)
        {
            try
            {
                var getRulesByIdsExpression = GetRulesWithIdsExpression(ruleIds);
                var ruleEntities = _provider.Get(getRulesByIdsExpression);
                return _mappingCoordinator.Map<CalibrationRuleEntry, CalibrationRuleDomainModel>(ruleEntities);
            }
            catch (FormatException e)
            {
                // The ?? lets the message be built even when ruleIds is null; for example,
                // ["a","b"] is printed as "a, b".
                LoggerHelper.HandleBadStoredModel(_traceLogger, e, $"Error retrieving calibration rules with ID {string.Join(", ", ruleIds ?? Enumerable.Empty<string>())}.");
                throw;
            }
        }

        public Expression<Func<CalibrationRuleEntry, bool>> GetRulesWithIdsExpression(IEnumerable<string> ruleIds)
        {
            // The expression captures ruleIds and is evaluated by the provider. SetRulesState
            // reuses it to update many rules at once.
            return (rule) => ruleIds.Contains(rule.Id);
        }

        public void Update(CalibrationRuleDomainModel calibrationRule)
        {
            // The mapping runs outside the try block, so a FormatException raised here is not
            // logged by this method.
            var ruleEntity = _mappingCoordinator.Map<CalibrationRuleDomainModel, CalibrationRuleEntry>(calibrationRule);
            try
            {
                var findCalibrationRule = GetRuleWithIdExpression(ruleEntity.Id);
                // Only these fields are written, and the Id is used only to find the entry. The
                // timestamp is the current UTC time, not the value from the model.
                var builder = new Changes<CalibrationRuleEntry>()
                    .Add(entry => entry.DisplayName, ruleEntity.DisplayName)
                    .Add(entry => entry.Description, ruleEntity.Description)
                    .Add(entry => entry.Disabled, ruleEntity.Disabled)
                    .Add(entry => entry.InstanceDisplayNameTemplate, ruleEntity.InstanceDisplayNameTemplate)
                    .Add(entry => entry.InstanceDescriptionTemplate, ruleEntity.InstanceDescriptionTemplate)
                    .Add(entry => entry.SeverityLevels, ruleEntity.SeverityLevels)
                    .Add(entry => entry.LastUpdatedTimestamp, DateTime.UtcNow);

                _provider.Update(findCalibrationRule, builder);
            }
            catch (FormatException e)
            {
                LoggerHelper.HandleBadStoredModel(_traceLogger, e, $"Error updating rule with identifier {ruleEntity.Id}.");
                throw;
            }
        }

        private Expression<Func<CalibrationRuleEntry, bool>> GetRuleWithIdExpression(string ruleId)
        {
            return (rule) => rule.Id == ruleId;
        }

        public void SetRulesState(IEnumerable<string> ruleIdentifiers, bool disabled)
        {
            try
            {
                // A single provider update covers every entry whose ID is in the list; it changes
                // only Disabled and the timestamp.
                _provider.Update(
                    GetRulesWithIdsExpression(ruleIdentifiers),
                    new Changes<CalibrationRuleEntry>()
                        .Add(entry => entry.Disabled, disabled)
                        .Add(entry => entry.LastUpdatedTimestamp, DateTime.UtcNow));
            }
            catch (FormatException e)
            {
                LoggerHelper.HandleBadStoredModel(_traceLogger, e, $"Error setting the rule state to disabled={disabled} for rules with identifiers {string.Join(", ", ruleIdentifiers ?? Enumerable.Empty<string>())}.");
                throw;
            }
        }
    }
}
