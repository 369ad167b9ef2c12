using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Provider
{
    /// <summary>
    /// Factory class that provides instances of classes that implement ICollectionNameProvider.
    /// </summary>
    internal interface ICollectionNameProviderFactory
    {
        /// <summary>
        /// Factory method that provides instances of classes that implement ICollectionNameProvider.
        /// </summary>
        /// <param name="serviceSettings">Service settings of the hosted service</param>
        /// <returns>Instance of a class that implements ICollectionNameProvider to provide names of various MongoDB collections in the Asset Performance Management MongoDB database</returns>
        ICollectionNameProvider CreateAssetPerformanceManagementRuleEngineMongoCollectionProvider(IServiceSettings serviceSettings);
    }
}
