using System;
using System.CodeDom.Compiler;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
	/// <summary>
	/// Entry point of all of the V1 endpoints.
	/// </summary>
	[GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
	public class RootEndpointResponse
	{
		/// <summary>
		/// Gets or Sets V1
		/// </summary>
		[JsonProperty("v1")]
		public V1Operations V1 { get; set; }

		/// <summary>
		/// Version of the service.
		/// </summary>
		/// <value>Version of the service.</value>
		[JsonProperty("version")]
		public string Version { get; set; }

	}
}
