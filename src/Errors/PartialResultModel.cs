/*
 * Pairs a result with an ErrorModel, so a caller can return a value and an error together.
 */
namespace NationalInstruments.Skyline.AssetPerformanceManagement.Errors
{
    internal class PartialResultModel<TResult>
    {
        public PartialResultModel(TResult result, ErrorModel error)
        {
            Result = result;
            Error = error;
        }

        public TResult Result { get; }
        public ErrorModel Error { get; }
    }
}
