/*
 * Runs the service end to end through ServiceRun and watches its alarm list to see when
 * calibration rules are evaluated: at start-up, after a rule-state request, on each timer lap, and
 * after a calibration policy change. Each test rewrites the assets file between runs, so a new
 * severity on an alarm has to come from a fresh evaluation. The last test checks that one asset
 * without a location makes the whole run send no alarm.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace AssetPerformanceManagementRuleEngine.Tests
{
    public class EvaluationTests
    {
        /// <summary>
        /// Alarm ids are this rule id, a dot and the asset id.
        /// </summary>
        private const string DefaultRule = "5bed3ac3174ae37ba4b360a3";

        private static string Assets(params string[] assets) => "[" + string.Join(",", assets) + "]";

        [Fact]
        public void RulesRunAtStartUpAndWhenEnabled()
        {
            using var run = new ServiceRun(Assets(ServiceRun.Asset("past", -3), ServiceRun.Asset("far", 400))).Start();

            var past = run.WaitForAlarm(DefaultRule + ".past", 4);
            // The far asset is 400 days from its due date and meets no level, so its alarm is
            // expected at severity -1.
            run.WaitForAlarm(DefaultRule + ".far", -1);
            Assert.Equal("Past", (string)past["transition"]["shortText"]);
            Assert.Equal("StateChanged", (string)past["transition"]["transitionType"]);

            // The timer interval stays at the shipped value, so the far asset's new severity is
            // expected from the run that the enable request below starts.
            File.WriteAllText(run.AssetsFile, Assets(ServiceRun.Asset("far", -1)));
            var enabled = run.Send(HttpMethod.Post, "apmrule/v1/set-calibration-rules-state", $"{{\"ruleIds\":[\"{DefaultRule}\"],\"disabled\":false}}");

            Assert.Equal(HttpStatusCode.NoContent, enabled.Status);
            run.WaitForAlarm(DefaultRule + ".far", 4);
        }

        [Fact]
        public void EachTimerLapRunsTheRulesAgain()
        {
            // An interval of 0.02 makes the timer lap within the polling window, so the change
            // below shows up without any request.
            using var run = new ServiceRun(Assets(ServiceRun.Asset("dmm", 400)), timerInterval: "0.02").Start();
            run.WaitForAlarm(DefaultRule + ".dmm", -1);

            File.WriteAllText(run.AssetsFile, Assets(ServiceRun.Asset("dmm", -1)));

            run.WaitForAlarm(DefaultRule + ".dmm", 4);
        }

        [Fact]
        public void ACalibrationPolicyUpdateRunsTheRulesAgain()
        {
            using var run = new ServiceRun(Assets(ServiceRun.Asset("dmm", 45))).Start();
            run.WaitForAlarm(DefaultRule + ".dmm", -1);

            // 45 days is outside the shipped policy's approaching window but inside 60, so the
            // rerun moves the alarm from -1 to the Approaching level, severity 2.
            Assert.Equal(HttpStatusCode.NoContent, run.Send(HttpMethod.Put, "apm/calibration-policy", "{\"daysForApproachingCalibrationDueDate\":60}").Status);

            var alarm = run.WaitForAlarm(DefaultRule + ".dmm", 2);
            Assert.Equal("Approaching", (string)alarm["transition"]["shortText"]);
        }

        [Fact]
        public void AnAssetWithoutLocationIsLoggedAndTheRunSendsNoAlarm()
        {
            var errors = new StringWriter();
            var standardError = Console.Error;
            // Console.Error is swapped so the logged failure can be read. The finally block
            // restores it, and run is disposed at the end of the try block, before that happens.
            Console.SetError(errors);
            try
            {
                using var run = new ServiceRun(Assets(ServiceRun.Asset("past", -3), ServiceRun.Asset("nowhere", -3, "null"))).Start();
                // A fixed pause replaces WaitForAlarm because no alarm is expected to appear; even
                // the past asset, which alone would alarm, sends nothing.
                Thread.Sleep(500);

                Assert.Empty(run.Get("alarms"));
                Assert.Contains("Running calibration rules failed", errors.ToString());
            }
            finally
            {
                Console.SetError(standardError);
            }
        }
    }
}
