// Stand-in for the platform's utilities library, written from what the service calls: paths,
// templates, JSON naming, and the HTTP bridge that takes web requests from the service's work queue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace NationalInstruments.Skyline.SkylineUtilities
{
    public static class SkylinePathConstants
    {
        public const string ConfigurationDirectoryVariable = "SKYLINE_CONFIGURATION_DIRECTORY";

        public static string ConfigurationDirectory =>
            Environment.GetEnvironmentVariable(ConfigurationDirectoryVariable) ?? Path.Combine(AppContext.BaseDirectory, "Config");
    }

    public static class RegexUtility
    {
        /// <summary>
        /// Fills each &lt;key&gt; of the template from the properties; unknown keys stay as they are.
        /// </summary>
        public static string ExpandTemplatedString(string template, IDictionary<string, string> properties) =>
            Regex.Replace(template, "<([^<>]+)>", match => properties.TryGetValue(match.Groups[1].Value, out var value) ? value : match.Value);
    }

    /// <summary>
    /// Camel-case member names; dictionary keys and names given by attributes stay as they are.
    /// </summary>
    public class SkylineCamelCasePropertyNamesContractResolver : DefaultContractResolver
    {
        public SkylineCamelCasePropertyNamesContractResolver()
        {
            NamingStrategy = new CamelCaseNamingStrategy(false, false);
        }
    }
}

namespace NationalInstruments.Skyline.SkylineUtilities.Http
{
    public class Operation
    {
        public bool Available { get; set; }

        public int Version { get; set; }
    }
}

namespace NationalInstruments.Skyline.SkylineUtilities.WebServices
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HttpResponseDataAttribute : Attribute
    {
        public HttpResponseDataAttribute(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class HttpRequestDataAttribute : Attribute
    {
    }

    public static class WebServicesErrorCodes
    {
        public static readonly ErrorCode NotFound = ErrorCode.Register(
            "WebServices", "NotFound", "The requested resource was not found.", HttpStatusCode.NotFound, -1);

        internal static readonly ErrorCode InvalidRequestBody = ErrorCode.Register(
            "WebServices", "InvalidRequestBody", "The request body is not valid: {0}", HttpStatusCode.BadRequest, -1);

        internal static readonly ErrorCode RequestFailed = ErrorCode.Register(
            "WebServices", "RequestFailed", "The request failed: {0}", HttpStatusCode.InternalServerError, -1);
    }

    public class HttpError
    {
        public HttpError(string name, string message, int code, List<string> args)
        {
            Name = name;
            Message = message;
            Code = code;
            Args = args;
        }

        public string Name { get; }

        public string Message { get; }

        public int Code { get; }

        public List<string> Args { get; }

        public string ResourceType { get; set; }

        public string ResourceId { get; set; }

        public List<HttpError> InnerErrors { get; set; }
    }

    public class HttpResponse
    {
        public HttpResponse(HttpStatusCode statusCode, string body)
        {
            StatusCode = statusCode;
            Body = body;
        }

        /// <summary>
        /// Answers with the code's HTTP status (500 when it has none) and a body {"error": HttpError}.
        /// </summary>
        public HttpResponse(Error error)
            : this(error.Code.HttpStatusCode ?? HttpStatusCode.InternalServerError,
                   Serialization.Serialize(new { Error = new HttpError(error.Code.ToString(), error.Code.Message, error.Code.NumericCode ?? -1, error.Args.ToList()) }))
        {
        }

        public HttpStatusCode StatusCode { get; }

        public string Body { get; }

        public static HttpResponse NoContent => new HttpResponse(HttpStatusCode.NoContent, null);

        public static HttpResponse Json(HttpStatusCode statusCode, object body) => new HttpResponse(statusCode, Serialization.Serialize(body));
    }

    public class WebRequestData
    {
        public ICollection<string> Privileges { get; set; }
    }

    public interface IHttpRequest
    {
        WebRequestData Data { get; }

        void SendResponse(HttpResponse response);
    }

    /// <summary>
    /// A web request as the web server puts it on the service's work queue.
    /// </summary>
    public class WebRequestMessage
    {
        public string Operation { get; set; }

        public Dictionary<string, string> PathValues { get; set; }

        public string Body { get; set; }

        public List<string> Privileges { get; set; }
    }

    public class WebResponseMessage
    {
        public int StatusCode { get; set; }

        public string Body { get; set; }
    }

    internal class HttpRequest : IHttpRequest
    {
        public WebRequestData Data { get; set; }

        public HttpResponse Response { get; private set; }

        public void SendResponse(HttpResponse response) => Response = response;
    }

    /// <summary>
    /// Takes web requests from the work queue and calls the method of T that each names.
    /// </summary>
    public class HttpHandler<T> : IDisposable
    {
        private readonly MessageService _messageService;
        private readonly IMessageSubscriber _workSubscriber;
        private readonly T _target;

        public HttpHandler(MessageService messageService, IMessageSubscriber workSubscriber, IMessageSubscriber instanceSubscriber, T target)
        {
            _messageService = messageService;
            _workSubscriber = workSubscriber;
            _target = target;
            _workSubscriber.RegisterCallback(typeof(WebRequestMessage), HandleWebRequest);
        }

        private void HandleWebRequest(GenericMessage message)
        {
            var response = Dispatch(message.To<WebRequestMessage>());
            _messageService.Reply(message, new WebResponseMessage { StatusCode = (int)response.StatusCode, Body = response.Body });
        }

        private HttpResponse Dispatch(WebRequestMessage webRequest)
        {
            var method = typeof(T).GetMethod(webRequest.Operation ?? string.Empty);
            if (method == null)
            {
                return new HttpResponse(new Error(WebServicesErrorCodes.NotFound));
            }

            var request = new HttpRequest { Data = new WebRequestData { Privileges = webRequest.Privileges ?? new List<string>() } };
            var arguments = new List<object>();
            foreach (var parameter in method.GetParameters())
            {
                if (parameter.ParameterType == typeof(IHttpRequest))
                {
                    arguments.Add(request);
                }
                else if (parameter.IsDefined(typeof(HttpRequestDataAttribute)))
                {
                    try
                    {
                        arguments.Add(Serialization.Deserialize(webRequest.Body ?? string.Empty, parameter.ParameterType)
                                      ?? throw new JsonSerializationException("The body is empty."));
                    }
                    catch (JsonException exception)
                    {
                        return new HttpResponse(new Error(WebServicesErrorCodes.InvalidRequestBody, exception.Message));
                    }
                }
                else
                {
                    arguments.Add(webRequest.PathValues != null && webRequest.PathValues.TryGetValue(parameter.Name, out var value) ? value : null);
                }
            }

            object result;
            try
            {
                result = method.Invoke(_target, arguments.ToArray());
            }
            catch (TargetInvocationException exception)
            {
                return new HttpResponse(new Error(WebServicesErrorCodes.RequestFailed, exception.InnerException?.Message));
            }

            if (request.Response != null)
            {
                return request.Response;
            }

            var statusCode = method.GetCustomAttribute<HttpResponseDataAttribute>()?.StatusCode ?? HttpStatusCode.OK;
            return result == null ? new HttpResponse(statusCode, null) : HttpResponse.Json(statusCode, result);
        }

        public void Dispose() => _workSubscriber.Dispose();
    }
}
