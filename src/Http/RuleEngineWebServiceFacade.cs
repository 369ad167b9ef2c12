/*
 * Serves the calibration rule HTTP endpoints by delegating to the rule facade and converting
 * between domain CalibrationRule objects and API models through the mapping coordinator. Failures
 * arrive as OperationException, or as AggregateException for bulk state changes. They are turned
 * into error responses written straight to the request, and the method then returns null because
 * the request already carries its answer. Errors that wrap several inner failures become a
 * PartialSuccessResponse whose HttpError lists one inner error per failed rule, each tagged with
 * resource type CalibrationRuleModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Internal;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Mappers;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Errors;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;
using NationalInstruments.Skyline.SkylineUtilities;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using HttpError = NationalInstruments.Skyline.SkylineUtilities.WebServices.HttpError;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http
{
    /// <summary>
    /// Facade to the HTTP requests.
    /// </summary>
    internal class RuleEngineWebServiceFacade : IAssetPerformanceManagementRuleEngineWebService
    {
        /// <summary>
        /// Source of domain rules and of the OperationException failures that each endpoint
        /// converts into responses.
        /// </summary>
        private readonly IRuleFacade _ruleFacade;
        private readonly IMappingCoordinator _mappingCoordinator;
        private readonly ITraceLogger _traceLogger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RuleEngineWebServiceFacade" /> class.
        /// </summary>
        public RuleEngineWebServiceFacade(IRuleFacade ruleFacade, ICalibrationRuleEngine calibrationRuleEngine, IMappingCoordinator mappingCoordinator, IServiceSettings serviceSettings,
                                          ITraceLogger traceLogger)
        {
            _ruleFacade = ruleFacade;
            _mappingCoordinator = mappingCoordinator;
            _traceLogger = traceLogger;
        }

        /// <inheritdoc />
        public CalibrationRuleModel GetCalibrationRuleById(IHttpRequest request, string ruleId)
        {
            try
            {
                var domainCalibrationRule = _ruleFacade.GetCalibrationRuleByIdentifier(ruleId);
                // A missing rule is reported as CalibrationRuleNotFound with the requested id as
                // the message argument, and the caller gets null because the response has already
                // been sent.
                if (domainCalibrationRule == null)
                {
                    LogAndSendResponseWithError(request, AssetPerformanceManagementRuleEngineServiceErrorCodes.CalibrationRuleNotFound, ruleId);
                    return null;
                }

                return _mappingCoordinator.Map<CalibrationRule, CalibrationRuleModel>(domainCalibrationRule);
            }
            catch (OperationException operationException)
            {
                // The requested id, not the exception's own Args, is passed as the message
                // argument here.
                LogAndSendResponseWithError(request, operationException.Error, ruleId);
                return null;
            }
        }

        /// <summary>
        /// Logs the error code with its arguments before writing the same code and arguments to the
        /// response.
        /// </summary>
        private void LogAndSendResponseWithError(IHttpRequest request, ErrorCode errorCode, params string[] args)
        {
            LoggerHelper.LogErrorCode(_traceLogger, errorCode, args);
            SendResponseWithError(request, errorCode, args);
        }

        private void SendResponseWithError(IHttpRequest request, ErrorCode errorCode, params string[] args)
        {
            request.SendResponse(new HttpResponse(new Error(errorCode, args)));
        }

        /// <summary>
        /// Response to a GET request for the calibration rules.
        /// </summary>
        /// <param name="request">The web service request from the web framework.</param>
        /// <returns>Returns the configured calibration rules for this service.</returns>
        public CalibrationRulesResponse GetCalibrationRules(IHttpRequest request)
        {
            try
            {
                var domainCalibrationRules = _ruleFacade.GetCalibrationRules();
                // ToList materializes the mapped sequence once, so TotalCount counts the list
                // instead of re-running the mapping. An empty rule set yields an empty list with
                // TotalCount 0.
                var apiCalibrationRuleModels =
                    _mappingCoordinator.Map<CalibrationRule, CalibrationRuleModel>(domainCalibrationRules).ToList();
                return new CalibrationRulesResponse
                {
                    CalibrationRules = apiCalibrationRuleModels,
                    TotalCount = apiCalibrationRuleModels.Count()
                };
            }
            catch (OperationException operationException)
            {
                // A listing failure is reported with no message arguments.
                LogAndSendResponseWithError(request, operationException.Error);
                return null;
            }
        }

        /// <summary>
        /// Replaces an existing CalibrationRule with a new one.
        /// </summary>
        /// <param name="request">The web framework request object</param>
        /// <param name="calibrationRuleModel">The calibration rule to create</param>
        /// <param name="ruleId">The ruleId to replace</param>
        public void PutCalibrationRule(IHttpRequest request, CalibrationRulePutRequestModel calibrationRuleModel, string ruleId)
        {
            try
            {
                // Mapping happens inside the try, so an OperationException raised by the mapper is
                // reported the same way as one from the replace call.
                var domainCalibrationRule = _mappingCoordinator.Map<CalibrationRulePutRequestModel, CalibrationRule>(calibrationRuleModel);

                //Intentionally override the calibration rule object's identifier property so that it cannot be changed
                //via the incoming web request
                domainCalibrationRule.Id = ruleId;

                _ruleFacade.ReplaceCalibrationRule(domainCalibrationRule);

                // A successful replace answers with HttpResponse.NoContent and no body.
                request.SendResponse(HttpResponse.NoContent);
            }
            catch (OperationException operationException)
            {
                // Unlike GetCalibrationRuleById, this path forwards the exception's own Args as
                // the message arguments.
                LogAndSendResponseWithError(request, operationException.Error, operationException.Args);
            }
        }

        /// <inheritdoc />
        public RootEndpointResponse RootEndpoint(IHttpRequest request)
        {
            // Version comes from the assembly file version, and the V1 operation list is built
            // from the caller's privileges.
            return new RootEndpointResponse()
            {
                Version = NIAssemblyInfo.FileVersion,
                V1 = new V1Operations(request.Data.Privileges)
            };
        }

        /// <inheritdoc />
        public V1Operations RootEndpointWithVersion(IHttpRequest request, string version)
        {
            // The comparison is exact and case-sensitive, so only "v1" matches. "V1" or "v2" gets
            // a NotFound error response and null.
            if (version == "v1")
                return new V1Operations(request.Data.Privileges);
            request.SendResponse(new HttpResponse(new Error(WebServicesErrorCodes.NotFound)));
            return null;
        }

        /// <summary>
        /// Sets the state of a collection of rules based on RuleIds
        /// </summary>
        /// <param name="request">The web framework request object</param>
        /// <param name="setRulesState">
        /// An object containing the flag for whether or not to disable the rules and
        /// the list of rule IDs to use for modification
        /// </param>
        public PartialSuccessResponse SetCalibrationRulesState(IHttpRequest request, RuleStateUpdateModel setRulesState)
        {
            try
            {
                // Disabled is applied to every id in RuleIds in one facade call. Full success
                // answers No Content and returns null, since no body is needed.
                _ruleFacade.SetRulesState(setRulesState.RuleIds, setRulesState.Disabled);

                request.SendResponse(HttpResponse.NoContent);
                return null;
            }
            catch (OperationException operationException)
            {
                // Operation failures may carry per-rule inner errors, so they go through
                // HandleOperationException rather than straight to LogAndSendResponseWithError.
                HandleOperationException(request, operationException);
                return null;
            }
            catch (AggregateException aggregateException)
            {
                // An AggregateException is neither logged nor sent here. It becomes the returned
                // body, wrapped under the generic OneOrMoreErrorsOccurred code.
                return new PartialSuccessResponse
                {
                    Error = MapAggregateExceptionToHttpError(SkylineErrorCodes.OneOrMoreErrorsOccurred, aggregateException)
                };
            }
        }

        /// <summary>
        /// Chooses the response shape. An exception holding an AggregateException gets a
        /// partial-success body listing inner errors, and any other exception gets a plain logged
        /// error with no arguments.
        /// </summary>
        private void HandleOperationException(IHttpRequest request, OperationException operationException)
        {
            if (OperationExceptionContainsInnerExceptions(operationException))
            {
                HandleOperationExceptionWithInnerErrors(request, operationException);
                return;
            }

            LogAndSendResponseWithError(request, operationException.Error);
        }

        private bool OperationExceptionContainsInnerExceptions(OperationException operationException)
        {
            return operationException.AggregateException != null;
        }

        private void HandleOperationExceptionWithInnerErrors(IHttpRequest request, OperationException operationException)
        {
            //Method of interest for a logic -> response map - all HttpStatusCode values are nullable and may need to be defaulted
            var httpStatus = operationException.Error.HttpStatusCode.GetValueOrDefault();
            // The outer error code supplies both the status and the top-level error, and the
            // aggregate's inner exceptions supply the per-rule entries. This path writes no log
            // entry.
            var partialSuccessResponse = new PartialSuccessResponse
            {
                Error = MapAggregateExceptionToHttpError(operationException.Error, operationException.AggregateException)
            };
            request.SendResponse(HttpResponse.Json(httpStatus, partialSuccessResponse));
        }

        /// <summary>
        /// Maps the aggregate exception to a top level error built from the given error code,
        /// with the inner errors populated from the individual inner exceptions.
        /// </summary>
        private HttpError MapAggregateExceptionToHttpError(ErrorCode topLevelError, AggregateException aggregateException)
        {
            // The top-level error names only the resource type, with an empty id and an empty
            // argument list. The per-rule details are carried in InnerErrors.
            var error = CreateHttpError(topLevelError, "CalibrationRuleModel", string.Empty, new List<string>());
            // ToList drives the lazy iterator here, so each inner exception is converted at this
            // point.
            error.InnerErrors = MapInnerExceptionsToInnerHttpErrors(aggregateException).ToList();

            return error;
        }

        private static HttpError CreateHttpError(ErrorCode errorCode, string resourceType, string resourceId, List<string> args)
        {
            var errorCodeName = errorCode.ToString();
            var errorMessageAsFormatString = errorCode.Message;
            // A missing numeric code becomes -1. The name comes from the code's ToString, and the
            // message stays an unformatted format string, with the args kept alongside it.
            var numericErrorCode = errorCode.NumericCode.GetValueOrDefault(-1);

            return new HttpError(errorCodeName, errorMessageAsFormatString, numericErrorCode, args)
            {
                ResourceType = resourceType,
                ResourceId = resourceId
            };
        }

        private IEnumerable<HttpError> MapInnerExceptionsToInnerHttpErrors(AggregateException aggregateException)
        {
            // Each inner exception is cast to OperationException. Its first argument becomes the
            // resource id and all of its arguments become the error's args; for example, Args
            // ["r1"] gives ResourceId "r1" and args ["r1"].
            foreach (OperationException operationException in aggregateException.InnerExceptions.Cast<OperationException>())
            {
                yield return CreateHttpError(operationException.Error, "CalibrationRuleModel", operationException.Args[0], operationException.Args.ToList());
            }
        }
    }
}
