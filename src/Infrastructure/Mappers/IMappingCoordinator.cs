using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Mappers
{
    /// <summary>
    /// The mapping coordinator class takes on the responsibility of storing instances of
    /// mappers to be re-used
    /// </summary>
    internal interface IMappingCoordinator
    {
        /// <summary>
        /// Maps the specified source to the desired destination using the registered mapping profiles.
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TDest">The type of the dest.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The converted destination object.</returns>
        TDest Map<TSource, TDest>(TSource source);

        /// <summary>
        /// Maps the specified source to the desired destination using the registered mapping profiles.
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TDest">The type of the dest.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The converted destination object.</returns>
        IEnumerable<TDest> Map<TSource, TDest>(IEnumerable<TSource> source);
    }
}
