// Stand-in for the platform's message bus library, written from what the service calls: error codes,
// messages carried as JSON, and one in-process broker with its subscribers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.MessageBus
{
    public class ErrorCode
    {
        private ErrorCode(string category, string name, string message, HttpStatusCode? httpStatusCode, int? numericCode)
        {
            Category = category;
            Name = name;
            Message = message;
            HttpStatusCode = httpStatusCode;
            NumericCode = numericCode;
        }

        public string Category { get; }

        public string Name { get; }

        public string Message { get; }

        public int? NumericCode { get; }

        public HttpStatusCode? HttpStatusCode { get; }

        public static ErrorCode Register(string category, string name, string message) =>
            new ErrorCode(category, name, message, null, null);

        public static ErrorCode Register(string category, string name, string message, int numericCode) =>
            new ErrorCode(category, name, message, null, numericCode);

        public static ErrorCode Register(string category, string name, string message, HttpStatusCode httpStatusCode, int numericCode) =>
            new ErrorCode(category, name, message, httpStatusCode, numericCode);

        public override string ToString() => Category + "." + Name;
    }

    public class Error
    {
        public Error(ErrorCode code, params string[] args)
        {
            Code = code;
            Args = args ?? new string[0];
        }

        public ErrorCode Code { get; }

        public string[] Args { get; }

        public override string ToString() =>
            Code + ": " + (Args.Length == 0 ? Code.Message : string.Format(Code.Message, Args));
    }

    public class TracePoint
    {
        internal TracePoint(string name, bool isEnabled)
        {
            Name = name;
            IsEnabled = isEnabled;
        }

        public string Name { get; }

        public bool IsEnabled { get; }
    }

    /// <summary>
    /// Writes to the console: errors always, trace points only when SKYLINE_TRACE is set.
    /// </summary>
    public class TraceLogger : ITraceLogger
    {
        private readonly string _source;

        public TraceLogger(string source)
        {
            _source = source;
        }

        public TracePoint MakeTracePoint(string name) =>
            new TracePoint(name, !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SKYLINE_TRACE")));

        public void Log(TracePoint tracePoint, string text)
        {
            if (tracePoint.IsEnabled)
            {
                Console.WriteLine($"{_source} [{tracePoint.Name}] {text}");
            }
        }

        public void Error(Error error) => Error(error.ToString());

        public void Error(string text) => Console.Error.WriteLine($"{_source} error: {text}");

        public void Error(string format, params object[] args) => Error(args.Length == 0 ? format : string.Format(format, args));
    }

    public static class Serialization
    {
        public static IList<JsonConverter> DefaultConverters => new List<JsonConverter> { new StringEnumConverter() };

        internal static JsonSerializerSettings Settings => new JsonSerializerSettings
        {
            ContractResolver = new SkylineCamelCasePropertyNamesContractResolver(),
            Converters = DefaultConverters,
            NullValueHandling = NullValueHandling.Ignore
        };

        public static string Serialize(object value) => JsonConvert.SerializeObject(value, Settings);

        public static object Deserialize(string json, Type type) => JsonConvert.DeserializeObject(json, type, Settings);
    }

    /// <summary>
    /// A message as it travels on the bus: its type name, its body as JSON, and its addressing.
    /// </summary>
    public class GenericMessage
    {
        public string MessageType { get; set; }

        public string Body { get; set; }

        public string CorrelationId { get; set; }

        public string ReplyTo { get; set; }

        /// <summary>
        /// The queue that the message is sent to; when null, the broker routes it by its type.
        /// </summary>
        public string Destination { get; set; }

        public Error Error { get; set; }

        public bool HasError => Error != null;

        public static GenericMessage Create(object message) => new GenericMessage
        {
            MessageType = message.GetType().Name,
            Body = Serialization.Serialize(message),
            CorrelationId = Guid.NewGuid().ToString("N")
        };

        public T To<T>() => (T)Serialization.Deserialize(Body ?? "null", typeof(T));
    }

    /// <summary>
    /// Publishes messages on the one broker of this process.
    /// </summary>
    public class MessageService
    {
        private static readonly List<MessageSubscriber> Subscribers = new List<MessageSubscriber>();
        private static readonly ConcurrentDictionary<string, TaskCompletionSource<GenericMessage>> PendingReplies =
            new ConcurrentDictionary<string, TaskCompletionSource<GenericMessage>>();

        internal static readonly ErrorCode Unroutable = ErrorCode.Register(
            "MessageBus", "Unroutable", "No subscriber takes messages of type {0}.", HttpStatusCode.ServiceUnavailable, -1);

        public MessageService(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; }

        internal static void Add(MessageSubscriber subscriber)
        {
            lock (Subscribers)
            {
                Subscribers.Add(subscriber);
            }
        }

        internal static void Remove(MessageSubscriber subscriber)
        {
            lock (Subscribers)
            {
                Subscribers.Remove(subscriber);
            }
        }

        /// <summary>
        /// Sends a routed or request message to its destination queue, else to the first subscriber
        /// of its type. A request that nobody takes is answered at once with an error reply.
        /// </summary>
        public void Publish(GenericMessage message, bool isRequest)
        {
            MessageSubscriber subscriber;
            lock (Subscribers)
            {
                subscriber = Subscribers.FirstOrDefault(s => message.Destination != null
                    ? s.Name == message.Destination
                    : s.Handles(message.MessageType));
            }

            if (subscriber != null)
            {
                subscriber.Deliver(message);
            }
            else if (isRequest)
            {
                ReplyWithError(message, new Error(Unroutable, message.MessageType));
            }
        }

        public void Broadcast(GenericMessage message)
        {
            List<MessageSubscriber> subscribers;
            lock (Subscribers)
            {
                subscribers = Subscribers.Where(s => s.Handles(message.MessageType)).ToList();
            }

            subscribers.ForEach(s => s.Deliver(message));
        }

        /// <summary>
        /// Publishes a request and waits for its reply; null when none comes within the time-out.
        /// </summary>
        public GenericMessage Request(GenericMessage message, int timeoutMs)
        {
            var pending = new TaskCompletionSource<GenericMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            PendingReplies[message.CorrelationId] = pending;
            try
            {
                Publish(message, true);
                return pending.Task.Wait(timeoutMs) ? pending.Task.Result : null;
            }
            finally
            {
                PendingReplies.TryRemove(message.CorrelationId, out _);
            }
        }

        public void Reply(GenericMessage request, object response) => SendReply(request, GenericMessage.Create(response));

        public void ReplyWithError(GenericMessage request, Error error)
        {
            var responseType = request.MessageType.EndsWith("Request", StringComparison.Ordinal)
                ? request.MessageType.Substring(0, request.MessageType.Length - "Request".Length) + "Response"
                : request.MessageType;
            SendReply(request, new GenericMessage { MessageType = responseType, Error = error });
        }

        /// <summary>
        /// A reply goes to the caller that waits for it, else to the instance queue it names.
        /// </summary>
        private void SendReply(GenericMessage request, GenericMessage reply)
        {
            reply.CorrelationId = request.CorrelationId;
            if (PendingReplies.TryGetValue(request.CorrelationId, out var pending))
            {
                pending.TrySetResult(reply);
            }
            else if (request.ReplyTo != null)
            {
                reply.Destination = request.ReplyTo;
                Publish(reply, false);
            }
        }
    }

    /// <summary>
    /// A named queue. Its messages are handled one at a time, in order, by the callback registered
    /// for their type.
    /// </summary>
    public class MessageSubscriber : IMessageSubscriber
    {
        private readonly ConcurrentDictionary<string, Action<GenericMessage>> _callbacks =
            new ConcurrentDictionary<string, Action<GenericMessage>>();
        private readonly object _queueLock = new object();
        private Task _queue = Task.CompletedTask;

        public MessageSubscriber(string name)
        {
            Name = name;
            MessageService.Add(this);
        }

        public string Name { get; }

        public void RegisterCallback(Type messageType, Action<GenericMessage> callback) => _callbacks[messageType.Name] = callback;

        internal bool Handles(string messageType) => _callbacks.ContainsKey(messageType);

        internal void Deliver(GenericMessage message)
        {
            lock (_queueLock)
            {
                _queue = _queue.ContinueWith(_ => Handle(message), TaskScheduler.Default);
            }
        }

        private void Handle(GenericMessage message)
        {
            if (!_callbacks.TryGetValue(message.MessageType, out var callback))
            {
                return;
            }

            try
            {
                callback(message);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine($"{Name}: handling {message.MessageType} failed: {exception}");
            }
        }

        public void Dispose() => MessageService.Remove(this);
    }
}

namespace NationalInstruments.Skyline.MessageBus.Errors
{
    public static class SkylineErrorCodes
    {
        public static readonly ErrorCode OneOrMoreErrorsOccurred = ErrorCode.Register(
            "Skyline", "OneOrMoreErrorsOccurred", "One or more errors occurred.");
    }
}

namespace NationalInstruments.Skyline.MessageBus.Interfaces
{
    public interface ITraceLogger
    {
        TracePoint MakeTracePoint(string name);

        void Log(TracePoint tracePoint, string text);

        void Error(Error error);

        void Error(string text);

        void Error(string format, params object[] args);
    }

    public interface IMessageSubscriber : IDisposable
    {
        string Name { get; }

        void RegisterCallback(Type messageType, Action<GenericMessage> callback);
    }

    public interface IAmqpServiceCommunicator
    {
        void RegisterInstanceCallbackForMessage(Type messageType, Action<GenericMessage> callback);

        void PublishRouted(object message);

        void PublishRequest(object message);

        GenericMessage PublishRequest(object message, int timeoutMs);
    }
}

namespace NationalInstruments.Skyline.MessageBus.Extensibility
{
    /// <summary>
    /// Sends on the broker with the instance queue as the reply address, so replies that nobody
    /// waits for reach the instance callbacks.
    /// </summary>
    public class AmqpServiceCommunicator : IAmqpServiceCommunicator
    {
        private readonly IMessageSubscriber _instanceSubscriber;
        private readonly MessageService _messageService;

        public AmqpServiceCommunicator(IMessageSubscriber workSubscriber, IMessageSubscriber instanceSubscriber, MessageService messageService)
        {
            _instanceSubscriber = instanceSubscriber;
            _messageService = messageService;
        }

        public void RegisterInstanceCallbackForMessage(Type messageType, Action<GenericMessage> callback) =>
            _instanceSubscriber.RegisterCallback(messageType, callback);

        public void PublishRouted(object message) => _messageService.Publish(Create(message), false);

        public void PublishRequest(object message) => _messageService.Publish(Create(message), true);

        public GenericMessage PublishRequest(object message, int timeoutMs) => _messageService.Request(Create(message), timeoutMs);

        private GenericMessage Create(object message)
        {
            var genericMessage = GenericMessage.Create(message);
            genericMessage.ReplyTo = _instanceSubscriber.Name;
            return genericMessage;
        }
    }
}
