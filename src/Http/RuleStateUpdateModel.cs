using System.CodeDom.Compiler;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
	[GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
	public class RuleStateUpdateModel
	{
		/// <summary>
		/// The unique identifiers of the rules
		/// </summary>
		/// <value>The unique identifiers of the rules</value>
		[JsonProperty("ruleIds", Required = Required.DisallowNull)]
		public List<string> RuleIds { get; set; }

		/// <summary>
		/// Whether or not the rules are enabled
		/// </summary>
		/// <value>Whether or not the rules are enabled</value>
		[JsonProperty("disabled", Required = Required.DisallowNull)]
		public bool Disabled { get; set; }

	}
}
