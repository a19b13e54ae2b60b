using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model
{
    /// <summary>
    /// Class for count data for calibratable assets.
    /// </summary>
    internal class CalibratableAssetsCount
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalibratableAssetsCount" /> class.
        /// </summary>
        /// <param name="approachingRecommendedDueDate">Number of calibratable assets approaching the recommended due date.</param>
        /// <param name="pastRecommendedDueDate">Number of calibratable assets past the recommended due date.</param>
        /// <param name="total">Number of total calibratable assets.</param>
        [JsonConstructor]
        public CalibratableAssetsCount(int approachingRecommendedDueDate, int pastRecommendedDueDate, int total)
        {
            // The counts are stored without any check. Nothing here makes Total at least the sum
            // of the other two, or keeps any count from being negative.
            ApproachingRecommendedDueDate = approachingRecommendedDueDate;
            PastRecommendedDueDate = pastRecommendedDueDate;
            Total = total;
        }

        /// <summary>
        /// Gets the count of calibratable assets approaching the recommended due date.
        /// </summary>
        [JsonProperty]
        public int ApproachingRecommendedDueDate { get; private set; }

        /// <summary>
        /// Gets the count of calibratable assets past the recommended due date.
        /// </summary>
        [JsonProperty]
        public int PastRecommendedDueDate { get; private set; }

        /// <summary>
        /// Gets the count of total calibratable assets.
        /// </summary>
        [JsonProperty]
        public int Total { get; private set; }
    }
}
