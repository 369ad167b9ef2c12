// Stand-in for the platform's shared service library, written from what the service calls: the
// managed service lifecycle, its settings, sequence helpers and the MEF composition host.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;
using NationalInstruments.Skyline.SkylineUtilities;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.Shared.Service
{
    public class ManagedServiceBuilder
    {
        public ManagedServiceBuilder(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; }
    }

    /// <summary>
    /// The lifecycle that the host runs: Initialize reads the configuration, and goes live only when
    /// the service accepts it.
    /// </summary>
    public abstract class ManagedServiceBase : IDisposable
    {
        protected ManagedServiceBase(ManagedServiceBuilder builder, ManualResetEvent shutdownEvent)
        {
            ServiceName = builder.ServiceName;
            ShutdownEvent = shutdownEvent;
            TraceLogger = new TraceLogger(ServiceName);
        }

        public string ServiceName { get; }

        public ManualResetEvent ShutdownEvent { get; }

        /// <summary>
        /// The error that kept the service from going live, or null.
        /// </summary>
        public Error StartupError { get; private set; }

        protected ITraceLogger TraceLogger { get; }

        protected MessageService MessageService { get; private set; }

        protected MessageSubscriber WorkSubscriber { get; private set; }

        protected MessageSubscriber InstanceSubscriber { get; private set; }

        protected void Initialize()
        {
            MessageService = new MessageService(ServiceName);
            WorkSubscriber = new MessageSubscriber(ServiceName);
            InstanceSubscriber = new MessageSubscriber(ServiceName + "." + Guid.NewGuid().ToString("N"));

            StartupError = TrySetConfiguration(ReadConfiguration());
            if (StartupError != null)
            {
                TraceLogger.Error(StartupError);
                return;
            }

            GoLive();
        }

        private List<SectionKeyValues> ReadConfiguration()
        {
            var path = Path.Combine(SkylinePathConstants.ConfigurationDirectory, ServiceName + ".json");
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<List<SectionKeyValues>>(File.ReadAllText(path)) ?? new List<SectionKeyValues>()
                : new List<SectionKeyValues>();
        }

        protected virtual Error TrySetConfiguration(List<SectionKeyValues> sections) => null;

        protected virtual void GoLive()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                WorkSubscriber?.Dispose();
                InstanceSubscriber?.Dispose();
            }
        }
    }

    public interface IServiceSettings
    {
        T GetSettingOrDefault<T>(string key, T defaultValue);
    }

    public class ServiceSettings : IServiceSettings
    {
        private readonly SectionKeyValues _section;

        public ServiceSettings(SectionKeyValues section)
        {
            _section = section;
        }

        public T GetSettingOrDefault<T>(string key, T defaultValue) =>
            _section.KeyValues != null && _section.KeyValues.TryGetValue(key, out var value)
                ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
    }

    public static class ConfigurationManagerService
    {
        public static SectionKeyValues GetSection(List<SectionKeyValues> sections, string name) =>
            sections.FirstOrDefault(section => section.Name == name);
    }
}

namespace NationalInstruments.Skyline.Shared.Helper
{
    public static class EnumerableExtensions
    {
        public static bool SequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second) =>
            first == null || second == null ? first == null && second == null : Enumerable.SequenceEqual(first, second);

        public static int GetSequenceHashCode<T>(this IEnumerable<T> sequence) =>
            sequence.Aggregate(17, (hash, item) => unchecked((hash * 31) + (item?.GetHashCode() ?? 0)));
    }
}

namespace NationalInstruments.Skyline.Shared.Composition
{
    public interface ISkylineCompositionHost
    {
        T GetExportedValue<T>();
    }

    public class SkylineCompositionHost : ISkylineCompositionHost
    {
        private readonly CompositionContainer _container;

        public SkylineCompositionHost(IEnumerable<Assembly> assemblies)
        {
            _container = new CompositionContainer(new AggregateCatalog(assemblies.Select(assembly => new AssemblyCatalog(assembly))));
        }

        public T GetExportedValue<T>() => _container.GetExportedValue<T>();
    }
}
