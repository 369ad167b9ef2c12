using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;

using System.CodeDom.Compiler;


namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
    /// <summary>
    /// WebSocket protocol bridge for the generated AssetPerformanceManagementRuleEngine service stub.
    /// This class contains methods that are called from the multi-threaded websocket connections to the AMQP message queue.
    ///
    /// Modifying this file is dangerous: Your changes will be undone next time it is generated.  Take care!
    /// </summary>
    [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
    internal class AssetPerformanceManagementRuleEngineHttpHandler : HttpHandler<IAssetPerformanceManagementRuleEngineWebService>
	{
		/// <summary>
		/// This constructor is the only meaningful difference from the generated HttpHandler super-class.
		/// </summary>
		/// <param name="messageService">used to create the additional per-instance subscriber</param>
		/// <param name="workSubscriber">exclusive work subscription for this protocol stack</param>
		/// <param name="instanceSubscriber">a non-stealing instance queue subscription specific to this particular websocket</param>
		/// <param name="target">where to send the work</param>
		public AssetPerformanceManagementRuleEngineHttpHandler(MessageService messageService, IMessageSubscriber workSubscriber, IMessageSubscriber instanceSubscriber, IAssetPerformanceManagementRuleEngineWebService target)
			: base(messageService, workSubscriber, instanceSubscriber, target)
		{}
	}
}
