/*
 * Checks a batch of rule identifiers in stages and either throws one summarising
 * OperationException or returns the per-identifier results for the caller to act on. Validate
 * first splits identifiers by format, then asks the injected lookup which of the well-formed ones
 * exist. Each failure adds one logged OperationException to the shared ValidatedIdentifiers. The
 * stages must run in this order: the lookup is reached only when at least one identifier is well
 * formed, and the not-found check runs before the mixed-failure check so that a batch where every
 * identifier is merely missing gets its own error code. When only some identifiers fail, Validate
 * returns, and ThrowForAccumulatedExceptions can raise the collected errors later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Validators
{
    internal class IdentifiersValidator
    {
        /// <summary>
        /// Holds every intermediate result, and each stage reads what the previous stage wrote into
        /// it.
        /// </summary>
        private readonly ValidatedIdentifiers _validatedIdentifiers;
        private readonly ErrorCode _invalidIdentifierErrorCode;
        private readonly ErrorCode _allIdentifiersInvalidErrorCode;
        private readonly ErrorCode _identifierNotFoundErrorCode;
        private readonly ErrorCode _allIdentifiersNotFoundErrorCode;
        private readonly ErrorCode _allIdentifiersInvalidOrNotFoundErrorCode;
        /// <summary>
        /// Receives the well-formed identifiers and returns those that exist; any identifier it
        /// leaves out is reported as not found.
        /// </summary>
        private readonly Func<IEnumerable<string>, ICollection<string>> _getFoundIdentifiers;
        private readonly ITraceLogger _traceLogger;

        /// <summary>
        /// The caller chooses all five error codes: two are used once per failed identifier (bad
        /// format, not found) and three for whole-batch failures.
        /// </summary>
        public IdentifiersValidator(IEnumerable<string> identifiers, ErrorCode invalidIdentifierErrorCode,
            ErrorCode allIdentifiersInvalidErrorCode, ErrorCode identifierNotFoundErrorCode, ErrorCode allIdentifiersNotFoundErrorCode,
            ErrorCode allIdentifiersInvalidOrNotFoundErrorCode, Func<IEnumerable<string>, ICollection<string>> getFoundIdentifiers, ITraceLogger traceLogger)
        {
            _validatedIdentifiers = new ValidatedIdentifiers(identifiers);
            _invalidIdentifierErrorCode = invalidIdentifierErrorCode;
            _allIdentifiersInvalidErrorCode = allIdentifiersInvalidErrorCode;
            _identifierNotFoundErrorCode = identifierNotFoundErrorCode;
            _allIdentifiersNotFoundErrorCode = allIdentifiersNotFoundErrorCode;
            _allIdentifiersInvalidOrNotFoundErrorCode = allIdentifiersInvalidOrNotFoundErrorCode;
            _getFoundIdentifiers = getFoundIdentifiers;
            _traceLogger = traceLogger;
        }

        /// <summary>
        /// Worked cases where the lookup finds nothing: ["a1","b2"] gives two not-found errors and
        /// throws the all-not-found code, and ["a1","zz"] gives a format error for "zz" plus a
        /// not-found error for "a1", so the all-invalid-or-not-found code is thrown. If the lookup
        /// finds "a1", ["a1","zz"] returns with one exception collected.
        /// </summary>
        public ValidatedIdentifiers Validate()
        {
            ValidateIdentifiers();
            ThrowIfNoIdentifierIsValid();
            CheckForNotFoundIdentifiers();
            ThrowIfNoIdentifierIsFound();
            ThrowIfErrorFoundForAllIdentifiers();

            return _validatedIdentifiers;
        }

        private void ValidateIdentifiers()
        {
            var validRulesIdentifiers = new Collection<string>();
            var invalidRulesIdentifiers = new Collection<string>();

            // Null or empty identifiers fail the format check and land in the invalid list like
            // any other malformed value.
            foreach (var ruleId in _validatedIdentifiers.AllIdentifiers)
            {
                if (ValidationUtilities.IsRuleIdValid(ruleId))
                {
                    validRulesIdentifiers.Add(ruleId);
                }
                else
                {
                    invalidRulesIdentifiers.Add(ruleId);
                }
            }

            _validatedIdentifiers.ValidIdentifiers = validRulesIdentifiers;
            _validatedIdentifiers.InvalidIdentifiers = invalidRulesIdentifiers;
            // Every invalid identifier is logged with its own code here, before any whole-batch
            // error is decided.
            _validatedIdentifiers.Exceptions.AddRange(BuildAndLogExceptionsWithErrorCodeForIdentifiers(invalidRulesIdentifiers, _invalidIdentifierErrorCode));
        }

        private IEnumerable<OperationException> BuildAndLogExceptionsWithErrorCodeForIdentifiers(IEnumerable<string> identifiers, ErrorCode errorCode)
        {
            var exceptions = new List<OperationException>();

            foreach (var identifier in identifiers)
            {
                exceptions.Add(BuildAndLogExceptionWithErrorCode(identifier, errorCode, _traceLogger));
            }

            return exceptions;
        }

        private OperationException BuildAndLogExceptionWithErrorCode(string identifier, ErrorCode errorCode, ITraceLogger traceLogger)
        {
            // Logging happens as each exception is built, so per-identifier failures are logged
            // even when a later stage throws a summary instead.
            LogValidationErrorForIdentifier(identifier, errorCode, traceLogger);
            return new OperationException(errorCode, identifier);
        }

        private void LogValidationErrorForIdentifier(string identifier, ErrorCode errorCode, ITraceLogger traceLogger)
        {
            LoggerHelper.LogErrorCode(traceLogger, errorCode, identifier);
        }

        private void ThrowIfNoIdentifierIsValid()
        {
            // An empty input also ends here: with no identifiers there is no valid one, so the
            // all-invalid code is thrown with an empty inner AggregateException.
            if (_validatedIdentifiers.ValidIdentifiers.Count == 0)
            {
                LoggerHelper.LogErrorCode(_traceLogger, _allIdentifiersInvalidErrorCode);
                var operationExceptions = _validatedIdentifiers.Exceptions;
                throw new OperationException(_allIdentifiersInvalidErrorCode, new AggregateException(operationExceptions));
            }
        }

        private void CheckForNotFoundIdentifiers()
        {
            // Only well-formed identifiers reach the lookup, and the previous stage has already
            // ensured there is at least one.
            _validatedIdentifiers.FoundIdentifiers = _getFoundIdentifiers(_validatedIdentifiers.ValidIdentifiers);

            // Duplicates are kept, so an unknown identifier given twice is reported twice and the
            // equal-count checks below still see one exception per failed identifier.
            _validatedIdentifiers.NotFoundIdentifiers = _validatedIdentifiers.ValidIdentifiers.Where(identifier => !_validatedIdentifiers.FoundIdentifiers.Contains(identifier)).ToList();
            _validatedIdentifiers.Exceptions.AddRange(BuildAndLogExceptionsWithErrorCodeForIdentifiers(_validatedIdentifiers.NotFoundIdentifiers, _identifierNotFoundErrorCode));
        }

        private void ThrowIfNoIdentifierIsFound()
        {
            if (NoIdentifierFound())
            {
                ThrowForNoIdentifierFoundException();
            }
        }

        private bool NoIdentifierFound()
        {
            // Both conditions must hold: one error per identifier, with every error a not-found
            // error, means every identifier was well formed but none exists. A single format error
            // makes the All test fail and leaves the batch to ThrowIfErrorFoundForAllIdentifiers.
            return EachIdentifierHasError() && AreAllIdentifiersNotFound();
        }

        private bool EachIdentifierHasError()
        {
            // Relies on one exception per failed identifier, duplicates included.
            return _validatedIdentifiers.Exceptions.Count == _validatedIdentifiers.AllIdentifiers.Count();
        }

        private bool AreAllIdentifiersNotFound()
        {
            return _validatedIdentifiers.Exceptions.All(e => e.Error == _identifierNotFoundErrorCode);
        }

        private void ThrowForNoIdentifierFoundException()
        {
            LoggerHelper.LogErrorCode(_traceLogger, _allIdentifiersNotFoundErrorCode);
            var aggregateException = new AggregateException(_validatedIdentifiers.Exceptions);
            throw new OperationException(_allIdentifiersNotFoundErrorCode, aggregateException);
        }

        private void ThrowIfErrorFoundForAllIdentifiers()
        {
            var operationExceptions = _validatedIdentifiers.Exceptions;

            // This check is reached only when the earlier checks did not throw, so equal counts
            // here mean every identifier failed with a mix of format and not-found errors.
            if (operationExceptions.Count == _validatedIdentifiers.AllIdentifiers.Count())
            {
                ThrowForAllIdentifiersCorruptedException(operationExceptions, _traceLogger);
            }
        }

        private void ThrowForAllIdentifiersCorruptedException(IEnumerable<OperationException> operationExceptions, ITraceLogger traceLogger)
        {
            var errorCode = _allIdentifiersInvalidOrNotFoundErrorCode;
            LoggerHelper.LogErrorCode(traceLogger, errorCode);
            var exception = new AggregateException(operationExceptions);
            throw new OperationException(errorCode, exception);
        }

        /// <summary>
        /// Throws a plain AggregateException, not an OperationException, holding every
        /// per-identifier error collected so far. With no errors it returns normally, which is also
        /// the case before Validate has run.
        /// </summary>
        public void ThrowForAccumulatedExceptions()
        {
            if (AnyErrorFound())
            {
                throw new AggregateException(_validatedIdentifiers.Exceptions);
            }
        }

        private bool AnyErrorFound()
        {
            return _validatedIdentifiers.Exceptions.Count != 0;
        }
    }
}
