using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Runs the calibration rules on each lap of the timer.
    /// </summary>
    internal interface ITimerHandler : IDisposable
    {
    }
}
