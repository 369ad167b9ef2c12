using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Facade abstracting the interface with the AssetPerformanceManagement service.
    /// </summary>
    internal interface IAssetPerformanceManagementFacade
    {
        /// <summary>
        /// Retrieves the set of assets that are being monitored by the calibration engine
        /// by accessing the asset model.
        /// </summary>
        /// <returns>The set of assets</returns>
        IEnumerable<AssetDomainModel> RetrieveCalibratedAssets();
    }
}
