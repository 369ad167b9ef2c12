/*
 * Each ServiceRun gets a private temp directory holding a copy of the configuration, a free
 * loopback port and an assets file. Start then hands the port and the assets file to Host. Send,
 * Get and WaitForAlarm talk to the running service over HTTP. The constructor sets a process-wide
 * environment variable and tests redirect Console.Error, which is why the assembly attribute turns
 * off parallel tests. Dispose stops the host, clears the variable and deletes the directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NationalInstruments.Skyline.ServiceHost;
using NationalInstruments.Skyline.SkylineUtilities;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AssetPerformanceManagementRuleEngine.Tests
{
    /// <summary>
    /// Starts the service as the host does, on its own copy of the shipped configuration.
    /// </summary>
    internal sealed class ServiceRun : IDisposable
    {
        private readonly HttpClient _client = new HttpClient();

        public ServiceRun(string assetsJson = "[]", string timerInterval = "60", Action<string> editConfiguration = null)
        {
            Directory = Path.Combine(Path.GetTempPath(), "apmrule-" + Guid.NewGuid().ToString("N"));
            CopyDirectory(Path.Combine(AppContext.BaseDirectory, "Config"), Directory);
            var configurationFile = Path.Combine(Directory, "AssetPerformanceManagementRuleEngine.json");
            // Only a literal match of the shipped line is replaced. If the file's spacing
            // differed, the timer would keep its shipped interval without any error.
            File.WriteAllText(configurationFile, File.ReadAllText(configurationFile).Replace("\"TimerInterval\": \"60\"", $"\"TimerInterval\": \"{timerInterval}\""));
            // This runs after the copy and the timer edit, so a test can overwrite the
            // configuration file or add files.
            editConfiguration?.Invoke(Directory);
            AssetsFile = Path.Combine(Directory, "assets.json");
            File.WriteAllText(AssetsFile, assetsJson);
            // The variable is set before Start so the host reads this run's copy.
            Environment.SetEnvironmentVariable(SkylinePathConstants.ConfigurationDirectoryVariable, Directory);
            // Port 0 lets the system choose a free port. The listener is stopped so the host can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
        }

        public string Directory { get; }

        public string AssetsFile { get; }

        public int Port { get; }

        public Host Host { get; private set; }

        public ServiceRun Start()
        {
            Host = Host.Start("-apmrule", Port, AssetsFile);
            return this;
        }

        public (HttpStatusCode Status, JToken Body) Send(HttpMethod method, string path, string body = null, string privileges = null)
        {
            var request = new HttpRequestMessage(method, $"http://127.0.0.1:{Port}/{path}");
            if (body != null)
            {
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }

            if (privileges != null)
            {
                request.Headers.Add("X-Privileges", privileges);
            }

            // The send is synchronous, so tests need no async code.
            var response = _client.Send(request);
            var text = response.Content.ReadAsStringAsync().Result;
            // An empty body, as with 204, gives a null Body instead of a parse error.
            return (response.StatusCode, string.IsNullOrEmpty(text) ? null : JToken.Parse(text));
        }

        /// <summary>
        /// The status is dropped here, so tests that check the status call Send.
        /// </summary>
        public JToken Get(string path) => Send(HttpMethod.Get, path).Body;

        /// <summary>
        /// Polls the alarm stand-in until the alarm has the severity, and returns it.
        /// </summary>
        public JToken WaitForAlarm(string alarmId, int severity)
        {
            // 100 attempts, 100 ms apart, give about ten seconds before the timeout.
            for (var attempt = 0; attempt < 100; attempt++)
            {
                var alarm = Get("alarms").FirstOrDefault(a => (string)a["alarmId"] == alarmId);
                if (alarm != null && (int)alarm["transition"]["severityLevel"] == severity)
                {
                    return alarm;
                }

                Thread.Sleep(100);
            }

            throw new TimeoutException($"Alarm {alarmId} never reached severity {severity}.");
        }

        /// <summary>
        /// location is inserted as raw JSON, so passing "null" yields an asset with a null
        /// location. The due date is now plus the given days in round-trip format, so negative and
        /// fractional days are allowed.
        /// </summary>
        public static string Asset(string id, double daysUntilDue, string location = "{\"systemName\":\"Rack 1\",\"minionId\":\"minion-1\"}") =>
            $"{{\"id\":\"{id}\",\"name\":\"Asset {id}\",\"supportsExternalCalibration\":true,\"externalCalibration\":{{\"nextRecommendedDate\":\"{DateTime.UtcNow.AddDays(daysUntilDue):o}\"}},\"location\":{location},\"properties\":{{}},\"keywords\":[]}}";

        private static void CopyDirectory(string source, string target)
        {
            // Copies recursively into the newly named directory; File.Copy would throw if a target
            // file already existed.
            System.IO.Directory.CreateDirectory(target);
            foreach (var file in System.IO.Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }

            foreach (var directory in System.IO.Directory.GetDirectories(source))
            {
                CopyDirectory(directory, Path.Combine(target, Path.GetFileName(directory)));
            }
        }

        public void Dispose()
        {
            // Host is null when Start was not called or threw. It is disposed before the directory
            // holding its data and assets file is deleted.
            Host?.Dispose();
            _client.Dispose();
            Environment.SetEnvironmentVariable(SkylinePathConstants.ConfigurationDirectoryVariable, null);
            System.IO.Directory.Delete(Directory, true);
        }
    }
}
