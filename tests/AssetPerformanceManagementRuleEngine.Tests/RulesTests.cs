/*
 * Unit-tests the rule engine's parts without a host. These are the evaluator that turns rules and
 * assets into alarm instances, the mapping coordinator that converts between persistence, message,
 * domain and alarm models, and the identifiers validator used for rule-state requests. Rule and
 * Asset build domain models in which only the fields a test varies are parameters. Evaluate
 * reduces the evaluator's output to a map from asset id to met severity. The validator tests pin
 * down when a batch of ids is refused outright and when failures are held back so that good ids
 * can still pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Mappers;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Model;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Validators;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Model;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using Xunit;
using Codes = NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors.AssetPerformanceManagementRuleEngineServiceErrorCodes;
using DomainCalibrationStatus = NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Model.CalibrationStatus;

namespace AssetPerformanceManagementRuleEngine.Tests
{
    public class RulesTests
    {
        private const string DefaultRuleId = "5bed3ac3174ae37ba4b360a3";
        /// <summary>
        /// One coordinator is shared by all tests. Rule builds its rules through it, so the
        /// entry-to-domain mapping is exercised as well.
        /// </summary>
        private static readonly MappingCoordinator Mapper = new MappingCoordinator();

        /// <summary>
        /// Each level links exactly one strategy id, "strategy-" plus the level name, which the
        /// alarm mapping test reads back.
        /// </summary>
        private static CalibrationRuleDomainModel Rule(string id, bool disabled, params (string Name, int Level, int Days)[] levels) =>
            Mapper.Map<CalibrationRuleEntry, CalibrationRuleDomainModel>(new CalibrationRuleEntry
            {
                Id = id,
                DisplayName = "Rule",
                Description = string.Empty,
                Disabled = disabled,
                InstanceDisplayNameTemplate = string.Empty,
                InstanceDescriptionTemplate = string.Empty,
                SeverityLevels = levels.Select(level => new CalibrationSeverityEntry
                {
                    Name = level.Name,
                    SeverityLevel = level.Level,
                    NotificationStrategyIds = new List<string> { "strategy-" + level.Name },
                    DaysUntilCalibrationDue = level.Days
                }).ToList()
            });

        /// <summary>
        /// The assetName property is set only to show that the alarm mapping replaces it with the
        /// asset's Name.
        /// </summary>
        private static AssetDomainModel Asset(string id, DateTime due, DomainCalibrationStatus status = DomainCalibrationStatus.Ok) => new AssetDomainModel
        {
            Identifier = id,
            Name = "DMM " + id,
            SystemName = "Rack 1",
            MinionId = "minion-1",
            NextRecommendedExternalCalibrationDate = due,
            CalibrationStatus = status,
            Properties = new Dictionary<string, string> { ["vendor"] = "Acme", ["assetName"] = "overwritten" },
            Keywords = new List<string> { "dmm" }
        };

        /// <summary>
        /// Each asset id maps to the met level's severity, or to -1 when its instance is not Set.
        /// An asset with no instance is absent from the map. ToDictionary throws on a repeated
        /// asset id, so these tests also require at most one instance per asset for one rule.
        /// </summary>
        private static Dictionary<string, int> Evaluate(CalibrationRuleDomainModel rule, params AssetDomainModel[] assets) =>
            new CalibrationRulesEvaluator().EvaluateRules(new[] { rule }, assets)
                .ToDictionary(alarm => alarm.Asset.Identifier, alarm => alarm.State == AlarmInstanceState.Set ? alarm.SeverityLevel.SeverityLevel : -1);

        [Fact]
        public void ALevelIsMetWhenFewerDaysThanItsThresholdRemain()
        {
            // The threshold is 10 days. The near asset (5 left) and the past asset (-2 left) are
            // below it and get severity 3, while the far asset (20 left) is not and gets -1.
            var result = Evaluate(Rule("abc123", false, ("Soon", 3, 10)),
                Asset("near", DateTime.UtcNow.AddDays(5)), Asset("far", DateTime.UtcNow.AddDays(20)), Asset("past", DateTime.UtcNow.AddDays(-2)));

            Assert.Equal(new Dictionary<string, int> { ["near"] = 3, ["far"] = -1, ["past"] = 3 }, result);
        }

        [Fact]
        public void TheDefaultRulesApproachingLevelFollowsTheAssetsCalibrationStatus()
        {
            // Under the default rule's id, Approaching follows the asset's status rather than its
            // days. An asset 10 days out is under 30, but its Ok status gives -1. An asset 100
            // days out with ApproachingRecommendedDueDate gives 2, and the past asset gets Past,
            // 4.
            var rule = Rule(DefaultRuleId, false, ("Past", 4, 0), ("Approaching", 2, 30));

            var result = Evaluate(rule,
                Asset("withinThirtyDaysButOk", DateTime.UtcNow.AddDays(10)),
                Asset("farButApproaching", DateTime.UtcNow.AddDays(100), DomainCalibrationStatus.ApproachingRecommendedDueDate),
                Asset("past", DateTime.UtcNow.AddDays(-3), DomainCalibrationStatus.PastRecommendedDueDate));

            Assert.Equal(new Dictionary<string, int> { ["withinThirtyDaysButOk"] = -1, ["farButApproaching"] = 2, ["past"] = 4 }, result);
        }

        [Fact]
        public void TheHighestMetLevelWins()
        {
            // 5 days left is under both 10 and 30, so both levels are met and the higher severity,
            // 4, wins over 2.
            var result = Evaluate(Rule("abc123", false, ("Approaching", 2, 30), ("Urgent", 4, 10)), Asset("a1", DateTime.UtcNow.AddDays(5)));

            Assert.Equal(4, result["a1"]);
        }

        [Fact]
        public void DisabledRulesGiveNoAlarm()
        {
            // A disabled rule gives no instances at all, not even unset ones, so the map is empty.
            Assert.Empty(Evaluate(Rule("abc123", true, ("Soon", 3, 10)), Asset("a1", DateTime.UtcNow.AddDays(-5))));
        }

        [Fact]
        public void AnAlarmInstanceCarriesTheAssetsPropertiesAndTheConditionOfItsLevel()
        {
            var rule = Rule(DefaultRuleId, false, ("Past", 4, 0), ("Approaching", 2, 30));
            // A time of day is set on the due date so that the date-only formatting below can be
            // seen to drop it.
            var asset = Asset("a1", new DateTime(2026, 1, 2, 15, 0, 0, DateTimeKind.Utc));

            var past = Mapper.Map<AlarmInstanceDomainModel, AlarmInstance>(new AlarmInstanceDomainModel(AlarmInstanceState.Set, asset, rule.SeverityLevels[0], rule));
            var approaching = Mapper.Map<AlarmInstanceDomainModel, AlarmInstance>(new AlarmInstanceDomainModel(AlarmInstanceState.Set, asset, rule.SeverityLevels[1], rule));

            // The alarm id is the rule id, a dot and the asset id.
            Assert.Equal(DefaultRuleId + ".a1", past.AlarmIdentifier);
            Assert.Equal(4, past.Severity);
            Assert.Equal(new List<string> { "strategy-Past" }, past.NotificationStrategyIds);
            // The asset's own properties are kept and assetName is overwritten by Name.
            // Identifier, minion, the date-only due date and the rule id are added, while
            // SystemName and keywords do not appear.
            Assert.Equal(new Dictionary<string, string>
            {
                ["vendor"] = "Acme",
                ["assetName"] = "DMM a1",
                ["assetIdentifier"] = "a1",
                ["minionId"] = "minion-1",
                ["nextRecommendedExternalCalibrationDate"] = "2026-01-02",
                ["niCalibrationRuleId"] = DefaultRuleId
            }, past.Properties);
            // Both conditions use the same name and date, but the wording depends on the level:
            // past for Past, approaching for Approaching.
            Assert.Equal("DMM a1 is past its recommended calibration date of 2026-01-02", past.Condition);
            Assert.Equal("DMM a1 is approaching its recommended calibration date of 2026-01-02", approaching.Condition);
        }

        [Fact]
        public void AnAssetMessageMapsToTheDomainAsset()
        {
            // The message nests the due date under ExternalCalibration, and the system and minion
            // under Location; the domain asset holds them flat.
            var asset = Mapper.Map<AssetModel, AssetDomainModel>(new AssetModel
            {
                Id = "a1",
                Name = "DMM",
                ExternalCalibration = new ExternalCalibrationModel { NextRecommendedDate = new DateTime(2027, 3, 4, 0, 0, 0, DateTimeKind.Utc) },
                Location = new AssetLocationModel { SystemName = "Rack 1", MinionId = "minion-1" },
                Properties = new Dictionary<string, string> { ["vendor"] = "Acme" },
                Keywords = new List<string> { "dmm" },
                CalibrationStatus = NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.CalibrationStatus.ApproachingRecommendedDueDate
            });

            Assert.Equal(("a1", "DMM", "Rack 1", "minion-1"), (asset.Identifier, asset.Name, asset.SystemName, asset.MinionId));
            Assert.Equal(new DateTime(2027, 3, 4, 0, 0, 0, DateTimeKind.Utc), asset.NextRecommendedExternalCalibrationDate);
            // The message library's status enum maps to the domain enum of the same name, which is
            // why the alias is needed.
            Assert.Equal(DomainCalibrationStatus.ApproachingRecommendedDueDate, asset.CalibrationStatus);
            Assert.Equal(new[] { "dmm" }, asset.Keywords);
            Assert.Equal("Acme", asset.Properties["vendor"]);
        }

        /// <summary>
        /// Codes are passed in this order: malformed id, all-malformed summary, not found,
        /// all-not-found summary, mixed summary. The lookup keeps only the ids listed in stored, so
        /// each test chooses which ids exist.
        /// </summary>
        private static IdentifiersValidator Validator(IEnumerable<string> ids, params string[] stored) => new IdentifiersValidator(
            ids, Codes.InvalidCalibrationRuleId, Codes.InvalidSetRulesStateRequest, Codes.CalibrationRuleNotFound,
            Codes.NoCalibrationRuleFound, Codes.CorruptedCalibrationRuleIds, found => found.Where(stored.Contains).ToList(), new TraceLogger("test"));

        [Theory]
        [InlineData("zz,x!", "InvalidSetRulesStateRequest")]
        [InlineData("abc1,abc2", "NoCalibrationRuleFound")]
        [InlineData("zz,abc2", "CorruptedCalibrationRuleIds")]
        public void IdentifiersThatAllFailAreRefusedWithTheirSummaryError(string ids, string summary)
        {
            // With abc9 the only stored id, no input passes, so Validate throws at once. Two
            // malformed ids give the malformed summary, two unknown ones give the not-found
            // summary, and one of each gives the mixed summary.
            var refusal = Assert.Throws<OperationException>(() => Validator(ids.Split(','), "abc9").Validate());

            Assert.Equal(summary, refusal.Error.Name);
            // Each per-id error carries its id as the first argument, in input order.
            Assert.Equal(ids.Split(','), refusal.AggregateException.InnerExceptions.Cast<OperationException>().Select(e => e.Args[0]));
        }

        [Fact]
        public void SomeGoodIdentifiersPassAndTheOthersErrorsAccumulate()
        {
            var validator = Validator(new[] { "abc1", "zz", "abc2" }, "abc1");

            // One id passes, so Validate returns instead of throwing. The failures for zz and abc2
            // are held until ThrowForAccumulatedExceptions is called.
            Assert.Equal(new[] { "abc1" }, validator.Validate().FoundIdentifiers);
            var errors = Assert.Throws<AggregateException>(() => validator.ThrowForAccumulatedExceptions()).InnerExceptions.Cast<OperationException>();
            // Errors keep input order and name their kind: zz is malformed, and abc2 is well
            // formed but not stored.
            Assert.Equal(new[] { ("InvalidCalibrationRuleId", "zz"), ("CalibrationRuleNotFound", "abc2") }, errors.Select(e => (e.Error.Name, e.Args[0])));
        }
    }
}
