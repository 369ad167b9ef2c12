using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Runs the calibration rules when the calibration policy changes.
    /// </summary>
    internal interface IAssetPerformanceManagementHandler : IDisposable
    {
    }
}
