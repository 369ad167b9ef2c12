/*
 * A MEF-exported factory with a shared creation policy. Each call returns a new
 * CollectionNameProvider bound to the settings passed in.
 */
using NationalInstruments.Skyline.Shared.Service;
using System.ComponentModel.Composition;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Provider
{
    [Export(typeof(ICollectionNameProviderFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class CollectionNameProviderFactory :  ICollectionNameProviderFactory
    {
        public ICollectionNameProvider CreateAssetPerformanceManagementRuleEngineMongoCollectionProvider(IServiceSettings serviceSettings)
        {
            return new CollectionNameProvider(serviceSettings);
        }
    }
}
