using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
	[GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
	public class CalibrationRuleModel
	{
		/// <summary>
		/// The display name of the rule.
		/// </summary>
		/// <value>The display name of the rule.</value>
		[JsonProperty("displayName", Required = Required.DisallowNull)]
		public string DisplayName { get; set; }

		/// <summary>
		/// The description of the rule.
		/// </summary>
		/// <value>The description of the rule.</value>
		[JsonProperty("description", Required = Required.DisallowNull)]
		public string Description { get; set; }

		/// <summary>
		/// Whether or not the rule is disabled.
		/// </summary>
		/// <value>Whether or not the rule is disabled.</value>
		[JsonProperty("disabled", Required = Required.DisallowNull)]
		public bool Disabled { get; set; }

		/// <summary>
		/// The display name template to be used when generating alarm instances.
		/// </summary>
		/// <value>The display name template to be used when generating alarm instances.</value>
		[JsonProperty("instanceDisplayNameTemplate", Required = Required.DisallowNull)]
		public string InstanceDisplayNameTemplate { get; set; }

		/// <summary>
		/// The description template to be used when generating alarm instances.
		/// </summary>
		/// <value>The description template to be used when generating alarm instances.</value>
		[JsonProperty("instanceDescriptionTemplate", Required = Required.DisallowNull)]
		public string InstanceDescriptionTemplate { get; set; }

		/// <summary>
		/// The severity levels configured for the rule.
		/// </summary>
		/// <value>The severity levels configured for the rule.</value>
		[JsonProperty("severityLevels", Required = Required.DisallowNull)]
		public List<CalibrationSeverityModel> SeverityLevels { get; set; }

		/// <summary>
		/// The unique identifier of the rule.
		/// </summary>
		/// <value>The unique identifier of the rule.</value>
		[JsonProperty("id")]
		public string Id { get; set; }

		/// <summary>
		/// When the rule was last updated in ISO 8601 format.
		/// </summary>
		/// <value>When the rule was last updated in ISO 8601 format.</value>
		[JsonProperty("lastUpdatedTimestamp")]
		public DateTime? LastUpdatedTimestamp { get; set; }

	}
}
