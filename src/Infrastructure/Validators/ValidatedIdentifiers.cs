/*
 * Carries one batch of identifiers through IdentifiersValidator, which replaces the lists stage by
 * stage. The initial empty collections mean that a list read before its stage has run is empty,
 * not null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Validators
{
    internal class ValidatedIdentifiers
    {
        /// <summary>
        /// Kept as given, and the validator enumerates it more than once.
        /// </summary>
        public IEnumerable<string> AllIdentifiers { get; }

        public ICollection<string> ValidIdentifiers { get; set; } = new Collection<string>();

        public ICollection<string> InvalidIdentifiers { get; set; } = new Collection<string>();

        public ICollection<string> FoundIdentifiers { get; set; } = new Collection<string>();

        public ICollection<string> NotFoundIdentifiers { get; set; } = new Collection<string>();

        /// <summary>
        /// Holds the per-identifier errors in the order they are found: format errors first, then
        /// not-found errors.
        /// </summary>
        public List<OperationException> Exceptions { get; set; } = new List<OperationException>();

        public ValidatedIdentifiers(IEnumerable<string> allIdentifiers)
        {
            AllIdentifiers = allIdentifiers;
        }
    }
}
