namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Model
{
    /// <summary>
    /// Enum describing the set or clear state of alarm instance.
    /// </summary>
    internal enum AlarmInstanceState
    {
        /// <summary>
        /// The set state.
        /// </summary>
        Set,

        /// <summary>
        /// The clear state.
        /// </summary>
        Clear,

        /// <summary>
        /// The updated state.
        /// </summary>
        Updated
    }
}
