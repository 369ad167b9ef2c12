/*
 * Runs one evaluation pass of the calibration rules. It fetches the calibrated assets and all
 * stored rules, gives both to a rules evaluator that yields alarm instances, and passes those
 * alarm instances to the alarm facade. Any exception in the pass is caught and logged together
 * with the ids of the rules and assets loaded so far, so callers never see a failure.
 */
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    internal class CalibrationRuleEngine : ICalibrationRuleEngine
    {
        private readonly IAssetPerformanceManagementFacade _assetPerformanceManagementFacade;

        private readonly ICalibrationRuleDataStore _calibrationRuleDataStore;

        private readonly IAlarmFacade _alarmFacade;

        private readonly ICalibrationRulesEvaluator _rulesEvaluator;

        private readonly ITraceLogger _traceLogger;

        public CalibrationRuleEngine(IAssetPerformanceManagementFacade assetPerformanceManagementFacade,
            ICalibrationRuleDataStore calibrationRuleDataStore,
            IAlarmFacade alarmFacade,
            ITraceLogger traceLogger)
        {
            _assetPerformanceManagementFacade = assetPerformanceManagementFacade;
            _calibrationRuleDataStore = calibrationRuleDataStore;
            _alarmFacade = alarmFacade;
            _traceLogger = traceLogger;
            // The evaluator is built here rather than passed in, so every engine uses a
            // CalibrationRulesEvaluator.
            _rulesEvaluator = new CalibrationRulesEvaluator();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void RunCalibrationRules()
        {
            // Starting both collections as empty lists lets the catch block build its message when
            // a fetch fails before assignment; for example, if GetAll throws, the message lists
            // the fetched asset ids and no rule ids.
            IEnumerable<AssetDomainModel> assets = new List<AssetDomainModel>();
            IEnumerable<CalibrationRuleDomainModel> rules = new List<CalibrationRuleDomainModel>();

            try
            {
                assets = _assetPerformanceManagementFacade.RetrieveCalibratedAssets();
                rules = _calibrationRuleDataStore.GetAll();

                IEnumerable<AlarmInstanceDomainModel> alarmInstances = _rulesEvaluator.EvaluateRules(rules, assets);
                _alarmFacade.CreateOrUpdateAlarmInstances(alarmInstances);
            }
            catch (Exception e)
            {
                IEnumerable<string> ruleIds = rules.Select(rule => rule.Id);
                IEnumerable<string> assetIds = assets.Select(asset => asset.Identifier);
                // string.Join over an empty sequence yields an empty string, so a failure in
                // RetrieveCalibratedAssets logs both lists as empty.
                string message = $"Running calibration rules failed. The following rules were run: {string.Join(",", ruleIds)}. The following assets were evaluated: {string.Join(",", assetIds)}.";
                LoggerHelper.LogExceptionWithMessage(_traceLogger, e, message);
            }
        }
    }
}
