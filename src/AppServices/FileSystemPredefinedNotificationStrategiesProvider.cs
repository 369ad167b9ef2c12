/*
 * Loads predefined notification strategies from JSON files in an EmailTemplates folder under the
 * Skyline configuration directory. GetPredefinedNotificationStrategies lists the folder, reads
 * each file through ReadFromFile, parses it with ParseNotificationStrategy and keeps the
 * NotificationStrategy of each parsed schema. Read failures become empty content, and empty
 * content or null JSON becomes the schema's null sentinel. These cases and JSON errors are logged
 * and skipped, so the result holds strategies only from files that parsed.
 */
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages;
using NationalInstruments.Skyline.SkylineUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.IO;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    internal class FileSystemPredefinedNotificationStrategiesProvider : INotificationStrategiesProvider
    {
        private readonly ITraceLogger _traceLogger;

        /// <summary>
        /// Relative path, combined with the configuration directory in
        /// GetNotificationStrategiesDirectory; Path.Combine inserts the platform's separator.
        /// </summary>
        private readonly string PredefinedCalibrationRuleNotificationStrategiesDirectoryName = Path.Combine("AssetPerformanceManagementRuleEngine", "EmailTemplates");

        public FileSystemPredefinedNotificationStrategiesProvider(ITraceLogger traceLogger)
        {
            _traceLogger = traceLogger;
        }

        public IEnumerable<NotificationStrategy> GetPredefinedNotificationStrategies()
        {
            var notificationStrategies = new List<NotificationStrategy>();

            // One try around the whole loop: a directory or IO error stops processing, and only
            // the strategies gathered so far are returned. A JSON error skips only its own file.
            try
            {
                foreach (var notificationFilePath in GetNotificationFilePaths())
                {
                    var fileContent = ReadFromFile(notificationFilePath);
                    PredefinedNotificationStrategiesSchema schema;
                    try
                    {
                        schema = ParseNotificationStrategy(fileContent);
                    }
                    catch (JsonException deserializationError)
                    {
                        LoggerHelper.LogExceptionWithErrorCode(_traceLogger, deserializationError, AssetPerformanceManagementRuleEngineServiceErrorCodes.NotificationStrategyFileDeserializationFailed);
                        continue;
                    }

                    // A file that could not be read also lands here, because ReadFromFile returns
                    // an empty string that parses to the sentinel, so such a file is logged twice:
                    // once for the read error and once as empty.
                    if (schema == PredefinedNotificationStrategiesSchema.NullPredefinedNotificationStrategiesSchema)
                    {
                        LoggerHelper.LogErrorCode(_traceLogger, AssetPerformanceManagementRuleEngineServiceErrorCodes.NotificationStrategyEmptyFile);
                        continue;
                    }
            
                    notificationStrategies.Add(schema.NotificationStrategy);
                }
            }
            catch (DirectoryNotFoundException notificationFileParentDirectoryNotFound)
            {
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, notificationFileParentDirectoryNotFound, AssetPerformanceManagementRuleEngineServiceErrorCodes.NotificationStrategiesDirectoryNotFound);
            }
            catch (IOException exception)
            {
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, AssetPerformanceManagementRuleEngineServiceErrorCodes.NotificationStrategyFileReadError);
            }

            return notificationStrategies;
        }

        private string[] GetNotificationFilePaths()
        {
            // Takes every file in the folder, with no search pattern and no subfolders, so files
            // of any extension are parsed as JSON.
            return Directory.GetFiles(GetNotificationStrategiesDirectory());
        }

        private string GetNotificationStrategiesDirectory()
        {
            return Path.Combine(SkylinePathConstants.ConfigurationDirectory, PredefinedCalibrationRuleNotificationStrategiesDirectoryName);
        }

        private string ReadFromFile(string notificationFilePath)
        {
            try
            {
                return File.ReadAllText(notificationFilePath);
            }
            catch (FileNotFoundException exception)
            {
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, AssetPerformanceManagementRuleEngineServiceErrorCodes.NotificationStrategyFileNotFound);
                return string.Empty;
            }
            catch (IOException ioException)
            {
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ioException, AssetPerformanceManagementRuleEngineServiceErrorCodes.NotificationStrategyFileReadError);
                return string.Empty;
            }
        }

        private PredefinedNotificationStrategiesSchema ParseNotificationStrategy(string fileContent)
        {
            // Null or empty content returns the sentinel without calling the deserializer.
            if (!string.IsNullOrEmpty(fileContent))
            {
                // Settings are built on each call; DefaultValueHandling.Include still assigns
                // properties whose JSON value equals the type's default.
                JsonSerializerSettings deserializationSettings = new JsonSerializerSettings()
                {
                    ContractResolver = new SkylineCamelCasePropertyNamesContractResolver(),
                    Converters = NationalInstruments.Skyline.MessageBus.Serialization.DefaultConverters,
                    DefaultValueHandling = DefaultValueHandling.Include
                };

                // DeserializeObject returns null for JSON such as the literal null, and the ??
                // maps that to the sentinel, so the caller has a single empty-case check.
                return JsonConvert.DeserializeObject<PredefinedNotificationStrategiesSchema>(fileContent, deserializationSettings) ??
                    PredefinedNotificationStrategiesSchema.NullPredefinedNotificationStrategiesSchema;
            }

            return PredefinedNotificationStrategiesSchema.NullPredefinedNotificationStrategiesSchema;
        }
    }
}
