/*
 * Event data for CalibrationPolicyUpdated, carrying the calibration policy taken from the update
 * broadcast.
 */
using System;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp
{
    internal class CalibrationPolicyUpdatedEventArgs : EventArgs
    {
        public CalibrationPolicyUpdatedEventArgs(CalibrationPolicy calibrationPolicy)
        {
            CalibrationPolicy = calibrationPolicy;
        }

        /// <summary>
        /// Get-only, and set once by the constructor.
        /// </summary>
        public CalibrationPolicy CalibrationPolicy { get; }
    }
}
