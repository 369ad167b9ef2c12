using System.CodeDom.Compiler;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
	[GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
	public class CalibrationRulePutRequestModel
	{
		/// <summary>
		/// Gets or Sets DisplayName
		/// </summary>
		[JsonProperty("displayName", Required = Required.DisallowNull)]
		public string DisplayName { get; set; }

		/// <summary>
		/// Gets or Sets Description
		/// </summary>
		[JsonProperty("description", Required = Required.DisallowNull)]
		public string Description { get; set; }

		/// <summary>
		/// Gets or Sets Disabled
		/// </summary>
		[JsonProperty("disabled", Required = Required.DisallowNull)]
		public bool Disabled { get; set; }

		/// <summary>
		/// Gets or Sets InstanceDisplayNameTemplate
		/// </summary>
		[JsonProperty("instanceDisplayNameTemplate", Required = Required.DisallowNull)]
		public string InstanceDisplayNameTemplate { get; set; }

		/// <summary>
		/// Gets or Sets InstanceDescriptionTemplate
		/// </summary>
		[JsonProperty("instanceDescriptionTemplate", Required = Required.DisallowNull)]
		public string InstanceDescriptionTemplate { get; set; }

		/// <summary>
		/// Gets or Sets SeverityLevels
		/// </summary>
		[JsonProperty("severityLevels", Required = Required.DisallowNull)]
		public List<CalibrationSeverityModel> SeverityLevels { get; set; }

	}
}
