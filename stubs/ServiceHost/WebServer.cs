// Stand-in for the platform's web server and sign-in: it turns each HTTP request into a web-request
// message for the service's work queue and writes the reply back. The caller's privileges are the
// comma-separated names of the X-Privileges header.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.ServiceHost
{
    public sealed class WebServer : IDisposable
    {
        private const string ServiceQueue = "AssetPerformanceManagementRuleEngine";
        private const int RequestTimeout = 60000;
        private readonly MessageService _messageService;
        private readonly AssetService _assets;
        private readonly AlarmService _alarms;
        private readonly HttpListener _listener = new HttpListener();

        public WebServer(MessageService messageService, int port, AssetService assets, AlarmService alarms)
        {
            _messageService = messageService;
            _assets = assets;
            _alarms = alarms;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Listen);
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            var method = context.Request.HttpMethod;
            var path = context.Request.Url.AbsolutePath.Trim('/');
            var (statusCode, responseBody) =
                method == "GET" && path == "alarms" ? (200, Serialization.Serialize(_alarms.Alarms))
                : method == "PUT" && path == "apm/calibration-policy" ? SetPolicy(body)
                : Forward(method, path.Split('/', StringSplitOptions.RemoveEmptyEntries), body, context.Request.Headers["X-Privileges"]);

            context.Response.StatusCode = statusCode;
            if (responseBody != null)
            {
                var bytes = Encoding.UTF8.GetBytes(responseBody);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            context.Response.Close();
        }

        private (int, string) SetPolicy(string body)
        {
            try
            {
                _assets.SetPolicy(JsonConvert.DeserializeObject<CalibrationPolicy>(body) ?? throw new JsonSerializationException("The body is empty."));
                return (204, null);
            }
            catch (JsonException exception)
            {
                return (400, exception.Message);
            }
        }

        private (int, string) Forward(string method, string[] segments, string body, string privileges)
        {
            var pathValues = new Dictionary<string, string>();
            var operation = Route(method, segments, pathValues);
            if (operation == null)
            {
                return (404, null);
            }

            var message = GenericMessage.Create(new WebRequestMessage
            {
                Operation = operation,
                PathValues = pathValues,
                Body = body,
                Privileges = (privileges ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList()
            });
            message.Destination = ServiceQueue;
            var reply = _messageService.Request(message, RequestTimeout);
            if (reply == null || reply.HasError)
            {
                return (503, reply?.Error.ToString());
            }

            var response = reply.To<WebResponseMessage>();
            return (response.StatusCode, response.Body);
        }

        private static string Route(string method, string[] segments, Dictionary<string, string> pathValues)
        {
            if (segments.Length == 0 || segments[0] != "apmrule")
            {
                return null;
            }

            if (segments.Length <= 2)
            {
                if (segments.Length == 2)
                {
                    pathValues["version"] = segments[1];
                }

                return method != "GET" ? null : segments.Length == 1 ? "RootEndpoint" : "RootEndpointWithVersion";
            }

            var resource = segments[1] == "v1" ? segments[2] : null;
            if (resource == "calibration-rules" && segments.Length == 4)
            {
                pathValues["ruleId"] = segments[3];
                return method == "GET" ? "GetCalibrationRuleById" : method == "PUT" ? "PutCalibrationRule" : null;
            }

            return segments.Length != 3 ? null
                : resource == "calibration-rules" && method == "GET" ? "GetCalibrationRules"
                : resource == "set-calibration-rules-state" && method == "POST" ? "SetCalibrationRulesState"
                : null;
        }

        public void Dispose() => _listener.Close();
    }
}
