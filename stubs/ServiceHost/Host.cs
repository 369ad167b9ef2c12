// Stand-in for the platform's service host: it finds the service's MEF export by its option, starts
// it with the peer stand-ins and the web server on one in-process bus, and disposes it at the end.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.ServiceHost
{
    public sealed class Host : IDisposable
    {
        /// <summary>
        /// The plug-in file beside the host that holds the services.
        /// </summary>
        private const string PluginFile = "AssetPerformanceManagementRuleEngine.dll";

        private readonly List<IDisposable> _parts = new List<IDisposable>();

        private Host()
        {
        }

        public ManualResetEvent ShutdownEvent { get; } = new ManualResetEvent(false);

        public ManagedServiceBase Service { get; private set; }

        public TimerService Timer { get; private set; }

        /// <summary>
        /// Starts the peers, then the service whose export has the option, then the web server when a
        /// port is given. Throws InvalidOperationException when no export has it or the service refuses.
        /// </summary>
        public static Host Start(string option, int port, string assetsFile)
        {
            var host = new Host();
            try
            {
                var messageService = new MessageService("ServiceHost");
                var assets = new AssetService(messageService, assetsFile);
                var alarms = new AlarmService(messageService);
                host.Timer = new TimerService(messageService);
                host._parts.AddRange(new IDisposable[] { new NotificationService(messageService), assets, alarms, host.Timer });
                var container = new CompositionContainer(new DirectoryCatalog(AppContext.BaseDirectory, PluginFile));
                container.ComposeExportedValue(host.ShutdownEvent);
                var export = container.GetExports<ManagedServiceBase, IDictionary<string, object>>()
                    .FirstOrDefault(e => e.Metadata.TryGetValue("Option", out var value) && Equals(value, option))
                    ?? throw new InvalidOperationException($"No service has the option {option}.");
                host.Service = export.Value;
                if (host.Service.StartupError != null)
                {
                    throw new InvalidOperationException($"The service did not start: {host.Service.StartupError}");
                }

                if (port > 0)
                {
                    host._parts.Add(new WebServer(messageService, port, assets, alarms));
                }

                return host;
            }
            catch
            {
                host.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            Service?.Dispose();
            _parts.ForEach(part => part.Dispose());
        }
    }
}
