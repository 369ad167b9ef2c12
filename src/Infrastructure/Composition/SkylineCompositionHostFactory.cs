/*
 * Builds the composition host from a fixed set of assemblies, the ones defining the AMQP
 * controller factory and the data store connection provider factory, so parts exported there can
 * be composed.
 */
using System.Collections.Generic;
using System.Reflection;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.DataStore;
using NationalInstruments.Skyline.Shared.Composition;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Composition
{
    internal static class SkylineCompositionHostFactory
    {
        private static readonly IEnumerable<Assembly> AssembliesToLoad = new[]
        {
            typeof(IAmqpControllerFactory).Assembly,
            typeof(IDataStoreConnectionProviderFactory).Assembly,
        };

        /// <summary>
        /// Each call creates a new host over the same assembly list.
        /// </summary>
        public static ISkylineCompositionHost CreateSkylineCompositionHost()
        {
            return new SkylineCompositionHost(AssembliesToLoad);
        }
    }
}
