/*
 * Lazily creates one CalibrationRuleDataStore, backed by a Mongo data provider on a shared Mongo
 * data context. The collection name comes from the service settings. Both lazy fields use a check,
 * then a lock, then a second check. The arguments from the first successful call decide how the
 * store is built; later calls return that same instance and ignore their arguments.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Mappers;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Model;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence.Provider;
using NationalInstruments.Skyline.DataStore;
using NationalInstruments.Skyline.DataStore.Core;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Persistence
{
    [Export(typeof(IDataStoreFactory))]
    internal class DataStoreFactory : IDataStoreFactory
    {
        private readonly ICollectionNameProviderFactory _collectionNameProviderFactory;
        private readonly IDataStoreConnectionProviderFactory _dataStoreConnectionProviderFactory;
        private readonly IMappingCoordinator _mappingCoordinator;

        /// <summary>
        /// Each lock guards one lazy field. In this class the data context lock is taken only while
        /// the data store lock is already held, never the other way around.
        /// </summary>
        private readonly object _dataContextLock = new object();
        private readonly object _dataStoreLock = new object();
        private IMongoDataContext _dataContext;
        private ICalibrationRuleDataStore _calibrationRuleDataStore;

        [ImportingConstructor]
        public DataStoreFactory(
            ICollectionNameProviderFactory collectionNameProviderFactory,
            IDataStoreConnectionProviderFactory dataStoreConnectionProviderFactory,
            IMappingCoordinator mappingCoordinator)
        {
            _collectionNameProviderFactory = collectionNameProviderFactory;
            _dataStoreConnectionProviderFactory = dataStoreConnectionProviderFactory;
            _mappingCoordinator = mappingCoordinator;
        }

        public ICalibrationRuleDataStore GetOrCreateCalibrationRuleDataStore(IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            // The check outside the lock lets later calls skip locking. The second check inside
            // the lock makes two concurrent first calls build only one store.
            if (_calibrationRuleDataStore == null)
            {
                lock (_dataStoreLock)
                {
                    if (_calibrationRuleDataStore == null)
                    {
                        var dataContext = GetOrCreateDataContext(serviceSettings);
                        var collectionName = GetCalibrationRuleCollectionName(serviceSettings);
                        var dataProvider = new MongoDataProvider<CalibrationRuleEntry>(dataContext, collectionName);
                        _calibrationRuleDataStore = new CalibrationRuleDataStore(dataProvider, _mappingCoordinator, traceLogger);
                    }
                }
            }

            return _calibrationRuleDataStore;
        }

        private IMongoDataContext GetOrCreateDataContext(IServiceSettings serviceSettings)
        {
            // A connection provider is built and its settings read on every call; those settings
            // matter only for the call that creates the context.
            var dataStoreConnectionProvider = _dataStoreConnectionProviderFactory.CreateMongoDataStoreConnectionProvider(serviceSettings);
            var connectionSettings = dataStoreConnectionProvider.GetDataStoreConnectionSettings();
            return GetOrCreateDataContext(connectionSettings);
        }

        private IMongoDataContext GetOrCreateDataContext(ConnectionSettings connectionSettings)
        {
            if (_dataContext == null)
            {
                lock (_dataContextLock)
                {
                    if (_dataContext == null)
                    {
                        // Created once from the first connection settings and shared from then on.
                        _dataContext = new MongoDataContext(connectionSettings);
                    }
                }
            }

            return _dataContext;
        }

        private string GetCalibrationRuleCollectionName(IServiceSettings serviceSettings)
        {
            // A new name provider is created on each call with the given settings.
            var collectionNameProvider = _collectionNameProviderFactory.CreateAssetPerformanceManagementRuleEngineMongoCollectionProvider(serviceSettings);
            return collectionNameProvider.GetCalibrationRuleCollectionName();
        }
    }
}
