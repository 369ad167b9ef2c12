/*
 * Serves calibration rules to callers by reading them all or by identifier, replacing one, and
 * enabling or disabling a batch. On construction it makes sure the default rule exists: it either
 * creates the rule with default notification strategies or prunes references to strategies that no
 * longer exist. Read paths run the same pruning before mapping domain models to API models, and
 * write back to the store only when a severity level's strategy list changed. Validation errors
 * are logged and raised as OperationException before the data store is touched. Other failures are
 * logged and wrapped in an OperationException that carries an operation-specific error code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Mappers;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Validators;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using ModelRule = NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models.CalibrationRule;
using NotificationStrategyMessage = NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages.NotificationStrategy;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Holds only its collaborators, so all rule state it returns comes from the calibration rule
    /// data store.
    /// </summary>
    internal class RuleFacade : IRuleFacade
    {
        private readonly ICalibrationRuleEngine _calibrationRuleEngine;
        private readonly INotificationFacade _notificationFacade;
        private readonly ICalibrationRuleDataStore _calibrationRuleDataStore;
        private readonly IMappingCoordinator _mappingCoordinator;
        private readonly ITraceLogger _traceLogger;

        public RuleFacade(ICalibrationRuleEngine calibrationRuleEngine,
                          INotificationFacade notificationFacade,
                          ICalibrationRuleDataStore calibrationRuleDataStore,
                          IMappingCoordinator mappingCoordinator,
                          ITraceLogger traceLogger)
        {
            _calibrationRuleEngine = calibrationRuleEngine;
            _notificationFacade = notificationFacade;
            _calibrationRuleDataStore = calibrationRuleDataStore;
            _mappingCoordinator = mappingCoordinator;
            _traceLogger = traceLogger;
            
            // Store and notification calls run during construction, so constructing this class can
            // throw OperationException.
            InitializeDefaultCalibrationRule();
        }

        /// <summary>
        /// Chooses between first-time creation and pruning by whether the default rule id is found
        /// in the store.
        /// </summary>
        private void InitializeDefaultCalibrationRule()
        {
            try
            {
                var defaultCalibrationRule = _calibrationRuleDataStore.GetByIdentifier(DefaultCalibrationRuleConstants.DefaultRuleId);
                if (defaultCalibrationRule == null)
                {
                    CreateDefaultCalibrationRuleWithDefaultNotificationStrategies();
                }
                else
                {
                    UpdateCalibrationRuleWithAnyUpdatedNotificationStrategies(defaultCalibrationRule);
                }
            }
            catch (OperationException)
            {
                // An OperationException from an inner step already carries its own error code and
                // is rethrown as is. Only unexpected exceptions are wrapped as
                // DefaultCalibrationRuleInitializationFailed.
                throw;
            }
            catch (Exception exception)
            {
                var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.DefaultCalibrationRuleInitializationFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, errorCode);
                throw new OperationException(errorCode);
            }
        }

        private void CreateDefaultCalibrationRuleWithDefaultNotificationStrategies()
        {
            // Default strategies are created first because the rule stores their generated ids per
            // severity level.
            var notificationStrategies = _notificationFacade.CreateDefaultNotificationStrategies();
            var severityToNotificationStrategyIdsMap = GetCalibrationRuleSeverityToNotificationStrategyIdsMap(notificationStrategies);
            _calibrationRuleDataStore.InitializeWithDefaultCalibrationRule(severityToNotificationStrategyIdsMap);
        }

        /// <summary>
        /// Returns an empty map when no strategies were created. Otherwise both severity names are
        /// present, each mapped to the id of the first strategy whose properties contain the
        /// predefined marker value, or to null when none does. For example, strategies A and B
        /// whose property values include the approaching and past markers give approaching name to
        /// A.Id and past name to B.Id.
        /// </summary>
        private IDictionary<string, string> GetCalibrationRuleSeverityToNotificationStrategyIdsMap(
            IEnumerable<NotificationStrategyMessage> notificationStrategies)
        {
            var ruleSeverityToNotificationStrategyIds = new Dictionary<string, string>();
            if (notificationStrategies.Any())
            {
                var approachingCalibrationNotificationStrategyId =
                    GetNotificationStrategyIdWithPropertyValue(
                        notificationStrategies,
                        CalibrationRuleConstants.ApproachingCalibrationPredefinedNotificationStrategyId);
                var pastCalibrationNotificationStrategyId =
                    GetNotificationStrategyIdWithPropertyValue(
                        notificationStrategies,
                        CalibrationRuleConstants.PastCalibrationPredefinedNotificationStrategyId);

                ruleSeverityToNotificationStrategyIds[CalibrationRuleConstants.ApproachingCalibrationSeverityLevelName] =
                    approachingCalibrationNotificationStrategyId;
                ruleSeverityToNotificationStrategyIds[CalibrationRuleConstants.PastCalibrationSeverityLevelName] =
                    pastCalibrationNotificationStrategyId;
            }

            return ruleSeverityToNotificationStrategyIds;
        }

        private string GetNotificationStrategyIdWithPropertyValue(
            IEnumerable<NotificationStrategyMessage> notificationStrategies,
            string propertyValue)
        {
            // Matches against property values, not keys, and takes the first hit, so two
            // strategies carrying the same marker resolve to whichever comes first.
            return notificationStrategies.FirstOrDefault(notificationStrategy => notificationStrategy.Properties.ContainsValue(propertyValue))?.Id;
        }

        /// <summary>
        /// Mutates the given rule in place and returns the same instance, which lets it serve
        /// directly as a Select projection.
        /// </summary>
        private CalibrationRuleDomainModel UpdateCalibrationRuleWithAnyUpdatedNotificationStrategies(
            CalibrationRuleDomainModel calibrationRule)
        {
            var ruleHasBeenUpdated = false;
            foreach (var severityLevel in calibrationRule.SeverityLevels)
            {
                var updatedNotificationStrategyIds =
                    RetrieveUpdatedNotificationStrategyIdentifiers(severityLevel);

                // SequenceEqual is order-sensitive, but the rebuilt list keeps the original order,
                // so it differs only when an id was dropped or the facade returned a different id.
                // Example: [s1, s2] where s2 no longer resolves becomes [s1], so the level is
                // updated and the rule is saved.
                if (!updatedNotificationStrategyIds.SequenceEqual(severityLevel.NotificationStrategyIds))
                {
                    severityLevel.NotificationStrategyIds = updatedNotificationStrategyIds;
                    ruleHasBeenUpdated = true;
                }
            }
            
            // Skipping the write when nothing changed keeps plain reads from writing to the store.
            if (ruleHasBeenUpdated)
            {
                _calibrationRuleDataStore.Update(calibrationRule);
            }

            return calibrationRule;
        }

        /// <summary>
        /// Makes one notification lookup per stored id. Ids that resolve to null are dropped, while
        /// duplicates and order are kept because the loop appends in sequence.
        /// </summary>
        private List<string> RetrieveUpdatedNotificationStrategyIdentifiers(CalibrationSeverityDomainModel severityLevel)
        {
            var updatedNotificationStrategyIds = new List<string>();
            foreach (var notificationStrategyId in severityLevel.NotificationStrategyIds)
            {
                var updatedNotificationStrategy = _notificationFacade.GetNotificationStrategyById(notificationStrategyId);
                if (updatedNotificationStrategy != null)
                {
                    updatedNotificationStrategyIds.Add(updatedNotificationStrategy.Id);
                }
            }

            return updatedNotificationStrategyIds;
        }

        /// <summary>
        /// There is no OperationException pass-through here, so any exception raised inside the try
        /// becomes GetCalibrationRulesFailed.
        /// </summary>
        public IEnumerable<ModelRule> GetCalibrationRules()
        {
            try
            {
                // Select is deferred, so pruning and any store writes happen as the sequence is
                // enumerated rather than at this line.
                var calibrationRules = _calibrationRuleDataStore.GetAll().Select(UpdateCalibrationRuleWithAnyUpdatedNotificationStrategies);
                return _mappingCoordinator.Map<CalibrationRuleDomainModel, ModelRule>(calibrationRules);
            }
            catch (Exception exception)
            {
                var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.GetCalibrationRulesFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, errorCode);
                throw new OperationException(errorCode);
            }
        }

        public ModelRule GetCalibrationRuleByIdentifier(string ruleIdentifier)
        {
            // Validation sits outside the try, so the invalid-id exception is not rewrapped as a
            // lookup failure.
            if (!ValidationUtilities.IsRuleIdValid(ruleIdentifier))
            {
                ThrowForInvalidRuleIdentifier(ruleIdentifier);
            }

            try
            {
                var rule = _calibrationRuleDataStore.GetByIdentifier(ruleIdentifier);

                // A missing rule yields null rather than an error, unlike ReplaceCalibrationRule,
                // which reports CalibrationRuleNotFound.
                if (rule == null)
                {
                    return null;
                }
                
                var ruleWithUpdatedNotifications = UpdateCalibrationRuleWithAnyUpdatedNotificationStrategies(rule);
                return _mappingCoordinator.Map<CalibrationRuleDomainModel, ModelRule>(ruleWithUpdatedNotifications);
            }
            catch (Exception exception)
            {
                var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.GetCalibrationRuleByIdentifierFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, errorCode, ruleIdentifier);
                throw new OperationException(errorCode, ruleIdentifier);
            }
        }

        /// <summary>
        /// Lets a validation check throw in a single statement; the helper below builds and logs
        /// the exception.
        /// </summary>
        private void ThrowForInvalidRuleIdentifier(string ruleIdentifier)
        {
            throw BuildAndLogExceptionForInvalidRuleIdentifier(ruleIdentifier);
        }

        private OperationException BuildAndLogExceptionForInvalidRuleIdentifier(string ruleIdentifier)
        {
            var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.InvalidCalibrationRuleId;

            LoggerHelper.LogErrorCode(_traceLogger, errorCode, ruleIdentifier);
            return new OperationException(errorCode, ruleIdentifier);
        }

        public void ReplaceCalibrationRule(ModelRule calibrationRule)
        {
            // Id and name are checked before any store access and outside the try, so their
            // specific error codes reach the caller directly.
            if (!ValidationUtilities.IsRuleIdValid(calibrationRule.Id))
            {
                ThrowForInvalidRuleIdentifier(calibrationRule.Id);
            }

            if (!ValidationUtilities.IsRuleNameValid(calibrationRule.DisplayName))
            {
                ThrowForInvalidRuleName(calibrationRule.DisplayName);
            }

            try
            {
                // Read failures are already wrapped as GetCalibrationRuleByIdentifierFailed here.
                // They pass through the OperationException catch unchanged, as does the not-found
                // error.
                var storedCalibrationRule = GetStoredCalibrationRule(calibrationRule.Id);
                if (storedCalibrationRule == null)
                {
                    ThrowForRuleNotFound(calibrationRule.Id);
                }

                // The incoming model is mapped to the domain type so it can be compared with the
                // stored rule. Unlike the read paths, this path does not prune the stored rule
                // first.
                var mappedCalibrationRule = _mappingCoordinator.Map<ModelRule, CalibrationRuleDomainModel>(calibrationRule);
                // Update rule only if it has been modified
                if (!mappedCalibrationRule.Equals(storedCalibrationRule))
                {
                    _calibrationRuleDataStore.Update(mappedCalibrationRule);
                }
            }
            catch (OperationException)
            {
                throw;
            }
            catch (Exception exception)
            {
                var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.ReplaceCalibrationRuleFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, errorCode, calibrationRule.Id);
                throw new OperationException(errorCode, calibrationRule.Id);
            }
        }

        private void ThrowForInvalidRuleName(string ruleName)
        {
            throw BuildAndLogExceptionForInvalidRuleName(ruleName);
        }

        private OperationException BuildAndLogExceptionForInvalidRuleName(string ruleName)
        {
            var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.InvalidCalibrationRuleName;

            LoggerHelper.LogErrorCode(_traceLogger, errorCode, ruleName);
            return new OperationException(errorCode, ruleName);
        }

        /// <summary>
        /// Wraps data store read failures with the same error code GetCalibrationRuleByIdentifier
        /// uses, so ReplaceCalibrationRule reports them the same way.
        /// </summary>
        private CalibrationRuleDomainModel GetStoredCalibrationRule(string calibrationRuleId)
        {
            try
            {
                return _calibrationRuleDataStore.GetByIdentifier(calibrationRuleId);
            }
            catch (Exception exception)
            {
                var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.GetCalibrationRuleByIdentifierFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, errorCode, calibrationRuleId);
                throw new OperationException(errorCode, calibrationRuleId);
            }
        }

        /// <summary>
        /// Unlike the invalid-id and invalid-name paths, this builds and throws the exception
        /// directly.
        /// </summary>
        private void ThrowForRuleNotFound(string ruleIdentifier)
        {
            var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.CalibrationRuleNotFound;

            LoggerHelper.LogErrorCode(_traceLogger, errorCode, ruleIdentifier);
            throw new OperationException(errorCode, ruleIdentifier);
        }

        /// <summary>
        /// Partial success is possible: rules whose ids are found are updated, and when enabling,
        /// the engine re-runs before any accumulated identifier errors are thrown.
        /// </summary>
        public void SetRulesState(IEnumerable<string> ruleIdentifiers, bool disabled)
        {
            try
            {
                var identifiersValidator = BuildIdentifiersValidatorForSetRules(ruleIdentifiers);
                var validatedIdentifiers = identifiersValidator.Validate();

                // Only identifiers the validator confirmed are passed to the store; the rest are
                // left for the error step below.
                _calibrationRuleDataStore.SetRulesState(validatedIdentifiers.FoundIdentifiers, disabled);

                // Because rules re-run only on enable, disabling never triggers an evaluation.
                if (!disabled)
                {
                    _calibrationRuleEngine.RunCalibrationRules();
                }

                // Called last so that valid rules are updated even when the request also contains
                // invalid or unknown identifiers.
                identifiersValidator.ThrowForAccumulatedExceptions();
            }
            catch (OperationException)
            {
                throw;
            }
            catch (AggregateException)
            {
                // AggregateException passes through unchanged, like OperationException; only other
                // exceptions become SetRulesStateFailed.
                throw;
            }
            catch (Exception exception)
            {
                var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.SetRulesStateFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, errorCode);
                throw new OperationException(errorCode);
            }
        }

        /// <summary>
        /// Supplies the validator with its error codes and with GetFoundRuleIdentifiers as the
        /// callback for checking which ids exist in the store.
        /// </summary>
        private IdentifiersValidator BuildIdentifiersValidatorForSetRules(IEnumerable<string> ruleIdentifiers)
        {
            return new IdentifiersValidator(
                                ruleIdentifiers,
                                AssetPerformanceManagementRuleEngineServiceErrorCodes.InvalidCalibrationRuleId,
                                AssetPerformanceManagementRuleEngineServiceErrorCodes.InvalidSetRulesStateRequest,
                                AssetPerformanceManagementRuleEngineServiceErrorCodes.CalibrationRuleNotFound,
                                AssetPerformanceManagementRuleEngineServiceErrorCodes.NoCalibrationRuleFound,
                                AssetPerformanceManagementRuleEngineServiceErrorCodes.CorruptedCalibrationRuleIds,
                                GetFoundRuleIdentifiers,
                                _traceLogger);
        }

        private ICollection<string> GetFoundRuleIdentifiers(IEnumerable<string> ruleIdentifiers)
        {
            // ToList materializes the result, so the callback returns only ids of stored rules;
            // requested ids with no stored rule are absent.
            return GetStoredCalibrationRules(ruleIdentifiers).Select(foundRule => foundRule.Id).ToList();
        }

        private IEnumerable<CalibrationRuleDomainModel> GetStoredCalibrationRules(IEnumerable<string> ruleIdentifiers)
        {
            try
            {
                // The try covers only the GetByIdentifiers call and turns its failures into
                // GetCalibrationRulesFailed.
                return _calibrationRuleDataStore.GetByIdentifiers(ruleIdentifiers);
            }
            catch (Exception exception)
            {
                var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.GetCalibrationRulesFailed;

                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, errorCode);
                throw new OperationException(errorCode);
            }
        }
    }
}
