/*
 * Drives the rule HTTP API of a started service and checks status codes, error names and stored
 * results for listing, reading, replacing and disabling rules, for privilege-dependent operation
 * lists, and for malformed input. One test asks the message bus for the notification strategies
 * that the default rule links to. The last test reads the predefined strategy files directly
 * without starting the host. Every test starts from a fresh copy of the shipped configuration, so
 * the default rule is the only rule each time.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages;
using Xunit;

namespace AssetPerformanceManagementRuleEngine.Tests
{
    public class RuleApiTests
    {
        /// <summary>
        /// This is a path, not a bare id: Get and Send append it to the service's URL.
        /// </summary>
        private const string DefaultRule = "apmrule/v1/calibration-rules/5bed3ac3174ae37ba4b360a3";
        private const string UnknownRuleId = "5bed3ac3174ae37ba4b360a4";

        /// <summary>
        /// Builds one Past level at severity 3 with no strategies. Only the display name varies, so
        /// a name check can be tried on its own.
        /// </summary>
        private static string RuleBody(string displayName) =>
            $"{{\"displayName\":\"{displayName}\",\"description\":\"Changed\",\"disabled\":false,\"instanceDisplayNameTemplate\":\"<assetName>\",\"instanceDescriptionTemplate\":\"\"," +
            "\"severityLevels\":[{\"name\":\"Past\",\"severityLevel\":3,\"notificationStrategyIds\":[],\"daysUntilCalibrationDue\":5}]}";

        [Fact]
        public void TheDefaultRuleLinksTheStrategiesCreatedFromTheFiles()
        {
            using var run = new ServiceRun().Start();

            var levels = run.Get(DefaultRule)["severityLevels"];

            // Each marker is expected among the properties of the strategy its level links to,
            // which ties each level to the file its strategy was created from.
            foreach (var (level, marker) in new[] { ("Past", "niSkyline_AssetPastCalibrationNotificationStrategy"), ("Approaching", "niSkyline_AssetApproachingCalibrationNotificationStrategy") })
            {
                // Single throws unless the level exists exactly once and links exactly one
                // strategy id.
                var strategyId = (string)levels.Single(l => (string)l["name"] == level)["notificationStrategyIds"].Single();
                // The strategy is fetched over the message bus, not through the rule API.
                var reply = new MessageService("test").Request(GenericMessage.Create(new NotificationGetNotificationStrategyRequest(strategyId, false)), 5000);
                Assert.Contains(marker, reply.ToNotificationGetNotificationStrategyResponse().NotificationStrategy.Properties.Values);
            }
        }

        [Fact]
        public void RootEndpointsFollowThePrivilegesAndKnowOnlyV1()
        {
            using var run = new ServiceRun().Start();

            // The X-Privileges header decides which operations are marked available: Read exposes
            // getCalibrationRule but not updateCalibrationRule, and Write exposes the update.
            var operations = run.Send(HttpMethod.Get, "apmrule", privileges: "assetrule.Read").Body["v1"]["operations"];
            Assert.True((bool)operations["getCalibrationRule"]["available"]);
            Assert.False((bool)operations["updateCalibrationRule"]["available"]);
            Assert.True((bool)run.Send(HttpMethod.Get, "apmrule/v1", privileges: "assetrule.Write").Body["operations"]["updateCalibrationRule"]["available"]);
            // Only v1 exists, so any other version path answers 404.
            Assert.Equal(HttpStatusCode.NotFound, run.Send(HttpMethod.Get, "apmrule/v2").Status);
        }

        [Fact]
        public void ListsTheDefaultRule()
        {
            using var run = new ServiceRun().Start();

            var rules = run.Get("apmrule/v1/calibration-rules");

            Assert.Equal(1, (int)rules["totalCount"]);
            Assert.Equal("5bed3ac3174ae37ba4b360a3", (string)rules["calibrationRules"].Single()["id"]);
        }

        [Fact]
        public void GettingARuleAnswers400ForAMalformedIdAnd404ForAnUnknownOne()
        {
            using var run = new ServiceRun().Start();

            // XYZ is not a well-formed id and is refused with 400. The other id is well formed but
            // not stored, giving 404 with the id as the error's only argument.
            var malformed = run.Send(HttpMethod.Get, "apmrule/v1/calibration-rules/XYZ");
            var unknown = run.Send(HttpMethod.Get, "apmrule/v1/calibration-rules/" + UnknownRuleId);

            Assert.Equal(HttpStatusCode.BadRequest, malformed.Status);
            Assert.Equal("AssetPerformanceManagementRuleEngine.InvalidCalibrationRuleId", (string)malformed.Body["error"]["name"]);
            Assert.Equal(HttpStatusCode.NotFound, unknown.Status);
            Assert.Equal(UnknownRuleId, (string)unknown.Body["error"]["args"].Single());
        }

        [Fact]
        public void AReplacedRuleReadsBackChangedAndABadNameIsRefused()
        {
            using var run = new ServiceRun().Start();

            Assert.Equal(HttpStatusCode.NoContent, run.Send(HttpMethod.Put, DefaultRule, RuleBody("Calibration due")).Status);
            // A display name starting with a digit is refused. The read below shows that the
            // refused PUT left the first PUT's values in place, including severity 3 from
            // RuleBody.
            var badName = run.Send(HttpMethod.Put, DefaultRule, RuleBody("1 bad name"));

            var rule = run.Get(DefaultRule);
            Assert.Equal("Calibration due", (string)rule["displayName"]);
            Assert.Equal(3, (int)rule["severityLevels"].Single()["severityLevel"]);
            Assert.Equal(HttpStatusCode.BadRequest, badName.Status);
            Assert.Equal("AssetPerformanceManagementRuleEngine.InvalidCalibrationRuleName", (string)badName.Body["error"]["name"]);
        }

        [Fact]
        public void DisablingAKnownAndAnUnknownRuleIsAPartialSuccessNamingTheUnknownId()
        {
            using var run = new ServiceRun().Start();

            // One known and one unknown id: the known rule is still disabled, and the answer is
            // 200 with an error whose single inner error names the unknown id.
            var response = run.Send(HttpMethod.Post, "apmrule/v1/set-calibration-rules-state",
                $"{{\"ruleIds\":[\"5bed3ac3174ae37ba4b360a3\",\"{UnknownRuleId}\"],\"disabled\":true}}");

            Assert.Equal(HttpStatusCode.OK, response.Status);
            var innerError = response.Body["error"]["innerErrors"].Single();
            Assert.Equal(UnknownRuleId, (string)innerError["resourceId"]);
            Assert.Equal("AssetPerformanceManagementRuleEngine.CalibrationRuleNotFound", (string)innerError["name"]);
            Assert.True((bool)run.Get(DefaultRule)["disabled"]);
        }

        [Fact]
        public void RuleStateRequestsWhoseIdsAllFailAnswerWithTheirSummaryError()
        {
            using var run = new ServiceRun().Start();

            // When no id passes, the summary error sets the status: malformed ids give 400 with
            // InvalidSetRulesStateRequest, and unknown well-formed ids give 404 with the id in an
            // inner error.
            var invalid = run.Send(HttpMethod.Post, "apmrule/v1/set-calibration-rules-state", "{\"ruleIds\":[\"zz\"],\"disabled\":true}");
            var unknown = run.Send(HttpMethod.Post, "apmrule/v1/set-calibration-rules-state", $"{{\"ruleIds\":[\"{UnknownRuleId}\"],\"disabled\":true}}");

            Assert.Equal(HttpStatusCode.BadRequest, invalid.Status);
            Assert.Equal("AssetPerformanceManagementRuleEngine.InvalidSetRulesStateRequest", (string)invalid.Body["error"]["name"]);
            Assert.Equal(HttpStatusCode.NotFound, unknown.Status);
            Assert.Equal(UnknownRuleId, (string)unknown.Body["error"]["innerErrors"].Single()["resourceId"]);
        }

        [Fact]
        public void AMalformedBodyIsABadRequest()
        {
            using var run = new ServiceRun().Start();

            // A truncated JSON object and an empty body both answer 400.
            Assert.Equal(HttpStatusCode.BadRequest, run.Send(HttpMethod.Put, DefaultRule, "{\"displayName\":").Status);
            Assert.Equal(HttpStatusCode.BadRequest, run.Send(HttpMethod.Post, "apmrule/v1/set-calibration-rules-state", "").Status);
        }

        [Fact]
        public void AnEmptyStrategyFileIsSkipped()
        {
            // Start is never called here. The constructor alone copies the configuration, adds the
            // empty file and sets the configuration directory variable, and that copy is what the
            // provider below is expected to read.
            using var run = new ServiceRun(editConfiguration: directory =>
                File.WriteAllText(Path.Combine(directory, "AssetPerformanceManagementRuleEngine", "EmailTemplates", "Empty.json"), ""));

            var strategies = new FileSystemPredefinedNotificationStrategiesProvider(new TraceLogger("test")).GetPredefinedNotificationStrategies();

            // Two matches the two strategies the default rule links to, so the empty file adds no
            // entry and does not throw.
            Assert.Equal(2, strategies.Count());
        }
    }
}
