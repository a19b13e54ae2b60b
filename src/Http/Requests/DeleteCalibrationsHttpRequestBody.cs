/*
 * Immutable request body holding a sequence of calibration ids, stored as given, with no check
 * that it is non-null or non-empty.
 */
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Requests
{
    internal class DeleteCalibrationsHttpRequestBody
    {
        public DeleteCalibrationsHttpRequestBody(IEnumerable<string> calibrationIds)
        {
            CalibrationIds = calibrationIds;
        }

        public IEnumerable<string> CalibrationIds { get; }
    }
}
