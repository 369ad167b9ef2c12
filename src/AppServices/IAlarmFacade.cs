using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Facade abstracting the Alarm related messages sent to the alarm engine.
    /// </summary>
    internal interface IAlarmFacade
    {
        /// <summary>
        /// Creates or updates the alarm instances.
        /// </summary>
        /// <param name="alarmInstances">The domain objects representing the alarm instances.</param>
        void CreateOrUpdateAlarmInstances(IEnumerable<AlarmInstanceDomainModel> alarmInstances);
    }
}
