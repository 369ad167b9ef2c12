using System.CodeDom.Compiler;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
	[GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
	public class V1OperationsOperations
	{
		/// <summary>
		/// Gets or Sets GetCalibrationRule
		/// </summary>
		[JsonProperty("getCalibrationRule")]
		public NationalInstruments.Skyline.SkylineUtilities.Http.Operation GetCalibrationRule { get; set; }

		/// <summary>
		/// Gets or Sets UpdateCalibrationRule
		/// </summary>
		[JsonProperty("updateCalibrationRule")]
		public NationalInstruments.Skyline.SkylineUtilities.Http.Operation UpdateCalibrationRule { get; set; }

	}
}
