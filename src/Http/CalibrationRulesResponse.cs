using System.CodeDom.Compiler;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
	/// <summary>
	/// The calibration rules in a Page.
	/// </summary>
	[GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
	public class CalibrationRulesResponse
	{
		/// <summary>
		/// Gets or Sets CalibrationRules
		/// </summary>
		[JsonProperty("calibrationRules", Required = Required.DisallowNull)]
		public List<CalibrationRuleModel> CalibrationRules { get; set; }

		/// <summary>
		/// Gets or Sets TotalCount
		/// </summary>
		[JsonProperty("totalCount", Required = Required.DisallowNull)]
		public int TotalCount { get; set; }

	}
}
