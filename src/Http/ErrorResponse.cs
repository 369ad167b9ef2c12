using NationalInstruments.Skyline.SkylineUtilities.WebServices;

using System.CodeDom.Compiler;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
	[GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
	public class ErrorResponse
	{
		/// <summary>
		/// Gets or Sets Error
		/// </summary>
		[JsonProperty("error")]
		public HttpError Error { get; set; }

	}
}
