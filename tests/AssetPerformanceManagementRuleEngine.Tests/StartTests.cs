/*
 * Checks the host's start-up and shutdown around its stored data. The default rule and its
 * strategies persist unchanged across a restart, a configuration without the service's section is
 * refused before any data is written, and disposing the service removes its timer registration.
 * StoredRules reads the persisted rules directly from the run's data folder rather than through
 * the API.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Model;
using NationalInstruments.Skyline.DataStore;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;
using Xunit;

namespace AssetPerformanceManagementRuleEngine.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Opens the calibrationRule collection in the run's data folder, so tests see exactly what
        /// the service stored.
        /// </summary>
        private static MongoDataProvider<CalibrationRuleEntry> StoredRules(ServiceRun run) =>
            new MongoDataProvider<CalibrationRuleEntry>(
                new MongoDataContext(new ConnectionSettings { DataDirectory = Path.Combine(run.Directory, "data") }), "calibrationRule");

        [Fact]
        public void GoesLiveWithTheShippedConfigurationAndKeepsTheDefaultRuleAndItsStrategiesAcrossARestart()
        {
            using var run = new ServiceRun().Start();
            var strategyIds = Assert.Single(StoredRules(run).GetAll()).SeverityLevels.SelectMany(level => level.NotificationStrategyIds).ToList();
            // The restart reuses the same directory, port and stored data; the first run's
            // strategy ids are kept for comparison.
            run.Host.Dispose();
            run.Start();

            var rule = Assert.Single(StoredRules(run).GetAll());
            Assert.Equal("5bed3ac3174ae37ba4b360a3", rule.Id);
            Assert.Equal(new[] { "Past", "Approaching" }, rule.SeverityLevels.Select(level => level.Name));
            // There are two distinct ids, one per level, and the same ids come back after the
            // restart, so the restart reuses the stored rule and strategies instead of creating
            // new ones.
            Assert.Equal(2, strategyIds.Distinct().Count());
            Assert.Equal(strategyIds, rule.SeverityLevels.SelectMany(level => level.NotificationStrategyIds));
        }

        [Fact]
        public void RefusesWithoutItsConfigurationSection()
        {
            using var run = new ServiceRun(editConfiguration: directory =>
                File.WriteAllText(Path.Combine(directory, "AssetPerformanceManagementRuleEngine.json"), "[{\"name\":\"Other\",\"keyValues\":{}}]"));

            var refusal = Assert.Throws<InvalidOperationException>(() => run.Start());

            Assert.Contains("Please check AssetPerformanceManagementRuleEngine.json", refusal.Message);
            // No data folder exists, so the section check happens before storage is opened.
            Assert.False(Directory.Exists(Path.Combine(run.Directory, "data")));
        }

        [Fact]
        public void DisposingTheServiceUnregistersItsTimer()
        {
            using var run = new ServiceRun().Start();
            Assert.Single(run.Host.Timer.Registrations);

            run.Host.Service.Dispose();

            // The registration may be removed after Dispose returns, so the loop polls for up to
            // about five seconds.
            for (var attempt = 0; attempt < 50 && run.Host.Timer.Registrations.Count > 0; attempt++)
            {
                System.Threading.Thread.Sleep(100);
            }

            Assert.Empty(run.Host.Timer.Registrations);
        }
    }
}
