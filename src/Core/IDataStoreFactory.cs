using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core
{
    /// <summary>
    /// A factory to create instances of concrete <see cref="ICalibrationRuleDataStore"/>s.
    /// </summary>
    internal interface IDataStoreFactory
    {
        /// <summary>
        /// Gets or creates calibration rule data store.
        /// </summary>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of a <see cref="ICalibrationRuleDataStore"/></returns>
        ICalibrationRuleDataStore GetOrCreateCalibrationRuleDataStore(
            IServiceSettings serviceSettings,
            ITraceLogger traceLogger);
    }
}
