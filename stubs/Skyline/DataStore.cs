// Stand-in for the platform's data-store libraries, written from what the service calls. There is no
// MongoDB server here: a folder stands for the database and each collection is one file in it,
// written and read with MongoDB.Bson, so what is stored survives a restart.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using NationalInstruments.Skyline.DataStore.Core;
using NationalInstruments.Skyline.Shared.Service;
using NationalInstruments.Skyline.SkylineUtilities;

namespace NationalInstruments.Skyline.DataStore
{
    public class ConnectionSettings
    {
        /// <summary>
        /// The folder that stands for the database.
        /// </summary>
        public string DataDirectory { get; set; }
    }

    public interface IDataStoreConnectionProvider
    {
        ConnectionSettings GetDataStoreConnectionSettings();
    }

    public interface IDataStoreConnectionProviderFactory
    {
        IDataStoreConnectionProvider CreateMongoDataStoreConnectionProvider(IServiceSettings serviceSettings);
    }

    [Export(typeof(IDataStoreConnectionProviderFactory))]
    public class DataStoreConnectionProviderFactory : IDataStoreConnectionProviderFactory
    {
        public IDataStoreConnectionProvider CreateMongoDataStoreConnectionProvider(IServiceSettings serviceSettings) =>
            new DataStoreConnectionProvider(serviceSettings);
    }

    /// <summary>
    /// Reads the folder from the setting Mongo.DataDirectory; a relative folder lies under the
    /// configuration directory.
    /// </summary>
    public class DataStoreConnectionProvider : IDataStoreConnectionProvider
    {
        public const string DataDirectoryKey = "Mongo.DataDirectory";
        private readonly IServiceSettings _serviceSettings;

        public DataStoreConnectionProvider(IServiceSettings serviceSettings)
        {
            _serviceSettings = serviceSettings;
        }

        public ConnectionSettings GetDataStoreConnectionSettings() => new ConnectionSettings
        {
            DataDirectory = Path.Combine(SkylinePathConstants.ConfigurationDirectory, _serviceSettings.GetSettingOrDefault(DataDirectoryKey, "data"))
        };
    }
}

namespace NationalInstruments.Skyline.DataStore.Core
{
    public interface IDataProvider<T>
    {
        IEnumerable<T> GetAll();

        IEnumerable<T> Get(Expression<Func<T, bool>> filter);

        void Insert(T entity);

        void Update(Expression<Func<T, bool>> filter, Changes<T> changes);
    }

    /// <summary>
    /// The members to set on each document that an update matches, and their new values.
    /// </summary>
    public class Changes<T>
    {
        internal List<KeyValuePair<PropertyInfo, object>> Members { get; } = new List<KeyValuePair<PropertyInfo, object>>();

        public Changes<T> Add<TMember>(Expression<Func<T, TMember>> member, TMember value)
        {
            Members.Add(new KeyValuePair<PropertyInfo, object>((PropertyInfo)((MemberExpression)member.Body).Member, value));
            return this;
        }
    }

    public class ProviderDuplicateKeyException<T> : Exception
    {
        public ProviderDuplicateKeyException(string id)
            : base($"A {typeof(T).Name} with id {id} is stored already.")
        {
        }
    }
}

namespace NationalInstruments.Skyline.DataStore.Providers.Mongo
{
    public interface IMongoDataContext
    {
        string DataDirectory { get; }
    }

    public class MongoDataContext : IMongoDataContext
    {
        public MongoDataContext(ConnectionSettings connectionSettings)
        {
            DataDirectory = connectionSettings.DataDirectory;
            Directory.CreateDirectory(DataDirectory);
        }

        public string DataDirectory { get; }
    }

    public class MongoDataProvider<T> : IDataProvider<T>
    {
        private static readonly object FileLock = new object();
        private readonly string _path;

        public MongoDataProvider(IMongoDataContext context, string collectionName)
        {
            _path = Path.Combine(context.DataDirectory, collectionName + ".bson");
        }

        public IEnumerable<T> GetAll()
        {
            lock (FileLock)
            {
                return Read();
            }
        }

        public IEnumerable<T> Get(Expression<Func<T, bool>> filter)
        {
            lock (FileLock)
            {
                return Read().Where(filter.Compile()).ToList();
            }
        }

        /// <summary>
        /// A null id gets one from the class map's id generator; an id that is stored is refused.
        /// </summary>
        public void Insert(T entity)
        {
            var idMap = BsonClassMap.LookupClassMap(typeof(T)).IdMemberMap;
            if (idMap.IdGenerator != null && idMap.IdGenerator.IsEmpty(idMap.Getter(entity)))
            {
                idMap.Setter(entity, idMap.IdGenerator.GenerateId(null, entity));
            }

            lock (FileLock)
            {
                var entities = Read();
                var id = idMap.Getter(entity);
                if (entities.Any(stored => Equals(idMap.Getter(stored), id)))
                {
                    throw new ProviderDuplicateKeyException<T>(id?.ToString());
                }

                entities.Add(entity);
                Write(entities);
            }
        }

        public void Update(Expression<Func<T, bool>> filter, Changes<T> changes)
        {
            lock (FileLock)
            {
                var entities = Read();
                foreach (var entity in entities.Where(filter.Compile()))
                {
                    changes.Members.ForEach(member => member.Key.SetValue(entity, member.Value));
                }

                Write(entities);
            }
        }

        private List<T> Read()
        {
            if (!File.Exists(_path))
            {
                return new List<T>();
            }

            var collection = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllBytes(_path));
            return collection["documents"].AsBsonArray.Select(document => BsonSerializer.Deserialize<T>(document.AsBsonDocument)).ToList();
        }

        private void Write(List<T> entities)
        {
            var collection = new BsonDocument("documents", new BsonArray(entities.Select(entity => entity.ToBsonDocument())));
            File.WriteAllBytes(_path, collection.ToBson());
        }
    }
}
