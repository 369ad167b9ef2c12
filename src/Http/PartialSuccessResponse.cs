using NationalInstruments.Skyline.SkylineUtilities.WebServices;

using System.CodeDom.Compiler;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
	/// <summary>
	/// A response that indicates only a part of the request was successful.
	/// </summary>
	[GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
	public class PartialSuccessResponse
	{
		/// <summary>
		/// Gets or Sets Error
		/// </summary>
		[JsonProperty("error")]
		public HttpError Error { get; set; }

	}
}
