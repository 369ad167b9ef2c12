using System.CodeDom.Compiler;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
	[GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
	public class CalibrationSeverityModel
	{
		/// <summary>
		/// The name of the severity.
		/// </summary>
		/// <value>The name of the severity.</value>
		[JsonProperty("name", Required = Required.DisallowNull)]
		public string Name { get; set; }

		/// <summary>
		/// The severity value to be used when an alarm is created. Must be a value between max(1) and min(4).
		/// </summary>
		/// <value>The severity value to be used when an alarm is created. Must be a value between max(1) and min(4).</value>
		[JsonProperty("severityLevel", Required = Required.DisallowNull)]
		public int SeverityLevel { get; set; }

		/// <summary>
		/// The unique identifiers of the notification strategies that will be initialized from this severity level.
		/// </summary>
		/// <value>The unique identifiers of the notification strategies that will be initialized from this severity level.</value>
		[JsonProperty("notificationStrategyIds")]
		public List<string> NotificationStrategyIds { get; set; }

		/// <summary>
		/// The value used to determine the time that the severity state is set.
		/// </summary>
		/// <value>The value used to determine the time that the severity state is set.</value>
		[JsonProperty("daysUntilCalibrationDue", Required = Required.DisallowNull)]
		public int DaysUntilCalibrationDue { get; set; }

	}
}
