using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
	[GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
	public class V1Operations
	{
		/// <summary>
		/// Gets or Sets Available Operations
		/// </summary>
		[JsonProperty("operations")]
		public V1OperationsOperations Operations { get; set; }
		
		/// <summary>
		/// Initializes Available Operations
		/// </summary>
		/// <param name="privileges">Privileges that the consumer has.</param>
		public V1Operations(ICollection<string> privileges)
		{
			var getCalibrationRule = false;

			var updateCalibrationRule = false;

			if (privileges != null)
			{
				getCalibrationRule = privileges.Contains("assetrule.Read");
				updateCalibrationRule = privileges.Contains("assetrule.Write");
			}

			Operations = new V1OperationsOperations
			{
				GetCalibrationRule = new NationalInstruments.Skyline.SkylineUtilities.Http.Operation
				{
					Available = getCalibrationRule,
					Version   = 1
				},
				UpdateCalibrationRule = new NationalInstruments.Skyline.SkylineUtilities.Http.Operation
				{
					Available = updateCalibrationRule,
					Version   = 1
				}
			};
		}
	}
}
