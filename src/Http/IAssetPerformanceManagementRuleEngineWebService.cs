using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using System.CodeDom.Compiler;
using System.Net;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
    [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
    public interface IAssetPerformanceManagementRuleEngineWebService
    {
        [HttpResponseData(HttpStatusCode.OK)]
        CalibrationRuleModel GetCalibrationRuleById(IHttpRequest request, string ruleId);

        [HttpResponseData(HttpStatusCode.OK)]
        CalibrationRulesResponse GetCalibrationRules(IHttpRequest request);

        [HttpResponseData(HttpStatusCode.NoContent)]
        void PutCalibrationRule(IHttpRequest request, [HttpRequestData] CalibrationRulePutRequestModel calibrationRulePutRequestModel, string ruleId);

        [HttpResponseData(HttpStatusCode.OK)]
        RootEndpointResponse RootEndpoint(IHttpRequest request);

        [HttpResponseData(HttpStatusCode.OK)]
        V1Operations RootEndpointWithVersion(IHttpRequest request, string version);

        [HttpResponseData(HttpStatusCode.OK)]
        PartialSuccessResponse SetCalibrationRulesState(IHttpRequest request, [HttpRequestData] RuleStateUpdateModel setRulesState);
    }
}
