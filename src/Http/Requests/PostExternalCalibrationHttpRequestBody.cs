/*
 * Wraps one ExternalCalibrationModel as an immutable request body; the model is stored as given,
 * so a null argument yields a body whose ExternalCalibration is null.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Requests
{
    internal class PostExternalCalibrationHttpRequestBody
    {
        public PostExternalCalibrationHttpRequestBody(ExternalCalibrationModel externalCalibration)
        {
            ExternalCalibration = externalCalibration;
        }

        public ExternalCalibrationModel ExternalCalibration { get; }
    }
}
